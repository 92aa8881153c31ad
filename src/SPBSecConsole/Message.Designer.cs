namespace SPBSecConsole
{
    partial class Message
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Message));
            this.label1 = new System.Windows.Forms.Label();
            this.grpAction = new System.Windows.Forms.GroupBox();
            this.chkV3 = new System.Windows.Forms.CheckBox();
            this.cmbDomainDestination = new System.Windows.Forms.ComboBox();
            this.cmbNamespaceDestination = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnLimpar = new System.Windows.Forms.Button();
            this.cmbDomainOrigin = new System.Windows.Forms.ComboBox();
            this.cmbNamespaceOrigin = new System.Windows.Forms.ComboBox();
            this.lblDomain = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSizeEncrypt = new System.Windows.Forms.TextBox();
            this.picAberto = new System.Windows.Forms.PictureBox();
            this.lblEncoding = new System.Windows.Forms.Label();
            this.cmbEncoding = new System.Windows.Forms.ComboBox();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.cmbDestination = new System.Windows.Forms.ComboBox();
            this.cmbOrigin = new System.Windows.Forms.ComboBox();
            this.lblDestination = new System.Windows.Forms.Label();
            this.lblOrigin = new System.Windows.Forms.Label();
            this.btnEncrypt = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnLoadEncrypt = new System.Windows.Forms.Button();
            this.btnSaveEncrypt = new System.Windows.Forms.Button();
            this.grpResult = new System.Windows.Forms.GroupBox();
            this.txtStatus = new System.Windows.Forms.Label();
            this.txtOrigemDecrypt = new System.Windows.Forms.TextBox();
            this.txtDestDecrypt = new System.Windows.Forms.TextBox();
            this.txtSizeDecrypt = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnDecrypt = new System.Windows.Forms.Button();
            this.btnLoadDecrypt = new System.Windows.Forms.Button();
            this.btnSaveDecrypt = new System.Windows.Forms.Button();
            this.btnHeader = new System.Windows.Forms.Button();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.ofDialog = new System.Windows.Forms.OpenFileDialog();
            this.grpAction.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picAberto)).BeginInit();
            this.grpResult.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "Mensagens";
            // 
            // grpAction
            // 
            this.grpAction.Controls.Add(this.chkV3);
            this.grpAction.Controls.Add(this.cmbDomainDestination);
            this.grpAction.Controls.Add(this.cmbNamespaceDestination);
            this.grpAction.Controls.Add(this.label3);
            this.grpAction.Controls.Add(this.label4);
            this.grpAction.Controls.Add(this.btnLimpar);
            this.grpAction.Controls.Add(this.cmbDomainOrigin);
            this.grpAction.Controls.Add(this.cmbNamespaceOrigin);
            this.grpAction.Controls.Add(this.lblDomain);
            this.grpAction.Controls.Add(this.label2);
            this.grpAction.Controls.Add(this.txtSizeEncrypt);
            this.grpAction.Controls.Add(this.picAberto);
            this.grpAction.Controls.Add(this.lblEncoding);
            this.grpAction.Controls.Add(this.cmbEncoding);
            this.grpAction.Controls.Add(this.txtMessage);
            this.grpAction.Controls.Add(this.cmbDestination);
            this.grpAction.Controls.Add(this.cmbOrigin);
            this.grpAction.Controls.Add(this.lblDestination);
            this.grpAction.Controls.Add(this.lblOrigin);
            this.grpAction.Controls.Add(this.btnEncrypt);
            this.grpAction.Controls.Add(this.btnLoadEncrypt);
            this.grpAction.Controls.Add(this.btnSaveEncrypt);
            this.grpAction.Location = new System.Drawing.Point(10, 24);
            this.grpAction.Name = "grpAction";
            this.grpAction.Size = new System.Drawing.Size(837, 201);
            this.grpAction.TabIndex = 4;
            this.grpAction.TabStop = false;
            // 
            // chkV3
            // 
            this.chkV3.AutoSize = true;
            this.chkV3.Checked = true;
            this.chkV3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkV3.Location = new System.Drawing.Point(790, 183);
            this.chkV3.Name = "chkV3";
            this.chkV3.Size = new System.Drawing.Size(39, 17);
            this.chkV3.TabIndex = 20;
            this.chkV3.Text = "V3";
            this.chkV3.UseVisualStyleBackColor = true;
            // 
            // cmbDomainDestination
            // 
            this.cmbDomainDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDomainDestination.FormattingEnabled = true;
            this.cmbDomainDestination.Location = new System.Drawing.Point(588, 13);
            this.cmbDomainDestination.Name = "cmbDomainDestination";
            this.cmbDomainDestination.Size = new System.Drawing.Size(127, 21);
            this.cmbDomainDestination.TabIndex = 17;
            this.cmbDomainDestination.SelectedValueChanged += new System.EventHandler(this.cmbDomainDestination_SelectedValueChanged);
            // 
            // cmbNamespaceDestination
            // 
            this.cmbNamespaceDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNamespaceDestination.FormattingEnabled = true;
            this.cmbNamespaceDestination.Location = new System.Drawing.Point(424, 13);
            this.cmbNamespaceDestination.Name = "cmbNamespaceDestination";
            this.cmbNamespaceDestination.Size = new System.Drawing.Size(110, 21);
            this.cmbNamespaceDestination.TabIndex = 19;
            this.cmbNamespaceDestination.SelectedValueChanged += new System.EventHandler(this.cmbNamespaceDestination_SelectedValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(540, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Dominio :";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(362, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Namespace :";
            // 
            // btnLimpar
            // 
            this.btnLimpar.Image = ((System.Drawing.Image)(resources.GetObject("btnLimpar.Image")));
            this.btnLimpar.Location = new System.Drawing.Point(721, 8);
            this.btnLimpar.Name = "btnLimpar";
            this.btnLimpar.Size = new System.Drawing.Size(109, 34);
            this.btnLimpar.TabIndex = 10;
            this.btnLimpar.Text = "Limpa";
            this.btnLimpar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLimpar.UseVisualStyleBackColor = true;
            this.btnLimpar.Visible = false;
            this.btnLimpar.Click += new System.EventHandler(this.btnLimpar_Click);
            // 
            // cmbDomainOrigin
            // 
            this.cmbDomainOrigin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDomainOrigin.FormattingEnabled = true;
            this.cmbDomainOrigin.Location = new System.Drawing.Point(236, 13);
            this.cmbDomainOrigin.Name = "cmbDomainOrigin";
            this.cmbDomainOrigin.Size = new System.Drawing.Size(125, 21);
            this.cmbDomainOrigin.TabIndex = 3;
            this.cmbDomainOrigin.SelectedValueChanged += new System.EventHandler(this.cmbDomainOrigin_SelectedValueChanged);
            // 
            // cmbNamespaceOrigin
            // 
            this.cmbNamespaceOrigin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNamespaceOrigin.FormattingEnabled = true;
            this.cmbNamespaceOrigin.Location = new System.Drawing.Point(81, 13);
            this.cmbNamespaceOrigin.Name = "cmbNamespaceOrigin";
            this.cmbNamespaceOrigin.Size = new System.Drawing.Size(103, 21);
            this.cmbNamespaceOrigin.TabIndex = 12;
            this.cmbNamespaceOrigin.SelectedValueChanged += new System.EventHandler(this.cmbNamespaceOrigin_SelectedValueChanged);
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(186, 16);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(51, 13);
            this.lblDomain.TabIndex = 0;
            this.lblDomain.Text = "Dominio :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Namespace :";
            // 
            // txtSizeEncrypt
            // 
            this.txtSizeEncrypt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSizeEncrypt.Location = new System.Drawing.Point(519, 188);
            this.txtSizeEncrypt.Name = "txtSizeEncrypt";
            this.txtSizeEncrypt.ReadOnly = true;
            this.txtSizeEncrypt.Size = new System.Drawing.Size(196, 13);
            this.txtSizeEncrypt.TabIndex = 15;
            this.txtSizeEncrypt.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // picAberto
            // 
            this.picAberto.Image = ((System.Drawing.Image)(resources.GetObject("picAberto.Image")));
            this.picAberto.InitialImage = ((System.Drawing.Image)(resources.GetObject("picAberto.InitialImage")));
            this.picAberto.Location = new System.Drawing.Point(4, 66);
            this.picAberto.Name = "picAberto";
            this.picAberto.Size = new System.Drawing.Size(32, 123);
            this.picAberto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picAberto.TabIndex = 14;
            this.picAberto.TabStop = false;
            // 
            // lblEncoding
            // 
            this.lblEncoding.AutoSize = true;
            this.lblEncoding.Location = new System.Drawing.Point(722, 144);
            this.lblEncoding.Name = "lblEncoding";
            this.lblEncoding.Size = new System.Drawing.Size(63, 13);
            this.lblEncoding.TabIndex = 13;
            this.lblEncoding.Text = "Codificação";
            // 
            // cmbEncoding
            // 
            this.cmbEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEncoding.FormattingEnabled = true;
            this.cmbEncoding.Items.AddRange(new object[] {
            "ANSI",
            "UTF-16BE",
            "Binário"});
            this.cmbEncoding.Location = new System.Drawing.Point(722, 157);
            this.cmbEncoding.Name = "cmbEncoding";
            this.cmbEncoding.Size = new System.Drawing.Size(109, 21);
            this.cmbEncoding.TabIndex = 12;
            this.cmbEncoding.SelectedIndexChanged += new System.EventHandler(this.cmbEncoding_SelectedIndexChanged);
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new System.Drawing.Point(37, 66);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.Size = new System.Drawing.Size(678, 120);
            this.txtMessage.TabIndex = 6;
            this.txtMessage.TextChanged += new System.EventHandler(this.txtMessage_TextChanged);
            // 
            // cmbDestination
            // 
            this.cmbDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDestination.FormattingEnabled = true;
            this.cmbDestination.Location = new System.Drawing.Point(424, 40);
            this.cmbDestination.Name = "cmbDestination";
            this.cmbDestination.Size = new System.Drawing.Size(291, 21);
            this.cmbDestination.TabIndex = 5;
            this.cmbDestination.SelectedValueChanged += new System.EventHandler(this.cmbDestination_SelectedValueChanged);
            this.cmbDestination.TextChanged += new System.EventHandler(this.cmbDestination_TextChanged);
            // 
            // cmbOrigin
            // 
            this.cmbOrigin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOrigin.FormattingEnabled = true;
            this.cmbOrigin.Location = new System.Drawing.Point(81, 40);
            this.cmbOrigin.Name = "cmbOrigin";
            this.cmbOrigin.Size = new System.Drawing.Size(280, 21);
            this.cmbOrigin.TabIndex = 4;
            this.cmbOrigin.SelectedValueChanged += new System.EventHandler(this.cmbOrigin_SelectedValueChanged);
            this.cmbOrigin.TextChanged += new System.EventHandler(this.cmbOrigin_TextChanged);
            // 
            // lblDestination
            // 
            this.lblDestination.AutoSize = true;
            this.lblDestination.Location = new System.Drawing.Point(381, 43);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new System.Drawing.Size(49, 13);
            this.lblDestination.TabIndex = 2;
            this.lblDestination.Text = "Destino :";
            // 
            // lblOrigin
            // 
            this.lblOrigin.AutoSize = true;
            this.lblOrigin.Location = new System.Drawing.Point(34, 43);
            this.lblOrigin.Name = "lblOrigin";
            this.lblOrigin.Size = new System.Drawing.Size(46, 13);
            this.lblOrigin.TabIndex = 1;
            this.lblOrigin.Text = "Origem :";
            // 
            // btnEncrypt
            // 
            this.btnEncrypt.ImageIndex = 0;
            this.btnEncrypt.ImageList = this.imageList1;
            this.btnEncrypt.Location = new System.Drawing.Point(722, 42);
            this.btnEncrypt.Name = "btnEncrypt";
            this.btnEncrypt.Size = new System.Drawing.Size(109, 34);
            this.btnEncrypt.TabIndex = 7;
            this.btnEncrypt.Text = "Codifica";
            this.btnEncrypt.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnEncrypt.UseVisualStyleBackColor = true;
            this.btnEncrypt.Click += new System.EventHandler(this.btnEncrypt_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "encrypt.png");
            this.imageList1.Images.SetKeyName(1, "decrypt.png");
            // 
            // btnLoadEncrypt
            // 
            this.btnLoadEncrypt.Image = ((System.Drawing.Image)(resources.GetObject("btnLoadEncrypt.Image")));
            this.btnLoadEncrypt.Location = new System.Drawing.Point(722, 76);
            this.btnLoadEncrypt.Name = "btnLoadEncrypt";
            this.btnLoadEncrypt.Size = new System.Drawing.Size(109, 34);
            this.btnLoadEncrypt.TabIndex = 8;
            this.btnLoadEncrypt.Text = "Carrega";
            this.btnLoadEncrypt.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLoadEncrypt.UseVisualStyleBackColor = true;
            this.btnLoadEncrypt.Click += new System.EventHandler(this.btnLoadEncrypt_Click);
            // 
            // btnSaveEncrypt
            // 
            this.btnSaveEncrypt.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveEncrypt.Image")));
            this.btnSaveEncrypt.Location = new System.Drawing.Point(722, 110);
            this.btnSaveEncrypt.Name = "btnSaveEncrypt";
            this.btnSaveEncrypt.Size = new System.Drawing.Size(109, 34);
            this.btnSaveEncrypt.TabIndex = 9;
            this.btnSaveEncrypt.Text = "Grava";
            this.btnSaveEncrypt.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSaveEncrypt.UseVisualStyleBackColor = true;
            this.btnSaveEncrypt.Click += new System.EventHandler(this.btnSaveEncrypt_Click);
            // 
            // grpResult
            // 
            this.grpResult.Controls.Add(this.txtStatus);
            this.grpResult.Controls.Add(this.txtOrigemDecrypt);
            this.grpResult.Controls.Add(this.txtDestDecrypt);
            this.grpResult.Controls.Add(this.txtSizeDecrypt);
            this.grpResult.Controls.Add(this.pictureBox1);
            this.grpResult.Controls.Add(this.btnDecrypt);
            this.grpResult.Controls.Add(this.btnLoadDecrypt);
            this.grpResult.Controls.Add(this.btnSaveDecrypt);
            this.grpResult.Controls.Add(this.btnHeader);
            this.grpResult.Controls.Add(this.txtResult);
            this.grpResult.Location = new System.Drawing.Point(10, 224);
            this.grpResult.Name = "grpResult";
            this.grpResult.Size = new System.Drawing.Size(837, 169);
            this.grpResult.TabIndex = 5;
            this.grpResult.TabStop = false;
            // 
            // txtStatus
            // 
            this.txtStatus.AutoSize = true;
            this.txtStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStatus.Location = new System.Drawing.Point(36, 152);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Size = new System.Drawing.Size(0, 13);
            this.txtStatus.TabIndex = 21;
            // 
            // txtOrigemDecrypt
            // 
            this.txtOrigemDecrypt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtOrigemDecrypt.Location = new System.Drawing.Point(37, 12);
            this.txtOrigemDecrypt.Name = "txtOrigemDecrypt";
            this.txtOrigemDecrypt.ReadOnly = true;
            this.txtOrigemDecrypt.Size = new System.Drawing.Size(335, 13);
            this.txtOrigemDecrypt.TabIndex = 19;
            // 
            // txtDestDecrypt
            // 
            this.txtDestDecrypt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDestDecrypt.Location = new System.Drawing.Point(380, 12);
            this.txtDestDecrypt.Name = "txtDestDecrypt";
            this.txtDestDecrypt.ReadOnly = true;
            this.txtDestDecrypt.Size = new System.Drawing.Size(335, 13);
            this.txtDestDecrypt.TabIndex = 18;
            // 
            // txtSizeDecrypt
            // 
            this.txtSizeDecrypt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSizeDecrypt.Location = new System.Drawing.Point(519, 152);
            this.txtSizeDecrypt.Name = "txtSizeDecrypt";
            this.txtSizeDecrypt.ReadOnly = true;
            this.txtSizeDecrypt.Size = new System.Drawing.Size(196, 13);
            this.txtSizeDecrypt.TabIndex = 17;
            this.txtSizeDecrypt.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(4, 17);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 133);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 16;
            this.pictureBox1.TabStop = false;
            // 
            // btnDecrypt
            // 
            this.btnDecrypt.ImageIndex = 1;
            this.btnDecrypt.ImageList = this.imageList1;
            this.btnDecrypt.Location = new System.Drawing.Point(722, 29);
            this.btnDecrypt.Name = "btnDecrypt";
            this.btnDecrypt.Size = new System.Drawing.Size(109, 34);
            this.btnDecrypt.TabIndex = 13;
            this.btnDecrypt.Text = "Decodifica";
            this.btnDecrypt.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDecrypt.UseVisualStyleBackColor = true;
            this.btnDecrypt.Click += new System.EventHandler(this.btnDecrypt_Click);
            // 
            // btnLoadDecrypt
            // 
            this.btnLoadDecrypt.Image = ((System.Drawing.Image)(resources.GetObject("btnLoadDecrypt.Image")));
            this.btnLoadDecrypt.Location = new System.Drawing.Point(722, 63);
            this.btnLoadDecrypt.Name = "btnLoadDecrypt";
            this.btnLoadDecrypt.Size = new System.Drawing.Size(109, 34);
            this.btnLoadDecrypt.TabIndex = 14;
            this.btnLoadDecrypt.Text = "Carrega";
            this.btnLoadDecrypt.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLoadDecrypt.UseVisualStyleBackColor = true;
            this.btnLoadDecrypt.Click += new System.EventHandler(this.btnLoadDecrypt_Click);
            // 
            // btnSaveDecrypt
            // 
            this.btnSaveDecrypt.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveDecrypt.Image")));
            this.btnSaveDecrypt.Location = new System.Drawing.Point(722, 97);
            this.btnSaveDecrypt.Name = "btnSaveDecrypt";
            this.btnSaveDecrypt.Size = new System.Drawing.Size(109, 34);
            this.btnSaveDecrypt.TabIndex = 15;
            this.btnSaveDecrypt.Text = "Grava";
            this.btnSaveDecrypt.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSaveDecrypt.UseVisualStyleBackColor = true;
            this.btnSaveDecrypt.Click += new System.EventHandler(this.btnSaveDecrypt_Click);
            // 
            // btnHeader
            // 
            this.btnHeader.Image = ((System.Drawing.Image)(resources.GetObject("btnHeader.Image")));
            this.btnHeader.Location = new System.Drawing.Point(722, 131);
            this.btnHeader.Name = "btnHeader";
            this.btnHeader.Size = new System.Drawing.Size(109, 34);
            this.btnHeader.TabIndex = 11;
            this.btnHeader.Text = "Cabeçalho";
            this.btnHeader.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnHeader.UseVisualStyleBackColor = true;
            this.btnHeader.Click += new System.EventHandler(this.btnHeader_Click);
            // 
            // txtResult
            // 
            this.txtResult.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.txtResult.Location = new System.Drawing.Point(37, 27);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResult.Size = new System.Drawing.Size(678, 123);
            this.txtResult.TabIndex = 12;
            this.txtResult.TextChanged += new System.EventHandler(this.txtResult_TextChanged);
            // 
            // ofDialog
            // 
            this.ofDialog.CheckFileExists = false;
            this.ofDialog.DefaultExt = "cer";
            this.ofDialog.Filter = "Certificados|*.cer|Todos os arquivos|*.*";
            this.ofDialog.Title = "Selecione o nome do arquivo de saída";
            // 
            // Message
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(871, 408);
            this.Controls.Add(this.grpResult);
            this.Controls.Add(this.grpAction);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Message";
            this.Text = "Message";
            this.Load += new System.EventHandler(this.Message_Load);
            this.grpAction.ResumeLayout(false);
            this.grpAction.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picAberto)).EndInit();
            this.grpResult.ResumeLayout(false);
            this.grpResult.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox grpAction;
        private System.Windows.Forms.Button btnSaveEncrypt;
        private System.Windows.Forms.Button btnLoadEncrypt;
        private System.Windows.Forms.Button btnEncrypt;
        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.ComboBox cmbDomainOrigin;
        private System.Windows.Forms.Label lblDestination;
        private System.Windows.Forms.Label lblOrigin;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.GroupBox grpResult;
        private System.Windows.Forms.TextBox txtResult;
        private System.Windows.Forms.OpenFileDialog ofDialog;
        private System.Windows.Forms.Button btnLimpar;
        private System.Windows.Forms.Button btnHeader;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ComboBox cmbEncoding;
        private System.Windows.Forms.Label lblEncoding;
        private System.Windows.Forms.Button btnDecrypt;
        private System.Windows.Forms.Button btnLoadDecrypt;
        private System.Windows.Forms.Button btnSaveDecrypt;
        private System.Windows.Forms.PictureBox picAberto;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TextBox txtSizeEncrypt;
        private System.Windows.Forms.TextBox txtOrigemDecrypt;
        private System.Windows.Forms.TextBox txtDestDecrypt;
        private System.Windows.Forms.TextBox txtSizeDecrypt;
        private System.Windows.Forms.ComboBox cmbDestination;
        private System.Windows.Forms.ComboBox cmbOrigin;
        private System.Windows.Forms.Label txtStatus;
        private System.Windows.Forms.ComboBox cmbNamespaceOrigin;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbDomainDestination;
        private System.Windows.Forms.ComboBox cmbNamespaceDestination;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkV3;
    }
}
