/*
 * Imports an encrypted PKCS#8 key file into the HSM as an RSA 2048 key. The caller sets FileName,
 * ISPB, Domains, Domain and Namespace before showing the dialog, because Load copies them into the
 * controls. OK normalises and checks the ISPB, derives the key id from it and the domain, and
 * imports the file with the typed secret. It then raises OnCreateKey with a key description built
 * locally and closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dinamo.Hsm;

namespace SPBSecConsole
{
    /// <summary>
    /// Imports the encrypted PKCS#8 key in FileName (as ExportKey writes it) as a new SPB key of
    /// ISPB and the chosen domain in Namespace, and raises OnCreateKey with it.
    /// </summary>
    public class ImportKey : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Label lblISPB;
        private System.Windows.Forms.TextBox txtISPB;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.ComboBox cmbDomain;
        private System.Windows.Forms.Label lblSecret;
        private System.Windows.Forms.TextBox txtSecret;
        private System.Windows.Forms.CheckBox chkExportable;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public event CreateKeyHandle OnCreateKey;

        public ICollection<String> Domains { get; set; }
        /// <summary>
        /// The prefilled domain; null, "" and Certificate.CDOMAIN all mean no domain.
        /// </summary>
        public String Domain { get; set; }
        public String Namespace { get; set; }
        public String FileName { get; set; }
        public String ISPB { get; set; }

        public ImportKey()
        {
            InitializeComponent();
        }

        private void ImportKey_Load(object sender, EventArgs e)
        {
            txtFile.Text = FileName;
            txtISPB.Text = ISPB;
            ImportCertificate.FillDomains(cmbDomain, Domains, Domain);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            String ispb = txtISPB.Text.Trim().ToUpper();
            // The text is trimmed and upper-cased first, so " ab123456 " becomes "AB123456" and
            // passes. "AB12345" has 7 characters and is rejected.
            if (ispb.Length != 8)
            {
                MessageBox.Show("Informe o ISPB com 8 caracteres.", "Importa Chave", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The domain is passed to SPBCalculateObjectId exactly as GetDomain returns it.
            String domain = ImportCertificate.GetDomain(cmbDomain);

            try
            {
                byte[] envelope = File.ReadAllBytes(FileName);
                // The id is the namespace, a slash, then the object id for this ISPB and domain;
                // with Namespace "ns" it reads "ns/" followed by that id.
                String keyId = Namespace + "/" + HSMDinamo.Instance.SPBCalculateObjectId(ispb, domain, DinamoClient.KEYNAME.SPB_GENERATE_KEY_NAME);
                int attr = chkExportable.Checked ? DinamoClient.EXPORTABLE_KEY : 0;

                // The key type is fixed to RSA 2048 whatever the file holds; the secret is passed
                // as typed, even when empty.
                HSMDinamo.Instance.PKCS8ImportKey(keyId, txtSecret.Text, (int)DinamoClient.DKeyType.DK_RSA_2048, attr, envelope);

                // The RSAKey is filled from the same values given to the import, not read back
                // from the HSM.
                OnCreateKey?.Invoke(new RSAKey
                {
                    ObjName = keyId,
                    ObjType = (int)DinamoClient.DKeyType.DK_RSA_2048,
                    ObjKeyLen = 2048,
                    IsExportable = chkExportable.Checked
                });
                // The success message shows the full key id, namespace included.
                MessageBox.Show(String.Format("Chave {0} importada.", keyId), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (SPBSecConsoleException ex)
            {
                // A wrong secret lands here; the dialog stays open to try again.
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The null-conditional call skips the notice when there is no main form; the
                // dialog then closes.
                FrmMain.GetMainForm()?.OnNetworkError();
            }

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
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.lblISPB = new System.Windows.Forms.Label();
            this.txtISPB = new System.Windows.Forms.TextBox();
            this.lblDomain = new System.Windows.Forms.Label();
            this.cmbDomain = new System.Windows.Forms.ComboBox();
            this.lblSecret = new System.Windows.Forms.Label();
            this.txtSecret = new System.Windows.Forms.TextBox();
            this.chkExportable = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(12, 15);
            this.lblFile.Name = "lblFile";
            this.lblFile.Text = "Arquivo";
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(80, 12);
            this.txtFile.Name = "txtFile";
            this.txtFile.ReadOnly = true;
            this.txtFile.Size = new System.Drawing.Size(300, 20);
            this.txtFile.TabStop = false;
            // 
            // lblISPB
            // 
            this.lblISPB.AutoSize = true;
            this.lblISPB.Location = new System.Drawing.Point(12, 41);
            this.lblISPB.Name = "lblISPB";
            this.lblISPB.Text = "ISPB";
            // 
            // txtISPB
            // 
            this.txtISPB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtISPB.Location = new System.Drawing.Point(80, 38);
            this.txtISPB.MaxLength = 8;
            this.txtISPB.Name = "txtISPB";
            this.txtISPB.Size = new System.Drawing.Size(100, 20);
            this.txtISPB.TabIndex = 0;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(12, 67);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Text = "Domínio";
            // 
            // cmbDomain
            // 
            this.cmbDomain.Location = new System.Drawing.Point(80, 64);
            this.cmbDomain.Name = "cmbDomain";
            this.cmbDomain.Size = new System.Drawing.Size(200, 21);
            this.cmbDomain.TabIndex = 1;
            // 
            // lblSecret
            // 
            this.lblSecret.AutoSize = true;
            this.lblSecret.Location = new System.Drawing.Point(12, 94);
            this.lblSecret.Name = "lblSecret";
            this.lblSecret.Text = "Segredo";
            // 
            // txtSecret
            // 
            this.txtSecret.Location = new System.Drawing.Point(80, 91);
            this.txtSecret.Name = "txtSecret";
            this.txtSecret.PasswordChar = '*';
            this.txtSecret.Size = new System.Drawing.Size(200, 20);
            this.txtSecret.TabIndex = 2;
            // 
            // chkExportable
            // 
            this.chkExportable.AutoSize = true;
            this.chkExportable.Location = new System.Drawing.Point(80, 118);
            this.chkExportable.Name = "chkExportable";
            this.chkExportable.TabIndex = 3;
            this.chkExportable.Text = "Chave exportável";
            this.chkExportable.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(204, 146);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(293, 146);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ImportKey
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 178);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.lblISPB);
            this.Controls.Add(this.txtISPB);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.cmbDomain);
            this.Controls.Add(this.lblSecret);
            this.Controls.Add(this.txtSecret);
            this.Controls.Add(this.chkExportable);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportKey";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Importa Chave";
            this.Load += new System.EventHandler(this.ImportKey_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
