/*
 * A dialog that checks the ISPB, takes the domain through the ImportCertificate helpers, asks the
 * HSMDinamo singleton to generate the key and then raises both events. Set the public properties
 * before the form loads, since NewKey_Load copies ISPB, Domain and Domains into the controls only
 * once. A console error leaves the dialog open for a retry, while a network error is passed to the
 * main form and the dialog then closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dinamo.Hsm;

namespace SPBSecConsole
{
    /// <summary>
    /// Generates a new RSA-2048 SPB key for an ISPB and domain. OnCreateKey gets the new key, then
    /// OnUpdateKey gets its ISPB, domain and full id (Certificate opens the CSR dialog there).
    /// </summary>
    public class NewKey : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblISPB;
        private System.Windows.Forms.TextBox txtISPB;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.ComboBox cmbDomain;
        private System.Windows.Forms.CheckBox chkExportable;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public event CreateKeyHandle OnCreateKey;
        public event UpdateKeyHandle OnUpdateKey;

        /// <summary>
        /// Copied into the text box on load; the key is made from the trimmed, upper-cased box
        /// text, not from this property.
        /// </summary>
        public String ISPB { get; set; }
        /// <summary>
        /// Kept for the caller; the key itself does not carry it.
        /// </summary>
        public String SISBACEN { get; set; }
        /// <summary>
        /// The prefilled domain; null, "" and Certificate.CDOMAIN all mean no domain.
        /// </summary>
        public String Domain { get; set; }
        /// <summary>
        /// Kept for the caller; the module creates the key in the logged-in user's namespace.
        /// </summary>
        public String Namespace { get; set; }
        /// <summary>
        /// Domains offered in the list. When null, only Domain (or no domain) is offered.
        /// </summary>
        public ICollection<String> Domains { get; set; }

        public NewKey()
        {
            InitializeComponent();
        }

        private void NewKey_Load(object sender, EventArgs e)
        {
            txtISPB.Text = ISPB;
            // The list and the prefilled choice are set here, and ImportCertificate.GetDomain
            // reads the choice back in btnOk_Click.
            ImportCertificate.FillDomains(cmbDomain, Domains, Domain);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Trim runs before the length test, so " 1234567 " becomes 7 characters and is
            // refused; ToUpper repeats the box's upper casing for text that came from ISPB.
            String ispb = txtISPB.Text.Trim().ToUpper();
            if (ispb.Length != 8)
            {
                MessageBox.Show("Informe o ISPB com 8 caracteres.", "Nova Chave", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            String domain = ImportCertificate.GetDomain(cmbDomain);

            try
            {
                String keyName = HSMDinamo.Instance.SPBGenerateKey(ispb, domain, chkExportable.Checked);

                // Handlers run after the key already exists in the HSM, and either exception type
                // thrown by a handler lands in the catch blocks below.
                OnCreateKey?.Invoke(new RSAKey
                {
                    ObjName = keyName,
                    ObjType = (int)DinamoClient.DKeyType.DK_RSA_2048,
                    ObjKeyLen = 2048,
                    IsExportable = chkExportable.Checked
                });
                // The name returned by SPBGenerateKey is passed on rather than rebuilt from ispb
                // and domain.
                OnUpdateKey?.Invoke(ispb, domain, keyName);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning keeps the dialog and its inputs, unlike the network branch, which
                // falls through to Close.
                return;
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
            this.lblISPB = new System.Windows.Forms.Label();
            this.txtISPB = new System.Windows.Forms.TextBox();
            this.lblDomain = new System.Windows.Forms.Label();
            this.cmbDomain = new System.Windows.Forms.ComboBox();
            this.chkExportable = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblISPB
            // 
            this.lblISPB.AutoSize = true;
            this.lblISPB.Location = new System.Drawing.Point(12, 15);
            this.lblISPB.Name = "lblISPB";
            this.lblISPB.Text = "ISPB";
            // 
            // txtISPB
            // 
            this.txtISPB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtISPB.Location = new System.Drawing.Point(80, 12);
            this.txtISPB.MaxLength = 8;
            this.txtISPB.Name = "txtISPB";
            this.txtISPB.Size = new System.Drawing.Size(100, 20);
            this.txtISPB.TabIndex = 0;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(12, 42);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Text = "Domínio";
            // 
            // cmbDomain
            // 
            this.cmbDomain.Location = new System.Drawing.Point(80, 39);
            this.cmbDomain.Name = "cmbDomain";
            this.cmbDomain.Size = new System.Drawing.Size(200, 21);
            this.cmbDomain.TabIndex = 1;
            // 
            // chkExportable
            // 
            this.chkExportable.AutoSize = true;
            this.chkExportable.Location = new System.Drawing.Point(80, 68);
            this.chkExportable.Name = "chkExportable";
            this.chkExportable.TabIndex = 2;
            this.chkExportable.Text = "Chave exportável";
            this.chkExportable.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(112, 98);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(201, 98);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // NewKey
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(296, 130);
            this.Controls.Add(this.lblISPB);
            this.Controls.Add(this.txtISPB);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.cmbDomain);
            this.Controls.Add(this.chkExportable);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewKey";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Nova Chave";
            this.Load += new System.EventHandler(this.NewKey_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
