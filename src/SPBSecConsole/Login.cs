/*
 * Logs a user into the HSM through the shared HSMDinamo.Instance. OK stores the typed address,
 * connects, and then loads the user record together with its trustee and truster namespaces. It
 * returns DialogResult.OK only after all of these succeed, and the caller checks that result to
 * learn whether a session is open.
 */
using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Connects to the HSM and sets FrmMain.currentUser. The one-time code is needed only by users
    /// with a token. On an error the dialog stays open for another try.
    /// </summary>
    public class Login : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblHSM;
        private System.Windows.Forms.TextBox txtHSM;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblOTP;
        private System.Windows.Forms.TextBox txtOTP;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public Login()
        {
            InitializeComponent();
            // The address of the last session, if any, is offered again.
            txtHSM.Text = HSMDinamo.Instance.Ip ?? "";
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The user name and code are trimmed, but the password is passed exactly as typed.
            string user = txtUser.Text.Trim();
            try
            {
                // The address is stored before Connect, so even a failed attempt leaves it in
                // Instance for the next Login to show.
                HSMDinamo.Instance.Ip = txtHSM.Text.Trim();
                HSMDinamo.Instance.Connect(user, txtPassword.Text, txtOTP.Text.Trim());

                SPBUser logged = HSMDinamo.Instance.GetUser(user);
                logged.Trustees = HSMDinamo.Instance.LoadUserTrusteeNamespace(user);
                logged.Trusters = HSMDinamo.Instance.LoadUserTrusterNamespace(user);
                // currentUser is replaced only after the connect and all three loads succeed; a
                // failure in any of them leaves it unchanged.
                FrmMain.currentUser = logged;

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Password and code are cleared, while address and user are kept so only the
                // secrets need retyping.
                txtPassword.Text = "";
                txtOTP.Text = "";
                txtPassword.Focus();
            }
            catch (SPBSecNetworkException ex)
            {
                // The main form is not told: the session it would close is the one not yet open.
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel sets DialogResult.Cancel so the caller knows no session was opened.
            this.DialogResult = DialogResult.Cancel;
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
            this.lblHSM = new System.Windows.Forms.Label();
            this.txtHSM = new System.Windows.Forms.TextBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblOTP = new System.Windows.Forms.Label();
            this.txtOTP = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblHSM
            // 
            this.lblHSM.AutoSize = true;
            this.lblHSM.Location = new System.Drawing.Point(12, 15);
            this.lblHSM.Name = "lblHSM";
            this.lblHSM.Size = new System.Drawing.Size(31, 13);
            this.lblHSM.TabIndex = 0;
            this.lblHSM.Text = "HSM";
            // 
            // txtHSM
            // 
            this.txtHSM.Location = new System.Drawing.Point(110, 12);
            this.txtHSM.Name = "txtHSM";
            this.txtHSM.Size = new System.Drawing.Size(180, 20);
            this.txtHSM.TabIndex = 1;
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(12, 41);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(43, 13);
            this.lblUser.TabIndex = 2;
            this.lblUser.Text = "Usuário";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(110, 38);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(180, 20);
            this.txtUser.TabIndex = 3;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 67);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(38, 13);
            this.lblPassword.TabIndex = 4;
            this.lblPassword.Text = "Senha";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(110, 64);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(180, 20);
            this.txtPassword.TabIndex = 5;
            // 
            // lblOTP
            // 
            this.lblOTP.AutoSize = true;
            this.lblOTP.Location = new System.Drawing.Point(12, 93);
            this.lblOTP.Name = "lblOTP";
            this.lblOTP.Size = new System.Drawing.Size(92, 13);
            this.lblOTP.TabIndex = 6;
            this.lblOTP.Text = "Código (opcional)";
            // 
            // txtOTP
            // 
            this.txtOTP.Location = new System.Drawing.Point(110, 90);
            this.txtOTP.MaxLength = 8;
            this.txtOTP.Name = "txtOTP";
            this.txtOTP.Size = new System.Drawing.Size(80, 20);
            this.txtOTP.TabIndex = 7;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(114, 122);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(203, 122);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // Login
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(302, 156);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtOTP);
            this.Controls.Add(this.lblOTP);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.txtHSM);
            this.Controls.Add(this.lblHSM);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Conectar ao HSM";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
