/*
 * Shows a read-only dialog that splits a security header byte array into its fields C01 to C15 and
 * puts each field, formatted, into its own text box. The caller sets SPBHeader before showing the
 * form. When the form loads, the Load handler wired in InitializeComponent reads the bytes at
 * fixed offsets. Util helpers turn code bytes into descriptions and byte ranges into text.
 */
using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Read-only view of the 588-byte security header of an encoded message, field by field
    /// (C01 to C15).
    /// </summary>
    public class Header : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblLength;
        private System.Windows.Forms.TextBox txtLength;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.TextBox txtVersion;
        private System.Windows.Forms.Label lblReserved;
        private System.Windows.Forms.TextBox txtReserved;
        private System.Windows.Forms.Label lblAlgDest;
        private System.Windows.Forms.TextBox txtAlgDest;
        private System.Windows.Forms.Label lblAlgSym;
        private System.Windows.Forms.TextBox txtAlgSym;
        private System.Windows.Forms.Label lblAlgOrig;
        private System.Windows.Forms.TextBox txtAlgOrig;
        private System.Windows.Forms.Label lblAlgHash;
        private System.Windows.Forms.TextBox txtAlgHash;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.TextBox txtError;
        private System.Windows.Forms.Label lblSpecial;
        private System.Windows.Forms.TextBox txtSpecial;
        private System.Windows.Forms.Label lblCADest;
        private System.Windows.Forms.TextBox txtCADest;
        private System.Windows.Forms.Label lblSerialDest;
        private System.Windows.Forms.TextBox txtSerialDest;
        private System.Windows.Forms.Label lblCAOrig;
        private System.Windows.Forms.TextBox txtCAOrig;
        private System.Windows.Forms.Label lblSerialOrig;
        private System.Windows.Forms.TextBox txtSerialOrig;
        private System.Windows.Forms.Label lblKey;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.Label lblSignature;
        private System.Windows.Forms.TextBox txtSignature;
        private System.Windows.Forms.Button btnOk;

        /// <summary>
        /// Raw header bytes, which must be set before the form is shown. Header_Load indexes them
        /// directly up to byte 43 and hands ranges ending at 588 to Util, so a null array throws on
        /// load.
        /// </summary>
        public byte[] SPBHeader { get; set; }

        public Header()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads each field at a fixed offset. Moving a field means changing its offset here and
        /// its label in InitializeComponent together.
        /// </summary>
        private void Header_Load(object sender, EventArgs e)
        {
            // For example, bytes 0x02 and 0x4C give (2 << 8) | 76 = 588 for C01. A code byte of 7
            // shows as "07", while 123 stays "123".
            byte[] h = SPBHeader;
            // C01 is big-endian; the codes are shown as two decimal digits, as processMessage
            // reads the CA codes.
            txtLength.Text = ((h[0] << 8) | h[1]).ToString();
            txtVersion.Text = h[2].ToString();
            // C03 and C04 show the number next to the text Util returns for it; C10 and C12 do the
            // same with Util.GetAC.
            txtError.Text = string.Format("{0:00} - {1}", h[3], Util.GetErrors(h[3]));
            txtSpecial.Text = string.Format("{0:00} - {1}", h[4], Util.GetIndEspecial(h[4]));
            txtReserved.Text = string.Format("{0:00}", h[5]);
            txtAlgDest.Text = string.Format("{0:00}", h[6]);
            txtAlgSym.Text = string.Format("{0:00}", h[7]);
            txtAlgOrig.Text = string.Format("{0:00}", h[8]);
            txtAlgHash.Text = string.Format("{0:00}", h[9]);
            txtCADest.Text = string.Format("{0:00} - {1}", h[10], Util.GetAC(h[10]));
            // C11 and C13 are byte ranges handed to Util.ShowStr. C14 and C15 below are the
            // 256-byte blocks from 76 to 332 and from 332 to 588, shown with Util.ShowEncMsg.
            txtSerialDest.Text = Util.ShowStr(h, 11, 42);
            txtCAOrig.Text = string.Format("{0:00} - {1}", h[43], Util.GetAC(h[43]));
            txtSerialOrig.Text = Util.ShowStr(h, 44, 75);
            txtKey.Text = Util.ShowEncMsg(h, 76, 332);
            txtSignature.Text = Util.ShowEncMsg(h, 332, 588);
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
        /// Besides the layout, this wires Header_Load. It also makes btnOk both AcceptButton and
        /// CancelButton with DialogResult OK, so Enter, Esc and the button all close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLength = new System.Windows.Forms.Label();
            this.txtLength = new System.Windows.Forms.TextBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.txtVersion = new System.Windows.Forms.TextBox();
            this.lblReserved = new System.Windows.Forms.Label();
            this.txtReserved = new System.Windows.Forms.TextBox();
            this.lblAlgDest = new System.Windows.Forms.Label();
            this.txtAlgDest = new System.Windows.Forms.TextBox();
            this.lblAlgSym = new System.Windows.Forms.Label();
            this.txtAlgSym = new System.Windows.Forms.TextBox();
            this.lblAlgOrig = new System.Windows.Forms.Label();
            this.txtAlgOrig = new System.Windows.Forms.TextBox();
            this.lblAlgHash = new System.Windows.Forms.Label();
            this.txtAlgHash = new System.Windows.Forms.TextBox();
            this.lblError = new System.Windows.Forms.Label();
            this.txtError = new System.Windows.Forms.TextBox();
            this.lblSpecial = new System.Windows.Forms.Label();
            this.txtSpecial = new System.Windows.Forms.TextBox();
            this.lblCADest = new System.Windows.Forms.Label();
            this.txtCADest = new System.Windows.Forms.TextBox();
            this.lblSerialDest = new System.Windows.Forms.Label();
            this.txtSerialDest = new System.Windows.Forms.TextBox();
            this.lblCAOrig = new System.Windows.Forms.Label();
            this.txtCAOrig = new System.Windows.Forms.TextBox();
            this.lblSerialOrig = new System.Windows.Forms.Label();
            this.txtSerialOrig = new System.Windows.Forms.TextBox();
            this.lblKey = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.lblSignature = new System.Windows.Forms.Label();
            this.txtSignature = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblLength
            // 
            this.lblLength.AutoSize = true;
            this.lblLength.Location = new System.Drawing.Point(12, 9);
            this.lblLength.Name = "lblLength";
            this.lblLength.TabIndex = 0;
            this.lblLength.Text = "Tamanho (C01)";
            // 
            // txtLength
            // 
            this.txtLength.Location = new System.Drawing.Point(12, 25);
            this.txtLength.Name = "txtLength";
            this.txtLength.ReadOnly = true;
            this.txtLength.Size = new System.Drawing.Size(90, 20);
            this.txtLength.TabIndex = 1;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(108, 9);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.TabIndex = 2;
            this.lblVersion.Text = "Versão (C02)";
            // 
            // txtVersion
            // 
            this.txtVersion.Location = new System.Drawing.Point(108, 25);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.ReadOnly = true;
            this.txtVersion.Size = new System.Drawing.Size(90, 20);
            this.txtVersion.TabIndex = 3;
            // 
            // lblReserved
            // 
            this.lblReserved.AutoSize = true;
            this.lblReserved.Location = new System.Drawing.Point(204, 9);
            this.lblReserved.Name = "lblReserved";
            this.lblReserved.TabIndex = 4;
            this.lblReserved.Text = "Reservado (C05)";
            // 
            // txtReserved
            // 
            this.txtReserved.Location = new System.Drawing.Point(204, 25);
            this.txtReserved.Name = "txtReserved";
            this.txtReserved.ReadOnly = true;
            this.txtReserved.Size = new System.Drawing.Size(90, 20);
            this.txtReserved.TabIndex = 5;
            // 
            // lblAlgDest
            // 
            this.lblAlgDest.AutoSize = true;
            this.lblAlgDest.Location = new System.Drawing.Point(12, 51);
            this.lblAlgDest.Name = "lblAlgDest";
            this.lblAlgDest.TabIndex = 6;
            this.lblAlgDest.Text = "Alg. chave destino (C06)";
            // 
            // txtAlgDest
            // 
            this.txtAlgDest.Location = new System.Drawing.Point(12, 67);
            this.txtAlgDest.Name = "txtAlgDest";
            this.txtAlgDest.ReadOnly = true;
            this.txtAlgDest.Size = new System.Drawing.Size(140, 20);
            this.txtAlgDest.TabIndex = 7;
            // 
            // lblAlgSym
            // 
            this.lblAlgSym.AutoSize = true;
            this.lblAlgSym.Location = new System.Drawing.Point(158, 51);
            this.lblAlgSym.Name = "lblAlgSym";
            this.lblAlgSym.TabIndex = 8;
            this.lblAlgSym.Text = "Alg. simétrico (C07)";
            // 
            // txtAlgSym
            // 
            this.txtAlgSym.Location = new System.Drawing.Point(158, 67);
            this.txtAlgSym.Name = "txtAlgSym";
            this.txtAlgSym.ReadOnly = true;
            this.txtAlgSym.Size = new System.Drawing.Size(140, 20);
            this.txtAlgSym.TabIndex = 9;
            // 
            // lblAlgOrig
            // 
            this.lblAlgOrig.AutoSize = true;
            this.lblAlgOrig.Location = new System.Drawing.Point(304, 51);
            this.lblAlgOrig.Name = "lblAlgOrig";
            this.lblAlgOrig.TabIndex = 10;
            this.lblAlgOrig.Text = "Alg. chave origem (C08)";
            // 
            // txtAlgOrig
            // 
            this.txtAlgOrig.Location = new System.Drawing.Point(304, 67);
            this.txtAlgOrig.Name = "txtAlgOrig";
            this.txtAlgOrig.ReadOnly = true;
            this.txtAlgOrig.Size = new System.Drawing.Size(140, 20);
            this.txtAlgOrig.TabIndex = 11;
            // 
            // lblAlgHash
            // 
            this.lblAlgHash.AutoSize = true;
            this.lblAlgHash.Location = new System.Drawing.Point(450, 51);
            this.lblAlgHash.Name = "lblAlgHash";
            this.lblAlgHash.TabIndex = 12;
            this.lblAlgHash.Text = "Alg. hash (C09)";
            // 
            // txtAlgHash
            // 
            this.txtAlgHash.Location = new System.Drawing.Point(450, 67);
            this.txtAlgHash.Name = "txtAlgHash";
            this.txtAlgHash.ReadOnly = true;
            this.txtAlgHash.Size = new System.Drawing.Size(140, 20);
            this.txtAlgHash.TabIndex = 13;
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.Location = new System.Drawing.Point(12, 93);
            this.lblError.Name = "lblError";
            this.lblError.TabIndex = 14;
            this.lblError.Text = "Código de erro (C03)";
            // 
            // txtError
            // 
            this.txtError.Location = new System.Drawing.Point(12, 109);
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            this.txtError.Size = new System.Drawing.Size(578, 20);
            this.txtError.TabIndex = 15;
            // 
            // lblSpecial
            // 
            this.lblSpecial.AutoSize = true;
            this.lblSpecial.Location = new System.Drawing.Point(12, 135);
            this.lblSpecial.Name = "lblSpecial";
            this.lblSpecial.TabIndex = 16;
            this.lblSpecial.Text = "Tratamento especial (C04)";
            // 
            // txtSpecial
            // 
            this.txtSpecial.Location = new System.Drawing.Point(12, 151);
            this.txtSpecial.Name = "txtSpecial";
            this.txtSpecial.ReadOnly = true;
            this.txtSpecial.Size = new System.Drawing.Size(578, 20);
            this.txtSpecial.TabIndex = 17;
            // 
            // lblCADest
            // 
            this.lblCADest.AutoSize = true;
            this.lblCADest.Location = new System.Drawing.Point(12, 177);
            this.lblCADest.Name = "lblCADest";
            this.lblCADest.TabIndex = 18;
            this.lblCADest.Text = "AC destino (C10)";
            // 
            // txtCADest
            // 
            this.txtCADest.Location = new System.Drawing.Point(12, 193);
            this.txtCADest.Name = "txtCADest";
            this.txtCADest.ReadOnly = true;
            this.txtCADest.Size = new System.Drawing.Size(180, 20);
            this.txtCADest.TabIndex = 19;
            // 
            // lblSerialDest
            // 
            this.lblSerialDest.AutoSize = true;
            this.lblSerialDest.Location = new System.Drawing.Point(198, 177);
            this.lblSerialDest.Name = "lblSerialDest";
            this.lblSerialDest.TabIndex = 20;
            this.lblSerialDest.Text = "Série destino (C11)";
            // 
            // txtSerialDest
            // 
            this.txtSerialDest.Location = new System.Drawing.Point(198, 193);
            this.txtSerialDest.Name = "txtSerialDest";
            this.txtSerialDest.ReadOnly = true;
            this.txtSerialDest.Size = new System.Drawing.Size(392, 20);
            this.txtSerialDest.TabIndex = 21;
            // 
            // lblCAOrig
            // 
            this.lblCAOrig.AutoSize = true;
            this.lblCAOrig.Location = new System.Drawing.Point(12, 219);
            this.lblCAOrig.Name = "lblCAOrig";
            this.lblCAOrig.TabIndex = 22;
            this.lblCAOrig.Text = "AC origem (C12)";
            // 
            // txtCAOrig
            // 
            this.txtCAOrig.Location = new System.Drawing.Point(12, 235);
            this.txtCAOrig.Name = "txtCAOrig";
            this.txtCAOrig.ReadOnly = true;
            this.txtCAOrig.Size = new System.Drawing.Size(180, 20);
            this.txtCAOrig.TabIndex = 23;
            // 
            // lblSerialOrig
            // 
            this.lblSerialOrig.AutoSize = true;
            this.lblSerialOrig.Location = new System.Drawing.Point(198, 219);
            this.lblSerialOrig.Name = "lblSerialOrig";
            this.lblSerialOrig.TabIndex = 24;
            this.lblSerialOrig.Text = "Série origem (C13)";
            // 
            // txtSerialOrig
            // 
            this.txtSerialOrig.Location = new System.Drawing.Point(198, 235);
            this.txtSerialOrig.Name = "txtSerialOrig";
            this.txtSerialOrig.ReadOnly = true;
            this.txtSerialOrig.Size = new System.Drawing.Size(392, 20);
            this.txtSerialOrig.TabIndex = 25;
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new System.Drawing.Point(12, 261);
            this.lblKey.Name = "lblKey";
            this.lblKey.TabIndex = 26;
            this.lblKey.Text = "Chave simétrica cifrada (C14)";
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(12, 277);
            this.txtKey.Multiline = true;
            this.txtKey.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtKey.Name = "txtKey";
            this.txtKey.ReadOnly = true;
            this.txtKey.Size = new System.Drawing.Size(578, 60);
            this.txtKey.TabIndex = 27;
            // 
            // lblSignature
            // 
            this.lblSignature.AutoSize = true;
            this.lblSignature.Location = new System.Drawing.Point(12, 343);
            this.lblSignature.Name = "lblSignature";
            this.lblSignature.TabIndex = 28;
            this.lblSignature.Text = "Assinatura (C15)";
            // 
            // txtSignature
            // 
            this.txtSignature.Location = new System.Drawing.Point(12, 359);
            this.txtSignature.Multiline = true;
            this.txtSignature.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSignature.Name = "txtSignature";
            this.txtSignature.ReadOnly = true;
            this.txtSignature.Size = new System.Drawing.Size(578, 60);
            this.txtSignature.TabIndex = 29;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(503, 413);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 30;
            this.btnOk.Text = "Fechar";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // Header
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(602, 446);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtSignature);
            this.Controls.Add(this.lblSignature);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtSerialOrig);
            this.Controls.Add(this.lblSerialOrig);
            this.Controls.Add(this.txtCAOrig);
            this.Controls.Add(this.lblCAOrig);
            this.Controls.Add(this.txtSerialDest);
            this.Controls.Add(this.lblSerialDest);
            this.Controls.Add(this.txtCADest);
            this.Controls.Add(this.lblCADest);
            this.Controls.Add(this.txtSpecial);
            this.Controls.Add(this.lblSpecial);
            this.Controls.Add(this.txtError);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.txtAlgHash);
            this.Controls.Add(this.lblAlgHash);
            this.Controls.Add(this.txtAlgOrig);
            this.Controls.Add(this.lblAlgOrig);
            this.Controls.Add(this.txtAlgSym);
            this.Controls.Add(this.lblAlgSym);
            this.Controls.Add(this.txtAlgDest);
            this.Controls.Add(this.lblAlgDest);
            this.Controls.Add(this.txtReserved);
            this.Controls.Add(this.lblReserved);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.txtLength);
            this.Controls.Add(this.lblLength);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Header";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Cabeçalho de Segurança";
            this.Load += new System.EventHandler(this.Header_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
