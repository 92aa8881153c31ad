/*
 * Takes the two encodings of a seed from its caller and puts them into read-only text boxes of a
 * fixed-size dialog, whose single button is both the accept and the cancel button, so Enter and
 * Escape both close it.
 */
using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Shows a token seed in Base32 (as authenticator apps take it) and in Base64, read-only.
    /// </summary>
    public class ViewToken : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblBase32;
        private System.Windows.Forms.TextBox txtBase32;
        private System.Windows.Forms.Label lblBase64;
        private System.Windows.Forms.TextBox txtBase64;
        private System.Windows.Forms.Button btnClose;

        public ViewToken(string base32, string base64)
        {
            // InitializeComponent has to run first, because it creates the two text boxes that the
            // next lines fill; before it runs they are null.
            InitializeComponent();
            txtBase32.Text = base32;
            txtBase64.Text = base64;
        }

        private void btnClose_Click(object sender, EventArgs e)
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
            this.lblBase32 = new System.Windows.Forms.Label();
            this.txtBase32 = new System.Windows.Forms.TextBox();
            this.lblBase64 = new System.Windows.Forms.Label();
            this.txtBase64 = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblBase32
            // 
            this.lblBase32.AutoSize = true;
            this.lblBase32.Location = new System.Drawing.Point(12, 15);
            this.lblBase32.Name = "lblBase32";
            this.lblBase32.Size = new System.Drawing.Size(43, 13);
            this.lblBase32.TabIndex = 0;
            this.lblBase32.Text = "Base32";
            // 
            // txtBase32
            // 
            this.txtBase32.Location = new System.Drawing.Point(70, 12);
            this.txtBase32.Name = "txtBase32";
            this.txtBase32.ReadOnly = true;
            this.txtBase32.Size = new System.Drawing.Size(320, 20);
            this.txtBase32.TabIndex = 1;
            // 
            // lblBase64
            // 
            this.lblBase64.AutoSize = true;
            this.lblBase64.Location = new System.Drawing.Point(12, 41);
            this.lblBase64.Name = "lblBase64";
            this.lblBase64.Size = new System.Drawing.Size(43, 13);
            this.lblBase64.TabIndex = 2;
            this.lblBase64.Text = "Base64";
            // 
            // txtBase64
            // 
            this.txtBase64.Location = new System.Drawing.Point(70, 38);
            this.txtBase64.Name = "txtBase64";
            this.txtBase64.ReadOnly = true;
            this.txtBase64.Size = new System.Drawing.Size(320, 20);
            this.txtBase64.TabIndex = 3;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(303, 70);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(87, 24);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Fecha";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ViewToken
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(402, 104);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtBase64);
            this.Controls.Add(this.lblBase64);
            this.Controls.Add(this.txtBase32);
            this.Controls.Add(this.lblBase32);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewToken";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Semente do token";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
