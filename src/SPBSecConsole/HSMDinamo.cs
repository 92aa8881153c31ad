/*
 * Wraps one Dinamo HSM client connection in a lazily created singleton and exposes SPB object
 * inventory, user and trust administration, OTP tokens, IP filters, PKCS#8/PKCS#12 import and
 * export, log retrieval and SPB encode/decode. Callers set Ip, call Connect, then call the other
 * methods, which all share the same api instance. Most operations catch DinamoException and pass
 * it to TrataErro, which always throws, and raise OnUpdateTime after they succeed. LoadObjects
 * fills two cached lists, one of map-based SPB objects and one of standalone RSA-2048 keys.
 * CollectionSPB and CollectionKeys load these lists on demand, and ResetObjects discards them.
 */
using Dinamo.Hsm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using static Dinamo.Hsm.DinamoApi;
using static Dinamo.Hsm.DinamoClient;

namespace SPBSecConsole
{
    class HSMDinamo
    {
        /// <summary>
        /// The single shared instance, created on the first read of Instance; the constructor is
        /// private, so Instance is the only way to obtain one.
        /// </summary>
        private static HSMDinamo hsm = null;
        /// <summary>
        /// One client connection shared by every operation; Connect must succeed on it before calls
        /// that reach the HSM.
        /// </summary>
        private DinamoClient api;
        /// <summary>
        /// Address used by Connect, which takes no address parameter; set it through Ip before
        /// calling Connect.
        /// </summary>
        private string ip;
        public static uint FlagV3 = 0x00000002;

        /// <summary>
        /// Null means not loaded, or discarded after a failed load or ResetObjects; writing the
        /// field directly bypasses the lazy load in CollectionSPB.
        /// </summary>
        public List<SPBObject> _collectionSPB;
        public List<RSAKey> _collectionKeys;

        /// <summary>
        /// LoadObjects and DeleteDomain raise these events on the calling thread in order: init,
        /// one update per item carrying a percentage, then complete.
        /// </summary>
        public event InitProgressHandler OnInitProgress;
        public event CompleteProgressHandler OnCompleteProgress;
        public event UpdateProgressHandler OnUpdateProgress;
        /// <summary>
        /// Raised only after a successful Connect, with the address, the user, a dd/MM/yyyy -
        /// HH:mm:ss timestamp and true.
        /// </summary>
        public event StatusUpdateHandler OnUpdateStatus;
        /// <summary>
        /// Raised by UpdateEventTime with the current time, formatted the same way as in the status
        /// event.
        /// </summary>
        public event TimeUpdateHandler OnUpdateTime;

        /// <summary>
        /// A null cache triggers LoadObjects, which refills both lists in one pass; if the load
        /// throws, the exception reaches the caller and the cache stays null, so the next read
        /// tries again.
        /// </summary>
        public List<SPBObject> CollectionSPB
        {
            get
            {
                if (_collectionSPB == null)
                {
                    this.LoadObjects();
                }
                return _collectionSPB;
            }
        }

        /// <summary>
        /// Same lazy load as CollectionSPB; the first read of either property fills both lists.
        /// </summary>
        public List<RSAKey> CollectionKeys
        {
            get
            {
                if (_collectionKeys == null)
                {
                    this.LoadObjects();
                }
                return _collectionKeys;
            }
        }

        public string Ip
        {
            get { return this.ip; }
            set { this.ip = value; }
        }

        /// <summary>
        /// If the client's native library cannot be loaded, the DllNotFoundException becomes a
        /// plain Exception with an installation message, raised on the first read of Instance.
        /// </summary>
        private HSMDinamo()
        {
            try
            {
                if (api != null)
                {
                    api.Disconnect();
                }
                api = new DinamoClient();
            }
            catch (DllNotFoundException)
            {
                throw new Exception("Não foi possível executar.  Problemas na instalação do Client Dinamo.");
            }
        }

        /// <summary>
        /// Creates the instance on the first read; every later read returns the same object and the
        /// same connection.
        /// </summary>
        public static HSMDinamo Instance
        {
            get
            {
                if (hsm == null)
                {
                    hsm = new HSMDinamo();
                }
                return hsm;
            }
        }

        /// <summary>
        /// Password-only login: a null pin makes the three-argument overload call api.Connect
        /// without a pin.
        /// </summary>
        public void Connect(string user, string password)
        {
            this.Connect(user, password, null);
        }

        /// <summary>
        /// Discards both caches so the next read of CollectionSPB or CollectionKeys lists the HSM
        /// objects again.
        /// </summary>
        public void ResetObjects()
        {
            _collectionSPB = null;
            _collectionKeys = null;
        }

        public void Connect(string user, string password, string pin)
        {
            try
            {
                // Both null and empty pins mean no pin; only a non-empty pin is sent.
                if (String.IsNullOrEmpty(pin))
                {
                    api.Connect(ip, user, password);
                }
                else
                {
                    api.Connect(ip, user, password, pin);
                }

                // The status event fires only after the connect succeeds.
                if (OnUpdateStatus != null)
                {
                    OnUpdateStatus(ip, user, String.Format("{0:dd/MM/yyyy - HH:mm:ss}", DateTime.Now), true);
                }
            }
            catch (DinamoException exc)
            {
                // Rethrown directly rather than through TrataErro, so here every error code,
                // including zero or negative ones, becomes SPBSecConsoleException.
                throw new SPBSecConsoleException(exc.ErrorCode, exc.Function, exc.Message);
            }
        }

        public void Disconnect()
        {
            api.Disconnect();
        }

        private void UpdateEventTime()
        {
            if (OnUpdateTime != null)
            {
                OnUpdateTime(String.Format("{0:dd/MM/yyyy - HH:mm:ss}", DateTime.Now));
            }
        }

        /// <summary>
        /// Always throws, so code after a call to it inside a catch block never runs. A positive
        /// code becomes SPBSecConsoleException; zero or a negative code becomes
        /// SPBSecNetworkException, e.g. 5004 gives the console type and -1 the network type.
        /// </summary>
        private void TrataErro(int errorCode, string errorFunction, string erroMessage)
        {
            if (errorCode > 0)
            {
                throw new SPBSecConsoleException(errorCode, errorFunction, erroMessage);
            }
            else
            {
                throw new SPBSecNetworkException(errorCode, errorFunction, erroMessage);
            }
        }

        /// <summary>
        /// Lists all HSM objects once and classifies each name by algorithm id. Map objects become
        /// SPBObjects carrying their key and certificate details, RSA-2048 keys become RSAKeys, and
        /// other types are skipped or logged. Any DinamoException from the HSM calls in the loop
        /// ends the load. Certificate reads are the exception: their failures are recorded on the
        /// object instead.
        /// </summary>
        public void LoadObjects()
        {
            
            // Raises the error before any progress event fires.
            if (api == null)
            {
                throw new InvalidOperationException("HSM não inicializado. O cliente Dinamo não está disponível.");
            }

            if (OnInitProgress != null)
            {
                OnInitProgress();
            }

            SPBObject item;
            try
            {
                string[] objects = api.ListObjects();
                if (objects == null)
                {
                    objects = new string[] { }; // any sub-methods should not fail with a null array call Length => Exception
                }

                // Divisor for the progress percentage; the loop body, and so the division, only
                // runs when at least one object exists.
                int totalObjeto = objects.Length;
                int counter = 0;
                // keyTipo is the algorithm of the listed object itself; keyType is the key type
                // that GetMapInfo reports for a map.
                int keyTipo = 0;
                String szMap = "";
                int keyType = 0;
                String strCipCert = "";
                int attr = 0;
                SPBObject obj = null;
                RSAKey objKey = null;

                // Assigned before the loop; a failure partway sets both back to null, so the next
                // read loads again.
                _collectionKeys = new List<RSAKey>();                
                _collectionSPB = new List<SPBObject>();

                foreach (string _objName in objects)
                {
                    counter++;
                    // GetMapInfo fills these by ref, so they are cleared on each pass to keep one
                    // object's values from carrying into the next.
                    szMap = "";
                    keyType = 0;
                    strCipCert = "";
                    attr = 0;

                    if (OnUpdateProgress != null)
                    {
                        // Progress as a percentage, as DeleteDomain reports it: 3 of 10 gives 30.
                        OnUpdateProgress((100 * counter) / totalObjeto);
                    }

                    keyTipo = api.GetKeyAlgId(_objName);

                    switch (keyTipo)
                    {
                        // Plain RSA objects and algorithm id 13 go into neither list.
                        case (int)DinamoClient.DKeyType.DK_RSA:

                            continue;

                        case 13:

                            continue;

                        case (int)DinamoClient.DKeyType.DK_MAP:

                            // Names must contain a slash followed by k_ (key) or c_ (certificate),
                            // eight uppercase letters or digits, an underscore, a word part, an
                            // underscore and fourteen digits; e.g.
                            // "ns/k_ABCD1234_x_12345678901234" matches the key pattern. Match
                            // searches without anchors, so surrounding text is allowed.
                            string Pattern_SPBKey = @"\w*\/k_[A-Z0-9]{8}_\w*_[0-9]{14}";
                            string Pattern_SPBCert = @"\w*\/c_[A-Z0-9]{8}_\w*_[0-9]{14}";

                            System.Text.RegularExpressions.Regex regexKey = new System.Text.RegularExpressions.Regex(Pattern_SPBKey);
                            System.Text.RegularExpressions.Regex regexCert = new System.Text.RegularExpressions.Regex(Pattern_SPBCert);

                            // Fills the key object name, key type, certificate object name and
                            // attribute of the map by ref.
                            api.GetMapInfo(_objName, ref szMap, ref keyType, ref strCipCert, ref attr);                            

                            // A non-empty name that fails its pattern drops the whole map from the
                            // list. An empty name passes, so a map with only a key or only a
                            // certificate is still listed.
                            if (!String.IsNullOrEmpty(szMap) && !regexKey.Match(szMap).Success) { continue; }
                            if (!String.IsNullOrEmpty(strCipCert) && !regexCert.Match(strCipCert).Success) { continue; }

                            obj = new SPBObject();
                            obj.ObjName = _objName;
                            obj.ObjKeyName = szMap;
                            obj.ObjCertName = strCipCert;
                            obj.KeyType = keyType;

                            // Only DK_RSA_2048 gives a known size; every other map key type is
                            // recorded as 0.
                            obj.KeySize = (obj.KeyType == (int)DinamoClient.DKeyType.DK_RSA_2048) ? 2048 : 0;

                            // With no key name, the existence and exportability checks are skipped
                            // and IsExportable keeps the SPBObject default.
                            if (szMap.Length > 0)
                            {
                                if (api.IsKeyExist(szMap))
                                {
                                    obj.IsExportable = false;
                                    if (szMap.Length > 0)
                                    {
                                        obj.IsExportable = api.IsExportable(szMap);
                                    }
                                }
                                else
                                {
                                    // A missing key does not abort the load: the object is still
                                    // listed, flagged IsError with a fixed message.
                                    obj.IsError = true;
                                    obj.ErrorMessage = string.Format("[Erro] {0} {1} - {2}", "GetKey", 1, "Chave não existe no HSM");
                                }
                            }

                            try
                            {
                                // Runs even when ObjCertName is empty; a DinamoException here
                                // replaces any error message set by the key check.
                                byte[] bCitcert = api.ReadFile(obj.ObjCertName);
                                obj.LoadX509Certificate(bCitcert);                                

                            }
                            //override errors from above just to make it previewable
                            catch (DinamoException exc)
                            {
                                obj.IsError = true;
                                obj.ErrorMessage = string.Format("[Erro] {0} {1} - {2}", exc.Function, exc.ErrorCode, exc.Message);

                            }
                            catch (Exception hce)
                            {
                                // Any non-Dinamo failure is wrapped with the map's key and
                                // certificate names. The wrapped error leaves the loop through the
                                // outer general catch, which clears both caches.
                                throw new Exception("MapName " + szMap + "CertName:" + obj.ObjCertName + " => " + hce.Message);
                            }
                            // Objects flagged IsError are added like any other.
                            _collectionSPB.Add(obj);

                            break;

                        case (int)DinamoClient.DKeyType.DK_RSA_2048:

                            // A standalone RSA-2048 key goes into the key list with a fixed length
                            // of 2048 and the exportable flag the HSM reports.
                            objKey = new RSAKey();
                            objKey.ObjName = _objName;
                            objKey.ObjType = keyTipo;
                            objKey.ObjKeyLen = 2048;
                            objKey.IsExportable = api.IsExportable(_objName);
                            _collectionKeys.Add(objKey);

                            break;

                        default:

                            // Any other type is only written to the console and goes into neither
                            // list.
                            Console.Out.WriteLine("Tipo=>" + _objName + " => " + keyTipo.ToString());
                            break;

                    }
                }
            }
            catch (DinamoException exc)
            {
                // TrataErro always throws, so the pruning and the time update below run only after
                // a complete pass. OnCompleteProgress is raised first so that listeners that saw
                // OnInitProgress also see the end.
                _collectionKeys = null;
                _collectionSPB = null;
                if (OnCompleteProgress != null)
                {
                    OnCompleteProgress();
                }

                TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            catch (Exception)
            {
                // Non-Dinamo failures, including the wrapped certificate errors, clear both caches
                // and rethrow the original exception.
                _collectionKeys = null;
                _collectionSPB = null;
                throw;
            }

            // For each active object, the first inactive object with the same SN and Domain is
            // removed. E.g. an active and an inactive entry for serial 1A in domain D leave only
            // the active one; inactive objects without an active twin stay.
            List<SPBObject> objsToErase = _collectionSPB.FindAll(x => x.IsActive == true);
            item = null;
            foreach (SPBObject data in objsToErase)
            {
                item = _collectionSPB.Find(x => { return !x.IsActive && x.SN == data.SN && x.Domain == data.Domain; });
                if (item != null) { _collectionSPB.Remove(item); }
            }

            if (OnCompleteProgress != null)
            {
                OnCompleteProgress();
            }

            this.UpdateEventTime();
        }

        /// <summary>
        /// Callback handed to IPFilterOptList. pParam must be a GCHandle whose target is an
        /// ICollection&lt;string&gt;, as LoadIPFilter supplies. Calls with bFinal nonzero add
        /// nothing; every other call adds the entry as the bare IP, or as user@ip when a user is
        /// set. Every call returns 0.
        /// </summary>
        public static int IpsCallBack(IntPtr pInData, int dwInDataLen, IntPtr pParam, int bFinal)
        {
            if (bFinal == 0)
            {
                // Copies the entry struct out of native memory; the pointer itself is not kept.
                IP_FILTER_INFO info = (IP_FILTER_INFO)Marshal.PtrToStructure(pInData, typeof(IP_FILTER_INFO));

                GCHandle gch = (GCHandle)pParam;
                ICollection<string> list = gch.Target as ICollection<string>;

                if (String.IsNullOrEmpty(info.szUser))
                {
                    list.Add(info.szIp);
                }
                else
                {
                    list.Add(string.Format("{0}@{1}", info.szUser, info.szIp));
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns an empty collection when the HSM lists no users; only UserName is filled, and
        /// ACL and the blocked state keep the SPBUser defaults.
        /// </summary>
        public ICollection<SPBUser> LoadSPBUsers()
        {
            ICollection<SPBUser> objsUsers = new List<SPBUser>();
            try
            {
                string[] users = api.ListUsers();

                if (users != null)
                {
                    foreach (string _userName in users)
                    {
                        SPBUser user = new SPBUser();
                        user.UserName = _userName;

                        
                        objsUsers.Add(user);
                    }
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return objsUsers;
        }

        /// <summary>
        /// Not wrapped, so a DinamoException reaches the caller untranslated and no time update is
        /// raised.
        /// </summary>
        public bool IsUserBlocked(string szName)
        {
            return api.IsUserBlocked(szName);
        }

        /// <summary>
        /// Any failure throws through TrataErro, so a returned 0 is the mask the HSM reported and
        /// never an error marker.
        /// </summary>
        public int GetUserAuthMask(string userName)
        {
            int mask = 0;
            try
            {
                mask = api.GetUserAuthMask(userName);

            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            return mask;
        }

        /// <summary>
        /// Unlike GetUserAuthMask, this swallows every DinamoException and returns null, so a null
        /// result covers an unknown user and any other HSM error alike.
        /// </summary>
        public SPBUser GetUser(string user)
        {
            SPBUser modelUser = null;
            try
            {
                int mask = api.GetUserAuthMask(user);
                modelUser = new SPBUser();
                modelUser.UserName = user;
                modelUser.ACL = mask;
            }
            catch (DinamoException ) { }
            
            return modelUser;
        }

        /// <summary>
        /// Lists the user's trusts of class UNSCOPED_TRUST, each mapped to an SPBUser holding the
        /// other user's id and the ACL; a null answer gives an empty list.
        /// </summary>
        public List<SPBUser> LoadUserTrusterNamespace(string user)
        {
            List<SPBUser> users = new List<SPBUser>();
            try
            {
                DinamoClient.UserTrustInfo[] usersdata = api.ListUserTrusts(user, (byte)DinamoClient.UserTrustClass.UNSCOPED_TRUST);

                if (usersdata != null)
                {
                    foreach (DinamoClient.UserTrustInfo userdata in usersdata)
                    {
                        SPBUser _item = new SPBUser();
                        _item.UserName = userdata.szUserId;
                        _item.ACL = userdata.dwACL;
                        users.Add(_item);
                    }
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            return users;
        }

        /// <summary>
        /// Same mapping as LoadUserTrusterNamespace, but with trust class TRUST_LIST.
        /// </summary>
        public List<SPBUser> LoadUserTrusteeNamespace(string user)
        {
            List<SPBUser> users = new List<SPBUser>();
            try
            {
                DinamoClient.UserTrustInfo[] usersdata = api.ListUserTrusts(user, (byte)DinamoClient.UserTrustClass.TRUST_LIST);

                if (usersdata != null)
                {
                    foreach (UserTrustInfo userdata in usersdata)
                    {
                        SPBUser _item = new SPBUser();
                        _item.UserName = userdata.szUserId;
                        _item.ACL = userdata.dwACL;
                        users.Add(_item);
                    }
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            return users;
        }

        /// <summary>
        /// A null item sends nothing but still raises the time update.
        /// </summary>
        public void UpdateTrustPermissionsUser(SPBUser item)
        {
            try
            {
                if (item != null)
                {
                    api.SetUserAuthMask(item.UserName, item.ACL);
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        /// <summary>
        /// Sends the item's IsBlocked value, so one call both blocks and unblocks.
        /// </summary>
        public void BlockUser(SPBUser item)
        {
            try
            {
                api.BlockUser(item.UserName, item.IsBlocked);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        /// <summary>
        /// Same HSM call as UpdateTrustPermissionsUser, but without the null check.
        /// </summary>
        public void UpdateUser(SPBUser item)
        {
            try
            {
                api.SetUserAuthMask(item.UserName, item.ACL);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void DeleteUser(SPBUser item)
        {
            try
            {
                api.RemoveUser(item.UserName);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void CreateUser(SPBUser item)
        {
            try
            {
                api.CreateUser(item.UserName, item.Password);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void ChangePassword(string password)
        {
            try
            {
                api.ChangeUserPassword(password);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        /// <summary>
        /// Returns the name of the generated key object; a failure throws through TrataErro, so
        /// null is never returned.
        /// </summary>
        public string SPBGenerateKey(string ISPB, string domain, bool isExportable)
        {
            String keyObjName = null;
            try
            {
                keyObjName = api.SPBGenerateKey(ISPB, domain, isExportable);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return keyObjName;
        }

        public byte[] SPBGenerateCSR(string sPrivateKeyName, string sSubject)
        {
            byte[] csr = null;
            try
            {
                csr = api.SPBGenerateCSR(sPrivateKeyName, sSubject);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return csr;
        }

        /// <summary>
        /// Removes only the key object itself; unlike the SPBObject overload, it raises no time
        /// update.
        /// </summary>
        public void DeleteObject(RSAKey obj, bool isDeleteKey)
        {
            try
            {
                DeleteObjectHSM(obj.ObjName);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
        }

        /// <summary>
        /// Deletion order: the active-certificate object (only when active with both SN and CAId),
        /// then the private key (only when present and isDeleteKey is set), then the certificate,
        /// and finally the map. Objects already absent are skipped by DeleteObjectHSM.
        /// </summary>
        public void DeleteObject(SPBObject obj, bool isDeleteKey)
        {
            try
            {
                if (obj.IsActive && obj.SN != null && obj.CAId != null)
                {
                    DeleteObjectHSM(obj.ObjUniqueName);
                }
                if (obj.IsPrivateKeyPresent && isDeleteKey)
                {
                    DeleteObjectHSM(obj.ObjKeyName);
                }

                DeleteObjectHSM(obj.ObjCertName);
                DeleteObjectHSM(obj.ObjName);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void SPBActivateCertificate(string szNamespace, string szDomain, string szCA, string szSN, bool isCIPCertificate)
        {
            try
            {
                // An empty namespace or domain is sent as null; CA and serial number are sent as
                // given.
                api.SPBActivateCertificate(
                    String.IsNullOrEmpty(szNamespace) ? null : szNamespace,
                    String.IsNullOrEmpty(szDomain) ? null : szDomain, szCA, szSN, isCIPCertificate);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        /// <summary>
        /// Clears the low four ACL bits on the passed item and writes the result, e.g. 0x3F becomes
        /// 0x30. The caller's object stays changed even if the HSM call then fails.
        /// </summary>
        public void DeleteTrustPermissionsUser(SPBUser item)
        {
            try
            {
                if (item != null)
                {
                    item.ACL &= ~0x0F;
                    api.SetUserAuthMask(item.UserName, item.ACL);
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void AssignEventToken(SPBUser user, string seed)
        {
            try
            {
                if (user != null)
                {
                    // The seed string is turned into bytes by Util.StringToByteArray before
                    // assignment; a null user skips the call.
                    byte[] seedBytes = Util.StringToByteArray(seed);
                    api.AssignEventToken(user.UserName, seedBytes);
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        /// <summary>
        /// Time-based variant: also sends the initial time and the step to the HSM.
        /// </summary>
        public void AssignTimeToken(SPBUser user, string seed, ulong iInitialTime, short iStep)
        {
            try
            {
                if (user != null)
                {
                    byte[] seedBytes = Util.StringToByteArray(seed);
                    api.AssignTimeToken(user.UserName, seedBytes, iInitialTime, iStep);
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void UnassignToken(SPBUser user)
        {
            try
            {
                if (user != null)
                {
                    api.UnassignToken(user.UserName);
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        /// <summary>
        /// Sends the two OTP values for the user; a null user skips the call.
        /// </summary>
        public void OATHResync(SPBUser user, string otp1, string otp2)
        {
            try
            {
                if (user != null)
                {
                    api.OATHResync(user.UserName, otp1, otp2);
                }
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public string SPBMapInfoCert(string sIdCert)
        {
            string _strObjName_Key= "";
            try
            {
                _strObjName_Key = api.SPBMapInfoCert(sIdCert);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return _strObjName_Key;
        }

        public void SPBImportCertificate(string strNamespace, string szDomain, SPBObject item, bool isCIPCertificate)
        {
            try
            {
                // SetDomain runs only if the import succeeds, so a failed import leaves the item's
                // domain unchanged.
                api.SPBImportCertificate(strNamespace, szDomain, item.Certificate, isCIPCertificate);
                item.SetDomain(szDomain);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public byte[] SPBEncode(string szSrcISPB, string szDstISPB, byte[] pbMsgIn, byte bSpecialTreatment, uint dwFlags)
        {
            byte[] output = null;
            try
            {
                // The fifth argument is fixed at 0; callers control only the special-treatment
                // byte and the flags.
                output = api.SPBEncode(szSrcISPB, szDstISPB, pbMsgIn, bSpecialTreatment,
                    0, dwFlags);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return output;
        }

        public byte[] SPBDecode(string szSrcISPB, string szDstISPB, byte[] pbMsgIn)
        {
            // Convenience overload: expired certificates are rejected and none are updated
            // automatically.
            return this.SPBDecode(szSrcISPB, szDstISPB, pbMsgIn, false, false);
        }

        public byte[] SPBDecode(string szSrcISPB, string szDstISPB, byte[] pbMsgIn, bool bAcceptExpiredCert, bool bAutoUpdateCert)
        {
            byte[] output = null;
            try
            {
                output = api.SPBDecode(szSrcISPB, szDstISPB, pbMsgIn, bAcceptExpiredCert, bAutoUpdateCert);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return output;
        }

        /// <summary>
        /// Like the other IP filter methods, returns the API's integer result; any failure throws
        /// through TrataErro.
        /// </summary>
        public int IPFilterOperationStatus()
        {
            int bRet = 0;
            try
            {
                bRet = api.IPFilterOperationStatus();
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return bRet;
        }

        public int IPFilterOperationAdd(string szUser, string szIP)
        {
            int bRet = 0;
            try
            {
                bRet = api.IPFilterOperationAdd(szUser, szIP);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return bRet;
        }

        public int IPFilterOperationRemove(string szUser, string szIP)
        {
            int bRet = 0;
            try
            {
                bRet = api.IPFilterOperationRemove(szUser, szIP);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return bRet;
        }

        public int IPFilterSetStatus(bool bStatus)
        {
            int bRet = 0;
            try
            {
                bRet = api.IPFilterSetStatus(bStatus);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return bRet;
        }

        public byte[] PKCS8ExportKey(string szKeyId, string szSecret)
        {
            byte[] key = null;
            try
            {
                key = api.PKCS8ExportKey(szKeyId, szSecret);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return key;
        }

        public byte[] PKCS12ExportKey(string szKeyId, string szCertId, string szSecret)
        {
            byte[] key = null;
            try
            {
                key = api.ExportPKCS12(szKeyId, szCertId, szSecret);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
            return key;
        }

        /// <summary>
        /// Not wrapped: a DinamoException propagates unchanged and no time update is raised.
        /// </summary>
        public string SPBCalculateObjectId(string szISPB, string szDomain, KEYNAME dwKeyType)
        {
            return api.SPBCalculateObjectId(szISPB, szDomain, dwKeyType);
        }

        public void PKCS12ImportFile(String szPkcs12File, String szPkcs12Pwd, String szNamespace, String szDomain, int dwKeyAttr)
        {
            try
            {
                api.SPBImportPKCS12(szPkcs12File, szPkcs12Pwd, szNamespace, szDomain, dwKeyAttr);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public void PKCS8ImportKey(String szKeyId, String szSecret, int dwKeyAlg, int dwAttrib, byte[] bKeyEnvelope)
        {
            try
            {
                api.PKCS8ImportKey(szKeyId, szSecret, dwKeyAlg, dwAttrib, bKeyEnvelope);
            }
            catch (DinamoException exc)
            {
                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            this.UpdateEventTime();
        }

        public ICollection<string> LoadIPFilter()
        {
            List<string> filters = new List<string>();
            // The list is wrapped in a GCHandle and passed as an IntPtr so the static IpsCallBack
            // can reach it. The handle is freed in finally, once IPFilterOptList has returned.
            GCHandle gch = GCHandle.Alloc(filters);
            try
            {
                IntPtr pstPtr = (IntPtr)gch;

                api.IPFilterOptList(IpsCallBack, pstPtr);

            }
            catch (DinamoException exc)
            {
                if (OnCompleteProgress != null)
                {
                    OnCompleteProgress();
                }

                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }
            finally
            {
                gch.Free();
            }
            return filters;
        }

        /// <summary>
        /// Returns the raw log bytes. With bFlagFormat, the bytes are decoded with
        /// Encoding.Default, \n is replaced by Environment.NewLine, timestamps are rewritten by
        /// FormatDate, and the text is re-encoded the same way. No time update is raised.
        /// </summary>
        public byte[] GetFullLog(bool bFlagFormat)
        {
            byte[] _log = null;
            try
            {
                _log = api.DGetStatLog();

                if (bFlagFormat)
                {
                    String _logFormat = FormatDate(Encoding.Default.GetString(_log).Replace("\n", Environment.NewLine));
                    _log = Encoding.Default.GetBytes(_logFormat);
                }

            }
            catch (DinamoException exc)
            {
                if (OnCompleteProgress != null)
                {
                    OnCompleteProgress();
                }

                this.TrataErro(exc.ErrorCode, exc.Function, exc.Message);
            }

            return _log;
        }

        /// <summary>
        /// Rewrites each record prefix (one digit, six date digits, six time digits, hex digits and
        /// a pipe) into a readable stamp. E.g. "1240315101530A1|" becomes "2024/03/15 10:15:30 [A1]
        /// ": the leading digit is dropped and the year gets the prefix 20. Text not matching the
        /// pattern is unchanged.
        /// </summary>
        public static String FormatDate(String buffer)
        {
            return System.Text.RegularExpressions.Regex
                .Replace(buffer, "[0-9]([0-9]{6})([0-9]{6})([0-9A-F]+)\\|",
                match =>
                {
                    var date = match.Groups[1].Value;
                    var time = match.Groups[2].Value;
                    var more = match.Groups[3].Value;
                    return string.Format("20{0}/{1}/{2} {3}:{4}:{5} [{6}] ",
                        date.Substring(0, 2), date.Substring(2, 2), date.Substring(4, 2),
                        time.Substring(0, 2), time.Substring(2, 2), time.Substring(4, 2),
                        more);
                });
        }

        /// <summary>
        /// Deletes each selected object, reporting progress per item; e.g. 4 items report 25, 50,
        /// 75 and 100. An empty list raises only the init and complete events.
        /// </summary>
        public void DeleteDomain(System.Collections.Generic.IList<SPBObject> itensSelected)
        {
            int totalObjeto = itensSelected.Count;
            int counter = 0;

            if (OnInitProgress != null)
            {
                OnInitProgress();
            }

            foreach (SPBObject obj in itensSelected)
            {
                counter++;
                if (OnUpdateProgress != null)
                {
                    OnUpdateProgress((100 * counter) / totalObjeto);
                }

                // Unlike DeleteObject, the key is removed whenever present, and the certificate
                // goes first. A DinamoException that DeleteObjectHSM rethrows leaves the loop
                // untranslated and without OnCompleteProgress.
                DeleteObjectHSM(obj.ObjCertName);
                if (obj.IsPrivateKeyPresent)
                {
                    DeleteObjectHSM(obj.ObjKeyName);
                }
                if (obj.IsActive && obj.SN != null && obj.CAId != null)
                {
                    DeleteObjectHSM(obj.ObjUniqueName);
                }
                DeleteObjectHSM(obj.ObjName);
            }

            if (OnCompleteProgress != null)
            {
                OnCompleteProgress();
            }
        }

        /// <summary>
        /// Removes a named object only when the HSM reports that it exists. Error code 5004 is
        /// ignored; any other DinamoException propagates to the caller.
        /// </summary>
        private void DeleteObjectHSM(string item)
        {
            try
            {
                if (api.IsKeyExist(item))
                {
                    api.RemoveObject(item);
                }
            }
            catch (DinamoException e)
            {
                if (e.ErrorCode != 5004)
                {
                    throw e;
                }
            }
        }


    }
}
