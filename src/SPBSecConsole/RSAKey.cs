using System.Text.RegularExpressions;

namespace SPBSecConsole
{
    /// <summary>
    /// An RSA key of the module that no certificate map uses. ObjName is the full id
    /// "&lt;namespace&gt;/k_&lt;ISPB&gt;_&lt;domain&gt;_&lt;yyyyMMddHHmmss&gt;".
    /// </summary>
    public class RSAKey
    {
        public string ObjName { get; set; }
        public int ObjType { get; set; }
        public int ObjKeyLen { get; set; }
        public bool IsExportable { get; set; }

        /// <summary>
        /// The console lists only RSA keys (LoadObjects keeps the RSA-2048 ones).
        /// </summary>
        public string ObjAlgoritm { get => "RSA"; }

        /// <summary>
        /// The namespace part of ObjName; null for the logged-in user's own keys or a name
        /// without namespace.
        /// </summary>
        public string Namespace
        {
            get
            {
                int pos = ObjName == null ? -1 : ObjName.LastIndexOf('/');
                if (pos < 0) return null;
                string ns = ObjName.Substring(0, pos);
                return ns == FrmMain.currentUser?.UserName ? null : ns;
            }
        }

        /// <summary>
        /// The ISPB in the key name, e.g. "ana/k_12345678_dom_20260101120000" gives "12345678";
        /// null when the name does not follow the pattern.
        /// </summary>
        public string ISPB
        {
            get
            {
                Match match = Regex.Match(ObjName ?? "", @"(?:^|/)k_([A-Z0-9]{8})_");
                return match.Success ? match.Groups[1].Value : null;
            }
        }
    }
}
