/*
 * Tests the Message screen: encoding text between two institutions and decoding it back, reading a
 * message header, and showing errors for damaged data and odd-length hex. Party gives each
 * institution an HSM key and a test-CA certificate, then imports and activates the certificate so
 * it appears in the origin and destination combos. Open then selects both parties by serial.
 * Handlers are called by name, and results are read from the form's controls and the harness's
 * message list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SPBSecConsole.Tests
{
    public class MessageTests
    {
        /// <summary>An institution with its key, a test-CA certificate imported and activated in the domain given (D1).</summary>
        static SPBObject Party(string ispb, string entity, string domain = "D1")
        {
            // The certificate is later linked to this key because the CSR comes from it.
            string key = HSMDinamo.Instance.SPBGenerateKey(ispb, domain, false);
            byte[] csr = HSMDinamo.Instance.SPBGenerateCSR(key, SPBObject.FormatSubject(ispb, "00001", "01", entity, "Brasilia", "DF"));
            var item = new SPBObject();
            item.LoadX509Certificate(TestCa.Sign(csr, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(365)));
            HSMDinamo.Instance.SPBImportCertificate(null, domain, item, false);
            HSMDinamo.Instance.SPBActivateCertificate(null, domain, item.CAId, item.SN, false);
            return item;
        }

        /// <summary>A Message screen with the origin and destination combos pointed at the two parties.</summary>
        static Message Open(SPBObject origin, SPBObject destination)
        {
            var msg = new Message { MdiParent = Ui.Mdi() };
            msg.Show();
            Pick(Ui.Find<ComboBox>(msg, "cmbOrigin"), origin);
            Pick(Ui.Find<ComboBox>(msg, "cmbDestination"), destination);
            return msg;
        }

        static void Pick(ComboBox combo, SPBObject item)
        {
            // Combo entries are matched by certificate serial; First throws if the party is not
            // listed, which fails the test early.
            combo.SelectedItem = combo.Items.Cast<ComboboxItem>().First(i => i.Value.SN == item.SN);
        }

        [Fact]
        public void EncodeThenDecodeReturnsTheTextWithPartiesFromTheHeader()
        {
            Hsm.Fresh();
            SPBObject a = Party("AAAA0001", "Banco Origem"), b = Party("BBBB0002", "Banco Destino");
            Ui.Run(() =>
            {
                var msg = Open(a, b);
                var text = Ui.Find<TextBox>(msg, "txtMessage");
                text.Text = "Olá, transferência SPB";
                Ui.Call(msg, "btnEncrypt_Click", null, EventArgs.Empty);
                // After encoding, the status label says decoding is allowed.
                Assert.Equal("Operação de decodificação liberada", Ui.Find<Label>(msg, "txtStatus").Text);
                // The screen keeps the chosen parties in private fields, read here by name.
                Assert.Equal(a.SN, Ui.Get<SPBObject>(msg, "itemSPBOrigin").SN);
                Assert.Equal(b.SN, Ui.Get<SPBObject>(msg, "itemSPBDestination").SN);
                // Clearing the box proves that decoding refills it.
                text.Text = "";
                Ui.Call(msg, "btnDecrypt_Click", null, EventArgs.Empty);
                Assert.Equal("Olá, transferência SPB", text.Text);
                // Decoded as hex, the box counts its bytes, not its characters.
                text.Text = "";
                // Index 2 is the hex choice, as also used in the damaged-message test.
                Ui.Find<ComboBox>(msg, "cmbEncoding").SelectedIndex = 2;
                Ui.Call(msg, "btnDecrypt_Click", null, EventArgs.Empty);
                // The 22-character text decodes to 44 bytes, two per character.
                Assert.Equal("N. de Bytes: 44", Ui.Find<TextBox>(msg, "txtSizeEncrypt").Text);
                // No error message is raised anywhere in this run.
                Assert.Empty(Ui.Messages);
            });
        }

        [Fact]
        public void ProcessMessageAndHeaderDialogReadTheHeaderTheTestEncodes()
        {
            Hsm.Fresh();
            SPBObject a = Party("AAAA0001", "Banco Origem"), b = Party("BBBB0002", "Banco Destino");
            // Encoded from b to a, against the combos' choice, so the parties can only come from the header.
            byte[] enc = HSMDinamo.Instance.SPBEncode(b.ISPBWithDomain, a.ISPBWithDomain,
                System.Text.Encoding.BigEndianUnicode.GetBytes("Mensagem de teste"), 0, 0);
            Ui.Run(() =>
            {
                var msg = Open(a, b);
                // processMessage is private; it fills the origin and destination boxes from the
                // header of these bytes.
                Ui.Call(msg, "processMessage", enc);
                // The result box gets the same bytes as hex, which the later decode reads.
                Ui.Find<TextBox>(msg, "txtResult").Text = Util.ShowEncMsg(enc);
                Assert.Equal("Origem: " + b.EntityCapitalize, Ui.Find<TextBox>(msg, "txtOrigemDecrypt").Text);
                Assert.Equal("Destino: " + a.EntityCapitalize, Ui.Find<TextBox>(msg, "txtDestDecrypt").Text);
                string[] shown = null;
                // The answer copies the header dialog's six boxes and closes it.
                Ui.Answer(f => { shown = new[] { "txtCAOrig", "txtSerialOrig", "txtCADest", "txtSerialDest", "txtVersion", "txtError" }.Select(n => Ui.Find<TextBox>(f, n).Text).ToArray(); f.Close(); });
                Ui.Call(msg, "btnHeader_Click", null, EventArgs.Empty);
                // Serials are shown zero-padded to 32 hex digits, and the version shown is byte 2
                // of the encoded message.
                Assert.Equal(new[] { "04 - SPB-Serasa", b.SN.PadLeft(32, '0'), "04 - SPB-Serasa", a.SN.PadLeft(32, '0'), enc[2].ToString(), "00 - Sem erros, segurança conferida" }, shown);
                Ui.Call(msg, "btnDecrypt_Click", null, EventArgs.Empty);
                Assert.Equal("Mensagem de teste", Ui.Find<TextBox>(msg, "txtMessage").Text);
            });
        }

        [Fact]
        public void DamagedMessageAndOddHexShowTheirErrors()
        {
            Hsm.Fresh();
            SPBObject a = Party("AAAA0001", "Banco Origem"), b = Party("BBBB0002", "Banco Destino");
            // Domain D2 holds only a certificate whose key is gone from the HSM.
            SPBObject c = Party("CCCC0003", "Banco Sem Chave", "D2");
            // Deleting the key leaves D2 with a certificate but no key.
            HSMDinamo.Instance.DeleteObject(new RSAKey { ObjName = HSMDinamo.Instance.CollectionSPB.First(x => x.SN == c.SN).ObjKeyName }, true);
            Ui.Run(() =>
            {
                var msg = Open(a, b);
                Ui.Find<ComboBox>(msg, "cmbDomainDestination").SelectedItem = "D2";
                // No destination is offered in D2, since its only certificate has no key.
                Assert.Equal(0, Ui.Find<ComboBox>(msg, "cmbDestination").Items.Count);
                // A new screen restores the D1 choices the rest of the test needs.
                msg = Open(a, b);
                var text = Ui.Find<TextBox>(msg, "txtMessage");
                var result = Ui.Find<TextBox>(msg, "txtResult");
                text.Text = "Mensagem íntegra";
                Ui.Call(msg, "btnEncrypt_Click", null, EventArgs.Empty);
                byte[] enc = Util.StringToByteArray(result.Text);
                // Flipping the lowest bit of the last byte damages the encoded message.
                enc[enc.Length - 1] ^= 0x01;
                result.Text = Util.ShowEncMsg(enc);
                text.Text = "";
                Ui.Call(msg, "btnDecrypt_Click", null, EventArgs.Empty);
                // Decoding fails: the box stays empty, and the single message carries code 5012
                // from SPBDecode.
                Assert.Equal("", text.Text);
                Assert.Single(Ui.Messages);
                Assert.StartsWith("5012 - SPBDecode:", Ui.Messages[0]);
                // Switching to hex turns the text into hex; one more digit makes its length odd.
                text.Text = "ABCD";
                Ui.Find<ComboBox>(msg, "cmbEncoding").SelectedIndex = 2;
                text.Text += "E";
                Ui.Call(msg, "btnEncrypt_Click", null, EventArgs.Empty);
                // Messages[1], after the decode error; code 1000 is the same conversion error
                // Util.StringToByteArray throws in ModelTests.
                Assert.Equal("1000 - Conversão HEXADECIMAL:A representação binária no formato HEXADECIMAL não pode ter um tamanho ímpar.", Ui.Messages[1]);
            });
        }
    }
}
