/*
 * Tests the Certificate screen's key actions. Each test resets the HSM with Hsm.Fresh and
 * sometimes seeds a key or certificate through HSMDinamo directly. Then, inside Ui.Run, it opens
 * the screen, selects a tree node, registers answers for dialogs, messages and files, and calls a
 * private menu handler by name. Afterwards it checks the HSM's stored keys, the tree, the messages
 * shown and the files written. Those files are parsed with BouncyCastle as PKCS#10, encrypted
 * PKCS#8 or PKCS#12, apart from the code under test. Validation is tested by clicking OK with bad
 * input and asserting the dialog is still visible before entering valid input.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Xunit;

namespace SPBSecConsole.Tests
{
    /// <summary>
    /// The Certificate screen with the dialogs that create, request, export, import and delete
    /// keys, driven through its own handlers over the stand-in HSM.
    /// </summary>
    public class CertificateKeyTests
    {
        /// <summary>
        /// Shows the screen as an MDI child of the harness's main form; every test calls this
        /// inside Ui.Run.
        /// </summary>
        static Certificate Open()
        {
            var screen = new Certificate { MdiParent = Ui.Mdi() };
            screen.Show();
            return screen;
        }

        /// <summary>
        /// Reads the screen's tvCertificates member; the handlers below act on whichever node a
        /// test selected there.
        /// </summary>
        static TreeView Tree(Certificate screen) { return Ui.Get<TreeView>(screen, "tvCertificates"); }

        static void Select(Certificate screen, TreeNode node) { Tree(screen).SelectedNode = node; }

        /// <summary>
        /// The keys branch is found under the Certificate.KEYS name, and its children are looked up
        /// by full key object name, as the Nodes[key] calls rely on.
        /// </summary>
        static TreeNode Keys(Certificate screen) { return Tree(screen).Nodes[Certificate.KEYS]; }

        /// <summary>
        /// Resets the HSM object cache before reading CollectionKeys, so the names reflect the HSM
        /// after the handler ran rather than a list read earlier.
        /// </summary>
        static string[] StoredKeys()
        {
            HSMDinamo.Instance.ResetObjects();
            return HSMDinamo.Instance.CollectionKeys.Select(k => k.ObjName).ToArray();
        }

        /// <summary>
        /// A GUID in "N" form is 32 hex digits without dashes, so each call yields a fresh file
        /// name in the temp folder.
        /// </summary>
        static string Temp(string ext) { return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext); }

        /// <summary>
        /// Fills every field of the CSR dialog; NewKeyThenCsr later reads these values back from
        /// the signed certificate.
        /// </summary>
        static void FillCsr(Form dialog)
        {
            Ui.Find<TextBox>(dialog, "txtSISBACEN").Text = "00038166";
            Ui.Find<TextBox>(dialog, "txtSequential").Text = "1";
            Ui.Find<TextBox>(dialog, "txtEntity").Text = "Banco Teste";
            Ui.Find<TextBox>(dialog, "txtCity").Text = "Brasilia";
            Ui.Find<TextBox>(dialog, "txtUF").Text = "DF";
            Ui.Click(dialog, "btnOk");
        }

        /// <summary>
        /// Enters the same secret in both boxes; ExportsAKeyAsPkcs8AndImportsItBack shows that a
        /// mismatch keeps the dialog open.
        /// </summary>
        static void TypeSecret(Form dialog, string secret)
        {
            Ui.Find<TextBox>(dialog, "txtSecret").Text = secret;
            Ui.Find<TextBox>(dialog, "txtSecret2").Text = secret;
            Ui.Click(dialog, "btnOk");
        }

        [Fact]
        public void NewKeyThenCsr()
        {
            Hsm.Fresh();
            string csr = Temp(".csr");
            string[] nodeNames = null;
            string csrKey = null;
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, Keys(screen));
                // The first answer covers the new-key dialog: a 4-character ISPB is refused and
                // the dialog stays visible; 8 characters with domain SPB are accepted.
                Ui.Answer(f =>
                {
                    Ui.Find<TextBox>(f, "txtISPB").Text = "1234";
                    Ui.Click(f, "btnOk");
                    Assert.True(f.Visible);
                    Ui.Find<TextBox>(f, "txtISPB").Text = "12345678";
                    Ui.Find<ComboBox>(f, "cmbDomain").Text = "SPB";
                    Ui.Click(f, "btnOk");
                });
                // Acknowledges the message raised by the short ISPB, which is later read as
                // Messages[0].
                Ui.AnswerMessage(DialogResult.OK);
                // The second answer covers the CSR dialog opened for the new key, which must
                // already carry the ISPB typed in the first dialog.
                Ui.Answer(f =>
                {
                    // The node CreateKey added before the CSR dialog, and the key the dialog got.
                    nodeNames = Keys(screen).Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray();
                    csrKey = Ui.Find<TextBox>(f, "txtKeyName").Text;
                    Assert.Equal("12345678", Ui.Find<TextBox>(f, "txtISPB").Text);
                    FillCsr(f);
                });
                // Path the handler saves the CSR to.
                Ui.AnswerFile(csr);
                // One handler call chains key creation, the CSR dialog and the file save.
                Ui.Call(screen, "tsmiNewKey_Click", null, EventArgs.Empty);

                Assert.Equal("Informe o ISPB com 8 caracteres.", Ui.Messages[0]);
                // Single proves exactly one key exists, so the refused first attempt created
                // nothing.
                string key = StoredKeys().Single();
                // The key name starts with the operator's namespace, "k_", the ISPB and the
                // domain; the rest of the name is not checked.
                Assert.StartsWith("operador/k_12345678_SPB_", key);
                // nodeNames was captured while the CSR dialog was open, so the key's tree node
                // already existed before the CSR step.
                Assert.Equal(new[] { key }, nodeNames);
                Assert.Equal(key, csrKey);
                Assert.Equal(key, Keys(screen).Nodes.Cast<TreeNode>().Single().Name);
            });

            // Read after Ui.Run returns, once the handler has written the file.
            string pem = File.ReadAllText(csr);
            Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", pem);
            var spb = new SPBObject();
            // Signing the CSR with the test CA and loading it as an SPBObject checks, end to end,
            // the subject fields typed in FillCsr.
            spb.LoadX509Certificate(TestCa.Sign(File.ReadAllBytes(csr), DateTime.Now, DateTime.Now.AddDays(365)));
            Assert.Equal(new[] { "12345678", "00038166", "1", "Banco Teste", "Brasilia", "DF" },
                new[] { spb.ISPB, spb.SISBACEN, spb.Sequencial, spb.Entity, spb.City, spb.UF });
        }

        [Fact]
        public void CsrForAListedKey()
        {
            Hsm.Fresh();
            // Seeds the key directly, so the test starts from a key node already listed in the
            // tree.
            string key = HSMDinamo.Instance.SPBGenerateKey("87654321", "", false);
            string csr = Temp(".req");
            Ui.Run(() =>
            {
                Certificate screen = Open();
                // Selecting a key node makes the CSR dialog prefill that key's name and its ISPB,
                // which the answer asserts.
                Select(screen, Keys(screen).Nodes[key]);
                Ui.Answer(f =>
                {
                    Assert.Equal(key, Ui.Find<TextBox>(f, "txtKeyName").Text);
                    Assert.Equal("87654321", Ui.Find<TextBox>(f, "txtISPB").Text);
                    // An empty field is refused and the dialog stays open.
                    Ui.Click(f, "btnOk");
                    Assert.True(f.Visible);
                    FillCsr(f);
                });
                // Acknowledges the "fill all fields" message raised by the empty submit.
                Ui.AnswerMessage(DialogResult.OK);
                Ui.AnswerFile(csr);
                Ui.Call(screen, "tsmiGenerateCSR_Click", null, EventArgs.Empty);
                Assert.Equal("Preencha todos os campos da requisição.", Ui.Messages[0]);
            });

            // Drops the PEM armour lines, joins the Base64 body and decodes it to DER for
            // BouncyCastle.
            var request = new Pkcs10CertificationRequest(Convert.FromBase64String(string.Concat(File.ReadAllLines(csr).Where(l => !l.StartsWith("-----")))));
            // Verify checks the request's signature against its own public key.
            Assert.True(request.Verify());
            // The subject CN joins ISPB, SISBACEN and sequential with dots.
            Assert.Contains("CN=87654321.00038166.1", request.GetCertificationRequestInfo().Subject.ToString());
        }

        [Fact]
        public void ExportsAKeyAsPkcs8AndImportsItBack()
        {
            Hsm.Fresh();
            // With a third argument of true the key is exportable, as HsmTests asserts through
            // IsExportable.
            string key = HSMDinamo.Instance.SPBGenerateKey("11111111", "SPB", true);
            string file = Temp(".key");
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, Keys(screen).Nodes[key]);
                Ui.AnswerFile(file);
                Ui.Answer(f =>
                {
                    // Only the first box is filled, so the confirmation mismatch is refused and
                    // the dialog stays open.
                    Ui.Find<TextBox>(f, "txtSecret").Text = "segredo1";
                    Ui.Click(f, "btnOk");
                    Assert.True(f.Visible);
                    TypeSecret(f, "segredo1");
                });
                Ui.Call(screen, "tsmiExportKey_Click", null, EventArgs.Empty);
                Assert.Equal("A confirmação não confere com o segredo.", Ui.Messages[0]);
                // DecryptKey succeeding with this secret shows the file is a PKCS#8 key encrypted
                // under it.
                Assert.NotNull(PrivateKeyFactory.DecryptKey("segredo1".ToCharArray(), File.ReadAllBytes(file)));

                // The import starts from the keys branch, as new keys do.
                Select(screen, Keys(screen));
                Ui.AnswerFile(file);
                // Imports the same file under another ISPB, so the new key's name can be told
                // apart from the original.
                Ui.Answer(f =>
                {
                    Ui.Find<TextBox>(f, "txtISPB").Text = "22222222";
                    Ui.Find<ComboBox>(f, "cmbDomain").Text = "SPB";
                    Ui.Find<TextBox>(f, "txtSecret").Text = "errada";
                    Ui.Click(f, "btnOk");
                    // A wrong secret shows the HSM error and leaves the dialog open.
                    Assert.True(f.Visible);
                    Ui.Find<TextBox>(f, "txtSecret").Text = "segredo1";
                    Ui.Click(f, "btnOk");
                });
                Ui.Call(screen, "tsmiImportKey_Click", null, EventArgs.Empty);

                // Messages[2] is the HSM error for the wrong secret, code 5010 from
                // PKCS8ImportKey, after two earlier messages in this run.
                Assert.StartsWith("5010 - PKCS8ImportKey:", Ui.Messages[2]);
                // The imported key is the only stored key besides the original.
                string imported = StoredKeys().Single(k => k != key);
                Assert.StartsWith("operador/k_22222222_SPB_", imported);
                Assert.NotNull(Keys(screen).Nodes[imported]);
            });
        }

        [Fact]
        public void ExportsAKeyWithItsCertificateAsPkcs12()
        {
            Hsm.Fresh();
            string key = HSMDinamo.Instance.SPBGenerateKey("33333333", "SPB", true);
            // The CSR is made and signed outside the UI, then the certificate is imported into
            // domain SPB, so the tree lists it under SPB and then the ISPB.
            byte[] csr = HSMDinamo.Instance.SPBGenerateCSR(key, SPBObject.FormatSubject("33333333", "00038166", "1", "Banco Tres", "Brasilia", "DF"));
            var cert = new SPBObject();
            cert.LoadX509Certificate(TestCa.Sign(csr, DateTime.Now, DateTime.Now.AddDays(365)));
            HSMDinamo.Instance.SPBImportCertificate(null, "SPB", cert, false);
            string file = Temp(".pfx");
            string keyFile = Temp(".key");
            // From the same certificate node, "Exporta Chave" writes the PKCS#8 key alone (each on a
            // new screen, as the harness answers a reused file dialog once).
            foreach (var export in new[] { Tuple.Create("tsmiExportKeyCertificate_Click", file), Tuple.Create("tsmiExportKey_Click", keyFile) })
                Ui.Run(() =>
                {
                    Certificate screen = Open();
                    // The certificate node sits under its domain and ISPB nodes; Single asserts
                    // there is exactly one.
                    TreeNode node = Tree(screen).Nodes["SPB"].Nodes["33333333"].Nodes.Cast<TreeNode>().Single();
                    Select(screen, node);
                    Ui.AnswerFile(export.Item2);
                    Ui.Answer(f => TypeSecret(f, "segredo2"));
                    Ui.Call(screen, export.Item1, null, EventArgs.Empty);
                });
            // Checked after both runs have written their files.
            Assert.NotNull(PrivateKeyFactory.DecryptKey("segredo2".ToCharArray(), File.ReadAllBytes(keyFile)));

            // Opens the PKCS#12 with the same secret; the entry holding a key must carry the very
            // certificate imported, compared as DER.
            var store = new Pkcs12StoreBuilder().Build();
            using (var stream = File.OpenRead(file)) store.Load(stream, "segredo2".ToCharArray());
            string alias = store.Aliases.Cast<string>().Single(a => store.IsKeyEntry(a));
            Assert.Equal(cert.Certificate, store.GetCertificate(alias).Certificate.GetEncoded());
        }

        [Fact]
        public void DeletesAKey()
        {
            Hsm.Fresh();
            string key = HSMDinamo.Instance.SPBGenerateKey("44444444", "", false);
            Ui.Run(() =>
            {
                Certificate screen = Open();
                Select(screen, Keys(screen).Nodes[key]);
                // Answers Yes to the deletion prompt.
                Ui.AnswerMessage(DialogResult.Yes);
                Ui.Call(screen, "tsmiDeleteKey_Click", null, EventArgs.Empty);

                // Find with true searches the whole tree, so no node with the key's name remains
                // anywhere.
                Assert.Empty(Tree(screen).Nodes.Find(key, true));
                Assert.Empty(StoredKeys());
            });
        }
    }
}
