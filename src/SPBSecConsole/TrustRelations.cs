/*
 * Sets which object permissions (create, read, update, delete) a chosen user gets in a trust
 * relation, sending an SPBUser holding that name and the checkbox flags to
 * HSMDinamo.UpdateTrustPermissionsUser. Before showing the form, the caller sets Users and
 * optionally CurrentUser. On load, more than one user fills a combo box with the candidates, and
 * otherwise a free-text box is shown instead.
 */
using System;
using System.Windows.Forms;


namespace SPBSecConsole
{
    public class TrustRelations : Form
    {
        /// <summary>
        /// Placeholder entry; OK treats its selection as no choice.
        /// </summary>
        public const string SEL_USER = "Selecione o usuário";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.GroupBox grpPermissions;
        private System.Windows.Forms.CheckBox chkDelete;
        private System.Windows.Forms.CheckBox chkUpdate;
        private System.Windows.Forms.CheckBox chkRead;
        private System.Windows.Forms.CheckBox chkCreate;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.ComboBox cmbUsers;

        public TrustRelations()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only Count and each item's Text, taken as a user name, are read.
        /// </summary>
        public System.Windows.Forms.ListView.ListViewItemCollection Users { get; set; }
        /// <summary>
        /// This user and its existing Trustees are left out of the combo; null leaves nobody out.
        /// </summary>
        public SPBUser CurrentUser { get; set; }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // With no selection or the placeholder, the typed name in txtUser is used instead; a
                // name typed in the list is taken there.
                if (cmbUsers.Visible && !cmbUsers.Text.Equals(cmbUsers.SelectedItem)) txtUser.Text = cmbUsers.Text;
                // A real list selection takes priority over the typed name. If neither gives a
                // name, no call is made and the dialog still closes.
                if (cmbUsers.SelectedIndex >= 0 && !SEL_USER.Equals(cmbUsers.SelectedItem))
                {
                    SPBUser user = new SPBUser();
                    user.UserName = (String)cmbUsers.SelectedItem;
                    user.CanReadObjects = chkRead.Checked;
                    user.CanUpdateObjects = chkUpdate.Checked;
                    user.CanDeleteObjects = chkDelete.Checked;
                    user.CanCreateObjects = chkCreate.Checked;
                    HSMDinamo.Instance.UpdateTrustPermissionsUser(user);
                }
                else if (!String.IsNullOrEmpty(txtUser.Text))
                {
                    SPBUser user = new SPBUser();
                    user.UserName = txtUser.Text;
                    user.CanReadObjects = chkRead.Checked;
                    user.CanUpdateObjects = chkUpdate.Checked;
                    user.CanDeleteObjects = chkDelete.Checked;
                    user.CanCreateObjects = chkCreate.Checked;
                    HSMDinamo.Instance.UpdateTrustPermissionsUser(user);
                }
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
                this.Close();
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void TrustRelations_Load(object sender, EventArgs e)
        {
            // With zero or one entry the text box is used. With three entries, where CurrentUser
            // is one of them and trusts another, the combo holds the placeholder and one name.
            if (Users != null && Users.Count > 1)
            {
                cmbUsers.Visible = true;
                txtUser.Visible = false;
                cmbUsers.Items.Clear();
                cmbUsers.Items.Add(SEL_USER);

                foreach (System.Windows.Forms.ListViewItem item in Users)
                {
                    // When CurrentUser is set, its Trustees list must not be null.
                    if (CurrentUser == null || (CurrentUser.UserName != item.Text && !(CurrentUser.Trustees.Exists(x => x.UserName == item.Text))))
                    {
                        cmbUsers.Items.Add(item.Text);
                    }
                }

                // The combo is Sorted, so the placeholder is not necessarily first; selecting it
                // by value works wherever it lands.
                cmbUsers.SelectedItem = SEL_USER;
            }
            else
            {
                cmbUsers.Visible = false;
                txtUser.Visible = true;
            }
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
        /// txtUser and cmbUsers share one location and MaxLength 16; Load makes exactly one of them
        /// visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUser = new System.Windows.Forms.Label();
            this.grpPermissions = new System.Windows.Forms.GroupBox();
            this.chkDelete = new System.Windows.Forms.CheckBox();
            this.chkUpdate = new System.Windows.Forms.CheckBox();
            this.chkRead = new System.Windows.Forms.CheckBox();
            this.chkCreate = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.cmbUsers = new System.Windows.Forms.ComboBox();
            this.grpPermissions.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(7, 12);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(43, 13);
            this.lblUser.TabIndex = 0;
            this.lblUser.Text = "Usuário";
            // 
            // grpPermissions
            // 
            this.grpPermissions.Controls.Add(this.chkDelete);
            this.grpPermissions.Controls.Add(this.chkUpdate);
            this.grpPermissions.Controls.Add(this.chkRead);
            this.grpPermissions.Controls.Add(this.chkCreate);
            this.grpPermissions.Location = new System.Drawing.Point(9, 38);
            this.grpPermissions.Name = "grpPermissions";
            this.grpPermissions.Size = new System.Drawing.Size(218, 115);
            this.grpPermissions.TabIndex = 2;
            this.grpPermissions.TabStop = false;
            this.grpPermissions.Text = "Relação de confiança";
            // 
            // chkDelete
            // 
            this.chkDelete.AutoSize = true;
            this.chkDelete.Location = new System.Drawing.Point(20, 88);
            this.chkDelete.Name = "chkDelete";
            this.chkDelete.Size = new System.Drawing.Size(96, 17);
            this.chkDelete.TabIndex = 3;
            this.chkDelete.Text = "Apaga Objetos";
            this.chkDelete.UseVisualStyleBackColor = true;
            // 
            // chkUpdate
            // 
            this.chkUpdate.AutoSize = true;
            this.chkUpdate.Location = new System.Drawing.Point(20, 65);
            this.chkUpdate.Name = "chkUpdate";
            this.chkUpdate.Size = new System.Drawing.Size(102, 17);
            this.chkUpdate.TabIndex = 2;
            this.chkUpdate.Text = "Atualiza Objetos";
            this.chkUpdate.UseVisualStyleBackColor = true;
            // 
            // chkRead
            // 
            this.chkRead.AutoSize = true;
            this.chkRead.Location = new System.Drawing.Point(20, 42);
            this.chkRead.Name = "chkRead";
            this.chkRead.Size = new System.Drawing.Size(77, 17);
            this.chkRead.TabIndex = 1;
            this.chkRead.Text = "Lê Objetos";
            this.chkRead.UseVisualStyleBackColor = true;
            // 
            // chkCreate
            // 
            this.chkCreate.AutoSize = true;
            this.chkCreate.Location = new System.Drawing.Point(20, 19);
            this.chkCreate.Name = "chkCreate";
            this.chkCreate.Size = new System.Drawing.Size(83, 17);
            this.chkCreate.TabIndex = 0;
            this.chkCreate.Text = "Cria Objetos";
            this.chkCreate.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(56, 162);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(85, 22);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(142, 162);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(85, 22);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(56, 9);
            this.txtUser.MaxLength = 16;
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(171, 20);
            this.txtUser.TabIndex = 5;
            // 
            // cmbUsers
            // 
            this.cmbUsers.FormattingEnabled = true;
            this.cmbUsers.Location = new System.Drawing.Point(56, 9);
            this.cmbUsers.MaxLength = 16;
            this.cmbUsers.Name = "cmbUsers";
            this.cmbUsers.Size = new System.Drawing.Size(171, 21);
            this.cmbUsers.Sorted = true;
            this.cmbUsers.TabIndex = 6;
            // 
            // TrustRelations
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(234, 193);
            this.Controls.Add(this.cmbUsers);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpPermissions);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.txtUser);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrustRelations";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Relação de Confiança";
            this.Load += new System.EventHandler(this.TrustRelations_Load);
            this.grpPermissions.ResumeLayout(false);
            this.grpPermissions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
