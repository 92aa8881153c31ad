/*
 * Drives a Windows Forms screen that encodes a typed or loaded message for a chosen origin and
 * destination through HSMDinamo.Instance.SPBEncode, and decodes an encoded message whose header
 * names its origin and destination. Load fills the namespace lists. Each namespace selection fills
 * its domain list, each domain selection fills its certificate list, and the chosen certificates
 * land in itemOrigin and itemDestination for encoding. Encoded bytes, whether produced here or
 * loaded from a file, go through processMessage, which matches header bytes against spbCollection
 * to set itemSPBOrigin and itemSPBDestination; txtResult_TextChanged then gates the decode button
 * on those matches. isBinary records whether txtMessage holds the Util.ShowEncMsg text form or
 * plain text, and every read of txtMessage depends on it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessagingToolkit.QRCode.Codec;
using System.Drawing;
using System.IO;

namespace SPBSecConsole
{
    public partial class Message : Form
    {
        /// <summary>
        /// Selected namespace and domain texts for each side, read by the filter lambdas. A
        /// namespace equal to the current user's name stands for objects whose Namespace is null,
        /// and the domain text "Sem domínio" stands for an empty Domain.
        /// </summary>
        string currentNamespaceOrigem = "";
        string currentNamespaceDestino = "";
        string currentDomainDestino = "";
        string currentDomainOrigem = "";
#region Atributos
        /// <summary>
        /// Object list from the HSM, set by DataRefresh. The namespace and domain handlers return
        /// early while it is null, and processMessage scans it.
        /// </summary>
        private List<SPBObject> spbCollection;
        /// <summary>
        /// True when txtMessage holds the Util.ShowEncMsg text form, which is read back with
        /// Util.StringToByteArray and counted as two characters per byte; false when it holds plain
        /// text.
        /// </summary>
        private bool isBinary;
        /// <summary>
        /// Entities found in the header of the current encoded message by processMessage; they
        /// decide whether decoding is allowed and which names go to SPBDecode.
        /// </summary>
        private SPBObject itemSPBOrigin;
        private SPBObject itemSPBDestination;
        /// <summary>
        /// Raw bytes of the last file loaded for encoding; only btnLoadEncrypt_Click reads or
        /// writes it.
        /// </summary>
        private byte[] pMsgEncrypt;
        /// <summary>
        /// Origin and destination picked in the combo boxes; btnEncrypt_Click encodes with them and
        /// does nothing when either is null.
        /// </summary>
        private SPBObject itemOrigin;
        private SPBObject itemDestination;
#endregion
#region Construtor
        public Message()
        {
            InitializeComponent();
        }
#endregion
#region Eventos
        /// <summary>
        /// Every control that depends on a selection starts disabled; the cascade of selection
        /// handlers enables controls as their lists fill.
        /// </summary>
        private void Message_Load(object sender, EventArgs e)
        {
            try
            {
                btnDecrypt.Enabled = false;
                btnEncrypt.Enabled = false;
                cmbDomainOrigin.Enabled = false;
                cmbDomainDestination.Enabled = false;
                cmbOrigin.Enabled = false;
                cmbDestination.Enabled = false;
                txtMessage.Enabled = false;
                txtResult.Enabled = false;
                // The object list must be loaded before the namespace indexes are set below,
                // because those handlers return early while spbCollection is null.
                DataRefresh();
                cmbNamespaceOrigin.Items.Clear();
                cmbNamespaceDestination.Items.Clear();
                // The current user's own name is always the first entry in both lists, followed by
                // each truster.
                cmbNamespaceOrigin.Items.Add(FrmMain.currentUser.UserName);
                cmbNamespaceDestination.Items.Add(FrmMain.currentUser.UserName);
                if (FrmMain.currentUser.Trusters.Count > 0)
                {
                    foreach (SPBUser user in FrmMain.currentUser.Trusters)
                    {
                        cmbNamespaceOrigin.Items.Add(user.UserName);
                        cmbNamespaceDestination.Items.Add(user.UserName);
                    }
                }
                else
                {
                    // With no trusters the single entry is the user's own namespace, so it is also
                    // stored here directly.
                    currentNamespaceDestino = currentNamespaceOrigem = FrmMain.currentUser.UserName;
                }
                // Setting index 0 raises SelectedValueChanged, which fills the domain list, which
                // in turn fills the certificate list for each side.
                cmbNamespaceOrigin.SelectedIndex = 0;
                cmbNamespaceDestination.SelectedIndex = 0;
                // A namespace list is selectable only when it offers a choice, that is, when there
                // is at least one truster.
                cmbNamespaceOrigin.Enabled = cmbNamespaceOrigin.Items.Count > 1;
                cmbNamespaceDestination.Enabled = cmbNamespaceDestination.Items.Count > 1;
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Closing is deferred to the Shown event so Close runs after loading finishes,
                // while the parent is notified now.
                this.Shown += new EventHandler(Form_CloseOnStart);
                ((FrmMain)MdiParent).OnNetworkError();
            }
            // Runs after either outcome. Selecting UTF-16BE raises
            // cmbEncoding_SelectedIndexChanged, which returns at once while txtMessage is empty.
            cmbEncoding.SelectedIndex = 1;
        }
        private void Form_CloseOnStart(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Resets the HSM object cache and reloads spbCollection from it; the combo lists are not
        /// rebuilt here.
        /// </summary>
        public void DataRefresh()
        {
            HSMDinamo.Instance.ResetObjects();
            spbCollection = HSMDinamo.Instance.CollectionSPB;
        }
        /// <summary>
        /// Clears both text panes and resets the selections. Clearing the destination selection
        /// leaves itemDestination as it was, because cmbDestination_SelectedValueChanged only
        /// assigns on a non-null item.
        /// </summary>
        private void btnLimpar_Click(object sender, EventArgs e)
        {
            txtResult.Text = "";
            txtMessage.Text = "";
            cmbDestination.SelectedIndex = -1;
            if (cmbOrigin.Items.Count > 0) cmbOrigin.SelectedIndex = 0;
        }
        /// <summary>
        /// Opens the Header dialog on the first 588 bytes of the encoded text. It needs strictly
        /// more than 588 bytes, so a 588-byte result opens nothing.
        /// </summary>
        private void btnHeader_Click(object sender, EventArgs e)
        {
            byte[] pResult = null;
            byte[] pHeader = new byte[588];
            if (pHeader.Length < 588) return;
            try
            {
                pResult = Util.StringToByteArray(txtResult.Text);
                if (pResult != null && pResult.Length > pHeader.Length)
                {
                    Array.Copy(pResult, pHeader, 588);
                    Header form = new Header();
                    form.SPBHeader = pHeader;
                    form.ShowDialog(this);
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Converts the current message text between views. The bytes are taken according to the
        /// current isBinary, then shown in Util.ShowEncMsg form for index 2 or as Default-encoding
        /// text otherwise, and isBinary is updated to match. Empty text leaves the flag untouched.
        /// </summary>
        private void cmbEncoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte[] pMsg = null;
            try
            {
                if (String.IsNullOrEmpty(txtMessage.Text.Trim())) return;
                if (isBinary)
                    pMsg = Util.StringToByteArray(txtMessage.Text.Trim());
                else
                    pMsg = System.Text.Encoding.Default.GetBytes(txtMessage.Text.Trim());
                if (cmbEncoding.SelectedIndex == 2)
                {
                    txtMessage.Text = Util.ShowEncMsg(pMsg);
                    isBinary = true;
                }
                else
                {
                    txtMessage.Text = System.Text.Encoding.Default.GetString(pMsg);
                    isBinary = false;
                }

            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnLoadEncrypt_Click(object sender, EventArgs e)
        {
            try
            {
                txtMessage.Text = "";
                // The shared dialog keeps Filter, CheckFileExists and Title between uses, so each
                // handler sets them again before showing it.
                ofDialog.Filter = "Todos os arquivos|*.*";
                ofDialog.CheckFileExists = true;
                ofDialog.Title = "Selecione o nome do arquivo a ser encriptado";
                if (ofDialog.ShowDialog() == DialogResult.OK)
                {
                    pMsgEncrypt = System.IO.File.ReadAllBytes(ofDialog.FileName);
                    // The file bytes are shown according to the chosen encoding: index 0 as
                    // Default-encoding text, index 1 as UTF-16 big-endian text, index 2 in
                    // Util.ShowEncMsg form with isBinary set.
                    switch (cmbEncoding.SelectedIndex)
                    {
                        case 0:
                            txtMessage.Text = System.Text.Encoding.Default.GetString(pMsgEncrypt);
                            // If the text is blank after trimming, the bytes are passed through
                            // Util.ChangeChar with 0x00 and 0x20 and decoded again.
                            if (String.IsNullOrEmpty(txtMessage.Text.Trim()))
                            {
                                pMsgEncrypt = Util.ChangeChar(pMsgEncrypt, 0x00, 0x20);
                                txtMessage.Text = System.Text.Encoding.Default.GetString(pMsgEncrypt);
                            }
                            isBinary = false;
                            break;
                        case 1:
                            txtMessage.Text = System.Text.Encoding.BigEndianUnicode.GetString(pMsgEncrypt);
                            isBinary = false;
                            break;
                        case 2:
                            txtMessage.Text = Util.ShowEncMsg(pMsgEncrypt);
                            isBinary = true;
                            break;
                    }
                    // A new plaintext invalidates any encoded result and its resolved header
                    // entities.
                    cleanDecrypt();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro: {0}",
                    ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnLoadDecrypt_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] pSPB = null;
                ofDialog.Filter = "Todos os arquivos|*.*";
                ofDialog.CheckFileExists = true;
                ofDialog.Title = "Selecione o nome do arquivo a ser decriptado";
                if (ofDialog.ShowDialog() == DialogResult.OK)
                {
                    pSPB = System.IO.File.ReadAllBytes(ofDialog.FileName);
                    txtMessage.Text = "";
                    // Header entities are resolved before txtResult.Text is set, so the
                    // TextChanged handler it raises already sees the new itemSPBOrigin and
                    // itemSPBDestination.
                    processMessage(pSPB);
                    txtResult.Text = Util.ShowEncMsg(pSPB);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro: {0}",
                    ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Shared refresh for the size label and the encode button, also called by the combo
        /// handlers. In binary mode the count halves the trimmed length, so "0A1B" shows 2 bytes;
        /// in text mode it is the character count. Encoding is enabled only with text and with both
        /// an origin and a destination selected.
        /// </summary>
        private void txtMessage_TextChanged(object sender, EventArgs e)
        {
            txtSizeEncrypt.Text = string.Format("N. de Bytes: {0}",
                (isBinary) ? txtMessage.Text.Trim().Length / 2 : txtMessage.Text.Trim().Length);
            btnEncrypt.Enabled = (txtMessage.Text.Trim().Length > 0) && cmbOrigin.SelectedIndex >= 0 && cmbDestination.SelectedIndex >= 0;
        }
        private void btnEncrypt_Click(object sender, EventArgs e)
        {
            byte[] pMsg = null;
            byte[] pEncode = null;
            if (String.IsNullOrEmpty(txtMessage.Text.Trim())) return;
            try
            {
                // Text mode always encodes as UTF-16 big-endian here, whatever the encoding combo
                // shows; binary mode parses the byte text.
                if (isBinary)
                    pMsg = Util.StringToByteArray(txtMessage.Text.Trim());
                else
                    pMsg = System.Text.Encoding.BigEndianUnicode.GetBytes(txtMessage.Text.Trim());
                if (itemOrigin != null && itemDestination != null)
                {
                    uint flags = 0;
                    // The V3 checkbox, checked by default, maps to HSMDinamo.FlagV3; unchecked
                    // sends flags 0.
                    if (chkV3.Checked) flags = HSMDinamo.FlagV3;
                    pEncode = HSMDinamo.Instance.SPBEncode(itemOrigin.ISPBWithDomain, itemDestination.ISPBWithDomain,
                                                  pMsg, 0, flags);
                    txtResult.Text = Util.ShowEncMsg(pEncode);
                    // Setting txtResult.Text has already raised TextChanged with the previous
                    // header entities. processMessage then resolves the new header, and the
                    // explicit call below refreshes the labels and the decode button with it.
                    processMessage(pEncode);
                }
                // Also runs when no encoding happened because itemOrigin or itemDestination was
                // null.
                txtResult_TextChanged(null, null);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The parent is captured before Close so it can still be notified once this form
                // is closed.
                FrmMain frmMain = (FrmMain)MdiParent;
                Close();
                frmMain.OnNetworkError();
            }
        }
        /// <summary>
        /// Recomputes the decode pane from txtResult and the resolved header entities, halving the
        /// trimmed text length for the byte count. Decoding needs more than 588 bytes: 1178
        /// characters give 589 bytes and enable it, while 1176 give 588 and do not. It also needs
        /// both entities and the destination's private key in the HSM.
        /// </summary>
        private void txtResult_TextChanged(object sender, EventArgs e)
        {
            txtOrigemDecrypt.Text = (itemSPBOrigin != null) ? string.Format("Origem: {0}", itemSPBOrigin.EntityCapitalize) :
                "Origem: Desconhecida";
            txtDestDecrypt.Text = (itemSPBDestination != null) ? string.Format("Destino: {0}", itemSPBDestination.EntityCapitalize) :
                "Destino: Desconhecida";
            txtSizeDecrypt.Text = string.Format("N. de Bytes: {0}",
                                    txtResult.Text.Trim().Length / 2);
            btnDecrypt.Enabled = (txtResult.Text.Trim().Length / 2 > 588) &&
                                 (itemSPBDestination != null) &&
                                 (itemSPBOrigin != null) &&
                                 (itemSPBDestination.IsPrivateKeyPresent);
            // The status reports the first missing requirement, in this order: origin,
            // destination, destination key. Size does not affect the status.
            if (itemSPBOrigin == null)
            {
                txtStatus.Text = "Certificado de Origem não encontrado no HSM";
                txtStatus.ForeColor = Color.Red;
            }
            else if (itemSPBDestination == null)
            {
                txtStatus.Text = "Certificado de Destino não encontrado no HSM";
                txtStatus.ForeColor = Color.Red;
            }
            else if (!itemSPBDestination.IsPrivateKeyPresent)
            {
                txtStatus.Text = "Chave do certificado de destino não encontrada no HSM";
                txtStatus.ForeColor = Color.Red;
            }
            else
            {
                txtStatus.Text = "Operação de decodificação liberada";
                txtStatus.ForeColor = Color.Blue;
            }
        }
        /// <summary>
        /// Empties the encoded pane and forgets the header entities.
        /// </summary>
        private void cleanDecrypt()
        {
            txtResult.Text = "";
            txtSizeDecrypt.Text = "";
            itemSPBOrigin = null;
            itemSPBDestination = null;
        }
        /// <summary>
        /// Identifies the origin and destination objects named in an encoded header. Inputs shorter
        /// than 588 bytes return at once and keep the previous matches.
        /// </summary>
        private void processMessage(byte[] SPBHeader)
        {
            if (SPBHeader.Length < 588) return;
            itemSPBDestination = null;
            itemSPBOrigin = null;
            // Byte 10 is compared with CAId as two digits, so a value of 5 becomes "05"; byte 43
            // is handled the same way for the origin.
            string Dest = string.Format("{0:00}", SPBHeader[10]);
            string Orig = string.Format("{0:00}", SPBHeader[43]);
            // Serial texts come from the ranges given to Util.ShowStr, with leading zeros trimmed,
            // so "000123AB" compares as "123AB" against SN.
            string SerialDest = Util.ShowStr(SPBHeader, 11, 42).TrimStart(new char[] { '0' });
            string SerialOrig = Util.ShowStr(SPBHeader, 44, 75).TrimStart(new char[] { '0' });
            // One object can match both sides. A later match overwrites an earlier one until both
            // are set, and then the scan stops.
            foreach (SPBObject itemSPB in spbCollection)
            {
                if ((itemSPB.SN == SerialOrig) && (Orig == itemSPB.CAId))
                {
                    itemSPBOrigin = itemSPB;
                }
                if ((itemSPB.SN == SerialDest) && (Dest == itemSPB.CAId))
                {
                    itemSPBDestination = itemSPB;
                }
                if ((itemSPBDestination != null) && (itemSPBOrigin != null)) break;
            }
        }
        /// <summary>
        /// Writes the plaintext to a file, converting it the way the encoding combo displays it;
        /// binary mode parses the untrimmed text. The shared dialog serves as a save picker with
        /// CheckFileExists off, and its extension and file name are reset as well.
        /// </summary>
        private void btnSaveEncrypt_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtMessage.Text.Trim())) return;
            try
            {
                byte[] pMsg = null;
                if (isBinary)
                    pMsg = Util.StringToByteArray(txtMessage.Text);
                else
                {
                    switch (cmbEncoding.SelectedIndex)
                    {
                        case 0:
                            pMsg = System.Text.Encoding.Default.GetBytes(txtMessage.Text);
                            break;
                        case 1:
                            pMsg = System.Text.Encoding.BigEndianUnicode.GetBytes(txtMessage.Text);
                            break;
                    }
                }
                ofDialog.Filter = "Todos os arquivos|*.*";
                ofDialog.DefaultExt = "dec";
                ofDialog.CheckFileExists = false;
                ofDialog.FileName = "";
                ofDialog.Title = "Selecione o nome para gravação do arquivo de saída";
                if (ofDialog.ShowDialog() == DialogResult.OK)
                {
                    System.IO.File.WriteAllBytes(ofDialog.FileName, pMsg);
                    MessageBox.Show(string.Format("Mensagem aberta salva no arquivo {0}",
                        ofDialog.FileName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain frmMain = (FrmMain)MdiParent;
                Close();
                frmMain.OnNetworkError();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro: {0}",
                    ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Writes the bytes parsed from the encoded text pane to a file chosen through the same
        /// shared dialog.
        /// </summary>
        private void btnSaveDecrypt_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtResult.Text.Trim())) return;
            try
            {
                byte[] pMsg = Util.StringToByteArray(txtResult.Text);
                ofDialog.Filter = "Todos os arquivos|*.*";
                ofDialog.CheckFileExists = false;
                ofDialog.DefaultExt = "enc";
                ofDialog.FileName = "";
                ofDialog.Title = "Selecione o nome para gravação do arquivo de saída";
                if (ofDialog.ShowDialog() == DialogResult.OK)
                {
                    System.IO.File.WriteAllBytes(ofDialog.FileName, pMsg);
                    MessageBox.Show(string.Format("Mensagem codificada salva no arquivo {0}",
                        ofDialog.FileName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro: {0}",
                    ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Decodes txtResult using names built from the header: "0", the header byte, "@", then the
        /// serial text, so a byte value of 3 and serial S give "03@S". The origin name is
        /// upper-cased, and each side is prefixed with "Namespace/" when its object has a
        /// namespace.
        /// </summary>
        private void btnDecrypt_Click(object sender, EventArgs e)
        {
            if (itemSPBDestination == null || itemSPBOrigin == null) return;
            string destino;
            string origem;
            try
            {
                byte[] pSPB = Util.StringToByteArray(txtResult.Text.Trim());
                byte[] pHDR = new byte[588];
                // Only the first 588 bytes are copied into pHDR to build the names; the full
                // parsed text goes to SPBDecode.
                Array.Copy(Util.StringToByteArray(txtResult.Text), pHDR, 588);
                origem = string.Format("0{0}@{1}",
                    pHDR[43], Util.ShowStr(pHDR, 44, 75)).ToUpper();
                if (!String.IsNullOrEmpty(itemSPBOrigin.Namespace)) origem = string.Format("{0}/{1}", itemSPBOrigin.Namespace, origem);
                destino = string.Format("0{0}@{1}",
                        pHDR[10], Util.ShowStr(pHDR, 11, 42));
                if (!String.IsNullOrEmpty(itemSPBDestination.Namespace)) destino = string.Format("{0}/{1}", itemSPBDestination.Namespace, destino);
                byte[] pMsg = HSMDinamo.Instance.SPBDecode(
                   origem,
                   destino,
                   pSPB, true, false);
                // The decoded bytes are displayed according to the encoding combo, and isBinary
                // follows index 2 so later reads of txtMessage parse the text the same way.
                isBinary = cmbEncoding.SelectedIndex == 2;
                switch (cmbEncoding.SelectedIndex)
                {
                    case 0:
                        txtMessage.Text = System.Text.Encoding.Default.GetString(pMsg);
                        break;
                    case 1:
                        txtMessage.Text = System.Text.Encoding.BigEndianUnicode.GetString(pMsg);
                        break;
                    case 2:
                        txtMessage.Text = Util.ShowEncMsg(pMsg);
                        break;
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain frmMain = (FrmMain)MdiParent;
                Close();
                frmMain.OnNetworkError();
            }
        }
        /// <summary>
        /// Selection text changes re-run the encode button check.
        /// </summary>
        private void cmbDestination_TextChanged(object sender, EventArgs e)
        {
            txtMessage_TextChanged(sender, null);
        }
        private void cmbOrigin_TextChanged(object sender, EventArgs e)
        {
            txtMessage_TextChanged(sender, null);
        }
        /// <summary>
        /// Rebuilds the origin domain list from the objects in the chosen namespace, where the
        /// user's own name matches a null Namespace, and shows empty domains as "Sem domínio".
        /// </summary>
        private void cmbNamespaceOrigin_SelectedValueChanged(object sender, EventArgs e)
        {
            currentNamespaceOrigem = (string)cmbNamespaceOrigin.SelectedItem;
            if (spbCollection == null) return;
            ICollection<string> cmbDomainOrigem = GetDomains(spbCollection.FindAll(x => x.Namespace == (currentNamespaceOrigem == FrmMain.currentUser.UserName ? null : currentNamespaceOrigem)));
            cmbDomainOrigin.Items.Clear();
            foreach (string item in cmbDomainOrigem)
            {
                cmbDomainOrigin.Items.Add(String.IsNullOrEmpty(item) ? "Sem domínio" : item);
            }
            if (cmbDomainOrigem.Count > 0) cmbDomainOrigin.SelectedIndex = 0;
            // Called directly as well, so the certificate list is rebuilt even when the domain
            // list is empty and no index was set.
            cmbDomainOrigin_SelectedValueChanged(null, null);
            txtMessage_TextChanged(sender, null);
            // The list is locked when it holds one domain or none.
            cmbDomainOrigin.Enabled = cmbDomainOrigin.Items.Count > 1;
        }
        /// <summary>
        /// Same cascade as the origin side, for destination namespaces and domains.
        /// </summary>
        private void cmbNamespaceDestination_SelectedValueChanged(object sender, EventArgs e)
        {
            currentNamespaceDestino = (string)cmbNamespaceDestination.SelectedItem;
            if (spbCollection == null) return;
            ICollection<string> cmbDomainDestino = GetDomains(spbCollection.FindAll(x => x.Namespace == (currentNamespaceDestino == FrmMain.currentUser.UserName ? null : currentNamespaceDestino)));
            cmbDomainDestination.Items.Clear();
            foreach (string item in cmbDomainDestino)
            {
                cmbDomainDestination.Items.Add(String.IsNullOrEmpty(item) ? "Sem domínio" : item);
            }
            if (cmbDomainDestino.Count > 0) cmbDomainDestination.SelectedIndex = 0;
            cmbDomainDestination_SelectedValueChanged(null, null);
            txtMessage_TextChanged(sender, null);
            cmbDomainDestination.Enabled = cmbDomainDestination.Items.Count > 1;
        }
        /// <summary>
        /// Returns each distinct Domain once, in first-seen order; null and empty count as separate
        /// entries.
        /// </summary>
        private ICollection<string> GetDomains(List<SPBObject> itens)
        {
            ICollection<string> dominios = new List<string>();
            foreach (SPBObject item in itens)
            {
                if (!dominios.Contains(item.Domain))
                {
                    dominios.Add(item.Domain);
                }
            }
            return dominios;
        }
        /// <summary>
        /// Lists the origin certificates in the chosen namespace and domain that are active and
        /// have a private key present. With one entry the list is preselected and locked.
        /// </summary>
        private void cmbDomainOrigin_SelectedValueChanged(object sender, EventArgs e)
        {
            currentDomainOrigem = (string)cmbDomainOrigin.SelectedItem;
            if (spbCollection == null) return;
            ICollection<SPBObject> certificadosOrigem = spbCollection.FindAll(x => (x.Namespace == (currentNamespaceOrigem == FrmMain.currentUser.UserName ? null : currentNamespaceOrigem)) && (x.Domain == (currentDomainOrigem == "Sem domínio" ? "" : currentDomainOrigem)) && x.IsPrivateKeyPresent && (x.IsActive));
            cmbOrigin.Items.Clear();
            foreach (SPBObject item in certificadosOrigem)
            {
                cmbOrigin.Items.Add(new ComboboxItem(item.EntityCapitalize, item));
            }
            if (certificadosOrigem.Count > 0) cmbOrigin.SelectedIndex = 0;
            cmbOrigin.Sorted = true;
            txtMessage_TextChanged(sender, null);
            cmbOrigin.Enabled = cmbOrigin.Items.Count > 1;
        }
        /// <summary>
        /// Destination certificates need only be active and not IsError; no private key is required
        /// here.
        /// </summary>
        private void cmbDomainDestination_SelectedValueChanged(object sender, EventArgs e)
        {
            currentDomainDestino = (string)cmbDomainDestination.SelectedItem;
            if (spbCollection == null) return;
            ICollection<SPBObject> certificadosDestino = spbCollection.FindAll(x => (x.Namespace == (currentNamespaceDestino == FrmMain.currentUser.UserName ? null : currentNamespaceDestino)) && (x.Domain == (currentDomainDestino == "Sem domínio" ? "" : currentDomainDestino)) && (x.IsActive));
            cmbDestination.Items.Clear();
            foreach (SPBObject item in certificadosDestino)
            {
                if (!item.IsError) cmbDestination.Items.Add(new ComboboxItem(item.EntityCapitalize, item));
            }
            if (cmbDestination.Items.Count > 0) cmbDestination.SelectedIndex = 0;
            cmbDestination.Sorted = true;
            txtMessage_TextChanged(sender, null);
            cmbDestination.Enabled = cmbDestination.Items.Count > 1;
        }
        /// <summary>
        /// Stores the chosen destination for encoding and enables the encoded pane; a cleared
        /// selection leaves itemDestination unchanged.
        /// </summary>
        private void cmbDestination_SelectedValueChanged(object sender, EventArgs e)
        {
            if(cmbDestination.SelectedItem != null)
            {
                itemDestination = ((ComboboxItem)cmbDestination.SelectedItem).Value;
            }
            txtResult.Enabled = true;
        }
        /// <summary>
        /// Stores the chosen origin; the message box stays enabled once any origin has been chosen.
        /// </summary>
        private void cmbOrigin_SelectedValueChanged(object sender, EventArgs e)
        {
            if(cmbOrigin.SelectedItem != null)
            {
                itemOrigin = ((ComboboxItem)cmbOrigin.SelectedItem).Value;
            }
            txtMessage.Enabled = itemOrigin != null;
        }
#endregion
    }
}
