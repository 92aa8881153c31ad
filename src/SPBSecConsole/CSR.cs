/*
 * Collects the subject fields for a new key request and, on OK, has the HSM generate a PKCS#10
 * request for KeyName from them. The form is seeded from the properties the caller sets before
 * showing it. The returned bytes are wrapped as PEM and written to a file the user chooses. HSM
 * errors keep the dialog open, while a network error hands control to the main form to end the
 * session.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Generates a PKCS#10 request for KeyName with the subject built from the fields by
    /// SPBObject.FormatSubject, and saves it as PEM in a file the user picks.
    /// </summary>
    public class CSR : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblKeyName;
        private System.Windows.Forms.TextBox txtKeyName;
        private System.Windows.Forms.Label lblISPB;
        private System.Windows.Forms.TextBox txtISPB;
        private System.Windows.Forms.Label lblSISBACEN;
        private System.Windows.Forms.TextBox txtSISBACEN;
        private System.Windows.Forms.Label lblSequential;
        private System.Windows.Forms.TextBox txtSequential;
        private System.Windows.Forms.Label lblEntity;
        private System.Windows.Forms.TextBox txtEntity;
        private System.Windows.Forms.Label lblCity;
        private System.Windows.Forms.TextBox txtCity;
        private System.Windows.Forms.Label lblUF;
        private System.Windows.Forms.TextBox txtUF;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public String KeyName { get; set; }
        public String ISPB { get; set; }
        public String SISBACEN { get; set; }
        public String Entity { get; set; }
        /// <summary>
        /// Subject of the certificate being renewed, shown for reference only.
        /// </summary>
        public String Subject { get; set; }
        public String Sequential { get; set; }
        public String City { get; set; }
        public String UF { get; set; }

        public CSR()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Load, so the properties must be set between construction and showing the form; a
        /// null property leaves its box empty.
        /// </summary>
        private void CSR_Load(object sender, EventArgs e)
        {
            txtKeyName.Text = KeyName;
            txtISPB.Text = ISPB;
            txtSISBACEN.Text = SISBACEN;
            txtSequential.Text = Sequential;
            txtEntity.Text = Entity;
            txtCity.Text = City;
            txtUF.Text = UF;
            txtSubject.Text = Subject;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // KeyName and Subject are read-only and not checked here; each of the six editable
            // fields must hold non-blank text, and the first blank one receives focus.
            foreach (TextBox field in new TextBox[] { txtISPB, txtSISBACEN, txtSequential, txtEntity, txtCity, txtUF })
            {
                if (String.IsNullOrWhiteSpace(field.Text))
                {
                    MessageBox.Show("Preencha todos os campos da requisição.", "Gera CSR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    field.Focus();
                    return;
                }
            }

            // Values are trimmed only after the blank check, so a field of spaces has already been
            // rejected and surrounding spaces never reach the subject.
            String subject = SPBObject.FormatSubject(txtISPB.Text.Trim(), txtSISBACEN.Text.Trim(), txtSequential.Text.Trim(),
                txtEntity.Text.Trim(), txtCity.Text.Trim(), txtUF.Text.Trim());
            try
            {
                byte[] csr = HSMDinamo.Instance.SPBGenerateCSR(KeyName, subject);

                using (SaveFileDialog sfDialog = new SaveFileDialog())
                {
                    sfDialog.Filter = "Requisição (PKCS#10)|*.csr;*.req|Todos os arquivos|*.*";
                    sfDialog.DefaultExt = "csr";
                    sfDialog.Title = "Selecione o nome do arquivo que conterá a requisição";
                    // Cancelling the file dialog leaves the form open and discards the request
                    // just generated; pressing OK again asks the HSM for a new one.
                    if (sfDialog.ShowDialog(this) != DialogResult.OK)
                        return;

                    // PEM, as the certificate export writes it.
                    StringBuilder pem = new StringBuilder();
                    pem.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");
                    // InsertLineBreaks splits the Base64 text into lines of 76 characters between
                    // the PEM header and footer.
                    pem.AppendLine(Convert.ToBase64String(csr, Base64FormattingOptions.InsertLineBreaks));
                    pem.AppendLine("-----END CERTIFICATE REQUEST-----");
                    File.WriteAllText(sfDialog.FileName, pem.ToString());

                    MessageBox.Show(String.Format("Requisição gravada em {0}.", sfDialog.FileName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning skips Close, so the user can correct the fields and try again.
                return;
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Unlike the HSM error, this falls through to Close, since the main form is ending
                // the session.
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
            this.lblKeyName = new System.Windows.Forms.Label();
            this.txtKeyName = new System.Windows.Forms.TextBox();
            this.lblISPB = new System.Windows.Forms.Label();
            this.txtISPB = new System.Windows.Forms.TextBox();
            this.lblSISBACEN = new System.Windows.Forms.Label();
            this.txtSISBACEN = new System.Windows.Forms.TextBox();
            this.lblSequential = new System.Windows.Forms.Label();
            this.txtSequential = new System.Windows.Forms.TextBox();
            this.lblEntity = new System.Windows.Forms.Label();
            this.txtEntity = new System.Windows.Forms.TextBox();
            this.lblCity = new System.Windows.Forms.Label();
            this.txtCity = new System.Windows.Forms.TextBox();
            this.lblUF = new System.Windows.Forms.Label();
            this.txtUF = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblKeyName
            // 
            this.lblKeyName.AutoSize = true;
            this.lblKeyName.Location = new System.Drawing.Point(12, 15);
            this.lblKeyName.Name = "lblKeyName";
            this.lblKeyName.Text = "Chave";
            // 
            // txtKeyName
            // 
            this.txtKeyName.Location = new System.Drawing.Point(90, 12);
            this.txtKeyName.Name = "txtKeyName";
            this.txtKeyName.ReadOnly = true;
            this.txtKeyName.Size = new System.Drawing.Size(310, 20);
            this.txtKeyName.TabStop = false;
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
            this.txtISPB.Location = new System.Drawing.Point(90, 38);
            this.txtISPB.MaxLength = 8;
            this.txtISPB.Name = "txtISPB";
            this.txtISPB.Size = new System.Drawing.Size(100, 20);
            this.txtISPB.TabIndex = 0;
            // 
            // lblSISBACEN
            // 
            this.lblSISBACEN.AutoSize = true;
            this.lblSISBACEN.Location = new System.Drawing.Point(12, 67);
            this.lblSISBACEN.Name = "lblSISBACEN";
            this.lblSISBACEN.Text = "SISBACEN";
            // 
            // txtSISBACEN
            // 
            this.txtSISBACEN.Location = new System.Drawing.Point(90, 64);
            this.txtSISBACEN.Name = "txtSISBACEN";
            this.txtSISBACEN.Size = new System.Drawing.Size(100, 20);
            this.txtSISBACEN.TabIndex = 1;
            // 
            // lblSequential
            // 
            this.lblSequential.AutoSize = true;
            this.lblSequential.Location = new System.Drawing.Point(210, 67);
            this.lblSequential.Name = "lblSequential";
            this.lblSequential.Text = "Sequencial";
            // 
            // txtSequential
            // 
            this.txtSequential.Location = new System.Drawing.Point(300, 64);
            this.txtSequential.Name = "txtSequential";
            this.txtSequential.Size = new System.Drawing.Size(100, 20);
            this.txtSequential.TabIndex = 2;
            // 
            // lblEntity
            // 
            this.lblEntity.AutoSize = true;
            this.lblEntity.Location = new System.Drawing.Point(12, 93);
            this.lblEntity.Name = "lblEntity";
            this.lblEntity.Text = "Instituição";
            // 
            // txtEntity
            // 
            this.txtEntity.Location = new System.Drawing.Point(90, 90);
            this.txtEntity.Name = "txtEntity";
            this.txtEntity.Size = new System.Drawing.Size(310, 20);
            this.txtEntity.TabIndex = 3;
            // 
            // lblCity
            // 
            this.lblCity.AutoSize = true;
            this.lblCity.Location = new System.Drawing.Point(12, 119);
            this.lblCity.Name = "lblCity";
            this.lblCity.Text = "Cidade";
            // 
            // txtCity
            // 
            this.txtCity.Location = new System.Drawing.Point(90, 116);
            this.txtCity.Name = "txtCity";
            this.txtCity.Size = new System.Drawing.Size(200, 20);
            this.txtCity.TabIndex = 4;
            // 
            // lblUF
            // 
            this.lblUF.AutoSize = true;
            this.lblUF.Location = new System.Drawing.Point(310, 119);
            this.lblUF.Name = "lblUF";
            this.lblUF.Text = "UF";
            // 
            // txtUF
            // 
            this.txtUF.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtUF.Location = new System.Drawing.Point(350, 116);
            this.txtUF.MaxLength = 2;
            this.txtUF.Name = "txtUF";
            this.txtUF.Size = new System.Drawing.Size(50, 20);
            this.txtUF.TabIndex = 5;
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.Location = new System.Drawing.Point(12, 145);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Text = "Titular atual";
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(90, 142);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.ReadOnly = true;
            this.txtSubject.Size = new System.Drawing.Size(310, 20);
            this.txtSubject.TabStop = false;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(224, 172);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(313, 172);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // CSR
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 204);
            this.Controls.Add(this.lblKeyName);
            this.Controls.Add(this.txtKeyName);
            this.Controls.Add(this.lblISPB);
            this.Controls.Add(this.txtISPB);
            this.Controls.Add(this.lblSISBACEN);
            this.Controls.Add(this.txtSISBACEN);
            this.Controls.Add(this.lblSequential);
            this.Controls.Add(this.txtSequential);
            this.Controls.Add(this.lblEntity);
            this.Controls.Add(this.txtEntity);
            this.Controls.Add(this.lblCity);
            this.Controls.Add(this.txtCity);
            this.Controls.Add(this.lblUF);
            this.Controls.Add(this.txtUF);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CSR";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Gera CSR (PKCS10)";
            this.Load += new System.EventHandler(this.CSR_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
