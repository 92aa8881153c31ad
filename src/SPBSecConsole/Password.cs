/*
 * Both fields must match by exact, case-sensitive comparison before anything else runs, and two
 * empty fields count as a match. CurrentUser must be set before OK is pressed on either path,
 * because the new-user path writes its Password and the change path reads its UserName for the
 * success message. On the change path the dialog closes whether the HSM call succeeds or fails,
 * after showing the outcome.
 */
using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Dialog that asks for a password twice. For a new user (IsNew) it only stores the password in
    /// CurrentUser.Password; otherwise it changes the logged-in user's password in the HSM.
    /// Cancelling leaves CurrentUser.Password as it was (empty for a new user).
    /// </summary>
    public class Password : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblConfirm;
        private System.Windows.Forms.TextBox txtConfirm;
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// Bound as the form's CancelButton, so Esc also closes the dialog without touching
        /// CurrentUser.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;

        public SPBUser CurrentUser { get; set; }
        /// <summary>
        /// Chooses between storing the password in CurrentUser and changing it in the HSM at once.
        /// </summary>
        public bool IsNew { get; set; }

        public Password()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The dialog stays open until both fields match.
            if (txtPassword.Text != txtConfirm.Text)
            {
                MessageBox.Show("A senha e a confirmação não conferem.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (IsNew)
            {
                // The HSM gets the password when User creates the user.
                CurrentUser.Password = txtPassword.Text;
                this.Close();
                return;
            }
            try
            {
                // Only the new password is sent; no old password is asked for.
                HSMDinamo.Instance.ChangePassword(txtPassword.Text);
                MessageBox.Show(String.Format("Senha do usuário {0} alterada.", CurrentUser.UserName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Network errors also go to OnNetworkError on the main form when GetMainForm
                // returns one, and a null result just skips that call.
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
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblConfirm = new System.Windows.Forms.Label();
            this.txtConfirm = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 15);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(38, 13);
            this.lblPassword.TabIndex = 0;
            this.lblPassword.Text = "Senha";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(90, 12);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(180, 20);
            this.txtPassword.TabIndex = 1;
            // 
            // lblConfirm
            // 
            this.lblConfirm.AutoSize = true;
            this.lblConfirm.Location = new System.Drawing.Point(12, 41);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.Size = new System.Drawing.Size(72, 13);
            this.lblConfirm.TabIndex = 2;
            this.lblConfirm.Text = "Confirmação";
            // 
            // txtConfirm
            // 
            this.txtConfirm.Location = new System.Drawing.Point(90, 38);
            this.txtConfirm.Name = "txtConfirm";
            this.txtConfirm.PasswordChar = '*';
            this.txtConfirm.Size = new System.Drawing.Size(180, 20);
            this.txtConfirm.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(96, 70);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(183, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // Password
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(282, 104);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtConfirm);
            this.Controls.Add(this.lblConfirm);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Password";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Senha";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
