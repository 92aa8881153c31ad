using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SPBSecConsole.Tests
{
    /// <summary>The Certificate screen with its import, move, copy and purge dialogs, driven through its handlers over the stand-in HSM.</summary>
    public class CertificateImportTests
    {
        /// <summary>
        /// The handler is named by a string, so renaming it in Certificate is not caught at compile
        /// time and only fails when the test runs; the sender is always null.
        /// </summary>
        static void Call(Certificate screen, string method) => Ui.Call(screen, method, null, EventArgs.Empty);

        static Certificate Open()
        {
            var screen = new Certificate { MdiParent = Ui.Mdi() };
            screen.Show();
            return screen;
        }

        static TreeView Tree(Certificate screen) => Ui.Get<TreeView>(screen, "tvCertificates");

        static void Select(Certificate screen, TreeNode node) => Tree(screen).SelectedNode = node;

        /// <summary>The certificate nodes of a domain node (domain, institution, certificate).</summary>
        static SPBObject[] Certs(Certificate screen, string domain)
        {
            // A domain with no node gives an empty array rather than an error, so tests can ask
            // about a domain that was removed or never made.
            TreeNode d = Tree(screen).Nodes[domain];
            // Flattens the institution nodes' children into one array. Every Tag there must be an
            // SPBObject, or the cast throws.
            return d == null ? new SPBObject[0] : d.Nodes.Cast<TreeNode>().SelectMany(i => i.Nodes.Cast<TreeNode>()).Select(n => (SPBObject)n.Tag).ToArray();
        }

        /// <summary>
        /// Looks up each level by key, so it throws NullReferenceException if the domain or ISPB
        /// node is missing; call it only while the certificate is known to be shown.
        /// </summary>
        static TreeNode CertNode(Certificate screen, string domain, SPBObject spb) => Tree(screen).Nodes[domain].Nodes[spb.ISPB].Nodes[spb.Description];

        /// <summary>The certificates the HSM holds in a domain, read again.</summary>
        static SPBObject[] Stored(string domain)
        {
            HSMDinamo.Instance.ResetObjects();
            // The domain is compared with ==, so the match is case-sensitive, and an empty string
            // matches certificates stored with no domain.
            return HSMDinamo.Instance.CollectionSPB.Where(x => x.Domain == domain).ToArray();
        }

        /// <summary>A key in the HSM and its CSR signed by the test CA, valid between the days given.</summary>
        static byte[] Issue(string ispb, int fromDays, int toDays, bool exportable = false)
        {
            // Each call makes a new key, so two calls with the same ISPB give two separate key
            // holders under one institution node.
            string key = HSMDinamo.Instance.SPBGenerateKey(ispb, "", exportable);
            byte[] csr = HSMDinamo.Instance.SPBGenerateCSR(key, SPBObject.FormatSubject(ispb, "12345", "1", "Banco " + ispb, "Brasilia", "DF"));
            // The validity is set relative to now. For example, fromDays -400 and toDays -30 give
            // a certificate that has already expired, while -1 and 365 give one that is valid
            // today.
            return TestCa.Sign(csr, DateTime.Now.AddDays(fromDays), DateTime.Now.AddDays(toDays));
        }

        static SPBObject Put(string domain, byte[] der)
        {
            var item = new SPBObject();
            item.LoadX509Certificate(der);
            HSMDinamo.Instance.SPBImportCertificate(null, domain, item, false);
            return item;
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file; adding the extension gives a new name next
        /// to it that does not exist yet, which the dialog or export then writes.
        /// </summary>
        static string Temp(string ext) => Path.GetTempFileName() + ext;

        static void ChooseDomain(Form dialog, string domain)
        {
            // Text is set rather than a list item, so a domain the combo box does not offer yet
            // (such as SPB01 here) can still be chosen as a new one.
            Ui.Find<ComboBox>(dialog, "cmbDomain").Text = domain;
            Ui.Click(dialog, "btnOk");
        }

        [Fact]
        public void ImportsActivatesAndExportsACertificate()
        {
            Hsm.Fresh();
            byte[] der = Issue("ABCD1234", -1, 365);
            string cer = Temp(".cer"), output = Temp(".cer");
            // The file is PEM text, so the import is tested on PEM and not only on DER.
            File.WriteAllText(cer, TestCa.Pem(der, "CERTIFICATE"));
            Ui.Run(() =>
            {
                Certificate screen = Open();
                // The KEYS node is selected first, which is the selection the import handlers are
                // driven from in these tests.
                Select(screen, Tree(screen).Nodes[Certificate.KEYS]);
                Ui.AnswerFile(cer);
                Ui.Answer(f => ChooseDomain(f, "SPB01"));
                Call(screen, "tsmiImportCertificate_Click");

                SPBObject spb = Certs(screen, "SPB01").Single();
                // A freshly imported certificate is expected to be inactive, and to have its
                // private key because Issue generated that key in the HSM.
                Assert.True(!spb.IsActive && spb.IsPrivateKeyPresent);
                Assert.Equal(spb.ObjCertName, Stored("SPB01").Single().ObjCertName);

                Select(screen, CertNode(screen, "SPB01", spb));
                Call(screen, "tsmiActivateCertificate_Click");
                Assert.True(spb.IsActive);
                Assert.True(Stored("SPB01").Single().IsActive);

                Ui.AnswerFile(output);
                Call(screen, "btnExportCertificate_Click");
                // The export is expected to be PEM even though the stored certificate was read
                // from PEM and kept in whatever form the HSM uses; the serial number check below
                // ties it to the same certificate.
                Assert.StartsWith("-----BEGIN CERTIFICATE-----", File.ReadAllText(output));
                var exported = new SPBObject();
                exported.LoadX509Certificate(File.ReadAllBytes(output));
                Assert.Equal(spb.SN, exported.SN);
            });
        }

        [Fact]
        public void CopiesAndMovesACertificateBetweenDomains()
        {
            Hsm.Fresh();
            SPBObject item = Put("D1", Issue("ABCD1234", -1, 365));
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, CertNode(screen, "D1", item));
                Ui.Answer(f =>
                {
                    // The same domain is refused and the dialog stays open.
                    ChooseDomain(f, "D1");
                    Assert.True(f.Visible);
                    Assert.StartsWith("O domínio de destino deve ser diferente", Ui.Messages.Last());
                    ChooseDomain(f, "D2");
                });
                Call(screen, "tsmiCopyDomain_Click");
                // Copying leaves the source domain holding its certificate.
                Assert.Single(Certs(screen, "D1"));
                Assert.Equal(item.SN, Certs(screen, "D2").Single().SN);

                Select(screen, CertNode(screen, "D1", item));
                Ui.Answer(f =>
                {
                    // The domains beside the certificate's own are offered.
                    Assert.Contains("D2", Ui.Find<ComboBox>(f, "cmbDomain").Items.Cast<string>());
                    // Certificate.CDOMAIN is picked as the target; the checks below expect the HSM
                    // to hold it under an empty domain ("").
                    ChooseDomain(f, Certificate.CDOMAIN);
                });
                Call(screen, "tsmiMoveDomain_Click");
                // Once the move takes its only certificate, the D1 domain node is removed from the
                // tree.
                Assert.Null(Tree(screen).Nodes["D1"]);
                Assert.Equal(item.SN, Certs(screen, Certificate.CDOMAIN).Single().SN);
                Assert.Empty(Stored("D1"));
                Assert.Single(Stored(""));
                // D2 still holds the copy made earlier, so the move does not touch copies.
                Assert.Single(Stored("D2"));
            });
        }

        [Fact]
        public void ListsKeyHoldersByNameAndTheActiveCertificateFirst()
        {
            Hsm.Fresh();
            // Two certificates under the same ISPB give the institution BBBB2222 two children, so
            // their order can be checked.
            SPBObject[] two = { Put("D1", Issue("BBBB2222", -1, 365)), Put("D1", Issue("BBBB2222", -1, 365)) };
            // The later one by name is activated, so only its activation can put it first.
            SPBObject active = two.OrderBy(x => x.Description, StringComparer.CurrentCulture).Last();
            HSMDinamo.Instance.SPBActivateCertificate(null, "D1", active.CAId, active.SN, false);
            SPBObject other = Put("D1", Issue("AAAA1111", -1, 365));
            // AAAA1111 is activated as well, so the order of institution nodes cannot come from
            // activation and must come from the ISPB.
            HSMDinamo.Instance.SPBActivateCertificate(null, "D1", other.CAId, other.SN, false);
            Ui.Run(() =>
            {
                Certificate screen = Open();
                var sorter = Tree(screen).TreeViewNodeSorter;
                TreeNode a = Tree(screen).Nodes["D1"].Nodes["AAAA1111"], b = Tree(screen).Nodes["D1"].Nodes["BBBB2222"];
                TreeNode on = b.Nodes[active.Description], off = b.Nodes.Cast<TreeNode>().Single(n => n != on);
                // The sorter is checked in both directions, so a comparer that returns -1 for both
                // orders would fail here.
                Assert.Equal((-1, 1), (Math.Sign(sorter.Compare(a, b)), Math.Sign(sorter.Compare(b, a))));
                // The active certificate must sort first even though it is the later by
                // description.
                Assert.Equal((-1, 1), (Math.Sign(sorter.Compare(on, off)), Math.Sign(sorter.Compare(off, on))));
                // The tree's real order must match what the sorter says, which shows the sorter is
                // applied when the nodes are filled.
                Assert.Equal(new[] { a, b }, Tree(screen).Nodes["D1"].Nodes.Cast<TreeNode>());
                Assert.Equal(new[] { on, off }, b.Nodes.Cast<TreeNode>());
            });
        }

        [Fact]
        public void ImportsACertificatesFileAndActivatesThem()
        {
            Hsm.Fresh();
            string zip = Temp(".zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                foreach (var ispb in new[] { "AAAA1111", "BBBB2222" })
                    using (var s = archive.CreateEntry(ispb + ".cer").Open())
                    {
                        // The zip entries hold DER bytes, unlike the PEM file in the first test.
                        byte[] der = Issue(ispb, -1, 365);
                        s.Write(der, 0, der.Length);
                    }
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, Tree(screen).Nodes[Certificate.KEYS]);
                Ui.Answer(f =>
                {
                    // The file answer is set inside the dialog answer because btnFile opens the
                    // file prompt from within that dialog.
                    Ui.AnswerFile(zip);
                    Ui.Click(f, "btnFile");
                    Ui.Find<CheckBox>(f, "chkActivate").Checked = true;
                    ChooseDomain(f, "SPB02");
                });
                Call(screen, "tsmiImportFileCertificates_Click");
                // The message means "2 of 2 certificates imported".
                Assert.Equal("2 de 2 certificados importados.", Ui.Messages.Last());
                Assert.Equal(new[] { "AAAA1111", "BBBB2222" }, Certs(screen, "SPB02").Select(c => c.ISPB).OrderBy(x => x));
                Assert.All(Certs(screen, "SPB02"), c => Assert.True(c.IsActive));
                // Activation is checked again in the HSM, not only in the tree nodes.
                Assert.Equal(2, Stored("SPB02").Count(c => c.IsActive));
            });
        }

        [Fact]
        public void PurgesExpiredCertificatesWithAndWithoutTheZip()
        {
            Hsm.Fresh();
            // OLD holds two expired certificates (they ended 30 days and 1 day ago) and one that
            // is still valid; OLD2 holds one expired certificate, for the second purge.
            SPBObject old1 = Put("OLD", Issue("AAAA1111", -400, -30));
            Put("OLD", Issue("BBBB2222", -400, -1));
            Put("OLD", Issue("CCCC3333", -1, 365));
            Put("OLD2", Issue("DDDD4444", -400, -2));
            string zip = Temp(".zip");
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, Tree(screen).Nodes["OLD"]);
                Ui.Answer(f =>
                {
                    // With chkExport checked, the purge writes the removed certificates to the zip
                    // whose path is answered below.
                    Ui.Find<CheckBox>(f, "chkExport").Checked = true;
                    Ui.Click(f, "btnOk");
                });
                Ui.AnswerFile(zip);
                Call(screen, "tsmiPurgeCertificates_Click");
                string[] names;
                using (var archive = ZipFile.OpenRead(zip)) names = archive.Entries.Select(e => e.Name).ToArray();
                // Two entries, one for each expired certificate; each entry is named by the
                // certificate's CAWithSerialNumber plus .cer.
                Assert.Equal(2, names.Length);
                Assert.Contains(old1.CAWithSerialNumber + ".cer", names);
                Assert.Equal("CCCC3333", Certs(screen, "OLD").Single().ISPB);
                Assert.Single(Stored("OLD"));

                Select(screen, Tree(screen).Nodes["OLD2"]);
                // No export is asked for here, so no file answer is set.
                Ui.Answer(f => Ui.Click(f, "btnOk"));
                Call(screen, "tsmiPurgeCertificates_Click");
                // The message means "Purge of 1 certificates completed"; the trailing space is
                // part of the expected text.
                Assert.Equal("Expurgo de 1 certificados concluído. ", Ui.Messages.Last());
                // The purge removes the domain node once it empties the domain.
                Assert.Null(Tree(screen).Nodes["OLD2"]);
                Assert.Empty(Stored("OLD2"));
            });
        }

        [Fact]
        public void ImportsAKeyAndCertificateFromPkcs12()
        {
            Hsm.Fresh();
            // The key is made exportable so that PKCS12ExportKey can write it into the .pfx that
            // is imported below.
            Put("D1", Issue("ABCD1234", -1, 365, true));
            SPBObject source = Stored("D1").Single();
            string pfx = Temp(".pfx");
            File.WriteAllBytes(pfx, HSMDinamo.Instance.PKCS12ExportKey(source.ObjKeyName, source.ObjCertName, "segredo"));
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, Tree(screen).Nodes[Certificate.KEYS]);
                Ui.AnswerFile(pfx);
                Ui.Answer(f =>
                {
                    // A wrong password: the HSM's error, the dialog stays.
                    Ui.Find<TextBox>(f, "txtPassword").Text = "errada";
                    ChooseDomain(f, "P12");
                    Assert.True(f.Visible);
                    // The message is expected to carry the name of the HSM function that failed.
                    Assert.Contains("SPBImportPKCS12", Ui.Messages.Last());
                    Ui.Find<TextBox>(f, "txtPassword").Text = "segredo";
                    Ui.Find<CheckBox>(f, "chkExportable").Checked = true;
                    ChooseDomain(f, "P12");
                });
                Call(screen, "tsmiImportKeyCertificate_Click");
                SPBObject imported = Certs(screen, "P12").Single();
                Assert.Equal(source.SN, imported.SN);
                // The key is present and exportable because chkExportable was checked on the
                // second try.
                Assert.True(imported.IsPrivateKeyPresent && imported.IsExportable);
            });
        }

        [Fact]
        public void DeletesACertificateAndADomain()
        {
            Hsm.Fresh();
            SPBObject a = Put("D1", Issue("AAAA1111", -1, 365));
            Put("D2", Issue("BBBB2222", -1, 365));
            Put("D2", Issue("CCCC3333", -1, 365));
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, CertNode(screen, "D1", a));
                Call(screen, "tsmiDeleteCertificate_Click");
                Assert.Null(Tree(screen).Nodes["D1"]);
                Assert.Empty(Stored("D1"));
                // Issue made three keys; the count of two shows that deleting the certificate also
                // removed its key.
                Assert.Equal(2, HSMDinamo.Instance.CollectionKeys.Count);

                Select(screen, Tree(screen).Nodes["D2"]);
                // Deleting the domain removes both of its certificates, both from the tree and
                // from the HSM.
                Call(screen, "tsmiDeleteDomain_Click");
                Assert.Null(Tree(screen).Nodes["D2"]);
                Assert.Empty(Stored("D2"));
            });
        }
    }
}
