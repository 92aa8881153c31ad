/*
 * Imports into the HSM every certificate of a file the user browses to, under Namespace and the
 * chosen domain. OK first reads and parses the whole file with ReadCertificates, so a bad file
 * stops the import before any call to the HSM. Each certificate is then imported and looked up
 * again. The object that was found, not the parsed one, is passed to OnCreateCertificate and, if
 * asked, activated and passed to OnActiveCertificate. A summary of how many were imported closes
 * the dialog, except after a network error, which closes it at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Dialog that imports into a domain every certificate of a file the user picks: a zip of
    /// .cer entries, as the purge of expired certificates writes it, or a single certificate (DER
    /// or PEM). Each imported certificate is activated when asked.
    /// </summary>
    public class ImportFileCertificate : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btnFile;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.ComboBox cmbDomain;
        private System.Windows.Forms.CheckBox chkActivate;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public ICollection<String> Domains { get; set; }
        public String Domain { get; set; }
        public String Namespace { get; set; }

        public event CreateCertificateHandle OnCreateCertificate;
        public event ActiveCertificateHandle OnActiveCertificate;

        public ImportFileCertificate()
        {
            InitializeComponent();
        }

        private void ImportFileCertificate_Load(object sender, EventArgs e)
        {
            ImportCertificate.FillDomains(cmbDomain, Domains, Domain);
        }

        private void btnFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofDialog = new OpenFileDialog())
            {
                ofDialog.Filter = "Certificados|*.zip;*.cer|Todos os arquivos|*.*";
                ofDialog.Title = "Selecione o arquivo de certificados a ser importado";

                if (ofDialog.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = ofDialog.FileName;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // File.Exists is also false when no file has been chosen and the text is empty.
            if (!File.Exists(txtFile.Text))
            {
                MessageBox.Show("Selecione o arquivo de certificados.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            String domain = ImportCertificate.GetDomain(cmbDomain);
            // Counts imports that returned without throwing, whether or not the lookup or
            // activation after them succeeds.
            int counter = 0;
            List<SPBObject> certificates;

            try
            {
                // Any failure while reading or parsing, such as a damaged zip or a non-certificate
                // entry, is caught here and nothing is imported.
                certificates = ReadCertificates(txtFile.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao ler o arquivo: " + ex.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                foreach (var item in certificates)
                {
                    // An empty domain is passed as null; the CIP flag comes from the parsed
                    // certificate.
                    HSMDinamo.Instance.SPBImportCertificate(Namespace, domain == "" ? null : domain, item, item.IsCIPCertificate);
                    counter++;

                    // ResetObjects is called before each lookup, and FindObject then searches for
                    // the imported item by namespace and domain.
                    HSMDinamo.Instance.ResetObjects();
                    SPBObject created = ImportCertificate.FindObject(Namespace, domain, item);
                    // A certificate that cannot be found again is still counted, but no event is
                    // raised and it is not activated.
                    if (created == null)
                        continue;

                    if (OnCreateCertificate != null)
                        OnCreateCertificate(created);

                    if (chkActivate.Checked)
                    {
                        // Activation takes the namespace, CA id and serial number from the object
                        // that was found.
                        HSMDinamo.Instance.SPBActivateCertificate(created.Namespace, domain, created.CAId, created.SN, created.IsCIPCertificate);
                        if (OnActiveCertificate != null)
                            OnActiveCertificate(created);
                    }
                }
            }
            catch (SPBSecConsoleException ex)
            {
                // A console error ends the loop and falls through to the summary. Because counter
                // rises as soon as the import returns, a failed activation of the third of 5
                // certificates still reads "3 de 5".
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain main = FrmMain.GetMainForm();
                if (main != null)
                    main.OnNetworkError();
                // After a network error the dialog closes without the summary.
                this.Close();
                return;
            }

            // Those imported before an error are counted too.
            MessageBox.Show(String.Format("{0} de {1} certificados importados.", counter, certificates.Count), "Importação", MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Close();
        }

        /// <summary>
        /// The certificates of the .cer entries of a zip (told by its "PK" signature), or of the
        /// file itself. Throws when one is not a certificate, before anything is imported.
        /// </summary>
        private static List<SPBObject> ReadCertificates(String fileName)
        {
            List<SPBObject> list = new List<SPBObject>();
            // The whole file is read up front; its first two bytes decide whether it is treated as
            // a zip.
            byte[] bytes = File.ReadAllBytes(fileName);

            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                using (var archive = ZipFile.OpenRead(fileName))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Entries whose names do not end in .cer, in any letter case, are skipped.
                        // A zip with none of them yields an empty list and a "0 de 0" summary.
                        if (!entry.Name.EndsWith(".cer", StringComparison.OrdinalIgnoreCase))
                            continue;
                        using (var stream = entry.Open())
                        using (var ms = new MemoryStream())
                        {
                            // The entry is copied into memory because LoadX509Certificate takes a
                            // byte array.
                            stream.CopyTo(ms);
                            list.Add(LoadCertificate(ms.ToArray()));
                        }
                    }
                }
            }
            else
            {
                // Any file without the zip signature is loaded as exactly one certificate.
                list.Add(LoadCertificate(bytes));
            }
            return list;
        }

        /// <summary>
        /// Builds a new SPBObject and loads it from the raw certificate bytes.
        /// </summary>
        private static SPBObject LoadCertificate(byte[] bytes)
        {
            SPBObject item = new SPBObject();
            item.LoadX509Certificate(bytes);
            return item;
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
            this.btnFile = new System.Windows.Forms.Button();
            this.lblDomain = new System.Windows.Forms.Label();
            this.cmbDomain = new System.Windows.Forms.ComboBox();
            this.chkActivate = new System.Windows.Forms.CheckBox();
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
            this.txtFile.Location = new System.Drawing.Point(90, 12);
            this.txtFile.Name = "txtFile";
            this.txtFile.ReadOnly = true;
            this.txtFile.Size = new System.Drawing.Size(264, 20);
            this.txtFile.TabIndex = 0;
            // 
            // btnFile
            // 
            this.btnFile.Location = new System.Drawing.Point(360, 11);
            this.btnFile.Name = "btnFile";
            this.btnFile.Size = new System.Drawing.Size(30, 22);
            this.btnFile.TabIndex = 1;
            this.btnFile.Text = "...";
            this.btnFile.UseVisualStyleBackColor = true;
            this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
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
            this.cmbDomain.TabIndex = 2;
            // 
            // chkActivate
            // 
            this.chkActivate.AutoSize = true;
            this.chkActivate.Location = new System.Drawing.Point(90, 68);
            this.chkActivate.Name = "chkActivate";
            this.chkActivate.TabIndex = 3;
            this.chkActivate.Text = "Ativa certificados";
            this.chkActivate.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(210, 96);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(303, 96);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ImportFileCertificate
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(404, 132);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnFile);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.cmbDomain);
            this.Controls.Add(this.chkActivate);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportFileCertificate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Importa Arquivo de Certificados";
            this.Load += new System.EventHandler(this.ImportFileCertificate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
