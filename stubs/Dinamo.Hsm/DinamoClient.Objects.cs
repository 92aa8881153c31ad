// Stand-in for the HSM and its client library: objects in the user namespaces (RSA keys, stored
// files, maps of key and certificate), the SPB calls and the SPB security header (588 bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace Dinamo.Hsm
{
    public partial class DinamoClient
    {
        private static readonly string[] CaNames = { "SPB-Serpro", "SPB-Certisign", "Pessoas Físicas", "SPB-Serasa", "SPB-CAIXA", "SPB-Valid" };
        private const int HEADER = 588;

        // ---- names and rights ----

        /// <summary>Splits "ns/name" or "name" (caller's namespace) and checks the caller may use that namespace.</summary>
        private string[] Split(State st, string id, int trust)
        {
            if (String.IsNullOrEmpty(id)) throw Fail(5004, "Objeto não encontrado");
            int i = id.IndexOf('/');
            string ns = i < 0 ? user : id.Substring(0, i);
            string name = i < 0 ? id : id.Substring(i + 1);
            if (!String.Equals(ns, user, StringComparison.OrdinalIgnoreCase))
            {
                UserRec owner = st.User(ns);
                if (owner == null) throw Fail(5004, "Objeto não encontrado: " + id);
                if ((owner.GrantTo(user) & trust) == 0) throw Fail(5005, "Acesso negado ao namespace " + ns);
                ns = owner.Name;
            }
            else ns = user;
            return new[] { ns, name };
        }

        private ObjRec Find(State st, string id, int trust, int kind = 0)
        {
            string[] p = Split(st, id, trust);
            ObjRec o = st.Obj(p[0], p[1]);
            if (o == null || (kind != 0 && o.Kind != kind)) throw Fail(5004, "Objeto não encontrado: " + id);
            return o;
        }

        private ObjRec Add(State st, string ns, string name, int kind)
        {
            if (st.Obj(ns, name) != null) throw Fail(5006, "Objeto já existe: " + ns + "/" + name);
            ObjRec o = new ObjRec { Ns = ns, Name = name, Kind = kind, MapKey = "", MapCert = "" };
            st.Objects.Add(o);
            st.AddLog(user, "Create " + o.Id);
            return o;
        }

        private static string Stamp(DateTime t) { return t.ToString("yyyyMMddHHmmss"); }

        /// <summary>A stamp no k_/c_/m_ object of that ISPB and domain has yet, a second later on a clash.</summary>
        private static string FreeStamp(State st, string ns, string ispb, string domain)
        {
            for (DateTime t = DateTime.Now; ; t = t.AddSeconds(1))
            {
                string tail = String.Format("{0}_{1}_{2}", ispb, domain ?? "", Stamp(t));
                if (st.Obj(ns, "k_" + tail) == null && st.Obj(ns, "c_" + tail) == null && st.Obj(ns, "m_" + tail) == null)
                    return Stamp(t);
            }
        }

        public string SPBCalculateObjectId(string szISPB, string szDomain, KEYNAME dwKeyType)
        {
            return String.Format("{0}_{1}_{2}_{3}", dwKeyType == KEYNAME.SPB_GENERATE_KEY_NAME ? "k" : "c", szISPB, szDomain ?? "", Stamp(DateTime.Now));
        }

        // ---- crypto helpers ----

        private static RsaPrivateCrtKeyParameters PrivKey(ObjRec key)
        {
            return (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(key.Data);
        }

        private static BcCert Cert(byte[] der)
        {
            BcCert c = new X509CertificateParser().ReadCertificate(der);
            if (c == null) throw new IOException("certificado inválido");
            return c;
        }

        private static int CaCode(BcCert c)
        {
            string issuer = c.IssuerDN.ToString();
            for (int i = 0; i < CaNames.Length; i++)
                if (issuer.Contains(CaNames[i])) return i + 1;
            return 0;
        }

        private static string Serial(BcCert c) { return c.SerialNumber.ToString(16).ToUpperInvariant(); }

        private static bool SameSerial(string a, string b)
        {
            return String.Equals((a ?? "").TrimStart('0'), (b ?? "").TrimStart('0'), StringComparison.OrdinalIgnoreCase);
        }

        private static string Ispb(BcCert c)
        {
            var cn = c.SubjectDN.GetValueList(X509Name.CN);
            return cn.Count == 0 ? "" : cn[0].ToString().Split('.')[0];
        }

        private ObjRec StoreKey(State st, string ns, string name, AsymmetricKeyParameter priv, bool exportable)
        {
            ObjRec k = Add(st, ns, name, ObjRec.KEY);
            // This stub keeps the private key as PKCS#8 DER in its saved state, while the HSM
            // holds its keys inside the device.
            k.Data = PrivateKeyInfoFactory.CreatePrivateKeyInfo(priv).GetDerEncoded();
            k.Bits = ((RsaKeyParameters)priv).Modulus.BitLength;
            k.Exportable = exportable;
            return k;
        }

        /// <summary>Stores the certificate as c_..., and its map m_... to the key of that namespace with the same public key.</summary>
        private void StoreCert(State st, string ns, string domain, string stamp, byte[] der, bool isCIP, string keyId)
        {
            BcCert c = Cert(der);
            string tail = String.Format("{0}_{1}_{2}", Ispb(c), domain ?? "", stamp);
            ObjRec file = Add(st, ns, "c_" + tail, ObjRec.FILE);
            file.Data = c.GetEncoded();
            if (keyId == null)
            {
                var pub = (RsaKeyParameters)c.GetPublicKey();
                ObjRec key = st.Objects.FirstOrDefault(o => o.Ns == ns && o.Kind == ObjRec.KEY && PrivKey(o).Modulus.Equals(pub.Modulus));
                keyId = key == null ? "" : key.Id;
            }
            ObjRec map = Add(st, ns, "m_" + tail, ObjRec.MAP);
            map.MapKey = keyId;
            map.MapCert = file.Id;
            map.Attr = isCIP ? 1 : 0;
        }

        // ---- objects ----

        /// <summary>Full ids of the caller's objects and of those of users that trust it with read.</summary>
        public string[] ListObjects()
        {
            return Run("ListObjects", (st, me) => st.Objects
                .Where(o => String.Equals(o.Ns, me.Name, StringComparison.OrdinalIgnoreCase) || ((st.User(o.Ns)?.GrantTo(me.Name) ?? 0) & T_READ) != 0)
                .Select(o => o.Id).ToArray());
        }

        public int GetKeyAlgId(string szKeyId)
        {
            return Run("GetKeyAlgId", (st, me) =>
            {
                ObjRec o = Find(st, szKeyId, T_READ);
                if (o.Kind == ObjRec.MAP) return (int)DKeyType.DK_MAP;
                if (o.Kind == ObjRec.FILE) return FILE_ALG;
                return (int)(o.Bits == 2048 ? DKeyType.DK_RSA_2048 : DKeyType.DK_RSA);
            });
        }

        public void GetMapInfo(string szMapId, ref string szKeyId, ref int dwKeyType, ref string szCertId, ref int dwAttr)
        {
            ObjRec m = Run("GetMapInfo", (st, me) => Find(st, szMapId, T_READ, ObjRec.MAP));
            szKeyId = m.MapKey ?? "";
            dwKeyType = String.IsNullOrEmpty(m.MapKey) ? 0 : (int)DKeyType.DK_RSA_2048;
            szCertId = m.MapCert ?? "";
            dwAttr = m.Attr;
        }

        /// <summary>True when any object has that id.</summary>
        public bool IsKeyExist(string szKeyId)
        {
            return Run("IsKeyExist", (st, me) =>
            {
                string[] p = Split(st, szKeyId, T_READ | T_DELETE);
                return st.Obj(p[0], p[1]) != null;
            });
        }

        public bool IsExportable(string szKeyId)
        {
            return Run("IsExportable", (st, me) => Find(st, szKeyId, T_READ).Exportable);
        }

        public byte[] ReadFile(string szFileId)
        {
            return Run("ReadFile", (st, me) => Find(st, szFileId, T_READ, ObjRec.FILE).Data);
        }

        public void RemoveObject(string szObjId)
        {
            Run("RemoveObject", (st, me) =>
            {
                ObjRec o = Find(st, szObjId, T_DELETE);
                st.Objects.Remove(o);
                st.AddLog(me.Name, "Remove " + o.Id);
            });
        }

        /// <summary>Makes the RSA-2048 key k_ISPB_domain_stamp and gives back its full id.</summary>
        public string SPBGenerateKey(string szISPB, string szDomain, bool bExportable)
        {
            return Run("SPBGenerateKey", (st, me) =>
            {
                var gen = new RsaKeyPairGenerator();
                gen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
                var pair = gen.GenerateKeyPair();
                string name = String.Format("k_{0}_{1}_{2}", szISPB, szDomain ?? "", FreeStamp(st, me.Name, szISPB, szDomain));
                return StoreKey(st, me.Name, name, pair.Private, bExportable).Id;
            });
        }

        /// <summary>PKCS#10 (DER) for the key, subject in X.500 string form ("CN=..., O=..., C=BR").</summary>
        public byte[] SPBGenerateCSR(string szPrivateKeyId, string szSubject)
        {
            return Run("SPBGenerateCSR", (st, me) =>
            {
                ObjRec k = Find(st, szPrivateKeyId, T_READ, ObjRec.KEY);
                var priv = PrivKey(k);
                var pub = new RsaKeyParameters(false, priv.Modulus, priv.PublicExponent);
                X509Name subject = X509Name.GetInstance(Asn1Object.FromByteArray(new X500DistinguishedName(szSubject).RawData));
                return new Pkcs10CertificationRequest("SHA256WITHRSA", subject, pub, null, priv).GetDerEncoded();
            });
        }

        public void SPBImportCertificate(string szNamespace, string szDomain, byte[] bCertificate, bool bIsCIP)
        {
            Run("SPBImportCertificate", (st, me) =>
            {
                string ns = Split(st, (String.IsNullOrEmpty(szNamespace) ? me.Name : szNamespace) + "/x", T_CREATE)[0];
                StoreCert(st, ns, szDomain, FreeStamp(st, ns, Ispb(Cert(bCertificate)), szDomain), bCertificate, bIsCIP, null);
            });
        }

        /// <summary>Maps ISPB_domain to the key and certificate of the imported certificate with that CA and serial.</summary>
        public void SPBActivateCertificate(string szNamespace, string szDomain, string szCA, string szSN, bool bIsCIP)
        {
            Run("SPBActivateCertificate", (st, me) =>
            {
                string ns = Split(st, (String.IsNullOrEmpty(szNamespace) ? me.Name : szNamespace) + "/x", T_CREATE)[0];
                string domain = szDomain ?? "";
                int ca = int.Parse(szCA);
                ObjRec m = st.Objects.FirstOrDefault(o => o.Ns == ns && o.Kind == ObjRec.MAP && o.Name.StartsWith("m_") && o.Name.Length >= 26
                    && String.Equals(o.Name.Substring(11, o.Name.Length - 26), domain, StringComparison.OrdinalIgnoreCase)
                    && MatchCert(st, o, ca, szSN));
                if (m == null) throw Fail(5004, String.Format("Certificado não encontrado: {0}@{1}", szCA, szSN));
                string active = m.Name.Substring(2, 8) + (domain != "" ? "_" + domain : "");
                st.Objects.RemoveAll(o => o.Ns == ns && String.Equals(o.Name, active, StringComparison.OrdinalIgnoreCase));
                ObjRec a = Add(st, ns, active, ObjRec.MAP);
                a.MapKey = m.MapKey;
                a.MapCert = m.MapCert;
                a.Attr = bIsCIP ? 1 : 0;
            });
        }

        private static bool MatchCert(State st, ObjRec map, int ca, string sn)
        {
            int i = (map.MapCert ?? "").IndexOf('/');
            ObjRec f = i < 0 ? null : st.Obj(map.MapCert.Substring(0, i), map.MapCert.Substring(i + 1));
            if (f == null) return false;
            BcCert c = Cert(f.Data);
            return CaCode(c) == ca && SameSerial(Serial(c), sn);
        }

        /// <summary>
        /// The map of a certificate id: "[ns/]ISPB[@domain]" (the active one) or "[ns/]0CA@serial".
        /// </summary>
        private ObjRec CertMap(State st, string id)
        {
            string[] p = Split(st, id, T_READ);
            string[] part = p[1].Split(new[] { '@' }, 2);
            ObjRec m;
            if (part.Length == 2 && part[0].Length != 8 && part[0].StartsWith("0"))
                m = st.Objects.FirstOrDefault(o => o.Ns == p[0] && o.Kind == ObjRec.MAP && MatchCert(st, o, int.Parse(part[0]), part[1]));
            else
            {
                string name = part.Length == 2 && part[1] != "" ? part[0] + "_" + part[1] : part[0];
                m = st.Objects.FirstOrDefault(o => o.Ns == p[0] && o.Kind == ObjRec.MAP && String.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
            }
            if (m == null) throw Fail(5004, "Certificado não encontrado: " + id);
            return m;
        }

        public string SPBMapInfoCert(string szIdCert)
        {
            return Run("SPBMapInfoCert", (st, me) => CertMap(st, szIdCert).MapKey);
        }

        // ---- key transport ----

        public byte[] PKCS8ExportKey(string szKeyId, string szSecret)
        {
            return Run("PKCS8ExportKey", (st, me) =>
            {
                ObjRec k = Find(st, szKeyId, T_READ, ObjRec.KEY);
                if (!k.Exportable) throw Fail(5009, "Chave não exportável: " + szKeyId);
                st.AddLog(me.Name, "Export " + k.Id);
                return PrivateKeyFactory.EncryptKey("PBEwithSHA-1and3-keyTripleDES-CBC", (szSecret ?? "").ToCharArray(),
                    SecureRandom.GetNextBytes(new SecureRandom(), 16), 2048, PrivKey(k));
            });
        }

        public void PKCS8ImportKey(string szKeyId, string szSecret, int dwKeyAlg, int dwAttrib, byte[] bKeyEnvelope)
        {
            Run("PKCS8ImportKey", (st, me) =>
            {
                string[] p = Split(st, szKeyId, T_CREATE);
                AsymmetricKeyParameter priv;
                try { priv = PrivateKeyFactory.DecryptKey((szSecret ?? "").ToCharArray(), bKeyEnvelope); }
                catch (Exception) { throw Fail(5010, "Senha incorreta ou envelope PKCS#8 inválido"); }
                StoreKey(st, p[0], p[1], priv, (dwAttrib & EXPORTABLE_KEY) != 0);
            });
        }

        public byte[] ExportPKCS12(string szKeyId, string szCertId, string szSecret)
        {
            return Run("ExportPKCS12", (st, me) =>
            {
                ObjRec k = Find(st, szKeyId, T_READ, ObjRec.KEY);
                if (!k.Exportable) throw Fail(5009, "Chave não exportável: " + szKeyId);
                BcCert c = Cert(Find(st, szCertId, T_READ, ObjRec.FILE).Data);
                Pkcs12Store store = new Pkcs12StoreBuilder().Build();
                store.SetKeyEntry("key", new AsymmetricKeyEntry(PrivKey(k)), new[] { new X509CertificateEntry(c) });
                using (var ms = new MemoryStream())
                {
                    store.Save(ms, (szSecret ?? "").ToCharArray(), new SecureRandom());
                    st.AddLog(me.Name, "Export " + k.Id);
                    return ms.ToArray();
                }
            });
        }

        /// <summary>Imports key and certificate of a PFX file as k_, c_ and m_ objects of one stamp.</summary>
        public void SPBImportPKCS12(string szPkcs12File, string szPassword, string szNamespace, string szDomain, int dwKeyAttr)
        {
            Run("SPBImportPKCS12", (st, me) =>
            {
                string ns = Split(st, (String.IsNullOrEmpty(szNamespace) ? me.Name : szNamespace) + "/x", T_CREATE)[0];
                Pkcs12Store store = new Pkcs12StoreBuilder().Build();
                try
                {
                    using (var fs = File.OpenRead(szPkcs12File))
                        store.Load(fs, (szPassword ?? "").ToCharArray());
                }
                catch (IOException e) { throw Fail(5010, "Senha incorreta ou PKCS#12 inválido: " + e.Message); }
                string alias = store.Aliases.Cast<string>().FirstOrDefault(a => store.IsKeyEntry(a));
                if (alias == null) throw Fail(5010, "PKCS#12 sem chave privada");
                BcCert c = store.GetCertificate(alias).Certificate;
                string ispb = Ispb(c);
                string stamp = FreeStamp(st, ns, ispb, szDomain);
                ObjRec k = StoreKey(st, ns, String.Format("k_{0}_{1}_{2}", ispb, szDomain ?? "", stamp), store.GetKey(alias).Key, (dwKeyAttr & EXPORTABLE_KEY) != 0);
                StoreCert(st, ns, szDomain, stamp, c.GetEncoded(), false, k.Id);
            });
        }

        // ---- SPB messages ----

        private static void PutSerial(byte[] h, int at, BcCert c)
        {
            System.Text.Encoding.ASCII.GetBytes(Serial(c).PadLeft(32, '0')).CopyTo(h, at);
        }

        private static IBufferedCipher Symmetric(int version, byte[] key, bool encrypt)
        {
            IBufferedCipher cipher = CipherUtilities.GetCipher(version == 3 ? "AES/CBC/PKCS7Padding" : "DESede/CBC/PKCS7Padding");
            cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), new byte[version == 3 ? 16 : 8]));
            return cipher;
        }

        /// <summary>
        /// 588-byte header (version 2, or 3 with flag 0x2) then the message under a random 3DES (v2) or
        /// AES-256 (v3) key that is RSA-encrypted for the destination; the origin signs the plain message.
        /// </summary>
        public byte[] SPBEncode(string szSrcISPB, string szDstISPB, byte[] pbMsgIn, byte bSpecialTreatment, byte bErrorCode, uint dwFlags)
        {
            return Run("SPBEncode", (st, me) =>
            {
                ObjRec src = CertMap(st, szSrcISPB), dst = CertMap(st, szDstISPB);
                if (String.IsNullOrEmpty(src.MapKey)) throw Fail(5004, "Chave privada da origem não encontrada");
                ObjRec srcKey = Find(st, src.MapKey, T_READ, ObjRec.KEY);
                BcCert srcCert = Cert(Find(st, src.MapCert, T_READ, ObjRec.FILE).Data);
                BcCert dstCert = Cert(Find(st, dst.MapCert, T_READ, ObjRec.FILE).Data);
                int version = (dwFlags & 0x2) != 0 ? 3 : 2;

                byte[] h = new byte[HEADER];
                h[0] = HEADER >> 8; h[1] = HEADER & 0xFF;
                h[2] = (byte)version; h[3] = bErrorCode; h[4] = bSpecialTreatment;
                h[6] = 2; h[7] = (byte)(version == 3 ? 2 : 1); h[8] = 2; h[9] = 3;
                h[10] = (byte)CaCode(dstCert); PutSerial(h, 11, dstCert);
                h[43] = (byte)CaCode(srcCert); PutSerial(h, 44, srcCert);

                byte[] sym = SecureRandom.GetNextBytes(new SecureRandom(), version == 3 ? 32 : 24);
                var rsa = new Pkcs1Encoding(new RsaEngine());
                rsa.Init(true, new ParametersWithRandom(dstCert.GetPublicKey(), new SecureRandom()));
                rsa.ProcessBlock(sym, 0, sym.Length).CopyTo(h, 76);
                ISigner signer = SignerUtilities.GetSigner("SHA-256withRSA");
                signer.Init(true, PrivKey(srcKey));
                signer.BlockUpdate(pbMsgIn, 0, pbMsgIn.Length);
                signer.GenerateSignature().CopyTo(h, 332);

                byte[] body = Symmetric(version, sym, true).DoFinal(pbMsgIn);
                return h.Concat(body).ToArray();
            });
        }

        public byte[] SPBDecode(string szSrcISPB, string szDstISPB, byte[] pbMsgIn, bool bAcceptExpiredCert, bool bAutoUpdateCert)
        {
            return Run("SPBDecode", (st, me) =>
            {
                ObjRec src = CertMap(st, szSrcISPB), dst = CertMap(st, szDstISPB);
                if (String.IsNullOrEmpty(dst.MapKey)) throw Fail(5004, "Chave privada do destino não encontrada");
                ObjRec dstKey = Find(st, dst.MapKey, T_READ, ObjRec.KEY);
                BcCert srcCert = Cert(Find(st, src.MapCert, T_READ, ObjRec.FILE).Data);
                BcCert dstCert = Cert(Find(st, dst.MapCert, T_READ, ObjRec.FILE).Data);
                byte[] h = pbMsgIn ?? new byte[0];
                if (h.Length <= HEADER || h[0] != HEADER >> 8 || h[1] != (HEADER & 0xFF) || (h[2] != 2 && h[2] != 3)
                    || h[6] != 2 || h[7] != (h[2] == 3 ? 2 : 1) || h[8] != 2 || h[9] != 3)
                    throw Fail(5012, "Cabeçalho de segurança inválido");
                byte[] ids = new byte[HEADER];
                ids[10] = (byte)CaCode(dstCert); PutSerial(ids, 11, dstCert);
                ids[43] = (byte)CaCode(srcCert); PutSerial(ids, 44, srcCert);
                for (int i = 10; i < 76; i++)
                    if (ids[i] != h[i]) throw Fail(5012, "Certificados do cabeçalho não conferem");
                if (!bAcceptExpiredCert && (!srcCert.IsValidNow || !dstCert.IsValidNow))
                    throw Fail(5011, "Certificado fora da validade");

                byte[] plain;
                try
                {
                    var rsa = new Pkcs1Encoding(new RsaEngine());
                    rsa.Init(false, PrivKey(dstKey));
                    byte[] sym = rsa.ProcessBlock(h, 76, 256);
                    plain = Symmetric(h[2], sym, false).DoFinal(h, HEADER, h.Length - HEADER);
                }
                catch (Exception) { throw Fail(5012, "Mensagem danificada: não decifra"); }
                ISigner signer = SignerUtilities.GetSigner("SHA-256withRSA");
                signer.Init(false, srcCert.GetPublicKey());
                signer.BlockUpdate(plain, 0, plain.Length);
                byte[] sig = new byte[256];
                Array.Copy(h, 332, sig, 0, 256);
                if (!signer.VerifySignature(sig)) throw Fail(5012, "Assinatura da origem não confere");
                return plain;
            });
        }
    }
}
