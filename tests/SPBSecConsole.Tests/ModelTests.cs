/*
 * Unit tests of model and helper types without the UI. They cover SPBObject's reading of
 * certificates and object names, CertDiag's status choice, Base32, the hex helpers, SPBUser's ACL
 * properties and HSMDinamo.FormatDate. Certificates come from the test CA with chosen subjects and
 * dates, so each parsed field can be compared with what was issued. FrmMain.currentUser is static
 * and read by other code, so the test that changes it restores it in finally.
 */
using System;
using System.Linq;
using System.Text;
using Org.BouncyCastle.X509;
using Xunit;

namespace SPBSecConsole.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// The default object name has the form namespace/m_ISPB_domain_timestamp, from which the
        /// tests expect Domain, Namespace and CreationDate.
        /// </summary>
        static SPBObject Load(byte[] certificate, string name = "ana/m_1234ABCD_dom_20260102030405", string key = null)
        {
            var spb = new SPBObject { ObjName = name, ObjCertName = "ana/c_1234ABCD_dom_20260102030405", ObjKeyName = key };
            spb.LoadX509Certificate(certificate);
            return spb;
        }

        // Hex without leading zeros; TestCa's random serials often start with a zero nibble or byte.
        static string Serial(byte[] der) => new X509CertificateParser().ReadCertificate(der).SerialNumber.ToString(16).ToUpperInvariant();

        [Theory]
        [InlineData("BANCO TESTE, S.A.", "Banco Teste, S.A.", false)]
        [InlineData("CIP S.A.", "Cip S.A.", true)]
        public void SubjectIssuerAndDatesComeFromTheCertificate(string entity, string capitalized, bool cip)
        {
            // Hours and seconds are included, so StartDate and EndDate are checked to the second,
            // not just the day.
            var start = DateTime.Today.AddDays(-1).AddHours(7);
            var end = DateTime.Today.AddDays(400).AddHours(9).AddSeconds(5);
            byte[] der = TestCa.Issue(SPBObject.FormatSubject("1234ABCD", "00038", "02", entity, "São Paulo", "SP"), start, end);

            // PEM loads; Certificate keeps the DER.
            var spb = Load(Encoding.ASCII.GetBytes(TestCa.Pem(der, "CERTIFICATE")));

            Assert.Equal(der, spb.Certificate);
            // The data rows give the capitalized forms, for example "CIP S.A." becoming "Cip
            // S.A.".
            Assert.Equal(new[] { "1234ABCD", "00038", "02", entity, capitalized, "São Paulo", "SP" },
                new[] { spb.ISPB, spb.SISBACEN, spb.Sequencial, spb.Entity, spb.EntityCapitalize, spb.City, spb.UF });
            // Only the CIP entity row yields a CIP certificate.
            Assert.Equal(cip, spb.IsCIPCertificate);
            Assert.Equal("AC SPB-Serasa Teste", spb.CAName);
            Assert.Equal("04", spb.CAId);
            string serial = Serial(der);
            Assert.Equal(serial, spb.SN);
            // CAWithSerialNumber joins the CA id, "@" and the serial zero-padded to 32 digits.
            Assert.Equal("04@" + serial.PadLeft(32, '0'), spb.CAWithSerialNumber);
            Assert.Equal(new[] { start, end }, new[] { spb.StartDate, spb.EndDate });
            Assert.Equal("sha256RSA", spb.Algorithm);
            // CreationDate comes from the timestamp at the end of the object name, not from the
            // certificate.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), spb.CreationDate);
            Assert.False(spb.IsExpired || spb.IsNearExpiration);
            // Description joins the sequential, the CA name and the serial with " - ".
            Assert.Equal("02 - AC SPB-Serasa Teste - " + serial, spb.Description);
        }

        [Fact]
        public void NamesGiveDomainNamespaceAndActivation()
        {
            byte[] der = TestCa.Issue(SPBObject.FormatSubject("1234ABCD", "00038", "01", "BANCO TESTE S.A.", "Brasília", "DF"), DateTime.Now.AddDays(-1), DateTime.Now.AddDays(90));
            var saved = FrmMain.currentUser;
            try
            {
                FrmMain.currentUser = new SPBUser { UserName = "bia" };
                var spb = Load(der);
                // Domain and namespace are taken from the name, "dom" after the ISPB and "ana"
                // before the slash, which differs from the current user "bia".
                Assert.Equal("dom", spb.Domain);
                Assert.Equal("ana", spb.Namespace);
                Assert.Equal("ana/m_1234ABCD_dom_20260102030405", spb.ObjUniqueName);
                Assert.False(spb.IsActive);
                // Another user's object keeps its namespace in ISPBWithDomain.
                Assert.Equal("ana/1234ABCD@dom", spb.ISPBWithDomain);

                // As Certificate.ActiveEntity does: activate, then reset to the unique name.
                spb.ObjName = spb.ISPBWithDomain.Replace('@', '_');
                // A name of the form namespace/ISPB_domain counts as active.
                Assert.True(spb.IsActive);
                spb.ObjName = spb.ObjUniqueName;
                Assert.False(spb.IsActive);

                // The logged-in user's own objects have no namespace.
                FrmMain.currentUser = new SPBUser { UserName = "ana" };
                Assert.Null(spb.Namespace);
                Assert.Equal("1234ABCD@dom", spb.ISPBWithDomain);

                // As the import dialogs load it: no names yet, no domain until SetDomain.
                var fresh = new SPBObject();
                fresh.LoadX509Certificate(der);
                // Without names the domain is empty, and ISPBWithDomain is the bare ISPB.
                Assert.Equal("", fresh.Domain);
                Assert.False(fresh.IsActive || fresh.IsPrivateKeyPresent);
                Assert.Equal("1234ABCD", fresh.ISPBWithDomain);
                fresh.SetDomain("spb");
                Assert.Equal("1234ABCD@spb", fresh.ISPBWithDomain);
            }
            finally
            {
                FrmMain.currentUser = saved;
            }
        }

        [Theory]
        [InlineData(-1, "ana/k_1", true, 4, "Red", "Certificado expirado.")]
        [InlineData(10, "ana/k_1", true, 3, "Chocolate", "Certificado próximo da data de expiração")]
        [InlineData(10, null, false, 9, "Blue", "Certificado próximo da data de expiração")]
        [InlineData(365, "ana/k_1", true, 5, "Blue", "Certificado OK. Chave privada associada.")]
        [InlineData(365, null, false, 9, "Blue", "Certificado OK porém inativo.")]
        [InlineData(365, null, true, 2, "Blue", "Certificado OK.")]
        public void CertDiagFollowsExpiryKeyAndActivation(int days, string key, bool active, int index, string color, string message)
        {
            byte[] der = TestCa.Issue(SPBObject.FormatSubject("1234ABCD", "00038", "01", "BANCO TESTE S.A.", "Recife", "PE"), DateTime.Now.AddDays(-400), DateTime.Now.AddDays(days));
            // Active rows use the namespace/ISPB_domain name; inactive rows use the "m_" name.
            var spb = Load(der, active ? "ana/1234ABCD_dom" : "ana/m_1234ABCD_dom_20260102030405", key);
            // From the rows: 10 days left with a key gives index 3 in Chocolate, while 10 days
            // without a key and inactive gives index 9 in Blue with the same message.
            var diag = new CertDiag(spb);

            Assert.Equal(days < 0, spb.IsExpired);
            // Only the 10-day rows count as near expiration; the expired row does not.
            Assert.Equal(days == 10, spb.IsNearExpiration);
            Assert.Equal(key != null, spb.IsPrivateKeyPresent);
            Assert.Equal(Serial(der), spb.SN);
            Assert.Equal(index, diag.Index);
            Assert.Equal(color, diag.MessageColor.Name);
            Assert.Equal(message, diag.Message);
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("f", "MY======")]
        [InlineData("fo", "MZXQ====")]
        [InlineData("foo", "MZXW6===")]
        [InlineData("foob", "MZXW6YQ=")]
        [InlineData("fooba", "MZXW6YTB")]
        [InlineData("foobar", "MZXW6YTBOI======")]
        public void Base32FollowsRfc4648(string input, string expected)
        {
            // RFC 4648 vectors: output is padded with "=" to a multiple of 8 characters, and empty
            // input gives an empty string.
            Assert.Equal(expected, Base32Encoding.ToString(Encoding.ASCII.GetBytes(input)));
        }

        [Fact]
        public void HexConversionsRoundTripAndRejectOddLength()
        {
            byte[] bytes = Util.StringToByteArray("0A1FFF00");
            Assert.Equal(new byte[] { 0x0A, 0x1F, 0xFF, 0x00 }, bytes);
            Assert.Equal("0A1FFF00", Util.ShowEncMsg(bytes));
            // Arguments 1 and 3 print bytes 1 and 2 only, giving "1FFF" without the trailing "00".
            Assert.Equal("1FFF", Util.ShowEncMsg(bytes, 1, 3));

            // Odd length throws code 1000, the error the Message screen shows for odd hex.
            var ex = Assert.Throws<SPBSecConsoleException>(() => Util.StringToByteArray("0A1"));
            Assert.Equal(1000, ex.ErrorCode);
            Assert.Equal("Conversão HEXADECIMAL", ex.Function);
        }

        [Fact]
        public void OperatorHasEveryRightButNotTheFlags()
        {
            // ACL 128 makes every Can property true while both flag properties stay false.
            var user = new SPBUser { ACL = 128 };
            Assert.All(typeof(SPBUser).GetProperties().Where(p => p.Name.StartsWith("Can")), p => Assert.True((bool)p.GetValue(user), p.Name));
            Assert.False(user.IsUserNSAuthorization || user.IsUserToken);
            user.CanDeleteObjects = false;
            // Under ACL 128, CanDeleteObjects still reads true after being set to false.
            Assert.True(user.CanDeleteObjects);
        }

        [Theory]
        [InlineData("CanListObjects", "CanReadObjects", 2)]
        [InlineData("CanWriteObjects", "CanUpdateObjects", 8)]
        [InlineData("CanDeleteUser", "CanCreateUser", 16)]
        [InlineData("CanUserRestoreBackup", "CanUserExtractBackup", 256)]
        public void SharedBitsMoveTogether(string property, string partner, int bit)
        {
            // Starting from bit 29 alone shows that the setters change only their own bit.
            var user = new SPBUser { ACL = 1 << 29 };
            typeof(SPBUser).GetProperty(property).SetValue(user, true);
            // Each pair of properties shares one bit; for example CanListObjects and
            // CanReadObjects both map to 2.
            Assert.Equal((1 << 29) | bit, user.ACL);
            Assert.True((bool)typeof(SPBUser).GetProperty(partner).GetValue(user));
            typeof(SPBUser).GetProperty(partner).SetValue(user, false);
            Assert.False((bool)typeof(SPBUser).GetProperty(property).GetValue(user));
            Assert.Equal(1 << 29, user.ACL);
        }

        [Fact]
        public void FormatDateRewritesLogStamps()
        {
            // Each line's stamp loses its first character; the next twelve digits become a date
            // and time with "20" before the year, the two characters after them appear in
            // brackets, and "|" becomes a space.
            Assert.Equal("2024/03/15 09:30:00 [AB] conexão\n2025/12/31 23:59:59 [1F] fim",
                HSMDinamo.FormatDate("1240315093000AB|conexão\n02512312359591F|fim"));
        }
    }
}
