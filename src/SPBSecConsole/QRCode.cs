/*
 * Encodes the given URI into a QR image once, in the constructor, shows it above the read-only URI
 * text, and releases that image in Dispose.
 */
using System;
using System.Windows.Forms;
using MessagingToolkit.QRCode.Codec;

namespace SPBSecConsole
{
    /// <summary>
    /// Shows an otpauth URI (built by Token) as a QR code to be read by an authenticator app, with
    /// the URI itself below it.
    /// </summary>
    public class QRCode : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Zoom sizing scales the encoded image to fit the 360 by 360 box, whatever size the
        /// encoder produces.
        /// </summary>
        private System.Windows.Forms.PictureBox picQRCode;
        private System.Windows.Forms.TextBox txtUri;
        private System.Windows.Forms.Button btnClose;

        public QRCode(string uri)
        {
            InitializeComponent();
            txtUri.Text = uri;
            // The encoder returns a new image that the PictureBox does not dispose, so Dispose
            // below releases it.
            picQRCode.Image = new QRCodeEncoder().Encode(uri);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (picQRCode.Image != null)
                    picQRCode.Image.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.picQRCode = new System.Windows.Forms.PictureBox();
            this.txtUri = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picQRCode)).BeginInit();
            this.SuspendLayout();
            // 
            // picQRCode
            // 
            this.picQRCode.BackColor = System.Drawing.Color.White;
            this.picQRCode.Location = new System.Drawing.Point(12, 12);
            this.picQRCode.Name = "picQRCode";
            this.picQRCode.Size = new System.Drawing.Size(360, 360);
            this.picQRCode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picQRCode.TabIndex = 0;
            this.picQRCode.TabStop = false;
            // 
            // txtUri
            // 
            this.txtUri.Location = new System.Drawing.Point(12, 378);
            this.txtUri.Multiline = true;
            this.txtUri.Name = "txtUri";
            this.txtUri.ReadOnly = true;
            this.txtUri.Size = new System.Drawing.Size(360, 48);
            this.txtUri.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(285, 432);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(87, 24);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Fecha";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // QRCode
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(384, 466);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtUri);
            this.Controls.Add(this.picQRCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QRCode";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "QRCode do token";
            ((System.ComponentModel.ISupportInitialize)(this.picQRCode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
