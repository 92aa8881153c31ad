/*
 * Imports the key and certificate of a PKCS#12 file into the HSM under Namespace and the chosen
 * domain. The caller sets FileName, Domains, Domain and Namespace before showing the dialog,
 * because Load reads them to fill the file label and the domain list. OK rejects an empty password
 * before calling the HSM. It then imports through the shared HSMDinamo.Instance, raises
 * OnCreateCertificate and closes. A network error notifies the main form and also closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dinamo.Hsm;

namespace SPBSecConsole
{
    /// <summary>
    /// Dialog that imports key and certificate from the PKCS#12 file FileName into a domain,
    /// asking the file's password and whether the key stays exportable.
    /// </summary>
    public class ImportFile : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.Label txtFile;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.ComboBox cmbDomain;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.CheckBox chkExportable;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public ICollection<String> Domains { get; set; }
        public String Domain { get; set; }
        public String Namespace { get; set; }
        public String FileName { get; set; }

        /// <summary>
        /// Raised with null after the import; the handler reloads what the file brought.
        /// </summary>
        public event CreateCertificateHandle OnCreateCertificate;

        public ImportFile()
        {
            InitializeComponent();
        }

        private void ImportFile_Load(object sender, EventArgs e)
        {
            txtFile.Text = FileName;
            // The domain list is filled from Domains, with Domain as the preselected entry.
            ImportCertificate.FillDomains(cmbDomain, Domains, Domain);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A null or empty password never reaches the HSM; the dialog stays open.
            if (String.IsNullOrEmpty(txtPassword.Text))
            {
                MessageBox.Show("Informe a senha do arquivo PKCS#12.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // GetDomain may return "", which the import call maps to null so the object gets no
            // domain.
            String domain = ImportCertificate.GetDomain(cmbDomain);

            try
            {
                // The attribute is DinamoClient.EXPORTABLE_KEY only when the box is ticked,
                // otherwise 0.
                HSMDinamo.Instance.PKCS12ImportFile(FileName, txtPassword.Text, Namespace, domain == "" ? null : domain,
                    chkExportable.Checked ? DinamoClient.EXPORTABLE_KEY : 0);

                // The handler gets null rather than an object, so it cannot tell from the argument
                // what was imported.
                if (OnCreateCertificate != null)
                    OnCreateCertificate(null);
            }
            catch (SPBSecConsoleException ex)
            {
                // A wrong password lands here; the dialog stays open for another try.
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The main form is told of the network error only if GetMainForm finds one; either
                // way the dialog closes below.
                FrmMain main = FrmMain.GetMainForm();
                if (main != null)
                    main.OnNetworkError();
            }

            // This is reached after a successful import or a network error, but not after a
            // console error.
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
            this.txtFile = new System.Windows.Forms.Label();
            this.lblDomain = new System.Windows.Forms.Label();
            this.cmbDomain = new System.Windows.Forms.ComboBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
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
            this.lblFile.Text = "Arquivo:";
            // 
            // txtFile
            // 
            this.txtFile.AutoSize = true;
            this.txtFile.Location = new System.Drawing.Point(90, 15);
            this.txtFile.Name = "txtFile";
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(12, 42);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Text = "Domínio:";
            // 
            // cmbDomain
            // 
            this.cmbDomain.Location = new System.Drawing.Point(90, 39);
            this.cmbDomain.Name = "cmbDomain";
            this.cmbDomain.Size = new System.Drawing.Size(300, 21);
            this.cmbDomain.TabIndex = 0;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 69);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Senha:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(90, 66);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(300, 20);
            this.txtPassword.TabIndex = 1;
            // 
            // chkExportable
            // 
            this.chkExportable.AutoSize = true;
            this.chkExportable.Location = new System.Drawing.Point(90, 94);
            this.chkExportable.Name = "chkExportable";
            this.chkExportable.TabIndex = 2;
            this.chkExportable.Text = "Chave exportável";
            this.chkExportable.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(210, 122);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(303, 122);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ImportFile
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(404, 158);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.cmbDomain);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkExportable);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportFile";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Importa Chave/Certificado (PKCS#12)";
            this.Load += new System.EventHandler(this.ImportFile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
