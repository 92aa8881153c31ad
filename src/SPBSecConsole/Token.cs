/*
 * Assigns a one-time-password token to CurrentUser through HSMDinamo, as either an event (counter)
 * token or a time token with an initial time and step in seconds. The user types a hex seed or
 * generates a random one. Each valid edit of the seed refreshes cached base32 and base64 copies,
 * which the QR code and view buttons read to build an otpauth URI or show both encodings. OK, QR
 * code and view each recheck the seed with OnlyHexInString first, and CurrentUser must be set
 * before OK or QR code is pressed because its UserName is read.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SPBSecConsole
{
    public class Token : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox grpAuth;
        private System.Windows.Forms.RadioButton rbTime;
        private System.Windows.Forms.RadioButton rbEvent;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblSeed;
        private System.Windows.Forms.TextBox txtSeed;
        private System.Windows.Forms.Label lblInitialTime;
        private System.Windows.Forms.Label lblStep;
        private System.Windows.Forms.TextBox txtInitialTime;
        private System.Windows.Forms.TextBox txtStep;
        private System.Windows.Forms.Label lblSegundos1;
        private System.Windows.Forms.Label lblSegundos2;
        private System.Windows.Forms.Button btnGenerateSeed;
        private System.Windows.Forms.Button btnQRCode;
        private System.Windows.Forms.Button btnView;

        /// <summary>
        /// Set by the caller before the dialog is used; its UserName goes into the messages and the
        /// otpauth label, and the whole object is passed to the HSMDinamo assign calls.
        /// </summary>
        public SPBUser CurrentUser { get; set; }

        public Token()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // An empty or odd-length seed is rejected here, and the dialog stays open so it can be
            // corrected.
            if (!OnlyHexInString(txtSeed.Text))
            {
                MessageBox.Show("Erro : Semente não é um valor Hexadecimal", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try
            {
                // The seed is trimmed and uppercased before it is sent. Neither radio button
                // starts checked, so with no mode chosen nothing is assigned and the dialog closes
                // without a message.
                if (rbEvent.Checked && (!(String.IsNullOrEmpty(txtSeed.Text.Trim()))))
                {
                    HSMDinamo.Instance.AssignEventToken(CurrentUser, txtSeed.Text.Trim().ToUpper());
                    MessageBox.Show(String.Format("Token de evento atribuído ao usuário {0}.", CurrentUser.UserName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (rbTime.Checked && (!(String.IsNullOrEmpty(txtSeed.Text.Trim()))))
                {
                    // A failed parse leaves 0, so an empty box sends 0. The key filters and
                    // MaxLength 3 keep both values between 0 and 999, which fits Int16 for the
                    // step.
                    UInt64 initialTime = 0;
                    UInt64.TryParse(txtInitialTime.Text, out initialTime);
                    Int16 step = 0;
                    Int16.TryParse(txtStep.Text, out step);
                    HSMDinamo.Instance.AssignTimeToken(CurrentUser, txtSeed.Text.Trim().ToUpper(), initialTime, step);
                    MessageBox.Show(String.Format("Token de tempo atribuído ao usuário {0}.", CurrentUser.UserName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain main = FrmMain.GetMainForm();
                if (main != null)
                    main.OnNetworkError();
                this.Close();
            }

            // Reached after a success, after a console error, and when no mode was chosen.
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The time fields are cleared as well as hidden, so values typed in time mode do not stay
        /// behind in event mode.
        /// </summary>
        private void rbEvent_CheckedChanged(object sender, EventArgs e)
        {
            if (rbEvent.Checked)
            {
                lblInitialTime.Visible = false;
                txtInitialTime.Visible = false;
                lblStep.Visible = false;
                txtStep.Visible = false;
                lblSegundos1.Visible = false;
                lblSegundos2.Visible = false;
                txtStep.Text = "";
                txtInitialTime.Text = "";
            }
        }

        /// <summary>
        /// Each time this mode is selected, the step resets to 30 and the initial time to 0, which
        /// overwrites any earlier edits.
        /// </summary>
        private void rbTime_CheckedChanged(object sender, EventArgs e)
        {
            if (rbTime.Checked)
            {
                lblInitialTime.Visible = true;
                txtInitialTime.Visible = true;
                lblSegundos1.Visible = true;
                lblSegundos2.Visible = true;
                lblStep.Visible = true;
                txtStep.Visible = true;
                txtStep.Text = (30).ToString();
                txtInitialTime.Text = (0).ToString();
            }
        }


        /// <summary>
        /// Converts each pair of hex digits into one byte, so "0AFF" becomes {0x0A, 0xFF}. Callers
        /// first make sure the length is even with OnlyHexInString, because an odd last index would
        /// make Substring(x, 2) run past the end.
        /// </summary>
        public static byte[] StringToByteArray(String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Only hex digits and backspace reach the box; marking any other key as handled stops it
        /// from being inserted.
        /// </summary>
        private void txtSeed_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), "[0-9a-fA-F]"))
            {
                if (e.KeyChar != '\b')
                {
                    e.Handled = true;
                }
            }
        }

        private void txtInitialTime_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar))
            {
                if (e.KeyChar != '\b')
                {
                    e.Handled = true;
                }
            }
        }

        private void txtStep_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar))
            {
                if (e.KeyChar != '\b')
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Twenty bytes from the cryptographic generator become 40 hex characters once
        /// BitConverter's dashes are removed, which fills txtSeed's MaxLength of 40. Setting Text
        /// raises TextChanged, which refreshes the cached encodings.
        /// </summary>
        private void btnGenerateSeed_Click(object sender, EventArgs e)
        {
            byte[] btBuffer = new byte[20];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(btBuffer);
            }

            txtSeed.Text = BitConverter.ToString(btBuffer).Replace("-",
                                                      string.Empty);
        }
        /// <summary>
        /// These hold the encodings of the last valid seed. While the text is invalid they keep
        /// older values, which is why the consuming buttons validate again.
        /// </summary>
        private string seedBase32 = "";
        private string seedBase64 = "";

        /// <summary>
        /// While the text is invalid, for example at odd length halfway through typing, both the
        /// caches and the QR button state stay as they were. Typing "0A" and then "0AF" leaves the
        /// cache holding "0A".
        /// </summary>
        private void txtSeed_TextChanged(object sender, EventArgs e)
        {
            if (OnlyHexInString(txtSeed.Text))
            {
                try
                {
                    byte[] bytes = StringToByteArray(txtSeed.Text);
                    seedBase32 = Base32Encoding.ToString(bytes);
                    seedBase64 = Convert.ToBase64String(bytes);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Erro : " + ex.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                btnQRCode.Enabled = (txtSeed.TextLength > 0);
            }
        }

        /*
         * TOTP - https://code.google.com/p/google-authenticator/wiki/KeyUriFormat
         * otpauth://TYPE/FORMAT?LABEL
         * 
         * Where TYPE is one of hotp OR totp
         * 
         * Where FORMAT is the following values concatenated with &:
         * 
         * secret=BASE32SECRET3232
         *    is the shared secret, which is base32 encoded. You can remove trailing '='s.
         * issuer=ACME%20Corp (optional)
         *    The provider or service this account is associated with, URL-encoded, e.g. ACME%20Corp or ACME%2520Corp, or you can use a URL.
         * algorithm=SHA1 (optional)
         *    One of SHA1, SHA256, or SHA512. If not specified, default is SHA1. If your client ignores this it is in violation of the spec.
         * digits=6 (optional)
         *    Either 6 or 8. The number of digits the client should display to the user. If not specified, default is 6. If your client ignores this it is in violation of the spec.
         * period=30 (optional, time-based only)
         *    The number of seconds this code is valid for; if not specified, a default of 30 is used. If your client ignores this it is in violation of the spec.
         * counter=123456 (optional, counter-based only)
         *    The initial counter value. If not specified, a default of 0 should be used (though this detail is unspecified in the HOTP RFC and other clients might start at 1).
         * 
         */
        private void btnQRCode_Click(object sender, EventArgs e)
        {
            if (!OnlyHexInString(txtSeed.Text))
            {
                MessageBox.Show("Erro : Semente não é um valor Hexadecimal", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int step = 0;
            int.TryParse(txtStep.Text, out step);
            string otpuri = string.Format("otpauth://{0}/{1}?secret={2}&{3}&algorithm=SHA1&digits=6&issuer=CyvaVio", rbEvent.Checked ? "hotp" : "totp", CurrentUser.UserName, seedBase32, rbEvent.Checked ? "counter=0" : string.Format("period={0}", step));
            QRCode qrCode = new QRCode(otpuri);
            qrCode.ShowDialog(this);
        }
        /// <summary>
        /// The anchored regex needs at least one hex character, and the even-length check makes
        /// every pair map to one byte. "" and "ABC" fail, and "0a1B" passes.
        /// </summary>
        public bool OnlyHexInString(string test)
        {
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z")
                   && (test.Length % 2 == 0);
        }

        /// <summary>
        /// The QR button stays disabled until TextChanged sees a valid seed.
        /// </summary>
        private void Token_Load(object sender, EventArgs e)
        {
            btnQRCode.Enabled = false;
        }

        private void btnView_Click(object sender, EventArgs e)
        {
            if (!OnlyHexInString(txtSeed.Text))
            {
                MessageBox.Show("Erro : Semente não é um valor Hexadecimal", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            ViewToken tk = new ViewToken(seedBase32, seedBase64);
            tk.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// txtSeed's MaxLength of 40 matches a generated 20-byte seed. Neither radio is checked
        /// here, so the time fields stay visible and empty until a mode is picked. btnOk is the
        /// AcceptButton, so Enter triggers OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpAuth = new System.Windows.Forms.GroupBox();
            this.rbTime = new System.Windows.Forms.RadioButton();
            this.rbEvent = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblSeed = new System.Windows.Forms.Label();
            this.txtSeed = new System.Windows.Forms.TextBox();
            this.lblInitialTime = new System.Windows.Forms.Label();
            this.lblStep = new System.Windows.Forms.Label();
            this.txtInitialTime = new System.Windows.Forms.TextBox();
            this.txtStep = new System.Windows.Forms.TextBox();
            this.lblSegundos1 = new System.Windows.Forms.Label();
            this.lblSegundos2 = new System.Windows.Forms.Label();
            this.btnGenerateSeed = new System.Windows.Forms.Button();
            this.btnQRCode = new System.Windows.Forms.Button();
            this.btnView = new System.Windows.Forms.Button();
            this.grpAuth.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpAuth
            // 
            this.grpAuth.Controls.Add(this.rbTime);
            this.grpAuth.Controls.Add(this.rbEvent);
            this.grpAuth.Location = new System.Drawing.Point(12, 58);
            this.grpAuth.Name = "grpAuth";
            this.grpAuth.Size = new System.Drawing.Size(139, 50);
            this.grpAuth.TabIndex = 0;
            this.grpAuth.TabStop = false;
            this.grpAuth.Text = "Tipo de Autenticação";
            // 
            // rbTime
            // 
            this.rbTime.AutoSize = true;
            this.rbTime.Location = new System.Drawing.Point(71, 27);
            this.rbTime.Name = "rbTime";
            this.rbTime.Size = new System.Drawing.Size(58, 17);
            this.rbTime.TabIndex = 1;
            this.rbTime.TabStop = true;
            this.rbTime.Text = "Tempo";
            this.rbTime.UseVisualStyleBackColor = true;
            this.rbTime.CheckedChanged += new System.EventHandler(this.rbTime_CheckedChanged);
            // 
            // rbEvent
            // 
            this.rbEvent.AutoSize = true;
            this.rbEvent.Location = new System.Drawing.Point(6, 27);
            this.rbEvent.Name = "rbEvent";
            this.rbEvent.Size = new System.Drawing.Size(59, 17);
            this.rbEvent.TabIndex = 0;
            this.rbEvent.TabStop = true;
            this.rbEvent.Text = "Evento";
            this.rbEvent.UseVisualStyleBackColor = true;
            this.rbEvent.CheckedChanged += new System.EventHandler(this.rbEvent_CheckedChanged);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(412, 114);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(501, 114);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblSeed
            // 
            this.lblSeed.AutoSize = true;
            this.lblSeed.Location = new System.Drawing.Point(12, 10);
            this.lblSeed.Name = "lblSeed";
            this.lblSeed.Size = new System.Drawing.Size(49, 13);
            this.lblSeed.TabIndex = 3;
            this.lblSeed.Text = "Semente";
            // 
            // txtSeed
            // 
            this.txtSeed.Location = new System.Drawing.Point(12, 28);
            this.txtSeed.MaxLength = 40;
            this.txtSeed.Multiline = true;
            this.txtSeed.Name = "txtSeed";
            this.txtSeed.Size = new System.Drawing.Size(576, 26);
            this.txtSeed.TabIndex = 4;
            this.txtSeed.TextChanged += new System.EventHandler(this.txtSeed_TextChanged);
            this.txtSeed.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSeed_KeyPress);
            // 
            // lblInitialTime
            // 
            this.lblInitialTime.AutoSize = true;
            this.lblInitialTime.Location = new System.Drawing.Point(157, 72);
            this.lblInitialTime.Name = "lblInitialTime";
            this.lblInitialTime.Size = new System.Drawing.Size(70, 13);
            this.lblInitialTime.TabIndex = 5;
            this.lblInitialTime.Text = "Tempo Inicial";
            // 
            // lblStep
            // 
            this.lblStep.AutoSize = true;
            this.lblStep.Location = new System.Drawing.Point(157, 92);
            this.lblStep.Name = "lblStep";
            this.lblStep.Size = new System.Drawing.Size(48, 13);
            this.lblStep.TabIndex = 6;
            this.lblStep.Text = "Duração";
            // 
            // txtInitialTime
            // 
            this.txtInitialTime.Location = new System.Drawing.Point(237, 69);
            this.txtInitialTime.MaxLength = 3;
            this.txtInitialTime.Name = "txtInitialTime";
            this.txtInitialTime.Size = new System.Drawing.Size(78, 20);
            this.txtInitialTime.TabIndex = 7;
            this.txtInitialTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInitialTime_KeyPress);
            // 
            // txtStep
            // 
            this.txtStep.Location = new System.Drawing.Point(237, 89);
            this.txtStep.MaxLength = 3;
            this.txtStep.Name = "txtStep";
            this.txtStep.Size = new System.Drawing.Size(78, 20);
            this.txtStep.TabIndex = 8;
            this.txtStep.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtStep_KeyPress);
            // 
            // lblSegundos1
            // 
            this.lblSegundos1.AutoSize = true;
            this.lblSegundos1.Location = new System.Drawing.Point(321, 72);
            this.lblSegundos1.Name = "lblSegundos1";
            this.lblSegundos1.Size = new System.Drawing.Size(55, 13);
            this.lblSegundos1.TabIndex = 9;
            this.lblSegundos1.Text = "Segundos";
            // 
            // lblSegundos2
            // 
            this.lblSegundos2.AutoSize = true;
            this.lblSegundos2.Location = new System.Drawing.Point(321, 92);
            this.lblSegundos2.Name = "lblSegundos2";
            this.lblSegundos2.Size = new System.Drawing.Size(55, 13);
            this.lblSegundos2.TabIndex = 10;
            this.lblSegundos2.Text = "Segundos";
            // 
            // btnGenerateSeed
            // 
            this.btnGenerateSeed.Location = new System.Drawing.Point(501, 4);
            this.btnGenerateSeed.Name = "btnGenerateSeed";
            this.btnGenerateSeed.Size = new System.Drawing.Size(87, 24);
            this.btnGenerateSeed.TabIndex = 11;
            this.btnGenerateSeed.Text = "Gera Semente";
            this.btnGenerateSeed.UseVisualStyleBackColor = true;
            this.btnGenerateSeed.Click += new System.EventHandler(this.btnGenerateSeed_Click);
            // 
            // btnQRCode
            // 
            this.btnQRCode.Location = new System.Drawing.Point(324, 114);
            this.btnQRCode.Name = "btnQRCode";
            this.btnQRCode.Size = new System.Drawing.Size(87, 24);
            this.btnQRCode.TabIndex = 18;
            this.btnQRCode.Text = "QRCode";
            this.btnQRCode.UseVisualStyleBackColor = true;
            this.btnQRCode.Click += new System.EventHandler(this.btnQRCode_Click);
            // 
            // btnView
            // 
            this.btnView.Location = new System.Drawing.Point(236, 114);
            this.btnView.Name = "btnView";
            this.btnView.Size = new System.Drawing.Size(87, 24);
            this.btnView.TabIndex = 19;
            this.btnView.Text = "Visualiza";
            this.btnView.UseVisualStyleBackColor = true;
            this.btnView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // Token
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 145);
            this.Controls.Add(this.btnView);
            this.Controls.Add(this.btnQRCode);
            this.Controls.Add(this.btnGenerateSeed);
            this.Controls.Add(this.lblSegundos2);
            this.Controls.Add(this.lblSegundos1);
            this.Controls.Add(this.txtStep);
            this.Controls.Add(this.txtInitialTime);
            this.Controls.Add(this.lblStep);
            this.Controls.Add(this.lblInitialTime);
            this.Controls.Add(this.txtSeed);
            this.Controls.Add(this.lblSeed);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpAuth);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Token";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Autenticação com 2o. fator";
            this.Load += new System.EventHandler(this.Token_Load);
            this.grpAuth.ResumeLayout(false);
            this.grpAuth.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
