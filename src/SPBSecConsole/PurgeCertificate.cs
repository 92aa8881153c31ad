/*
 * A dialog that collects a cutoff date and an export flag and passes both to the
 * OnPurgeCertificate subscriber, which does the work. Errors raised by that subscriber are shown
 * here, and network errors are also passed to the main form. The dialog closes afterward in every
 * case, including when no subscriber is attached.
 */
using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Dialog that asks the expiry limit of the certificates to purge and whether they are
    /// exported to a zip first. The purge itself is done by the OnPurgeCertificate handler.
    /// </summary>
    public class PurgeCertificate : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblExpire;
        /// <summary>
        /// Starts at the moment the form is built, time of day included, even though the Short
        /// format shows only the date, and that full value goes to the handler.
        /// </summary>
        private System.Windows.Forms.DateTimePicker dtpExpire;
        /// <summary>
        /// Sent as the second handler argument; this form exports nothing itself.
        /// </summary>
        private System.Windows.Forms.CheckBox chkExport;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public event PurgeCertificatesHandle OnPurgeCertificate;

        public PurgeCertificate()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Certificates whose validity ends on or before this moment are purged.
            try
            {
                if (OnPurgeCertificate != null)
                    OnPurgeCertificate(dtpExpire.Value, chkExport.Checked);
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
            this.lblExpire = new System.Windows.Forms.Label();
            this.dtpExpire = new System.Windows.Forms.DateTimePicker();
            this.chkExport = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblExpire
            // 
            this.lblExpire.AutoSize = true;
            this.lblExpire.Location = new System.Drawing.Point(12, 15);
            this.lblExpire.Name = "lblExpire";
            this.lblExpire.Text = "Expirados até:";
            // 
            // dtpExpire
            // 
            this.dtpExpire.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpExpire.Location = new System.Drawing.Point(100, 12);
            this.dtpExpire.Name = "dtpExpire";
            this.dtpExpire.Size = new System.Drawing.Size(110, 20);
            this.dtpExpire.TabIndex = 0;
            this.dtpExpire.Value = DateTime.Now;
            // 
            // chkExport
            // 
            this.chkExport.AutoSize = true;
            this.chkExport.Location = new System.Drawing.Point(100, 40);
            this.chkExport.Name = "chkExport";
            this.chkExport.TabIndex = 1;
            this.chkExport.Text = "Exporta antes de expurgar";
            this.chkExport.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(104, 70);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(197, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // PurgeCertificate
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(296, 106);
            this.Controls.Add(this.lblExpire);
            this.Controls.Add(this.dtpExpire);
            this.Controls.Add(this.chkExport);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PurgeCertificate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Expurga Certificados Vencidos";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
