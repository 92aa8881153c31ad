/*
 * Lists users held by HSMDinamo.Instance and lets the logged-in user (FrmMain.currentUser) edit
 * the selected user's permission flags, block, create or delete users, and manage trust relations,
 * password and second factor. User_Load calls DataRefresh, which fills lvUsuario with one item per
 * SPBUser, keyed by UserName and carrying the user in its Tag. Selecting an item copies that user
 * into the controls and recomputes which controls are enabled from both the selected and the
 * logged-in user. btnNew.Enabled doubles as the save mode: btnNew_Click disables it to enter
 * create mode, and btnSave_Click reads it back. A network exception closes the form and then calls
 * OnNetworkError on the FrmMain parent.
 */
using System; 
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SPBSecConsole
{
    public partial class User : Form
    {
        /// <summary>
        /// User whose list item is selected, or null; set by the selection handler and by
        /// btnSave_Click, and distinct from the logged-in FrmMain.currentUser.
        /// </summary>
        private SPBUser currentUser;

        /// <summary>
        /// Read-only access to the selected user; btnRemovePermission_Click reads its Trustees
        /// through this property.
        /// </summary>
        public SPBUser CurrentUser
        {
            get { return currentUser; }
        }

        public User()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Console errors only show a message and leave the form open with whatever DataRefresh
        /// loaded. On a network error the close is attached to Shown, so Load finishes first and
        /// the form closes once displayed. The cast assumes the MDI parent is a FrmMain.
        /// </summary>
        private void User_Load(object sender, EventArgs e)
        {
            try
            {
                DataRefresh();
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);                
                this.Shown += new EventHandler(Form_CloseOnStart);
                ((FrmMain)this.MdiParent).OnNetworkError();
            }
        }

        /// <summary>
        /// Attached to Shown only by User_Load's network-error path.
        /// </summary>
        private void Form_CloseOnStart(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disables every control, rebuilds the list from the HSM and leaves exceptions to the
        /// caller. The logged-in user's ACL is reloaded before CanListUser and CanCreateUser are
        /// read.
        /// </summary>
        public void DataRefresh()
        {
            Cursor.Current = Cursors.WaitCursor;
            ControlEnableFields(false);
            ControlEnableACLs(false);
            ControlEnableType(false);

            lvUsuario.Items.Clear();
            try
            {
                FrmMain.currentUser.ACL = HSMDinamo.Instance.GetUserAuthMask(FrmMain.currentUser.UserName);
                // Without list permission, only the logged-in user is shown, with its own trust
                // lists loaded.
                if (FrmMain.currentUser.CanListUser)
                {
                    foreach (SPBUser item in HSMDinamo.Instance.LoadSPBUsers())
                    {
                        item.ACL = HSMDinamo.Instance.GetUserAuthMask(item.UserName);
                        item.Trustees = HSMDinamo.Instance.LoadUserTrusteeNamespace(item.UserName);
                        item.Trusters = HSMDinamo.Instance.LoadUserTrusterNamespace(item.UserName);
                        // Block state is queried only for other users and only when the logged-in
                        // user can create users; otherwise IsBlocked keeps the value LoadSPBUsers
                        // returned.
                        if (item.UserName != FrmMain.currentUser.UserName && FrmMain.currentUser.CanCreateUser)
                        {
                             item.IsBlocked = HSMDinamo.Instance.IsUserBlocked(item.UserName);                            
                        }

                        CreateItemUser(item);
                    }
                }
                else
                {
                    FrmMain.currentUser.Trustees = HSMDinamo.Instance.LoadUserTrusteeNamespace(FrmMain.currentUser.UserName);
                    FrmMain.currentUser.Trusters = HSMDinamo.Instance.LoadUserTrusterNamespace(FrmMain.currentUser.UserName);
                    CreateItemUser(FrmMain.currentUser);
                }
            }
            finally
            {
                // Runs even after a failure, so a partly loaded list is still sorted and the
                // cursor restored.
                lvUsuario.ListViewItemSorter = new ListViewItemComparer();
                lvUsuario.Sort();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The item key is UserName, which Items[...] and Items.Find use later. Image index 2 means
        /// blocked, 1 operator and 0 any other user, with blocked winning: a blocked operator gets
        /// 2.
        /// </summary>
        private void CreateItemUser(SPBUser user)
        {
            lvUsuario.Items.Add(user.UserName, user.UserName, user.IsBlocked ? 2 : user.IsOperator ? 1 : 0);
            lvUsuario.Items[user.UserName].Tag = user;
        }

        /// <summary>
        /// Clears currentUser first, so with no selection it stays null and only btnNew is updated.
        /// Other methods call this handler directly to redraw the controls after changing
        /// currentUser.
        /// </summary>
        private void lvUsuario_SelectedIndexChanged(object sender, EventArgs e)
        {
            currentUser = null;
            if (lvUsuario.SelectedItems.Count > 0)
            {
                currentUser = lvUsuario.SelectedItems[0].Tag as SPBUser;
                // Recomputed for each selection: the trust lists are enabled only for the logged-in user.
                ControlEnableFields(true);

                txtUser.Text = currentUser.UserName;
                chkOperator.Checked = currentUser.IsOperator;
                chkNSAuthorization.Checked = currentUser.IsUserNSAuthorization;
                chkUserToken.Checked = currentUser.IsUserToken;
                // The token box is enabled only when the user already has a token, so it can only
                // be unchecked, which btnSave_Click treats as a request to unassign the token.
                chkUserToken.Enabled = currentUser.IsUserToken;
                chkCreateUser.Checked = currentUser.CanCreateUser;
                chkListUser.Checked = currentUser.CanListUser;
                chkUpdateFirmware.Checked = currentUser.CanUserUpdateFirmware;
                chkBackupRestore.Checked = currentUser.CanUserExtractBackup;
                chkRemoteLog.Checked = currentUser.CanUserAccessRemoteLog;
                chkBlock.Checked = currentUser.IsBlocked;

                // The lists show Description strings; btnRemovePermission_Click maps the selected
                // string back to a trustee by Description.
                CarregaLst(lstTrustees.Items, currentUser.Trustees);
                CarregaLst(lstTrusters.Items, currentUser.Trusters);
                lstTrustees.Sorted = true;
                lstTrusters.Sorted = true;

                // True only when the logged-in user is an operator and has selected someone else.
                // Example: an operator selecting a non-operator other user gets editable
                // permissions and Save; selecting themselves disables both.
                bool isOperatorWithChanged = (FrmMain.currentUser.UserName != currentUser.UserName && FrmMain.currentUser.IsOperator);
                ControlEnableACLs(!currentUser.IsOperator && isOperatorWithChanged);
                // ControlEnableType reads btnNew.Enabled as it stands now, before the assignment
                // at the end of this handler.
                ControlEnableType(FrmMain.currentUser.IsOperator);
                btnPassword.Enabled = (FrmMain.currentUser.UserName == currentUser.UserName);
                btn2Fator.Enabled = !currentUser.IsUserToken &&  (FrmMain.currentUser.IsOperator || FrmMain.currentUser.CanDeleteUser || FrmMain.currentUser.CanCreateUser) ;
                btnDelete.Enabled = FrmMain.currentUser.CanDeleteUser && !(FrmMain.currentUser.UserName == currentUser.UserName);
                btnSave.Enabled = isOperatorWithChanged;
                btnAddPermission.Enabled = FrmMain.currentUser.UserName == currentUser.UserName;
                btnRemovePermission.Enabled = FrmMain.currentUser.UserName == currentUser.UserName;
                // This later assignment is the one that takes effect, so the button follows only
                // the token checkbox.
                btn2Fator.Enabled = !chkUserToken.Checked;
            }
            btnNew.Enabled = FrmMain.currentUser.CanCreateUser;
        }

        /// <summary>
        /// Clears first, so a null collection leaves the list empty.
        /// </summary>
        private void CarregaLst(ListBox.ObjectCollection itens, ICollection<SPBUser> userCollections)
        {
            itens.Clear();
            if (userCollections != null)
            {
                foreach (SPBUser user in userCollections)
                {
                    itens.Add(user.Description);
                }
            }
        }

        /// <summary>
        /// txtUser is always made read-only here; only btnNew_Click makes it editable. Trust
        /// controls need a selected user whose name equals the logged-in user's. btnNew ignores the
        /// flag and follows CanCreateUser.
        /// </summary>
        private void ControlEnableFields(bool flag)
        {
            txtUser.Enabled = flag;
            txtUser.ReadOnly = true;
            lstTrustees.Enabled = (flag && currentUser != null && FrmMain.currentUser.UserName == currentUser.UserName);
            lstTrusters.Enabled = (flag && currentUser != null && FrmMain.currentUser.UserName == currentUser.UserName);
            btnPassword.Enabled = flag;
            btnNew.Enabled = FrmMain.currentUser.CanCreateUser;
            btnSave.Enabled = flag;
            btnAddPermission.Enabled = (flag && currentUser != null && FrmMain.currentUser.UserName == currentUser.UserName);
            btnRemovePermission.Enabled = (flag && currentUser != null && FrmMain.currentUser.UserName == currentUser.UserName);
            btnDelete.Enabled = flag && FrmMain.currentUser.CanDeleteUser;
            btn2Fator.Enabled = flag && (FrmMain.currentUser.IsOperator || FrmMain.currentUser.CanDeleteUser || FrmMain.currentUser.CanCreateUser);
        }

        /// <summary>
        /// Covers the five individual permission boxes; chkNSAuthorization, chkOperator and
        /// chkBlock are handled by ControlEnableType.
        /// </summary>
        private void ControlEnableACLs(bool flag)
        {
            chkCreateUser.Enabled = flag;
            chkListUser.Enabled = flag;
            chkUpdateFirmware.Enabled = flag;
            chkBackupRestore.Enabled = flag;
            chkRemoteLog.Enabled = flag;
        }

        /// <summary>
        /// Unlike the other methods this compares users by reference, not by UserName.
        /// FrmMain.currentUser is the same object as a list entry only when DataRefresh added it
        /// through its no-list-permission branch.
        /// </summary>
        private void ControlEnableType(bool flag)
        {
            chkBlock.Enabled = flag && FrmMain.currentUser != currentUser && btnNew.Enabled;
            chkNSAuthorization.Enabled = flag && !(FrmMain.currentUser == currentUser);
            chkOperator.Enabled = flag && FrmMain.currentUser.IsOperator;
        }

        /// <summary>
        /// btnNew.Enabled true means update the selected list item's user; false, as set by
        /// btnNew_Click, means create a new user named by txtUser. ACL is zeroed before the flags
        /// are applied and reloaded from the HSM after saving.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            bool updateMode = btnNew.Enabled;
            SPBUser user = null;
            try
            {
                if (updateMode)
                {
                    user = lvUsuario.SelectedItems[0].Tag as SPBUser;
                    // Unchecking the token box removes the token before the other changes are
                    // written.
                    if (!chkUserToken.Checked && this.currentUser.IsUserToken)
                    {
                        user.IsUserToken = false;
                        HSMDinamo.Instance.UnassignToken(user);
                    }
                }
                else
                {
                    user = new SPBUser();
                    user.UserName = txtUser.Text;
                }
                user.ACL = 0;
                user.IsUserNSAuthorization = chkNSAuthorization.Checked;
                user.IsOperator = chkOperator.Checked;
                // For operators the individual permission setters are skipped.
                if (!chkOperator.Checked)
                {
                    user.CanCreateUser = chkCreateUser.Checked;
                    // One checkbox drives both create and delete rights, and the backup box drives
                    // both extract and restore.
                    user.CanDeleteUser = chkCreateUser.Checked;
                    user.CanListUser = chkListUser.Checked;
                    user.CanUserUpdateFirmware = chkUpdateFirmware.Checked;
                    user.CanUserExtractBackup = chkBackupRestore.Checked;
                    user.CanUserRestoreBackup = chkBackupRestore.Checked;
                    user.CanUserAccessRemoteLog = chkRemoteLog.Checked;
                }

                if (updateMode)
                {
                    HSMDinamo.Instance.UpdateUser(user);
                    // Blocking is sent after UpdateUser, and only when the checkbox differs from
                    // the stored flag.
                    if (user.IsBlocked != chkBlock.Checked)
                    {
                        user.IsBlocked = chkBlock.Checked;
                        HSMDinamo.Instance.BlockUser(user);
                    }
                }
                else
                {
                    // The dialog opens with IsNew true because btnNew is disabled in create mode.
                    // The user is created only if the dialog leaves a non-empty Password.
                    // Otherwise the early return skips re-enabling btnNew, so the form stays in
                    // create mode.
                    new Password { CurrentUser=user, IsNew=!btnNew.Enabled}.ShowDialog(this);
                    if (!string.IsNullOrEmpty(user.Password))
                    {
                        HSMDinamo.Instance.CreateUser(user);
                        // UpdateUser follows CreateUser, so the new account exists when its flags
                        // are written.
                        HSMDinamo.Instance.UpdateUser(user);
                        CreateItemUser(user);
                    }
                    else
                    {
                        MessageBox.Show("Criação de usuário abortada.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                user.ACL =  HSMDinamo.Instance.GetUserAuthMask(user.UserName);
                currentUser = user;

                // Selecting the item by its key raises SelectedIndexChanged, which redraws the
                // controls from the saved user.
                ListViewItem[] item = this.lvUsuario.Items.Find(user.UserName, true);
                if (item.Length > 0)
                {
                    item[0].ImageIndex = user.IsBlocked ? 2 : user.IsOperator ? 1 : 0;
                    item[0].Selected = true;
                    this.lvUsuario.Select();
                }
                btnNew.Enabled = FrmMain.currentUser.CanCreateUser;
                lvUsuario.Sort();
                MessageBox.Show(string.Format("Usuário {0} {1}.",user.UserName,updateMode ? "atualizado" : "incluído"), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The parent is captured before Close, then notified.
                FrmMain frm = (FrmMain)this.MdiParent;
                this.Close();
                frm.OnNetworkError();
            }
        }

        /// <summary>
        /// Deletes the selected user in the HSM. The list item is removed only if DeleteUser
        /// returns normally, because an exception jumps to the catch blocks.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                SPBUser user = lvUsuario.SelectedItems[0].Tag as SPBUser;
                HSMDinamo.Instance.DeleteUser(user);

                CleanFields();
                ControlEnableFields(false);
                ListViewItem[] item = this.lvUsuario.Items.Find(user.UserName, true);
                if (item.Length > 0)
                {
                    this.lvUsuario.Items.Remove(item[0]);
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain frm = (FrmMain)this.MdiParent;
                this.Close();
                frm.OnNetworkError();
            }
        }

        /// <summary>
        /// Enters create mode. Disabling btnNew is what makes btnSave_Click create instead of
        /// update.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            btnNew.Enabled = btnDelete.Enabled = btn2Fator.Enabled = btnAddPermission.Enabled = btnRemovePermission.Enabled = false;
            btnSave.Enabled = true;
            btnPassword.Enabled = false;

            txtUser.Enabled = true;
            txtUser.ReadOnly = false;

            ControlEnableType(true);
            ControlEnableACLs(true);
            CleanFields();
        }

        /// <summary>
        /// Resets the name, flag and permission boxes and both trust lists.
        /// </summary>
        private void CleanFields()
        {
            chkOperator.Checked = false;
            txtUser.Text = "";

            chkNSAuthorization.Checked = false;
            chkUserToken.Checked = false;

            chkCreateUser.Checked = false;
            chkListUser.Checked = false;
            chkUpdateFirmware.Checked = false;
            chkBackupRestore.Checked = false;
            chkRemoteLog.Checked = false;

            lstTrustees.Items.Clear();
            lstTrusters.Items.Clear();
        }
        
        /// <summary>
        /// Operators get no individual permissions, so the five boxes are disabled and unchecked
        /// while this box is checked.
        /// </summary>
        private void chkIsOperator_CheckedChanged(object sender, EventArgs e)
        {
            ControlEnableACLs(!chkOperator.Checked);
            if (chkOperator.Checked)
            {
                chkCreateUser.Checked = false;
                chkListUser.Checked = false;
                chkUpdateFirmware.Checked = false;
                chkBackupRestore.Checked = false;
                chkRemoteLog.Checked = false;
            }
        }

        /// <summary>
        /// Outside create mode btnNew is enabled, so the dialog opens with IsNew false for the
        /// selected user.
        /// </summary>
        private void btnPassword_Click(object sender, EventArgs e)
        {            
            new Password { CurrentUser = currentUser, IsNew = !btnNew.Enabled }.ShowDialog(this);
        }

        /// <summary>
        /// The dialog gets the whole user list to choose from. Afterwards only Trustees is
        /// reloaded, and the selection handler redraws the lists.
        /// </summary>
        private void btnAddPermission_Click(object sender, EventArgs e)
        {
            new TrustRelations { Users = lvUsuario.Items, CurrentUser = currentUser }.ShowDialog(this);
            currentUser.Trustees = HSMDinamo.Instance.LoadUserTrusteeNamespace(currentUser.UserName);
            this.lvUsuario_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Maps the selected Description back to a trustee. With no match, including no selection,
        /// nothing is deleted.
        /// </summary>
        private void btnRemovePermission_Click(object sender, EventArgs e)
        {
            try
            {
                string itemSelect = (string)lstTrustees.SelectedItem;
                SPBUser user = null;
                foreach (SPBUser item in this.CurrentUser.Trustees)
                {
                    if (item.Description == itemSelect)
                    {
                        user = item;
                        break;
                    }
                }
                if (user != null)
                {
                    HSMDinamo.Instance.DeleteTrustPermissionsUser(user);
                    currentUser.Trustees = HSMDinamo.Instance.LoadUserTrusteeNamespace(currentUser.UserName);
                    this.lvUsuario_SelectedIndexChanged(sender, e);
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain frm = (FrmMain)this.MdiParent;
                this.Close();
                frm.OnNetworkError();
            }
        }

        /// <summary>
        /// After the token dialog the ACL is reloaded and the controls redrawn from the selected
        /// user.
        /// </summary>
        private void btn2Fator_Click(object sender, EventArgs e)
        {
            new Token { CurrentUser = currentUser }.ShowDialog(this);
            currentUser.ACL = HSMDinamo.Instance.GetUserAuthMask(currentUser.UserName);
            this.lvUsuario_SelectedIndexChanged(sender, e);            
        }

        /// <summary>
        /// A right-click first selects the item under the cursor, because both menu handlers act on
        /// SelectedItems[0]. The menu text switches between block and unblock from the user's
        /// current flag.
        /// </summary>
        private void lvUsuario_MouseUp(object sender, MouseEventArgs e)
        {
            ListViewItem item = this.lvUsuario.GetItemAt(e.X, e.Y);
            if (e.Button == MouseButtons.Right && item != null)
            {
                item.Selected = true;
                SPBUser user = item.Tag as SPBUser;

                this.tsmiBlockUser.Text = (user.IsBlocked) ? "Desbloqueia Usuário" : "Bloqueia Usuário";
                this.ctxMenu.Show(this.lvUsuario, e.Location);
            }
        }

        /// <summary>
        /// Flips the local IsBlocked flag, sends it to the HSM, then updates the item's icon with
        /// the same 2/1/0 rule as CreateItemUser.
        /// </summary>
        private void tsmiBlockUser_Click(object sender, EventArgs e)
        {
            SPBUser user = null;
            try
            {
                user = lvUsuario.SelectedItems[0].Tag as SPBUser;
                user.IsBlocked = !user.IsBlocked;
                HSMDinamo.Instance.BlockUser(user);

                ListViewItem[] item = this.lvUsuario.Items.Find(user.UserName, true);
                if (item.Length > 0)
                {
                    item[0].ImageIndex = user.IsBlocked ? 2 : user.IsOperator ? 1 : 0;

                }
                user.ACL = HSMDinamo.Instance.GetUserAuthMask(user.UserName);
                this.lvUsuario_SelectedIndexChanged(sender, e);
                MessageBox.Show(string.Format("Usuário {0} bloqueado.", user.UserName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                MessageBox.Show(string.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain frm = (FrmMain)this.MdiParent;
                this.Close();
                frm.OnNetworkError();
            }
            // Runs after both success and the catch blocks.
            btnNew.Enabled = FrmMain.currentUser.CanCreateUser;
        }

        /// <summary>
        /// Uses the same path as the Delete button, so the right-clicked item selected by
        /// lvUsuario_MouseUp is deleted.
        /// </summary>
        private void tsmiDeleteUser_Click(object sender, EventArgs e)
        {
                this.btnDelete_Click(sender, e);
        }

        /// <summary>
        /// The second-factor button is enabled only while the token box is unchecked.
        /// </summary>
        private void chkUserToken_CheckedChanged(object sender, EventArgs e)
        {
            btn2Fator.Enabled = !chkUserToken.Checked;
        }
    }
}
