namespace SPBSecConsole
{
    partial class User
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(User));
            this.label2 = new System.Windows.Forms.Label();
            this.btnPassword = new System.Windows.Forms.Button();
            this.grbLogSPBSec = new System.Windows.Forms.GroupBox();
            this.chkBlock = new System.Windows.Forms.CheckBox();
            this.chkUpdateFirmware = new System.Windows.Forms.CheckBox();
            this.chkBackupRestore = new System.Windows.Forms.CheckBox();
            this.chkRemoteLog = new System.Windows.Forms.CheckBox();
            this.chkListUser = new System.Windows.Forms.CheckBox();
            this.chkCreateUser = new System.Windows.Forms.CheckBox();
            this.chkUserToken = new System.Windows.Forms.CheckBox();
            this.chkNSAuthorization = new System.Windows.Forms.CheckBox();
            this.grbAutenticacaoCSP = new System.Windows.Forms.GroupBox();
            this.chkOperator = new System.Windows.Forms.CheckBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.btnSave = new System.Windows.Forms.Button();
            this.btnNew = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnRemovePermission = new System.Windows.Forms.Button();
            this.btnAddPermission = new System.Windows.Forms.Button();
            this.lstTrusters = new System.Windows.Forms.ListBox();
            this.lblTrusters = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lstTrustees = new System.Windows.Forms.ListBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.lvUsuario = new System.Windows.Forms.ListView();
            this.btn2Fator = new System.Windows.Forms.Button();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiBlockUser = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
            this.grbLogSPBSec.SuspendLayout();
            this.grbAutenticacaoCSP.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(347, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 20);
            this.label2.TabIndex = 5;
            this.label2.Text = "Gestão de Usuário";
            // 
            // btnPassword
            // 
            this.btnPassword.Image = ((System.Drawing.Image)(resources.GetObject("btnPassword.Image")));
            this.btnPassword.Location = new System.Drawing.Point(654, 251);
            this.btnPassword.Name = "btnPassword";
            this.btnPassword.Size = new System.Drawing.Size(90, 34);
            this.btnPassword.TabIndex = 10;
            this.btnPassword.Text = "Senha";
            this.btnPassword.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPassword.UseVisualStyleBackColor = true;
            this.btnPassword.Click += new System.EventHandler(this.btnPassword_Click);
            // 
            // grbLogSPBSec
            // 
            this.grbLogSPBSec.Controls.Add(this.chkBlock);
            this.grbLogSPBSec.Controls.Add(this.chkUpdateFirmware);
            this.grbLogSPBSec.Controls.Add(this.chkBackupRestore);
            this.grbLogSPBSec.Controls.Add(this.chkRemoteLog);
            this.grbLogSPBSec.Controls.Add(this.chkListUser);
            this.grbLogSPBSec.Controls.Add(this.chkCreateUser);
            this.grbLogSPBSec.Controls.Add(this.chkUserToken);
            this.grbLogSPBSec.Controls.Add(this.chkNSAuthorization);
            this.grbLogSPBSec.Location = new System.Drawing.Point(654, 36);
            this.grbLogSPBSec.Name = "grbLogSPBSec";
            this.grbLogSPBSec.Size = new System.Drawing.Size(181, 208);
            this.grbLogSPBSec.TabIndex = 12;
            this.grbLogSPBSec.TabStop = false;
            this.grbLogSPBSec.Text = "Permissão";
            // 
            // chkBlock
            // 
            this.chkBlock.AutoSize = true;
            this.chkBlock.Location = new System.Drawing.Point(13, 189);
            this.chkBlock.Name = "chkBlock";
            this.chkBlock.Size = new System.Drawing.Size(77, 17);
            this.chkBlock.TabIndex = 19;
            this.chkBlock.Text = "Bloqueado";
            this.chkBlock.UseVisualStyleBackColor = true;
            // 
            // chkUpdateFirmware
            // 
            this.chkUpdateFirmware.AutoSize = true;
            this.chkUpdateFirmware.Location = new System.Drawing.Point(13, 158);
            this.chkUpdateFirmware.Name = "chkUpdateFirmware";
            this.chkUpdateFirmware.Size = new System.Drawing.Size(108, 17);
            this.chkUpdateFirmware.TabIndex = 18;
            this.chkUpdateFirmware.Text = "Atualiza Firmware";
            this.chkUpdateFirmware.UseVisualStyleBackColor = true;
            // 
            // chkBackupRestore
            // 
            this.chkBackupRestore.AutoSize = true;
            this.chkBackupRestore.Location = new System.Drawing.Point(13, 137);
            this.chkBackupRestore.Name = "chkBackupRestore";
            this.chkBackupRestore.Size = new System.Drawing.Size(111, 17);
            this.chkBackupRestore.TabIndex = 17;
            this.chkBackupRestore.Text = "Backup/Restaura";
            this.chkBackupRestore.UseVisualStyleBackColor = true;
            // 
            // chkRemoteLog
            // 
            this.chkRemoteLog.AutoSize = true;
            this.chkRemoteLog.Location = new System.Drawing.Point(13, 116);
            this.chkRemoteLog.Name = "chkRemoteLog";
            this.chkRemoteLog.Size = new System.Drawing.Size(128, 17);
            this.chkRemoteLog.TabIndex = 16;
            this.chkRemoteLog.Text = "Monitora Log Remota";
            this.chkRemoteLog.UseVisualStyleBackColor = true;
            // 
            // chkListUser
            // 
            this.chkListUser.AutoSize = true;
            this.chkListUser.Location = new System.Drawing.Point(13, 95);
            this.chkListUser.Name = "chkListUser";
            this.chkListUser.Size = new System.Drawing.Size(92, 17);
            this.chkListUser.TabIndex = 15;
            this.chkListUser.Text = "Lista Usuários";
            this.chkListUser.UseVisualStyleBackColor = true;
            // 
            // chkCreateUser
            // 
            this.chkCreateUser.AutoSize = true;
            this.chkCreateUser.Location = new System.Drawing.Point(13, 74);
            this.chkCreateUser.Name = "chkCreateUser";
            this.chkCreateUser.Size = new System.Drawing.Size(133, 17);
            this.chkCreateUser.TabIndex = 14;
            this.chkCreateUser.Text = "Cria/Remove Usuários";
            this.chkCreateUser.UseVisualStyleBackColor = true;
            // 
            // chkUserToken
            // 
            this.chkUserToken.AutoSize = true;
            this.chkUserToken.Enabled = false;
            this.chkUserToken.Location = new System.Drawing.Point(13, 36);
            this.chkUserToken.Name = "chkUserToken";
            this.chkUserToken.Size = new System.Drawing.Size(140, 17);
            this.chkUserToken.TabIndex = 13;
            this.chkUserToken.Text = "Autenticação de 2.Fator";
            this.chkUserToken.UseVisualStyleBackColor = true;
            this.chkUserToken.CheckedChanged += new System.EventHandler(this.chkUserToken_CheckedChanged);
            // 
            // chkNSAuthorization
            // 
            this.chkNSAuthorization.AutoSize = true;
            this.chkNSAuthorization.Location = new System.Drawing.Point(13, 19);
            this.chkNSAuthorization.Name = "chkNSAuthorization";
            this.chkNSAuthorization.Size = new System.Drawing.Size(108, 17);
            this.chkNSAuthorization.TabIndex = 12;
            this.chkNSAuthorization.Text = "Esquema M de N";
            this.chkNSAuthorization.UseVisualStyleBackColor = true;
            // 
            // grbAutenticacaoCSP
            // 
            this.grbAutenticacaoCSP.Controls.Add(this.chkOperator);
            this.grbAutenticacaoCSP.Controls.Add(this.txtUser);
            this.grbAutenticacaoCSP.Controls.Add(this.label13);
            this.grbAutenticacaoCSP.Location = new System.Drawing.Point(351, 36);
            this.grbAutenticacaoCSP.Name = "grbAutenticacaoCSP";
            this.grbAutenticacaoCSP.Size = new System.Drawing.Size(294, 82);
            this.grbAutenticacaoCSP.TabIndex = 15;
            this.grbAutenticacaoCSP.TabStop = false;
            this.grbAutenticacaoCSP.Text = "Dados de Usuário";
            // 
            // chkOperator
            // 
            this.chkOperator.AutoSize = true;
            this.chkOperator.Location = new System.Drawing.Point(13, 57);
            this.chkOperator.Name = "chkOperator";
            this.chkOperator.Size = new System.Drawing.Size(109, 17);
            this.chkOperator.TabIndex = 12;
            this.chkOperator.Text = "Usuário Operador";
            this.chkOperator.UseVisualStyleBackColor = true;
            this.chkOperator.CheckedChanged += new System.EventHandler(this.chkIsOperator_CheckedChanged);
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(13, 31);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(273, 20);
            this.txtUser.TabIndex = 11;
            this.txtUser.Text = " ";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(10, 17);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(46, 13);
            this.label13.TabIndex = 2;
            this.label13.Text = "Usuário:";
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "user.png");
            this.imgList.Images.SetKeyName(1, "usermanager.png");
            this.imgList.Images.SetKeyName(2, "user disabled.png");
            // 
            // btnSave
            // 
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.Location = new System.Drawing.Point(745, 285);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(90, 34);
            this.btnSave.TabIndex = 18;
            this.btnSave.Text = "Grava";
            this.btnSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnNew
            // 
            this.btnNew.Image = ((System.Drawing.Image)(resources.GetObject("btnNew.Image")));
            this.btnNew.Location = new System.Drawing.Point(745, 251);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(90, 34);
            this.btnNew.TabIndex = 19;
            this.btnNew.Text = "Novo";
            this.btnNew.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnRemovePermission);
            this.groupBox1.Controls.Add(this.btnAddPermission);
            this.groupBox1.Controls.Add(this.lstTrusters);
            this.groupBox1.Controls.Add(this.lblTrusters);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lstTrustees);
            this.groupBox1.Location = new System.Drawing.Point(351, 124);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(291, 228);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Relações de Confiança";
            // 
            // btnRemovePermission
            // 
            this.btnRemovePermission.Location = new System.Drawing.Point(257, 16);
            this.btnRemovePermission.Name = "btnRemovePermission";
            this.btnRemovePermission.Size = new System.Drawing.Size(21, 21);
            this.btnRemovePermission.TabIndex = 7;
            this.btnRemovePermission.Text = "-";
            this.btnRemovePermission.UseVisualStyleBackColor = true;
            this.btnRemovePermission.Click += new System.EventHandler(this.btnRemovePermission_Click);
            // 
            // btnAddPermission
            // 
            this.btnAddPermission.Location = new System.Drawing.Point(236, 16);
            this.btnAddPermission.Name = "btnAddPermission";
            this.btnAddPermission.Size = new System.Drawing.Size(21, 21);
            this.btnAddPermission.TabIndex = 6;
            this.btnAddPermission.Text = "+";
            this.btnAddPermission.UseVisualStyleBackColor = true;
            this.btnAddPermission.Click += new System.EventHandler(this.btnAddPermission_Click);
            // 
            // lstTrusters
            // 
            this.lstTrusters.FormattingEnabled = true;
            this.lstTrusters.Location = new System.Drawing.Point(6, 141);
            this.lstTrusters.Name = "lstTrusters";
            this.lstTrusters.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lstTrusters.Size = new System.Drawing.Size(272, 82);
            this.lstTrusters.TabIndex = 5;
            // 
            // lblTrusters
            // 
            this.lblTrusters.AutoSize = true;
            this.lblTrusters.Location = new System.Drawing.Point(6, 125);
            this.lblTrusters.Name = "lblTrusters";
            this.lblTrusters.Size = new System.Drawing.Size(73, 13);
            this.lblTrusters.TabIndex = 4;
            this.lblTrusters.Text = "Confiado por :";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Confia em :";
            // 
            // lstTrustees
            // 
            this.lstTrustees.FormattingEnabled = true;
            this.lstTrustees.Location = new System.Drawing.Point(6, 38);
            this.lstTrustees.Name = "lstTrustees";
            this.lstTrustees.Size = new System.Drawing.Size(272, 82);
            this.lstTrustees.TabIndex = 0;
            // 
            // btnDelete
            // 
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(745, 320);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(90, 34);
            this.btnDelete.TabIndex = 21;
            this.btnDelete.Text = "Apaga";
            this.btnDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.ContentPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lvUsuario);
            this.toolStripContainer1.ContentPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(340, 331);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(340, 356);
            this.toolStripContainer1.TabIndex = 23;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // lvUsuario
            // 
            this.lvUsuario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvUsuario.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvUsuario.LargeImageList = this.imgList;
            this.lvUsuario.Location = new System.Drawing.Point(0, 0);
            this.lvUsuario.MultiSelect = false;
            this.lvUsuario.Name = "lvUsuario";
            this.lvUsuario.Size = new System.Drawing.Size(338, 329);
            this.lvUsuario.TabIndex = 18;
            this.lvUsuario.UseCompatibleStateImageBehavior = false;
            this.lvUsuario.SelectedIndexChanged += new System.EventHandler(this.lvUsuario_SelectedIndexChanged);
            this.lvUsuario.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvUsuario_MouseUp);
            // 
            // btn2Fator
            // 
            this.btn2Fator.Image = ((System.Drawing.Image)(resources.GetObject("btn2Fator.Image")));
            this.btn2Fator.Location = new System.Drawing.Point(654, 285);
            this.btn2Fator.Name = "btn2Fator";
            this.btn2Fator.Size = new System.Drawing.Size(90, 34);
            this.btn2Fator.TabIndex = 24;
            this.btn2Fator.Text = "2.Fator";
            this.btn2Fator.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btn2Fator.UseVisualStyleBackColor = true;
            this.btn2Fator.Click += new System.EventHandler(this.btn2Fator_Click);
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiBlockUser,
            this.tsmiDeleteUser});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.Size = new System.Drawing.Size(164, 48);
            // 
            // tsmiBlockUser
            // 
            this.tsmiBlockUser.Name = "tsmiBlockUser";
            this.tsmiBlockUser.Size = new System.Drawing.Size(163, 22);
            this.tsmiBlockUser.Text = "Bloqueia Usuário";
            this.tsmiBlockUser.Click += new System.EventHandler(this.tsmiBlockUser_Click);
            // 
            // tsmiDeleteUser
            // 
            this.tsmiDeleteUser.Name = "tsmiDeleteUser";
            this.tsmiDeleteUser.Size = new System.Drawing.Size(163, 22);
            this.tsmiDeleteUser.Text = "Apaga Usuário ";
            this.tsmiDeleteUser.Click += new System.EventHandler(this.tsmiDeleteUser_Click);
            // 
            // User
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(859, 356);
            this.Controls.Add(this.btn2Fator);
            this.Controls.Add(this.toolStripContainer1);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.grbAutenticacaoCSP);
            this.Controls.Add(this.grbLogSPBSec);
            this.Controls.Add(this.btnPassword);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "User";
            this.Text = "Configuration";
            this.Load += new System.EventHandler(this.User_Load);
            this.grbLogSPBSec.ResumeLayout(false);
            this.grbLogSPBSec.PerformLayout();
            this.grbAutenticacaoCSP.ResumeLayout(false);
            this.grbAutenticacaoCSP.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnPassword;
        private System.Windows.Forms.GroupBox grbLogSPBSec;
        private System.Windows.Forms.CheckBox chkUserToken;
        private System.Windows.Forms.CheckBox chkNSAuthorization;
        private System.Windows.Forms.GroupBox grbAutenticacaoCSP;
        private System.Windows.Forms.CheckBox chkOperator;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox chkUpdateFirmware;
        private System.Windows.Forms.CheckBox chkBackupRestore;
        private System.Windows.Forms.CheckBox chkRemoteLog;
        private System.Windows.Forms.CheckBox chkListUser;
        private System.Windows.Forms.CheckBox chkCreateUser;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox lstTrusters;
        private System.Windows.Forms.Label lblTrusters;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lstTrustees;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.CheckBox chkBlock;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ListView lvUsuario;
        private System.Windows.Forms.Button btn2Fator;
        private System.Windows.Forms.Button btnRemovePermission;
        private System.Windows.Forms.Button btnAddPermission;
        private System.Windows.Forms.ContextMenuStrip ctxMenu;
        private System.Windows.Forms.ToolStripMenuItem tsmiBlockUser;
        private System.Windows.Forms.ToolStripMenuItem tsmiDeleteUser;
    }
}
