using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Plain property bag for one device object; nothing here checks that Parent, Ancestors or Children
/// agree with each other.
/// </summary>
public class SPBObject
{
    public int ID { get; set; }
    public int Parent { get; set; }
    public int[] Ancestors { get; set; }
    public int[] Children { get; set; }
    public int[] ExportedDomains { get; set; }
    public string ClassProperties { get; set; }
    public string csName { get; set; }
    public string Device { get; set; }
    public string Domain { get; set; }
    public string IndexProperty { get; set; }
    public int IndexType { get; set; }
    public int ChildrenCount { get; set; }
    public DateTime LastDataChange { get; set; }
    public DateTime LastMetadataChange { get; set; }
    public bool MetadataExists { get; set; }
    public string MetadataLabel { get; set; }
    public bool NSAuthorized { get; set; }
    public bool LocalToken { get; set; }
    public bool RemoteToken { get; set; }
    public UInt64 Owner { get; set; }
    public string ProgID { get; set; }
    public string ServerAddress { get; set; }
    public string ServerLocation { get; set; }
    /// <summary>
    /// SpaceTotal and SpaceUsed are unsigned, so a difference where SpaceUsed exceeds SpaceTotal
    /// wraps instead of going negative.
    /// </summary>
    public UInt32 SpaceTotal { get; set; }
    public UInt32 SpaceUsed { get; set; }
    public UInt64 StorageOption { get; set; }
    public string Type { get; set; }
    // GIS Info
    public string Siteid { get; set; }
    public string Installid { get; set; }
    public string Addr { get; set; }

    // Objects of the SPB module: LoadObjects sets the names of the map, key and certificate and
    // the key data, then LoadX509Certificate; everything below derives from those.
    public string ObjName { get; set; }
    public string ObjKeyName { get; set; }
    public string ObjCertName { get; set; }
    public int KeyType { get; set; }
    public int KeySize { get; set; }
    public bool IsExportable { get; set; }
    public bool IsError { get; set; }
    public string ErrorMessage { get; set; }

    /// <summary>
    /// DER bytes of the certificate.
    /// </summary>
    public byte[] Certificate { get; private set; }
    public string Subject { get; private set; }
    public string Entity { get; private set; }
    public string ISPB { get; private set; }
    public string SISBACEN { get; private set; }
    public string Sequencial { get; private set; }
    public string City { get; private set; }
    public string UF { get; private set; }
    public string CAName { get; private set; }
    /// <summary>
    /// Two-digit RSFN code of the issuing CA ("04"), or null when the issuer carries none of the
    /// Util.GetAC names.
    /// </summary>
    public string CAId { get; private set; }
    public string CACodigo { get => CAId; }
    /// <summary>
    /// Serial number in upper-case hex without leading zeros, as Message compares it with the
    /// security header.
    /// </summary>
    public string SN { get; private set; }
    public DateTime StartDate { get; private set; }
    public DateTime EndDate { get; private set; }
    public string Algorithm { get; private set; }
    /// <summary>
    /// A certificate of the CIP: its organization or its issuer names the CIP as a word.
    /// </summary>
    public bool IsCIPCertificate { get; private set; }

    /// <summary>
    /// Entity with the first letter of each word in upper case: "BANCO TESTE S.A." gives
    /// "Banco Teste S.A.".
    /// </summary>
    public string EntityCapitalize
    {
        get
        {
            if (Entity == null) return null;
            char[] chars = Entity.ToLowerInvariant().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (i == 0 || !Char.IsLetterOrDigit(chars[i - 1]))
                    chars[i] = Char.ToUpperInvariant(chars[i]);
            }
            return new string(chars);
        }
    }

    public bool IsExpired { get => EndDate < DateTime.Now; }
    public bool IsNearExpiration { get => !IsExpired && EndDate <= DateTime.Now.AddDays(30); }

    /// <summary>
    /// Stamp (yyyyMMddHHmmss) at the end of the certificate's name; default when there is none.
    /// </summary>
    public DateTime CreationDate
    {
        get
        {
            Match match = Regex.Match(ObjCertName ?? "", "_([0-9]{14})$");
            return match.Success ? DateTime.ParseExact(match.Groups[1].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture) : default(DateTime);
        }
    }

    /// <summary>
    /// Namespace part of ObjName; null for the logged-in user's own objects and for names without
    /// a namespace.
    /// </summary>
    public string Namespace
    {
        get
        {
            int pos = ObjName == null ? -1 : ObjName.LastIndexOf('/');
            if (pos < 0) return null;
            string ns = ObjName.Substring(0, pos);
            return ns == SPBSecConsole.FrmMain.currentUser?.UserName ? null : ns;
        }
    }

    /// <summary>
    /// Name of the map made for this certificate on import: the certificate's name with "c_"
    /// turned into "m_", keeping the namespace.
    /// </summary>
    public string ObjUniqueName
    {
        get
        {
            if (ObjCertName == null) return null;
            int pos = ObjCertName.LastIndexOf('/') + 1;
            string name = ObjCertName.Substring(pos);
            return ObjCertName.Substring(0, pos) + (name.StartsWith("c_") ? "m_" + name.Substring(2) : name);
        }
    }

    /// <summary>
    /// Active when the map is not the one of the import, i.e. the map "&lt;ISPB&gt;_&lt;domain&gt;".
    /// </summary>
    public bool IsActive { get => NamePart(ObjName) != NamePart(ObjUniqueName); }

    public bool IsPrivateKeyPresent { get => !String.IsNullOrEmpty(ObjKeyName) && !IsError; }

    /// <summary>
    /// Id of the active certificate: "[ns/]&lt;ISPB&gt;[@&lt;domain&gt;]".
    /// </summary>
    public string ISPBWithDomain
    {
        get => (Namespace != null ? Namespace + "/" : "") + ISPB + (!String.IsNullOrEmpty(Domain) ? "@" + Domain : "");
    }

    /// <summary>
    /// Id of this certificate by CA and serial: "0&lt;CA code&gt;@&lt;serial padded to 32&gt;".
    /// </summary>
    public string CAWithSerialNumber { get => string.Format("0{0}@{1}", int.Parse(CAId), SN.PadLeft(32, '0')); }

    /// <summary>
    /// Tree label, unique per certificate: "&lt;Sequencial&gt; - &lt;CAName&gt; - &lt;SN&gt;".
    /// </summary>
    public string Description { get => String.Format("{0} - {1} - {2}", Sequencial, CAName, SN); }

    public void SetDomain(string domain)
    {
        Domain = domain ?? "";
    }

    /// <summary>
    /// Reads the certificate (DER or PEM) and fills every field taken from it; Domain comes from
    /// the certificate's name in the module, "" when it has none.
    /// </summary>
    public void LoadX509Certificate(byte[] certificate)
    {
        X509Certificate2 cert = new X509Certificate2(certificate);
        byte[] subject = cert.SubjectName.RawData;
        byte[] issuer = cert.IssuerName.RawData;

        Certificate = cert.RawData;
        Subject = cert.Subject;
        Entity = NameValue(subject, 10);
        City = NameValue(subject, 7);
        UF = NameValue(subject, 8);
        CAName = NameValue(issuer, 3);

        // CN = <ISPB>.<SISBACEN>.<Sequencial>, as FormatSubject writes it.
        string[] cn = (NameValue(subject, 3) ?? "").Split('.');
        ISPB = cn[0];
        SISBACEN = cn.Length > 1 ? cn[1] : "";
        Sequencial = cn.Length > 2 ? cn[2] : "";

        CAId = null;
        for (byte code = 1; SPBSecConsole.Util.GetAC(code) != ""; code++)
        {
            if (cert.Issuer.Contains(SPBSecConsole.Util.GetAC(code))) CAId = code.ToString("00");
        }

        SN = cert.SerialNumber.ToUpperInvariant().TrimStart('0');
        StartDate = cert.NotBefore;
        EndDate = cert.NotAfter;
        Algorithm = cert.SignatureAlgorithm.FriendlyName;
        IsCIPCertificate = Regex.IsMatch(Entity + "," + cert.Issuer, @"\bCIP\b", RegexOptions.IgnoreCase);

        Match match = Regex.Match(NamePart(ObjCertName) ?? "", "^c_[A-Z0-9]{8}_(.*)_[0-9]{14}$");
        Domain = match.Success ? match.Groups[1].Value : "";
    }

    /// <summary>
    /// Subject of a certificate of the RSFN, in X500DistinguishedName syntax:
    /// "CN=&lt;ISPB&gt;.&lt;SISBACEN&gt;.&lt;Sequencial&gt;, O=&lt;Entity&gt;, L=&lt;City&gt;, S=&lt;UF&gt;, C=BR".
    /// Values holding a special character are quoted.
    /// </summary>
    public static string FormatSubject(string ispb, string sisbacen, string sequencial, string entity, string city, string uf)
    {
        return String.Format("CN={0}, O={1}, L={2}, S={3}, C=BR",
            Quote(String.Format("{0}.{1}.{2}", ispb, sisbacen, sequencial)), Quote(entity), Quote(city), Quote(uf));
    }

    private static string Quote(string value)
    {
        value = value ?? "";
        if (value.IndexOfAny(new char[] { ',', '+', '=', '"', '\\', '<', '>', '#', ';', '\n', '\r' }) < 0 && value.Trim() == value)
            return value;
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    private static string NamePart(string id)
    {
        return id?.Substring(id.LastIndexOf('/') + 1);
    }

    /// <summary>
    /// Value of the first attribute 2.5.4.&lt;attribute&gt; (3 CN, 7 L, 8 ST, 10 O) of a DER name,
    /// or null. The DER is read directly, so quoting rules of the runtime do not matter.
    /// </summary>
    private static string NameValue(byte[] name, byte attribute)
    {
        int pos = 0;
        byte tag;
        int end = ReadHeader(name, ref pos, out tag) + pos;
        while (pos < end)
        {
            int setEnd = ReadHeader(name, ref pos, out tag) + pos;
            while (pos < setEnd)
            {
                int next = ReadHeader(name, ref pos, out tag) + pos;
                int oidLength = ReadHeader(name, ref pos, out tag);
                bool found = oidLength == 3 && name[pos] == 0x55 && name[pos + 1] == 0x04 && name[pos + 2] == attribute;
                pos += oidLength;
                int length = ReadHeader(name, ref pos, out tag);
                if (found)
                {
                    // UTF8String, BMPString, or else a single-byte string.
                    Encoding encoding = tag == 0x0C ? Encoding.UTF8 : tag == 0x1E ? Encoding.BigEndianUnicode : Encoding.GetEncoding(28591);
                    return encoding.GetString(name, pos, length);
                }
                pos = next;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads a DER tag and length at pos, leaves pos at the content and returns its length.
    /// </summary>
    private static int ReadHeader(byte[] der, ref int pos, out byte tag)
    {
        tag = der[pos++];
        int length = der[pos++];
        if (length > 0x7F)
        {
            int count = length & 0x7F;
            length = 0;
            while (count-- > 0) length = (length << 8) | der[pos++];
        }
        return length;
    }
}
