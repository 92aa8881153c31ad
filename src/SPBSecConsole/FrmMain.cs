/*
 * Main MDI window that subscribes to the status, time and progress events of the HSM object and
 * mirrors them in the status bar. It enables the Certificates, Messages and Users menus according
 * to whether currentUser is set. Login is offered when the window is shown and from the Connect
 * menu, while logout and network errors both go through Disconnect, which resets the HSM objects
 * and clears the session. The last constructed instance is kept in a static field so dialogs can
 * reach it through GetMainForm, and Dispose removes the event handlers and that reference.
 */
using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// MDI parent of every screen. Holds the logged-in user, shows the session in the status bar
    /// and asks for the login when it is first shown.
    /// </summary>
    public class FrmMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem tsmiFile;
        private System.Windows.Forms.ToolStripMenuItem tsmiConnect;
        private System.Windows.Forms.ToolStripMenuItem tsmiDisconnect;
        private System.Windows.Forms.ToolStripSeparator tsmiSeparator;
        private System.Windows.Forms.ToolStripMenuItem tsmiExit;
        private System.Windows.Forms.ToolStripMenuItem tsmiCertificates;
        private System.Windows.Forms.ToolStripMenuItem tsmiMessages;
        private System.Windows.Forms.ToolStripMenuItem tsmiUsers;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel tsslHSM;
        private System.Windows.Forms.ToolStripStatusLabel tsslUser;
        private System.Windows.Forms.ToolStripStatusLabel tsslTime;
        private System.Windows.Forms.ToolStripStatusLabel tsslLogged;
        private System.Windows.Forms.ToolStripProgressBar tspbProgress;

        /// <summary>
        /// The user of the current session; null while nobody is logged in.
        /// </summary>
        public static SPBUser currentUser;

        /// <summary>
        /// Set by the constructor and cleared in Dispose; GetMainForm returns null before a form is
        /// built or after it is disposed, which is why callers use the null-conditional call.
        /// </summary>
        private static FrmMain mainForm;

        public FrmMain()
        {
            InitializeComponent();
            mainForm = this;

            // Removed again in Dispose, so the HSM object stops calling into a disposed form.
            HSMDinamo.Instance.OnUpdateStatus += UpdateStatus;
            HSMDinamo.Instance.OnUpdateTime += UpdateTime;
            HSMDinamo.Instance.OnInitProgress += InitProgress;
            HSMDinamo.Instance.OnUpdateProgress += UpdateProgress;
            HSMDinamo.Instance.OnCompleteProgress += CompleteProgress;

            // A session opened before this form was built leaves the menus enabled.
            EnableMenus(currentUser != null);
        }

        public static FrmMain GetMainForm()
        {
            return mainForm;
        }

        /// <summary>
        /// Called by the screens after they show a network error: the session is ended and the
        /// login is offered again once the caller has returned to the message loop.
        /// </summary>
        public void OnNetworkError()
        {
            // Screens call this from their Load, where Mono fails if the form is closed, so the
            // screens are closed and the login offered once the caller has returned.
            Disconnect();
            // BeginInvoke needs a window handle; without one the session is still cleared, but the
            // screens are not closed and no login is offered.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    CloseChildren();
                    ShowLogin();
                }));
            }
        }

        private void ShowLogin()
        {
            // A session opened elsewhere (as the tests do) is kept.
            if (currentUser == null && !IsDisposed)
            {
                using (Login login = new Login())
                {
                    login.ShowDialog(this);
                }
            }
            // Menus follow whatever the login dialog left in currentUser; if it is still null they
            // stay disabled.
            EnableMenus(currentUser != null);
        }

        /// <summary>
        /// Closes the screens, disconnects (a lost connection may refuse it) and clears the
        /// session.
        /// </summary>
        private void Logout()
        {
            // Children close first, while the HSM is still connected.
            CloseChildren();
            Disconnect();
        }

        private void CloseChildren()
        {
            foreach (Form child in MdiChildren)
            {
                child.Close();
            }
        }

        private void Disconnect()
        {
            // Any exception from the disconnect is swallowed so that ResetObjects and ClearSession
            // always run, even when the link is already gone.
            try
            {
                HSMDinamo.Instance.Disconnect();
            }
            catch (Exception)
            {
            }
            HSMDinamo.Instance.ResetObjects();
            ClearSession();
        }

        private void ClearSession()
        {
            currentUser = null;
            // Empty strings leave only the label prefixes and show Desconectado.
            UpdateStatus("", "", "", false);
            CompleteProgress();
            EnableMenus(false);
        }

        private void EnableMenus(bool isLogged)
        {
            // Connect is enabled exactly when the other four items are disabled.
            tsmiConnect.Enabled = !isLogged;
            tsmiDisconnect.Enabled = isLogged;
            tsmiCertificates.Enabled = isLogged;
            tsmiMessages.Enabled = isLogged;
            tsmiUsers.Enabled = isLogged;
        }

        private void UpdateStatus(string hsm, string user, string acesstime, bool bIsLogged)
        {
            tsslHSM.Text = "HSM: " + hsm;
            tsslUser.Text = "Usuário: " + user;
            tsslTime.Text = "Último acesso: " + acesstime;
            tsslLogged.Text = bIsLogged ? "Conectado" : "Desconectado";
        }

        private void UpdateTime(string acesstime)
        {
            tsslTime.Text = "Último acesso: " + acesstime;
        }

        private void InitProgress()
        {
            tspbProgress.Value = 0;
            tspbProgress.Visible = true;
        }

        private void UpdateProgress(int progress)
        {
            // The bar keeps its default range of 0 to 100, so progress must lie within it or
            // setting Value throws ArgumentOutOfRangeException.
            tspbProgress.Value = progress;
        }

        private void CompleteProgress()
        {
            tspbProgress.Value = 0;
            tspbProgress.Visible = false;
        }

        private void FrmMain_Shown(object sender, EventArgs e)
        {
            // The login is deferred to Shown so the modal dialog opens over a visible main window.
            ShowLogin();
        }

        private void tsmiConnect_Click(object sender, EventArgs e)
        {
            ShowLogin();
        }

        private void tsmiDisconnect_Click(object sender, EventArgs e)
        {
            Logout();
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsmiCertificates_Click(object sender, EventArgs e)
        {
            // Each click opens a new instance; the screens are MDI children so CloseChildren
            // reaches them on logout.
            new Certificate { MdiParent = this }.Show();
        }

        private void tsmiMessages_Click(object sender, EventArgs e)
        {
            new Message { MdiParent = this }.Show();
        }

        private void tsmiUsers_Click(object sender, EventArgs e)
        {
            new User { MdiParent = this }.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HSMDinamo.Instance.OnUpdateStatus -= UpdateStatus;
                HSMDinamo.Instance.OnUpdateTime -= UpdateTime;
                HSMDinamo.Instance.OnInitProgress -= InitProgress;
                HSMDinamo.Instance.OnUpdateProgress -= UpdateProgress;
                HSMDinamo.Instance.OnCompleteProgress -= CompleteProgress;
                // The static reference is cleared only if it still points here, so disposing an
                // older instance does not drop a newer one.
                if (mainForm == this)
                {
                    mainForm = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCertificates = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiMessages = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tsslHSM = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslUser = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslLogged = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFile,
            this.tsmiCertificates,
            this.tsmiMessages,
            this.tsmiUsers});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1024, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // tsmiFile
            // 
            this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiConnect,
            this.tsmiDisconnect,
            this.tsmiSeparator,
            this.tsmiExit});
            this.tsmiFile.Name = "tsmiFile";
            this.tsmiFile.Text = "&Arquivo";
            // 
            // tsmiConnect
            // 
            this.tsmiConnect.Name = "tsmiConnect";
            this.tsmiConnect.Text = "&Conectar";
            this.tsmiConnect.Click += new System.EventHandler(this.tsmiConnect_Click);
            // 
            // tsmiDisconnect
            // 
            this.tsmiDisconnect.Name = "tsmiDisconnect";
            this.tsmiDisconnect.Text = "&Desconectar";
            this.tsmiDisconnect.Click += new System.EventHandler(this.tsmiDisconnect_Click);
            // 
            // tsmiSeparator
            // 
            this.tsmiSeparator.Name = "tsmiSeparator";
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Text = "&Sair";
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // tsmiCertificates
            // 
            this.tsmiCertificates.Name = "tsmiCertificates";
            this.tsmiCertificates.Text = "&Certificados";
            this.tsmiCertificates.Click += new System.EventHandler(this.tsmiCertificates_Click);
            // 
            // tsmiMessages
            // 
            this.tsmiMessages.Name = "tsmiMessages";
            this.tsmiMessages.Text = "&Mensagens";
            this.tsmiMessages.Click += new System.EventHandler(this.tsmiMessages_Click);
            // 
            // tsmiUsers
            // 
            this.tsmiUsers.Name = "tsmiUsers";
            this.tsmiUsers.Text = "&Usuários";
            this.tsmiUsers.Click += new System.EventHandler(this.tsmiUsers_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslHSM,
            this.tsslUser,
            this.tsslTime,
            this.tsslLogged,
            this.tspbProgress});
            this.statusStrip.Location = new System.Drawing.Point(0, 706);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(1024, 22);
            this.statusStrip.TabIndex = 1;
            // 
            // tsslHSM
            // 
            this.tsslHSM.Name = "tsslHSM";
            this.tsslHSM.Text = "HSM:";
            // 
            // tsslUser
            // 
            this.tsslUser.Name = "tsslUser";
            this.tsslUser.Text = "Usuário:";
            // 
            // tsslTime
            // 
            this.tsslTime.Name = "tsslTime";
            this.tsslTime.Text = "Último acesso:";
            // 
            // tsslLogged
            // 
            this.tsslLogged.Name = "tsslLogged";
            this.tsslLogged.Text = "Desconectado";
            // 
            // tspbProgress
            // 
            this.tspbProgress.Name = "tspbProgress";
            this.tspbProgress.Size = new System.Drawing.Size(150, 16);
            this.tspbProgress.Visible = false;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 728);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SPBSecConsole";
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
