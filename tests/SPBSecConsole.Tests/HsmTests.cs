/*
 * Tests HSMDinamo's object listing, deletion, error mapping and event-token login, each on a
 * freshly reset HSM. Import makes a test-CA certificate either for an HSM key, by signing the
 * HSM's own CSR, or for a key not held in the HSM. It then imports the certificate into the given
 * domain. Reload clears and relists the cached collections, so assertions see the HSM state left
 * by the preceding calls.
 */
using System;
using System.Linq;
using Xunit;

namespace SPBSecConsole.Tests
{
    /// <summary>HSMDinamo over the stand-in HSM: object listing, deletion, error translation and token login.</summary>
    public class HsmTests
    {
        /// <summary>
        /// Named with a trailing underscore because Hsm already names the helper class used for
        /// Fresh.
        /// </summary>
        static HSMDinamo Hsm_ { get { return HSMDinamo.Instance; } }

        /// <summary>A certificate from the test CA, for a key in the HSM (keyId) or for a key elsewhere (null).</summary>
        static SPBObject Import(string keyId, string ispb, string domain)
        {
            // Only the ISPB varies between certificates; the other subject fields are fixed.
            string subject = SPBObject.FormatSubject(ispb, "00001", "0001", "Banco Teste", "Brasilia", "DF");
            // With a key id, the certificate's public key is the HSM key's, which is what lets the
            // listing link the certificate to that key.
            byte[] der = keyId != null
                ? TestCa.Sign(Hsm_.SPBGenerateCSR(keyId, subject), DateTime.Now.AddDays(-1), DateTime.Now.AddYears(1))
                : TestCa.Issue(subject, DateTime.Now.AddDays(-1), DateTime.Now.AddYears(1));
            var item = new SPBObject();
            item.LoadX509Certificate(der);
            Hsm_.SPBImportCertificate(null, domain, item, false);
            return item;
        }

        /// <summary>
        /// ResetObjects clears the cache and LoadObjects relists it, raising the progress events
        /// the first test records.
        /// </summary>
        static void Reload() { Hsm_.ResetObjects(); Hsm_.LoadObjects(); }

        [Fact]
        public void LoadObjects_ListsKeysAndCertificates_OneRowPerActiveCertificate()
        {
            Hsm.Fresh();
            string key = Hsm_.SPBGenerateKey("ABCD1234", "", true);
            SPBObject withKey = Import(key, "ABCD1234", "");
            Import(null, "WXYZ5678", "DOM");
            var progress = new System.Collections.Generic.List<int>();
            UpdateProgressHandler onProgress = p => progress.Add(p);
            // The handler is attached only around Reload, so calls made during setup add nothing
            // to the progress list.
            Hsm_.OnUpdateProgress += onProgress;
            Reload();
            Hsm_.OnUpdateProgress -= onProgress;
            // Progress is a percentage of the objects listed (key, 2 certificates, 2 maps).
            Assert.Equal(new[] { 20, 40, 60, 80, 100 }, progress);

            // One key in spite of two certificates, because the WXYZ certificate's key is not in
            // the HSM.
            RSAKey rsa = Assert.Single(Hsm_.CollectionKeys);
            Assert.Equal(key, rsa.ObjName);
            Assert.True(rsa.IsExportable);
            Assert.Equal(2, Hsm_.CollectionSPB.Count);
            SPBObject mine = Hsm_.CollectionSPB.Single(x => x.ISPB == "ABCD1234");
            Assert.Equal(key, mine.ObjKeyName);
            Assert.True(mine.IsPrivateKeyPresent);
            // Importing alone leaves a certificate inactive.
            Assert.False(mine.IsActive);
            // "04" is the CA id carried by test-CA certificates, also checked in ModelTests.
            Assert.Equal("04", mine.CAId);
            SPBObject other = Hsm_.CollectionSPB.Single(x => x.ISPB == "WXYZ5678");
            Assert.Equal("", other.ObjKeyName);
            Assert.False(other.IsPrivateKeyPresent);
            Assert.Equal("DOM", other.Domain);

            // Activation is addressed by namespace, domain, CA id and serial.
            Hsm_.SPBActivateCertificate(mine.Namespace, mine.Domain, mine.CAId, mine.SN, false);
            Reload();
            // After activation the serial still yields exactly one row, now active and still
            // linked to the key.
            SPBObject active = Assert.Single(Hsm_.CollectionSPB, x => x.SN == withKey.SN);
            Assert.True(active.IsActive);
            Assert.Equal(key, active.ObjKeyName);
            // SPBMapInfoCert resolves the activated ISPB to the key's name.
            Assert.Equal(key, Hsm_.SPBMapInfoCert("ABCD1234"));
        }

        [Fact]
        public void DeleteObject_And_DeleteDomain_RemoveWhatTheyShould_AndIgnoreWhatIsGone()
        {
            Hsm.Fresh();
            string key = Hsm_.SPBGenerateKey("ABCD1234", "", false);
            SPBObject cert = Import(key, "ABCD1234", "");
            // Null namespace and domain are passed here, unlike the first test.
            Hsm_.SPBActivateCertificate(null, null, cert.CAId, cert.SN, false);
            Reload();
            SPBObject active = Hsm_.CollectionSPB.Single();

            // Without the key: both maps and the certificate go, the key stays.
            Hsm_.DeleteObject(active, false);
            Reload();
            Assert.Empty(Hsm_.CollectionSPB);
            RSAKey rsa = Assert.Single(Hsm_.CollectionKeys);
            // Deleting objects already gone, including the key twice, must not throw.
            Hsm_.DeleteObject(active, false);
            Hsm_.DeleteObject(rsa, true);
            Hsm_.DeleteObject(rsa, true);
            Reload();
            Assert.Empty(Hsm_.CollectionKeys);

            // DeleteDomain takes the key too.
            key = Hsm_.SPBGenerateKey("ABCD1234", "DOM", false);
            Import(key, "ABCD1234", "DOM");
            Reload();
            var list = Hsm_.CollectionSPB.ToList();
            Hsm_.DeleteDomain(list);
            // The second call on the same list finds nothing to remove and must not throw.
            Hsm_.DeleteDomain(list);
            Reload();
            Assert.Empty(Hsm_.CollectionSPB);
            Assert.Empty(Hsm_.CollectionKeys);
        }

        [Fact]
        public void Errors_PositiveCodesAreConsoleErrors_NotConnectedIsNetworkError()
        {
            Hsm.Fresh();
            // An unknown ISPB gives code 5004, and the exception names the HSM function that
            // failed.
            var console = Assert.Throws<SPBSecConsoleException>(() => Hsm_.SPBMapInfoCert("ZZZZ9999"));
            Assert.Equal(5004, console.ErrorCode);
            Assert.Equal("SPBMapInfoCert", console.Function);

            // After Disconnect the same call raises the network exception type with code -1.
            Hsm_.Disconnect();
            var network = Assert.Throws<SPBSecNetworkException>(() => Hsm_.SPBMapInfoCert("ZZZZ9999"));
            Assert.Equal(-1, network.ErrorCode);
        }

        [Fact]
        public void Connect_UserWithEventToken_NeedsTheCurrentCode()
        {
            // Fresh returns the folder holding the HSM's persisted state, checked at the end.
            string dir = Hsm.Fresh();
            Hsm_.CreateUser(new SPBUser { UserName = "ana", Password = "senha456" });
            // RFC 4226 test seed "12345678901234567890": counter 0 gives 755224, counter 1 gives 287082.
            Hsm_.AssignEventToken(new SPBUser { UserName = "ana" }, "3132333435363738393031323334353637383930");
            // Assigning the token sets bit 0x20000000 in the user's auth mask.
            Assert.Equal(0x20000000, Hsm_.GetUserAuthMask("ana") & 0x20000000);

            // Login fails both without a code and with a wrong one.
            Assert.Throws<SPBSecConsoleException>(() => Hsm_.Connect("ana", "senha456"));
            Assert.Throws<SPBSecConsoleException>(() => Hsm_.Connect("ana", "senha456", "123456"));
            Hsm_.Connect("ana", "senha456", "755224");
            // The counter moved past the code used, as a later run sees in the store.
            Assert.Throws<SPBSecConsoleException>(() => Hsm_.Connect("ana", "senha456", "755224"));
            Hsm_.Connect("ana", "senha456", "287082");
            // The used counter is saved in state.xml in the folder Fresh returned.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dir, "state.xml")));
        }
    }
}
