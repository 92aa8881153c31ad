// Stand-in for the HSM and its client library: the client object, its connection, users, trust,
// OATH tokens, IP filter and log. Objects and SPB messages are in DinamoClient.Objects.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Dinamo.Hsm
{
    public partial class DinamoClient
    {
        public enum DKeyType { DK_RSA = 4, DK_RSA_2048 = 5, DK_MAP = 12 }
        public enum UserTrustClass : byte { UNSCOPED_TRUST = 1, TRUST_LIST = 2 }
        public enum KEYNAME { SPB_GENERATE_KEY_NAME = 1, SPB_GENERATE_CER_NAME = 2 }

        public struct UserTrustInfo
        {
            public string szUserId;
            public int dwACL;
        }

        /// <summary>Key attribute of PKCS8ImportKey and SPBImportPKCS12: the key may be exported later.</summary>
        public const int EXPORTABLE_KEY = 1;

        private const int ACL_OPERATOR = 128, ACL_USERS = 16, ACL_LOG = 32, ACL_LIST_USERS = 64, ACL_TOKEN = 0x20000000;
        private const int T_DELETE = 1, T_READ = 2, T_CREATE = 4, T_UPDATE = 8;
        private const int FILE_ALG = 13;

        private string dir;
        private string user;
        private string fn;

        public void Connect(string szIp, string szUser, string szPassword)
        {
            Connect(szIp, szUser, szPassword, null);
        }

        public void Connect(string szIp, string szUser, string szPassword, string szPin)
        {
            fn = "Connect";
            user = null;
            // The address szIp only reaches the log: this stub loads and saves a local store
            // instead of opening a connection to the HSM at that address, as the real client does.
            dir = Store.Folder();
            State st = Store.Load(dir);
            UserRec u = st.User(szUser);
            if (u == null && st.Users.Count == 0 && !String.IsNullOrEmpty(szUser))
            {
                // An empty store takes its first user as operator.
                u = new UserRec { Name = szUser, PassHash = UserRec.Hash(szUser, szPassword), Acl = ACL_OPERATOR };
                st.Users.Add(u);
                st.AddLog(szUser, "CreateUser operador inicial");
            }
            int code = 0;
            string msg = null;
            if (u == null || u.PassHash != UserRec.Hash(u.Name, szPassword)) { code = 1001; msg = "Usuário ou senha inválidos"; }
            else if (u.Blocked) { code = 1002; msg = "Usuário bloqueado"; }
            else if (u.Token != null && !u.Token.Check(szPin)) { code = 1003; msg = "Código OTP inválido"; }
            st.AddLog(szUser, code == 0 ? "Connect " + szIp : "Connect falhou: " + msg);
            Store.Save(dir, st);
            if (code != 0) throw new DinamoException(code, fn, msg);
            user = u.Name;
        }

        public void Disconnect()
        {
            user = null;
        }

        // ---- plumbing: every call reloads the state, checks the session and saves what changed ----

        private T Run<T>(string function, Func<State, UserRec, T> body)
        {
            fn = function;
            if (user == null) throw new DinamoException(-1, fn, "Não conectado ao HSM");
            State st = Store.Load(dir);
            UserRec me = st.User(user);
            if (me == null || me.Blocked) throw new DinamoException(-1, fn, "Sessão encerrada pelo HSM");
            T result;
            try
            {
                result = body(st, me);
            }
            catch (DinamoException) { throw; }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                throw new DinamoException(5010, fn, "Dados inválidos: " + e.Message);
            }
            if (st.Dirty) Store.Save(dir, st);
            return result;
        }

        private void Run(string function, Action<State, UserRec> body)
        {
            Run<int>(function, (st, me) => { body(st, me); return 0; });
        }

        private Exception Fail(int code, string message)
        {
            return new DinamoException(code, fn, message);
        }

        private static bool IsOp(UserRec me) { return (me.Acl & ACL_OPERATOR) != 0; }

        private void NeedAcl(UserRec me, int bit)
        {
            if (!IsOp(me) && (me.Acl & bit) == 0) throw Fail(5005, "Acesso negado");
        }

        private UserRec GetUser(State st, string name)
        {
            UserRec u = st.User(name);
            if (u == null) throw Fail(5007, "Usuário não encontrado: " + name);
            return u;
        }

        // ---- users ----

        public string[] ListUsers()
        {
            return Run("ListUsers", (st, me) =>
            {
                NeedAcl(me, ACL_LIST_USERS);
                return st.Users.Select(u => u.Name).ToArray();
            });
        }

        public void CreateUser(string szUserId, string szPassword)
        {
            Run("CreateUser", (st, me) =>
            {
                NeedAcl(me, ACL_USERS);
                if (String.IsNullOrEmpty(szUserId) || szUserId.Contains("/")) throw Fail(5013, "Nome de usuário inválido");
                if (st.User(szUserId) != null) throw Fail(5008, "Usuário já existe: " + szUserId);
                st.Users.Add(new UserRec { Name = szUserId, PassHash = UserRec.Hash(szUserId, szPassword) });
                st.AddLog(me.Name, "CreateUser " + szUserId);
            });
        }

        /// <summary>Removes the user with its namespace's objects and the trust it had or gave.</summary>
        public void RemoveUser(string szUserId)
        {
            Run("RemoveUser", (st, me) =>
            {
                NeedAcl(me, ACL_USERS);
                UserRec u = GetUser(st, szUserId);
                st.Users.Remove(u);
                st.Objects.RemoveAll(o => String.Equals(o.Ns, u.Name, StringComparison.OrdinalIgnoreCase));
                foreach (UserRec x in st.Users) x.Grants.RemoveAll(g => String.Equals(g.User, u.Name, StringComparison.OrdinalIgnoreCase));
                st.AddLog(me.Name, "RemoveUser " + u.Name);
            });
        }

        public void ChangeUserPassword(string szPassword)
        {
            Run("ChangeUserPassword", (st, me) =>
            {
                me.PassHash = UserRec.Hash(me.Name, szPassword);
                st.AddLog(me.Name, "ChangeUserPassword");
            });
        }

        public bool IsUserBlocked(string szUserId)
        {
            return Run("IsUserBlocked", (st, me) => GetUser(st, szUserId).Blocked);
        }

        public void BlockUser(string szUserId, bool bBlock)
        {
            Run("BlockUser", (st, me) =>
            {
                NeedAcl(me, ACL_USERS);
                GetUser(st, szUserId).Blocked = bBlock;
                st.AddLog(me.Name, (bBlock ? "BlockUser " : "UnblockUser ") + szUserId);
            });
        }

        /// <summary>The user's own rights; bit 29 is set while it has a token.</summary>
        public int GetUserAuthMask(string szUserId)
        {
            return Run("GetUserAuthMask", (st, me) =>
            {
                UserRec u = GetUser(st, szUserId);
                return u.Acl | (u.Token != null ? ACL_TOKEN : 0);
            });
        }

        /// <summary>
        /// An operator giving bits above 0xF (or 0 to a user it grants nothing) sets that user's own rights;
        /// otherwise the low four bits are the trust the caller grants over its namespace (0 removes it).
        /// </summary>
        public void SetUserAuthMask(string szUserId, int dwAuthMask)
        {
            Run("SetUserAuthMask", (st, me) =>
            {
                UserRec u = GetUser(st, szUserId);
                if (IsOp(me) && ((dwAuthMask & ~0xF) != 0 || (dwAuthMask == 0 && me.GrantTo(u.Name) == 0)))
                {
                    u.Acl = dwAuthMask & ~0xF & ~ACL_TOKEN;
                    st.AddLog(me.Name, String.Format("SetUserAuthMask {0} {1:X}", u.Name, u.Acl));
                    return;
                }
                me.Grants.RemoveAll(g => String.Equals(g.User, u.Name, StringComparison.OrdinalIgnoreCase));
                if ((dwAuthMask & 0xF) != 0) me.Grants.Add(new Grant { User = u.Name, Acl = dwAuthMask & 0xF });
                st.AddLog(me.Name, String.Format("Trust {0} {1:X}", u.Name, dwAuthMask & 0xF));
            });
        }

        public UserTrustInfo[] ListUserTrusts(string szUserId, byte bTrustClass)
        {
            return Run("ListUserTrusts", (st, me) =>
            {
                UserRec u = GetUser(st, szUserId);
                if (bTrustClass == (byte)UserTrustClass.TRUST_LIST)
                    return u.Grants.Select(g => new UserTrustInfo { szUserId = g.User, dwACL = g.Acl }).ToArray();
                return st.Users.Where(x => x.GrantTo(u.Name) != 0)
                    .Select(x => new UserTrustInfo { szUserId = x.Name, dwACL = x.GrantTo(u.Name) }).ToArray();
            });
        }

        // ---- OATH tokens ----

        private UserRec TokenUser(State st, UserRec me, string szUserId)
        {
            UserRec u = GetUser(st, szUserId);
            if (u != me) NeedAcl(me, ACL_USERS);
            return u;
        }

        public void AssignEventToken(string szUserId, byte[] bSeed)
        {
            Run("AssignEventToken", (st, me) =>
            {
                TokenUser(st, me, szUserId).Token = new TokenRec { Seed = bSeed };
                st.AddLog(me.Name, "AssignEventToken " + szUserId);
            });
        }

        public void AssignTimeToken(string szUserId, byte[] bSeed, ulong qwInitialTime, short iStep)
        {
            Run("AssignTimeToken", (st, me) =>
            {
                TokenUser(st, me, szUserId).Token = new TokenRec { Seed = bSeed, IsTime = true, T0 = qwInitialTime, Step = iStep > 0 ? iStep : 30 };
                st.AddLog(me.Name, "AssignTimeToken " + szUserId);
            });
        }

        public void UnassignToken(string szUserId)
        {
            Run("UnassignToken", (st, me) =>
            {
                TokenUser(st, me, szUserId).Token = null;
                st.AddLog(me.Name, "UnassignToken " + szUserId);
            });
        }

        public void OATHResync(string szUserId, string szOTP1, string szOTP2)
        {
            Run("OATHResync", (st, me) =>
            {
                UserRec u = TokenUser(st, me, szUserId);
                if (u.Token == null) throw Fail(5004, "Usuário sem token: " + szUserId);
                if (!u.Token.Resync(szOTP1, szOTP2)) throw Fail(1003, "Códigos OTP não sincronizam");
                st.AddLog(me.Name, "OATHResync " + szUserId);
            });
        }

        // ---- IP filter and log ----

        public void IPFilterOptList(DinamoApi.IPFilterCallback callback, IntPtr pParam)
        {
            List<IpRule> rules = Run("IPFilterOptList", (st, me) => { NeedAcl(me, ACL_OPERATOR); return st.IpFilter; });
            int size = Marshal.SizeOf(typeof(DinamoApi.IP_FILTER_INFO));
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                foreach (IpRule r in rules)
                {
                    Marshal.StructureToPtr(new DinamoApi.IP_FILTER_INFO { szUser = r.User ?? "", szIp = r.Ip }, p, false);
                    int stop = callback(p, size, pParam, 0);
                    Marshal.DestroyStructure(p, typeof(DinamoApi.IP_FILTER_INFO));
                    if (stop != 0) return;
                }
                callback(IntPtr.Zero, 0, pParam, 1);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        public int IPFilterOperationAdd(string szUser, string szIp)
        {
            return Run("IPFilterOperationAdd", (st, me) =>
            {
                NeedAcl(me, ACL_OPERATOR);
                if (st.IpFilter.Exists(r => r.User == (szUser ?? "") && r.Ip == szIp)) throw Fail(5006, "Regra já existe");
                st.IpFilter.Add(new IpRule { User = szUser ?? "", Ip = szIp });
                st.AddLog(me.Name, String.Format("IPFilterAdd {0}@{1}", szUser, szIp));
                return 0;
            });
        }

        public int IPFilterOperationRemove(string szUser, string szIp)
        {
            return Run("IPFilterOperationRemove", (st, me) =>
            {
                NeedAcl(me, ACL_OPERATOR);
                if (st.IpFilter.RemoveAll(r => r.User == (szUser ?? "") && r.Ip == szIp) == 0) throw Fail(5004, "Regra não encontrada");
                st.AddLog(me.Name, String.Format("IPFilterRemove {0}@{1}", szUser, szIp));
                return 0;
            });
        }

        public int IPFilterSetStatus(bool bStatus)
        {
            return Run("IPFilterSetStatus", (st, me) =>
            {
                NeedAcl(me, ACL_OPERATOR);
                st.IpFilterOn = bStatus;
                st.AddLog(me.Name, "IPFilterSetStatus " + (bStatus ? "on" : "off"));
                return 0;
            });
        }

        /// <summary>1 while the filter is on, 0 while off.</summary>
        public int IPFilterOperationStatus()
        {
            return Run("IPFilterOperationStatus", (st, me) => st.IpFilterOn ? 1 : 0);
        }

        /// <summary>The operation log, one line each: 1YYMMDDhhmmssHEX|text.</summary>
        public byte[] DGetStatLog()
        {
            return Run("DGetStatLog", (st, me) =>
            {
                NeedAcl(me, ACL_LOG);
                StringBuilder sb = new StringBuilder();
                foreach (string line in st.Log) sb.Append(line).Append('\n');
                return Encoding.UTF8.GetBytes(sb.ToString());
            });
        }
    }
}
