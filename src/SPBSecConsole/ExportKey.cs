/*
 * Asks for the export secret twice and, on OK, has the HSM build the protected envelope for KeyId,
 * then writes the bytes to FileName. The format is chosen from CertId and the extension of
 * FileName. The caller sets the properties before showing the form.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Exports KeyId, protected by a secret typed twice, to FileName: with CertId and a .pfx or .p12
    /// FileName (Exporta Chave/Certificado) as PKCS#12 (key and certificate), otherwise (Exporta
    /// Chave, from a key or a certificate) as an encrypted PKCS#8 key.
    /// </summary>
    public class ExportKey : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblKey;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.Label lblSecret;
        private System.Windows.Forms.TextBox txtSecret;
        private System.Windows.Forms.Label lblSecret2;
        private System.Windows.Forms.TextBox txtSecret2;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public String Namespace { get; set; }
        public String KeyId { get; set; }
        public String CertId { get; set; }
        public String FileName { get; set; }

        public ExportKey()
        {
            InitializeComponent();
        }

        private void ExportKey_Load(object sender, EventArgs e)
        {
            // Only the key name is shown; both secret boxes start empty.
            txtKey.Text = KeyId;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Only equality is checked, so two empty boxes are equal and pass.
            if (txtSecret.Text != txtSecret2.Text)
            {
                MessageBox.Show("A confirmação não confere com o segredo.", "Exporta Chave", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Lower-casing makes ".PFX" and ".P12" count too; a name with no extension gives
                // an empty string and so takes the PKCS#8 branch.
                string ext = Path.GetExtension(FileName).ToLowerInvariant();
                // PKCS#12 needs both a certificate and a .pfx or .p12 name. For example, CertId
                // set with "a.p12" gives PKCS#12, while CertId set with "a.key", or no CertId with
                // "a.p12", gives PKCS#8.
                byte[] envelope = String.IsNullOrEmpty(CertId) || (ext != ".pfx" && ext != ".p12")
                    ? HSMDinamo.Instance.PKCS8ExportKey(KeyId, txtSecret.Text)
                    : HSMDinamo.Instance.PKCS12ExportKey(KeyId, CertId, txtSecret.Text);
                File.WriteAllBytes(FileName, envelope);
                MessageBox.Show(String.Format("Chave exportada para {0}.", FileName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning keeps the dialog open so the export can be retried, for instance with
                // another secret.
                return;
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain.GetMainForm()?.OnNetworkError();
            }

            // Reached after a successful export or after a network error.
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblKey = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.lblSecret = new System.Windows.Forms.Label();
            this.txtSecret = new System.Windows.Forms.TextBox();
            this.lblSecret2 = new System.Windows.Forms.Label();
            this.txtSecret2 = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new System.Drawing.Point(12, 15);
            this.lblKey.Name = "lblKey";
            this.lblKey.Text = "Chave";
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(90, 12);
            this.txtKey.Name = "txtKey";
            this.txtKey.ReadOnly = true;
            this.txtKey.Size = new System.Drawing.Size(290, 20);
            this.txtKey.TabStop = false;
            // 
            // lblSecret
            // 
            this.lblSecret.AutoSize = true;
            this.lblSecret.Location = new System.Drawing.Point(12, 41);
            this.lblSecret.Name = "lblSecret";
            this.lblSecret.Text = "Segredo";
            // 
            // txtSecret
            // 
            this.txtSecret.Location = new System.Drawing.Point(90, 38);
            this.txtSecret.Name = "txtSecret";
            this.txtSecret.PasswordChar = '*';
            this.txtSecret.Size = new System.Drawing.Size(200, 20);
            this.txtSecret.TabIndex = 0;
            // 
            // lblSecret2
            // 
            this.lblSecret2.AutoSize = true;
            this.lblSecret2.Location = new System.Drawing.Point(12, 67);
            this.lblSecret2.Name = "lblSecret2";
            this.lblSecret2.Text = "Confirmação";
            // 
            // txtSecret2
            // 
            this.txtSecret2.Location = new System.Drawing.Point(90, 64);
            this.txtSecret2.Name = "txtSecret2";
            this.txtSecret2.PasswordChar = '*';
            this.txtSecret2.Size = new System.Drawing.Size(200, 20);
            this.txtSecret2.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(204, 94);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(293, 94);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ExportKey
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 126);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.lblSecret);
            this.Controls.Add(this.txtSecret);
            this.Controls.Add(this.lblSecret2);
            this.Controls.Add(this.txtSecret2);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportKey";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Exporta Chave";
            this.Load += new System.EventHandler(this.ExportKey_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
