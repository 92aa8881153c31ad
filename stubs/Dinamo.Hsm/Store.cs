// Stand-in for the HSM and its client library: the device's state (users, objects, IP filter, log),
// kept as state.xml in the folder named by DINAMO_STANDIN_DIR, read again at every call and written
// after every change, so a later run sees what an earlier one made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Dinamo.Hsm
{
    [DataContract(Namespace = "")]
    internal class State
    {
        [DataMember] public List<UserRec> Users = new List<UserRec>();
        [DataMember] public List<ObjRec> Objects = new List<ObjRec>();
        [DataMember] public List<IpRule> IpFilter = new List<IpRule>();
        [DataMember] public bool IpFilterOn;
        [DataMember] public List<string> Log = new List<string>();
        [DataMember] public int LogSeq;
        public bool Dirty;

        public UserRec User(string name)
        {
            return Users.Find(u => String.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public ObjRec Obj(string ns, string name)
        {
            return Objects.Find(o => String.Equals(o.Ns, ns, StringComparison.OrdinalIgnoreCase) && o.Name == name);
        }

        public void AddLog(string user, string text)
        {
            Log.Add(String.Format("1{0:yyMMddHHmmss}{1:X4}|{2} {3}", DateTime.Now, ++LogSeq, user, text));
            Dirty = true;
        }
    }

    [DataContract(Namespace = "")]
    internal class UserRec
    {
        [DataMember] public string Name;
        [DataMember] public string PassHash;
        [DataMember] public int Acl;
        [DataMember] public bool Blocked;
        [DataMember] public List<Grant> Grants = new List<Grant>();
        [DataMember] public TokenRec Token;

        public static string Hash(string user, string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(user.ToLowerInvariant() + ":" + password)));
        }

        /// <summary>Trust bits this user grants to <paramref name="other"/> over its namespace.</summary>
        public int GrantTo(string other)
        {
            Grant g = Grants.Find(x => String.Equals(x.User, other, StringComparison.OrdinalIgnoreCase));
            return g == null ? 0 : g.Acl;
        }
    }

    [DataContract(Namespace = "")]
    internal class Grant
    {
        [DataMember] public string User;
        [DataMember] public int Acl;
    }

    /// <summary>OATH token: HOTP (RFC 4226) with its counter, or TOTP (RFC 6238) with T0, step and drift.</summary>
    [DataContract(Namespace = "")]
    internal class TokenRec
    {
        [DataMember] public byte[] Seed;
        [DataMember] public bool IsTime;
        [DataMember] public long Counter;
        [DataMember] public ulong T0;
        [DataMember] public int Step;
        [DataMember] public long Drift;

        public static string Code(byte[] seed, long counter)
        {
            byte[] c = BitConverter.GetBytes(counter);
            if (BitConverter.IsLittleEndian) Array.Reverse(c);
            byte[] h;
            using (var hmac = new HMACSHA1(seed)) h = hmac.ComputeHash(c);
            int o = h[19] & 0xF;
            int bin = ((h[o] & 0x7F) << 24) | (h[o + 1] << 16) | (h[o + 2] << 8) | h[o + 3];
            return (bin % 1000000).ToString("D6");
        }

        private long TimeStep()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return (now - (long)T0) / (Step > 0 ? Step : 30) + Drift;
        }

        /// <summary>Checks a code: HOTP in a look-ahead window of 10 (the counter moves past it), TOTP within one step.</summary>
        public bool Check(string code)
        {
            if (String.IsNullOrEmpty(code)) return false;
            code = code.Trim();
            if (IsTime)
            {
                long t = TimeStep();
                for (long i = t - 1; i <= t + 1; i++)
                    if (Code(Seed, i) == code) return true;
                return false;
            }
            for (long i = Counter; i < Counter + 10; i++)
            {
                if (Code(Seed, i) == code)
                {
                    Counter = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Finds two consecutive codes in a wide window and moves the counter or drift after them.</summary>
        public bool Resync(string otp1, string otp2)
        {
            long start = IsTime ? TimeStep() - 100 : Counter;
            long end = IsTime ? TimeStep() + 100 : Counter + 1000;
            for (long i = start; i <= end; i++)
            {
                if (Code(Seed, i) == otp1 && Code(Seed, i + 1) == otp2)
                {
                    if (IsTime) Drift += i + 1 - TimeStep();
                    else Counter = i + 2;
                    return true;
                }
            }
            return false;
        }
    }

    [DataContract(Namespace = "")]
    internal class ObjRec
    {
        public const int KEY = 1, FILE = 2, MAP = 3;
        [DataMember] public string Ns;
        [DataMember] public string Name;
        [DataMember] public int Kind;
        /// <summary>Key: PKCS#8 DER; file: its bytes.</summary>
        [DataMember] public byte[] Data;
        [DataMember] public int Bits;
        [DataMember] public bool Exportable;
        [DataMember] public string MapKey;
        [DataMember] public string MapCert;
        [DataMember] public int Attr;

        public string Id { get { return Ns + "/" + Name; } }
    }

    [DataContract(Namespace = "")]
    internal class IpRule
    {
        [DataMember] public string User;
        [DataMember] public string Ip;
    }

    internal static class Store
    {
        public static string Folder()
        {
            string dir = Environment.GetEnvironmentVariable("DINAMO_STANDIN_DIR");
            if (String.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DinamoStandIn");
            return dir;
        }

        private static DataContractSerializer Serializer()
        {
            return new DataContractSerializer(typeof(State));
        }

        public static State Load(string dir)
        {
            string file = Path.Combine(dir, "state.xml");
            if (!File.Exists(file)) return new State();
            using (var fs = File.OpenRead(file))
                return (State)Serializer().ReadObject(fs);
        }

        public static void Save(string dir, State st)
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "state.xml");
            using (var ms = new MemoryStream())
            {
                Serializer().WriteObject(ms, st);
                File.WriteAllBytes(file + ".tmp", ms.ToArray());
            }
            if (File.Exists(file)) File.Delete(file);
            File.Move(file + ".tmp", file);
            st.Dirty = false;
        }
    }
}
