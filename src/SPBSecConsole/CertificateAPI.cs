/*
 * Declares a P/Invoke binding to the Windows CryptUI certificate viewer dialog and the structure
 * it takes. Callers fill the struct, set dwSize to its marshalled size, and pass it by reference;
 * pfPropertiesChanged reports whether the user changed certificate properties.
 */
using System;

namespace SPBSecConsole
{
    class CertificateAPI
    {
        /// <summary>
        /// Bit flags for dwFlags; combine them with bitwise OR.
        /// </summary>
        public const int CRYPTUI_DISABLE_ADDTOSTORE = 0x00000010;
        public const int CRYPTUI_IGNORE_UNTRUSTED_ROOT = 0x00000080;
        public const int CRYPTUI_DISABLE_ISSUERSTATEMENT = 0x00020000;
        /// <summary>
        /// SetLastError lets callers read Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("CryptUI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern bool CryptUIDlgViewCertificate(
            ref CRYPTUI_VIEWCERTIFICATE_STRUCT pCertViewInfo,
            ref bool pfPropertiesChanged);

        /// <summary>
        /// Field order and types must match the native layout, because the struct is marshalled
        /// field by field.
        /// </summary>
        public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
        {
            public Int32 dwSize;
            public IntPtr hwndParent;
            public Int32 dwFlags;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.
InteropServices.UnmanagedType.LPWStr)]
            public String szTitle;
            /// <summary>
            /// Native certificate context handle, such as X509Certificate2.Handle.
            /// </summary>
            public IntPtr pCertContext;
            public IntPtr rgszPurposes;
            public Int32 cPurposes;
            public IntPtr pCryptProviderData;
            public Boolean fpCryptProviderDataTrustedUsage;
            public Int32 idxSigner;
            public Int32 idxCert;
            public Boolean fCounterSigner;
            public Int32 idxCounterSigner;
            public Int32 cStores;
            public IntPtr rghStores;
            public Int32 cPropSheetPages;
            public IntPtr rgPropSheetPages;
            public Int32 nStartPage;
        }

        
    }

}
