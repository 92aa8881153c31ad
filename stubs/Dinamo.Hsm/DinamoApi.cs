// Stand-in for the HSM and its client library: the native-style types of its low-level API.
using System;
using System.Runtime.InteropServices;

namespace Dinamo.Hsm
{
    public static class DinamoApi
    {
        /// <summary>
        /// Called by DinamoClient.IPFilterOptList once per rule, with pInData pointing to a marshalled
        /// IP_FILTER_INFO (bFinal = 0), then once more with bFinal = 1. A non-zero return stops the list.
        /// </summary>
        public delegate int IPFilterCallback(IntPtr pInData, int dwInDataLen, IntPtr pParam, int bFinal);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct IP_FILTER_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string szUser;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 46)]
            public string szIp;
        }
    }
}
