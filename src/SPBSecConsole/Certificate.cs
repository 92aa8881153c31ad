/*
 * Builds a tree of the RSA keys and SPB certificates held by HSMDinamo.Instance and lets the user
 * inspect and manage them. The tree is grouped as namespace (only when the current user has
 * trusters), then domain, then institution (keyed by ISPB), then certificate (keyed by
 * Description). Keys not referenced by any certificate sit under a KEYS folder. All level checks
 * use level = 1 with namespaces and 0 without: domains and the KEYS folder are at level,
 * institutions and loose keys at level+1, and certificates at level+2. Selecting a node fills one
 * of three stacked panels. A right click opens one of three context menus, whose actions open
 * dialogs whose events call CreateKey, CreateEntity, DeleteEntity, ActiveEntity or RefreshEntity
 * to update the tree. A console error is shown in a message box; a network error also closes the
 * form and notifies FrmMain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.IO.Compression;

namespace SPBSecConsole
{
    /// <summary>
    /// Esta janela exibe todos os certificados digitais em todos os módulos de seguranças conectados ao servidor de aplicação do diretório atual
    /// </summary>
    public class Certificate : Form
    {
        /// <summary>
        /// Serves as both the node key and the text of the folder of RSA keys with no certificate.
        /// The code compares node Text against it to tell this folder apart from domain folders, so
        /// no real domain may carry this name.
        /// </summary>
        public const string KEYS = "Chaves não associadas";
        /// <summary>
        /// Folder name used when a certificate has an empty Domain. GetDomains always offers it as
        /// a choice, even when no such folder exists yet.
        /// </summary>
        public const string CDOMAIN = "Sem domínio";
        /// <summary>
        /// Set by tvCertificates_AfterSelect and cleared to null on every selection. It holds the
        /// selected certificate, or the active certificate of a selected institution. NewKey and
        /// EventNewKey read it to prefill their dialogs, so its value depends on the last node
        /// selected.
        /// </summary>
        public SPBObject currentCertificate;
        /// <summary>
        /// True when the current user has at least one truster. That adds a namespace root level
        /// and shifts every other node one level deeper, which is why each handler computes level
        /// from this flag.
        /// </summary>
        bool isNamespace_enable;
        /// <summary>
        /// Taken from FrmMain.currentUser in the constructor. It supplies the default namespace
        /// name and the truster list.
        /// </summary>
        SPBUser currentUser;

        /// <summary>
        /// Owns the ImageList, ToolTip and context menus created with it, so Dispose releases them
        /// together.
        /// </summary>
        private IContainer components = null;
        private ToolStripMenuItem tsmiPurgeCertificate;
        private ToolStripContainer toolStripContainer1;
        private TreeView tvCertificates;
        private ToolTip toolCertificates;
        private ImageList imgList;
        private OpenFileDialog ofDialog;
        private Panel pnlCertificate;
        private GroupBox grpBanco;
        private TextBox txtDtCriacao;
        private Label lblCreateDate;
        private Label txtDiag;
        private Label txtStatus;
        private Label lblStatus;
        private Label lblDiag;
        private GroupBox grpDetalhes;
        private TextBox txtKeyAlg;
        private Label lblAlgKey;
        private TextBox txtCAId;
        private Label lblCAId;
        private TextBox txtSequencial;
        private Label lblSequencial;
        private TextBox txtSISBACEN;
        private Label lblSISBACEN;
        private TextBox txtISPB;
        private Label lblISPB;
        private Label lblA;
        private TextBox txtSerial;
        private TextBox txtCA;
        private TextBox txtKeySize;
        private TextBox txtAlgorithm;
        private TextBox txtEndDate;
        private TextBox txtStartDate;
        private TextBox txtEntity;
        private Button btnExportCertificate;
        private Button btnViewCertificate;
        private Label lblSerial;
        private Label lblIssuer;
        private Label lblLenKey;
        private Label lblSignAlgorithm;
        private Label lblValidade;
        private Label lblEntity;
        private Label lblTitle;
        private Panel pnlEntity;
        private Label lblTitleEntity;
        private GroupBox grpEntidade;
        private RichTextBox rtbDados;
        private TextBox txtSISBACEN2;
        private Label lblSISBACEN2;
        private TextBox txtISPB2;
        private Label lblISPB2;
        private TextBox txtEntity2;
        private Label lblEntity2;
        private Panel pnlDomain;
        private GroupBox grpDomain;
        private TextBox txtDomain;
        private Label lblDomain;
        private Label lblTitleDomain;
        private TextBox txtCertObjName;
        private Label lblCertName;
        private TextBox txtKeyObjName;
        private Label lblKeyName;
        private Button btnNewKeyEntity;
        private Button btnNewKeyDominio;
        private ContextMenuStrip ctxMenu;
        private ToolStripMenuItem tsmiNewKey;
        private ContextMenuStrip ctxMenuKey;
        private ToolStripMenuItem tsmiGenerateCSR;
        private ToolStripMenuItem tsmiDeleteKey;
        private ContextMenuStrip ctxMenuCertificate;
        private ToolStripMenuItem tsmiImportCertificate;
        private ToolStripMenuItem tsmiDeleteCertificate;
        private ToolStripMenuItem tsmiActivateCertificate;
        private RichTextBox rtbDiag;
        private TextBox txtDomainDetail;
        private Label lblDomainDetail;
        private ToolStripMenuItem tsmiExportKey;
        private ToolStripMenuItem tsmiImportKey;
        private ToolStripMenuItem tsmiExportKey2;
        private ToolStripMenuItem tsmiImportKeyCertificate;
        private ToolStripMenuItem tsmiMoveDomain;
        private ToolStripMenuItem tsmiCopyDomain;
        private SaveFileDialog sfDialog;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiImportFileCertificates;
        private ToolStripMenuItem tsmiExportKeyCertificate;
        private ToolStripMenuItem tsmiDeleteDomain;

        public Certificate()
        {
            InitializeComponent();

            // The three detail panels are placed at the same point beside the tree, overriding the
            // designer positions. Only the one tvCertificates_AfterSelect makes visible is seen.
            pnlCertificate.Location = new Point(275, 4);
            pnlDomain.Location = new Point(275, 4);
            pnlEntity.Location = new Point(275, 4);

            // FrmMain.currentUser must already be set when this form is built, because
            // Trusters.Count is read right away to fix the tree layout.
            currentUser = FrmMain.currentUser;
            isNamespace_enable = currentUser.Trusters.Count > 0;
        }

        private void Certificate_Load(object sender, EventArgs e)
        {
            // Every panel stays hidden until a node is selected, since no node is selected right
            // after loading.
            pnlCertificate.Visible = false;
            pnlDomain.Visible = false;
            pnlEntity.Visible = false;

            // A failure while loading leaves the tree empty or partly built, but the form stays
            // open for console errors.
            try
            {
                DataRefresh();
            }
            catch (SPBSecConsoleException ex)
            {
                // Complement is optional and is replaced by an empty string when null.
                MessageBox.Show(String.Format("{0} - {1}:{2}\n{3}", ex.ErrorCode, ex.Function, ex.Message, ex.Complement != null ? ex.Complement : ""),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex)
            {
                // After a network error the form cannot show HSM data, so it is scheduled to
                // close.
                MessageBox.Show(String.Format("{0} - {1}:{2}",
                    ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The Close is deferred to the Shown event, so the form closes right after it
                // first appears instead of inside its own Load handler.
                Shown += Form_CloseOnStart;

                ((FrmMain)this.MdiParent).OnNetworkError();
            }
        }

        /// <summary>
        /// Runs once on Shown when loading failed with a network error.
        /// </summary>
        private void Form_CloseOnStart(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Permite fazer um procedimento de Refresh para o sistema
        /// </summary>
        public void DataRefresh()
        {
            // The wait cursor is put back in the finally block even when an HSM call throws.
            // ResetObjects on the next line makes CollectionSPB and CollectionKeys reload from the
            // HSM instead of returning earlier results.
            Cursor.Current = Cursors.WaitCursor;

            //Reseta a coleção de objetos para que possa carregar novamente os dados do HSM
            HSMDinamo.Instance.ResetObjects();

            // Collects the ObjKeyName of every certificate object. Keys whose ObjName appears here
            // are tied to a certificate, so they are left out of the KEYS folder.
            List<String> listEntityCert = new List<String>();

            try
            {
                // coleção de SPB do namespace atual
                var spbObjects = HSMDinamo.Instance.CollectionSPB.GetEnumerator();

                // The tree is rebuilt from scratch, so the current selection and the expanded
                // state are lost on every refresh.
                tvCertificates.Nodes.Clear();
                tvCertificates.ImageList = imgList;

                //adiciona namespace com o nome do cert atual logado
                if (isNamespace_enable)
                {
                    // With namespaces, the user's own namespace and each truster's namespace get a
                    // root node with an empty KEYS folder up front. For example, a user with two
                    // trusters starts with three roots even if one of them holds no objects.
                    tvCertificates.Nodes.Add(currentUser.UserName, currentUser.UserName, 0, 0);
                    tvCertificates.Nodes[currentUser.UserName].Nodes.Add(KEYS, KEYS, 0, 0);

                    foreach (var item in currentUser.Trusters)
                    {
                        tvCertificates.Nodes.Add(item.UserName, item.UserName, 0, 0);
                        tvCertificates.Nodes[item.UserName].Nodes.Add(KEYS, KEYS, 0, 0);
                    }
                }
                else
                {
                    // Without namespaces, the KEYS folder is a root node alongside the domain
                    // folders.
                    tvCertificates.Nodes.Add(KEYS, KEYS, 0, 0);
                }

                // adiciona todos os certificados do namespace atual
                while (spbObjects.MoveNext())
                {
                    // The key name is recorded before the node is created, so the key pass below
                    // can match on it.
                    listEntityCert.Add(spbObjects.Current.ObjKeyName);
                    CreateEntity(spbObjects.Current);
                }


                // Keys are read after every certificate has been added, because the filter below
                // needs the complete listEntityCert.
                ICollection<RSAKey> keyObjects = HSMDinamo.Instance.CollectionKeys;
                
                // varre todas as chaves do sistema
                foreach (var item in keyObjects)
                {
                    // se a chave não existe na lista, cria um nó na treeListas
                    if (!listEntityCert.Exists(x => x == item.ObjName))
                    {
                        // For example, if certificate objects reference keys K1 and K2 and the HSM
                        // holds K1, K2 and K3, only K3 is added under KEYS.
                        CreateKey(item);
                    }
                }
                // Sorting happens once, after all nodes are in place. NodeSorter is given the
                // namespace flag so it can handle the extra root level.
                tvCertificates.TreeViewNodeSorter = new NodeSorter(isNamespace_enable);
                tvCertificates.Sort();

            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Also wired to the OnCreateKey event of the NewKey and ImportKey dialogs, so a new key
        /// appears without a full reload. The key's namespace and KEYS folder are found or created
        /// first; an empty Namespace falls back to the current user's name.
        /// </summary>
        private void CreateKey(RSAKey entity)
        {
            TreeNode tKeys = null;
            TreeNode tNamespace = null;

            // With namespaces, the KEYS folder lives under the namespace root; otherwise it is a
            // root node.
            if (isNamespace_enable)
            {
                var namespaceName = entity.Namespace;

                // quando o namespace não existe            
                if (String.IsNullOrEmpty(namespaceName))
                {
                    namespaceName = currentUser.UserName;
                }

                tNamespace = tvCertificates.Nodes[namespaceName];

                if (tNamespace == null)
                {
                    tvCertificates.Nodes.Add(namespaceName, namespaceName, 0, 0);
                    tNamespace = tvCertificates.Nodes[namespaceName];
                }

                tKeys = tNamespace.Nodes[KEYS];

                if (tKeys == null)
                {
                    tNamespace.Nodes.Add(KEYS, KEYS, 0, 0);
                    tKeys = tNamespace.Nodes[KEYS];
                }
            }
            else
            {
                tKeys = tvCertificates.Nodes[KEYS];

                if (tKeys == null)
                {
                    tvCertificates.Nodes.Add(KEYS, KEYS, 0, 0);
                    tKeys = tvCertificates.Nodes[KEYS];
                }
            }

            // A second key with the same ObjName under the same folder is ignored. Image 6 is
            // key.png in imgList. The RSAKey kept in Tag is how AfterSelect, MouseUp and the key
            // menu actions recognise a key node.
            if (tKeys.Nodes[entity.ObjName] == null)
            {
                tKeys.Nodes.Add(entity.ObjName, entity.ObjName);

                TreeNode tNode = tKeys.Nodes[entity.ObjName];
                tNode.SelectedImageIndex = 6;
                tNode.ImageIndex = 6;
                tNode.Tag = entity;
            }
        }

        /// <summary>
        /// Promove novo nó para ativo
        /// </summary>
        /// <param name="entity"></param>
        private void ActiveEntity(SPBObject entity)
        {
            // Seleciona nó de entidade
            var nos = tvCertificates.Nodes.Find(entity.Description, true);
            // Find matches on node key at every depth. The same Description can therefore match
            // certificates in several domains, and only matches whose SPBObject has this entity's
            // Domain are changed.
            string activeDomain = entity.Domain;

            // Stays 0 when no node matches; it is then not used.
            int nodeImageIndex = 0;

            if (nos.Length > 0)
            {
                foreach (var no in nos)
                {
                    // This runs after the HSM has activated the certificate (or from the bulk
                    // import's OnActiveCertificate event), so it only brings the in-memory objects
                    // and icons in line.
                    if (((SPBObject)no.Tag).Domain == activeDomain)
                    {
                        // Walks the siblings under the same institution. Any other certificate
                        // still flagged active gets its ObjName put back to ObjUniqueName. The
                        // IsActive flag itself and the node texts are left as they are.
                        foreach (TreeNode item in no.Parent.Nodes)
                        {
                            SPBObject spb = (SPBObject)item.Tag;

                            // se nao for o mesmo nó renomeia os outros certificados
                            if (item != no)
                            {
                                // Quando nó está ativo
                                if (spb.IsActive)
                                {
                                    // Retira o sufixo do nó ativo anteriormente
                                    spb.ObjName = spb.ObjUniqueName;
                                }
                            }
                        }

                        // Marca o nó atual como ativo
                        ((SPBObject)no.Tag).ObjName = entity.ISPBWithDomain.Replace('@', '_');

                        // The newly active object's ObjName becomes its ISPBWithDomain with '@'
                        // turned into '_', so a value shaped like 12345678@D1 becomes 12345678_D1.
                        // Its CertDiag icon is then applied to both the certificate node and its
                        // institution node.
                        CertDiag diag = new CertDiag(entity);

                        nodeImageIndex = diag.Index;
                        no.ImageIndex = nodeImageIndex;
                        no.SelectedImageIndex = nodeImageIndex;
                        no.Parent.ImageIndex = nodeImageIndex;
                        no.Parent.SelectedImageIndex = nodeImageIndex;
                    }
                }
                // Atualiza informações do certificado/chave selecionado
                tvCertificates_AfterSelect(null, null);
            }
        }

        /// <summary>
        /// Also wired to OnDeleteCertificate of the move dialog, where the certificate being moved
        /// is still the selected node.
        /// </summary>
        private void DeleteEntity(SPBObject entity)
        {
            // Removes the selected node, not the node of the argument, so the caller must leave
            // the deleted certificate selected. Each node is detached with its own Remove(), which
            // works at any depth; TreeNodeCollection.Remove on the root collection leaves a nested
            // node in place under Mono.
            TreeNode nParent = tvCertificates.SelectedNode.Parent;
            TreeNode nSelected = tvCertificates.SelectedNode;
            
            nSelected.Remove();

            // Deleta namespace se não houver mais certificados ou chaves
            if ((nParent != null) && (nParent.Nodes.Count == 0))
            {
                // If the institution node is now empty, it is removed too. If that leaves its
                // domain empty, the domain goes as well. The climb stops after two levels, so a
                // namespace root is never removed here. For example, deleting the only certificate
                // of the only institution in domain D removes the certificate, the institution and
                // D.
                nSelected = nParent;
                nParent = nSelected.Parent;

                nSelected.Remove();

                // Deleta domínio se não houver mais certificados ou chaves
                if ((nParent != null) && (nParent.Nodes.Count == 0))
                {
                    nParent.Remove();
                }
            }
        }

        /// <summary>
        /// Handler for the PurgeCertificate dialog's OnPurgeCertificate event. It works on the
        /// grandchildren of the node selected when the menu was opened. For a domain node, those
        /// are the certificates under each of its institutions. A certificate is purged when its
        /// EndDate is on or before expireLimit.
        /// </summary>
        private void PurgeCertificates(DateTime expireLimit, bool flagExport)
        {
            string fileName = null;
            TreeNode t_root = tvCertificates.SelectedNode;
            int counter = 0;
            
            // With export requested, the user picks a zip path. Cancelling the dialog returns
            // before anything is deleted.
            if (flagExport)
            {
                ofDialog.Filter = "Arquivo ZIP|*.zip";
                ofDialog.Title = "Selecione o nome para exportação da lista de certificados";
                ofDialog.CheckFileExists = false;

                if (ofDialog.ShowDialog() == DialogResult.OK)
                {
                    fileName = ofDialog.FileName;

                    // Exclui arquivo existente
                    if (File.Exists(fileName))
                    {
                        // ZipArchiveMode.Create needs a file that does not exist yet, so an
                        // existing file is deleted first. If that fails, the purge is abandoned.
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch(Exception exc)
                        {
                            MessageBox.Show("Erro ao deletar o arquivo existente: " + exc.Message);
                            return;
                        }
                    }
                }
                else { return; }
            }

            // Quando não foi selecionado arquivo, a exportação será ignorada!
            if (!String.IsNullOrEmpty(fileName))
            {
                // This branch also runs only when a file name was chosen. When flagExport is
                // false, fileName stays null and the plain delete branch runs.
                using (var archive = ZipFile.Open(fileName, ZipArchiveMode.Create))
                {
                    foreach (var domain in t_root.Nodes)
                    {
                        foreach (TreeNode item in ((TreeNode) domain).Nodes)
                        {
                            var spb = (SPBObject)item.Tag;
                            if (spb.EndDate <= expireLimit)
                            {
                                // Each expired certificate is stored as an entry named
                                // CAWithSerialNumber plus ".cer", holding the raw bytes of
                                // spb.Certificate. The HSM object is deleted only after its bytes
                                // are written.
                                using (var entryStream = archive.CreateEntry(spb.CAWithSerialNumber+".cer").Open())
                                {
                                    try
                                    {
                                        entryStream.Write(spb.Certificate, 0, spb.Certificate.Length);
                                        HSMDinamo.Instance.DeleteObject(spb, false);
                                        // counter counts deletions. For example, three expired
                                        // certificates give three entries and the message
                                        // "Exportação de 3".
                                        counter++;
                                    }
                                    catch (NullReferenceException nfe)
                                    {
                                        // A NullReferenceException skips that certificate without
                                        // counting it. The entry created for it stays in the
                                        // archive.
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    MessageBox.Show(String.Format("Exportação de {0} realizada no arquivo {1}", counter, fileName));
                }
            }
            else // Não usa compressão e deleta arquivos se for o caso
            {
                // Same walk as above but with no archive: each expired certificate is deleted from
                // the HSM only.
                foreach (var domain in t_root.Nodes)
                {
                    foreach (TreeNode item in ((TreeNode)domain).Nodes)
                    {
                        var spb = (SPBObject)item.Tag;
                        if (spb.EndDate <= expireLimit)
                        {
                            try
                            {
                                HSMDinamo.Instance.DeleteObject(spb, false);
                                counter++;
                            }
                            catch (NullReferenceException nfe)
                            {
                            }
                        }
                    }
                }

                MessageBox.Show(String.Format("Expurgo de {0} certificados concluído. ", counter)); 
            }

            // The purge deletes HSM objects but does not touch the tree, so the tree is reloaded
            // from the HSM.
            DataRefresh();

        }

        /// <summary>
        /// Cria um nó de certificado linkado com sua respectiva Entidade e Domínio
        /// </summary>
        /// <param name="entity"></param>
        private void CreateEntity(SPBObject entity)
        {
            // Also wired to OnCreateCertificate of the import, copy, move and bulk import dialogs.
            // It finds or creates, in order, the namespace, the domain, the institution (key ISPB,
            // text EntityCapitalize) and then the certificate node (key Description).
            CertDiag diag = new CertDiag(entity);

            int nodeImageIndex = diag.Index;
            TreeNode tNamespace = null;
            TreeNode tDomain = null;

            #region Cria entidade caso não exista

            // A certificate with no domain goes under the CDOMAIN folder.
            var domain = entity.Domain;

            if (String.IsNullOrEmpty(domain))
            {
                domain = Certificate.CDOMAIN;
            }

            // Cria entidade caso não exista
            if (isNamespace_enable) // Configuração com namespace
            {
                // verifica se existe certificado, separados na sua respectiva Entidades
                var namespaceName = entity.Namespace;

                if (String.IsNullOrEmpty(namespaceName))
                {
                    // An empty namespace falls back to the current user's namespace, as in
                    // CreateKey.
                    namespaceName = currentUser.UserName;
                }

                tNamespace = tvCertificates.Nodes[namespaceName];
                
                // Quando o namespace não existe            
                if (tNamespace == null)
                {
                    // A namespace created here also gets an empty KEYS folder, so it matches the
                    // roots built by DataRefresh.
                    tvCertificates.Nodes.Add(namespaceName, namespaceName, 0, 0);
                    tNamespace = tvCertificates.Nodes[namespaceName];
                    tNamespace.Nodes.Add(KEYS, KEYS, 0, 0);
                }

                tDomain = tNamespace.Nodes[domain];

                // Quando o domínio não existe na coleção atual
                if (tDomain == null)
                {
                    tNamespace.Nodes.Add(domain, domain, 0, 0);
                    tDomain = tNamespace.Nodes[domain];
                }
            }
            else
            {
                tDomain = tvCertificates.Nodes[domain];

                // Quando o domínio não existe na coleção atual
                if (tDomain == null)
                {
                    // Without namespaces, domain folders are root nodes next to the KEYS folder.
                    tvCertificates.Nodes.Add(domain, domain, 0, 0);
                    tDomain = tvCertificates.Nodes[domain];
                }
            }


            // Cria nó de certificado
            TreeNode tISPB = null;
            tISPB = tDomain.Nodes[entity.ISPB];

            if (tISPB == null)
            {
                // Only when the institution node is new, an inactive certificate sets the
                // candidate icon to 9 (close.png); otherwise the CertDiag index is used. A new
                // TreeNode starts at ImageIndex -1, so the check at the end always sets an icon
                // for a new institution.
                nodeImageIndex = entity.IsActive ? nodeImageIndex : 9;
                tDomain.Nodes.Add(entity.ISPB, entity.EntityCapitalize);
                tISPB = tDomain.Nodes[entity.ISPB];
            }

            #endregion

            // A second certificate with the same Description under the same institution is
            // ignored, and the first object stays in the Tag.
            if ((tISPB != null) && (tISPB.Nodes[entity.Description] == null))
            {
                tISPB.Nodes.Add(entity.Description, entity.Description);
                tISPB.Nodes[entity.Description].Tag = entity;
                tISPB.Nodes[entity.Description].ImageIndex = diag.Index;
                tISPB.Nodes[entity.Description].SelectedImageIndex = diag.Index;
            }

            // An active certificate with its private key present is shown in blue, and so is its
            // institution.
            if (entity != null && tISPB != null && entity.IsActive && entity.IsPrivateKeyPresent)
            {
                tISPB.Nodes[entity.Description].ForeColor = Color.Blue;
                tISPB.ForeColor = Color.Blue;
            }

            // The institution icon only ever moves to a higher index. For example, if the first
            // certificate is inactive (9) and a later one has diag index 2, the institution keeps
            // 9.
            if (tISPB != null && nodeImageIndex > tISPB.ImageIndex)
            {
                tISPB.ImageIndex = nodeImageIndex;
                tISPB.SelectedImageIndex = nodeImageIndex;
            }
        }


        /// <summary>
        /// Evento Após a seleção do nó
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvCertificates_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The handler resets every panel, button and text box and clears currentCertificate.
            // It then picks one branch from the selected node's Level and Tag type. ActiveEntity
            // calls it with null arguments, which works because only SelectedNode is read, so a
            // node must be selected.
            int level = isNamespace_enable ? 1 : 0;
            btnViewCertificate.Enabled = true;
            btnExportCertificate.Enabled = true;

            pnlEntity.Visible = false;
            pnlCertificate.Visible = false;
            pnlDomain.Visible = false;

            btnNewKeyDominio.Visible = false;
            btnNewKeyEntity.Visible = false;

            this.currentCertificate = null;
            rtbDiag.Text = "";
            rtbDados.Text = "";
            // Captured before any bold selection font is applied, so later text can return to the
            // normal style.
            Font defaultFont = rtbDiag.Font;

            // se o nó é de armazenamento (sem domínio)
            if (isNamespace_enable && tvCertificates.SelectedNode.Level == 0){
                
                // A namespace root, which exists only when namespaces are enabled.
                pnlDomain.Visible = true;
                txtDomain.Text = tvCertificates.SelectedNode.Text;
                lblTitleDomain.Text = "Informações de Namespaces";
                grpDomain.Text = "Namespaces";
                lblDomain.Text = "Namespace";

                rtbDiag.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
                rtbDiag.SelectionColor = Color.Black;
                rtbDiag.AppendText("Informações Adicionais:\n\n");

                rtbDiag.SelectionBullet = true;
                // Counts the direct children of the namespace node, which includes its KEYS
                // folder.
                rtbDiag.AppendText(String.Format(" {0} namespaces habilitados\n", tvCertificates.SelectedNode.Nodes.Count));
                rtbDiag.SelectionBullet = false;

            // Nó de Domínios
            }else if ( tvCertificates.SelectedNode.Level == level)
            { 

                // A domain folder or the KEYS folder, both at the same level.
                pnlDomain.Visible = true;
                txtDomain.Text = tvCertificates.SelectedNode.Text;

                // Nó de Chaves não utilizadas
                if (tvCertificates.SelectedNode.Text == KEYS)
                {

                    lblTitleDomain.Text = "Informações de Chaves";
                    grpDomain.Text = "Chaves";
                    lblDomain.Text = "Grupo";
                    // For the KEYS folder, the name field shows a fixed label instead of the node
                    // text.
                    txtDomain.Text = "Chaves RSA";

                    rtbDiag.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
                    rtbDiag.SelectionColor = Color.Black;
                    rtbDiag.AppendText("Informações Adicionais:\n\n");

                    rtbDiag.SelectionBullet = true;
                    rtbDiag.AppendText(String.Format(" {0} chaves sem certificado\n", tvCertificates.SelectedNode.Nodes.Count));
                    rtbDiag.SelectionBullet = false;
                    // The domain-panel new key button is offered only on the KEYS folder. Because
                    // currentCertificate is null here, NewKey fills the dialog from the selected
                    // node.
                    btnNewKeyDominio.Visible = true;
                }
                else
                {
                    lblTitleDomain.Text = "Informações de Dominio";
                    grpDomain.Text = "Dominios";
                    lblDomain.Text = "Domínio";

                    // Domain statistics are computed from the institution nodes under the domain.
                    LoadEntitiesDiagnostic(tvCertificates.SelectedNode.Nodes);
                }
            }
            else if (tvCertificates.SelectedNode.Level == level+1 && tvCertificates.SelectedNode.Tag is RSAKey)
            {
                // Loose keys and institutions are both at level+1. A key node is told apart by its
                // RSAKey Tag.
                RSAKey key = tvCertificates.SelectedNode.Tag as RSAKey;

                pnlDomain.Visible = true;
                txtDomain.Text = tvCertificates.SelectedNode.Text;

                lblTitleDomain.Text = "Informações de Chave sem certificado associado";
                grpDomain.Text = "Chave";
                lblDomain.Text = "Chave";

                rtbDiag.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
                rtbDiag.SelectionColor = Color.Black;
                rtbDiag.AppendText("Tipo:\n\n");

                rtbDiag.SelectionBullet = true;
                // Shows the key algorithm and length, then whether it can be exported.
                rtbDiag.AppendText(String.Format("Tipo {0} com {1} bits\n", key.ObjAlgoritm, key.ObjKeyLen));
                rtbDiag.SelectionBullet = true;
                rtbDiag.AppendText(String.Format("Chave {0}\n", key.IsExportable ? "exportável" : "não exportável"));
                rtbDiag.SelectionBullet = false;
            }
            else if (tvCertificates.SelectedNode.Level == level+1 && tvCertificates.SelectedNode.Tag == null)
            {
                // Institution nodes are the level+1 nodes with no Tag.
                pnlEntity.Visible = true;
                if (tvCertificates.SelectedNode.Nodes.Count > 0)
                {
                    // Entity, ISPB and SISBACEN are read from the first certificate child. The
                    // children share one ISPB because the institution node is keyed by it.
                    var spb = (SPBObject)tvCertificates.SelectedNode.Nodes[0].Tag;
                    txtEntity2.Text = spb.EntityCapitalize;
                    txtISPB2.Text = spb.ISPB;
                    txtSISBACEN2.Text = spb.SISBACEN;
                    
                    rtbDados.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
                    rtbDados.SelectionColor = Color.Black;
                    rtbDados.AppendText("Informações Adicionais:\n\n");

                    rtbDados.SelectionBullet = true;
                    rtbDados.AppendText(String.Format("Número de certificados emitidos: {0}\n", tvCertificates.SelectedNode.Nodes.Count));

                    // Only the first active certificate among the children is used.
                    currentCertificate = GetActiveCertificate(tvCertificates.SelectedNode.Nodes);

                    if (currentCertificate != null)
                    {
                        rtbDados.SelectionFont = defaultFont;
                        rtbDados.SelectionColor = Color.Black;
                        rtbDados.AppendText(String.Format("Há um certificado ativo com a sequência {0} com data de expiração em {1:dd/MM/yyyy}\n",
                            currentCertificate.Sequencial, currentCertificate.EndDate));

                        CertDiag diag = new CertDiag(currentCertificate);

                        rtbDados.SelectionColor = diag.MessageColor;
                        rtbDados.AppendText(String.Format("Diag: {0}\n", diag.Message));
                        rtbDados.SelectionColor = Color.Black;

                        // A new key for the institution is offered only when its active
                        // certificate has a private key.
                        btnNewKeyEntity.Visible = currentCertificate.IsPrivateKeyPresent;
                    }
                    else
                    {
                        rtbDados.SelectionFont = defaultFont;
                        rtbDados.SelectionColor = Color.Red;
                        rtbDados.AppendText("Não há um certificado ativo para a instituição\n");
                    }

                    rtbDados.SelectionBullet = false;
                }
            }
            else if (tvCertificates.SelectedNode.Level == level+2 && !(tvCertificates.SelectedNode.Tag is RSAKey))
            {
                // Certificate nodes are at level+2, and their Tag is cast straight to SPBObject.
                pnlCertificate.Visible = true;

                currentCertificate = (SPBObject)tvCertificates.SelectedNode.Tag;

                txtEntity.Text = currentCertificate.Entity;
                txtSISBACEN.Text = currentCertificate.SISBACEN;
                txtISPB.Text = currentCertificate.ISPB;
                txtAlgorithm.Text = currentCertificate.Algorithm;
                txtCA.Text = currentCertificate.CAName;
                txtCAId.Text = currentCertificate.CACodigo;
                txtSerial.Text = currentCertificate.Sequencial;
                txtStartDate.Text = String.Format("{0:dd/MM/yyyy}", currentCertificate.StartDate);
                txtEndDate.Text = String.Format("{0:dd/MM/yyyy}", currentCertificate.EndDate);
                txtSerial.Text = currentCertificate.SN;
                txtKeySize.Text = String.Format("{0} bits", currentCertificate.KeySize);
                txtSequencial.Text = currentCertificate.Sequencial;
                txtKeyAlg.Text = String.Format("RSA {0}", currentCertificate.KeySize);

                txtStatus.ForeColor = currentCertificate.IsActive ? Color.Blue : Color.Red;
                txtStatus.Text = currentCertificate.IsActive ? "Ativo" : "Inativo";
                txtDomainDetail.Text = currentCertificate.Domain;
                txtDtCriacao.Text = String.Format("{0:dd/MM/yyyy HH:mm:ss}", currentCertificate.CreationDate);
                txtCertObjName.Text = currentCertificate.ObjCertName;
                // The key name row is hidden unless the certificate has a private key. When shown,
                // it carries the key object name and whether it is exportable.
                txtKeyObjName.Visible = false;
                lblKeyName.Visible = false;

                if (currentCertificate.IsPrivateKeyPresent)
                {
                    txtKeyObjName.Visible = true;
                    lblKeyName.Visible = true;
                    txtKeyObjName.Text = String.Format("{0}   ({1})", 
                        currentCertificate.ObjKeyName, currentCertificate.IsExportable ? "Chave exportável" : "Chave não exportável");
                }
                

                // The status line shows the CertDiag message and colour for this certificate.
                CertDiag diag = new CertDiag(currentCertificate);
                txtDiag.Text = diag.Message;
                txtDiag.ForeColor = diag.MessageColor;
            }


        }

        /// <summary>
        /// Counts institutions under a domain, looking only at the first certificate child of each.
        /// Only an active first certificate is counted. It is classed as expired, near expiration
        /// or otherwise in date (icValid), in that order of precedence. Example: three
        /// institutions whose first certificates are active and expired, active and in date, and
        /// inactive give 2 active, 1 inactive, 1 expired and 1 in date.
        /// </summary>
        private void LoadEntitiesDiagnostic(TreeNodeCollection treeNodeCollection)
        {
            // Per-institution tallies. icActive is then split into exactly one of expired, near
            // expiry or in date.
            int icActive = 0;
            int icExpired = 0;
            int icNearExpired = 0;
            int icValid = 0;

            SPBObject spb = null;

            foreach (var subNodoCol in treeNodeCollection)
            {
                // em cada nodo de Isbacen deve ter apenas um certificado, seja ele ativo ou não
                foreach (TreeNode subNodo in ((TreeNode)subNodoCol).Nodes)
                {
                    // Each institution stops at its first SPBObject child, so later certificates
                    // are never counted. An institution with no SPBObject child counts as
                    // inactive.
                    if (subNodo.Tag is SPBObject)
                    {
                        spb = subNodo.Tag as SPBObject;

                        if (!spb.IsActive)
                            break;

                        icActive++;

                        if (spb.IsExpired)
                        {
                            icExpired++;
                            break;
                        }

                        if (spb.IsNearExpiration)
                        {
                            icNearExpired++;
                            break;
                        }

                        icValid++;
                        break;
                    }

                    // Pauses 10 ms on the UI thread for each child whose Tag is not an SPBObject.
                    Thread.Sleep(10);
                }
            }

            Font defaultFont = rtbDiag.Font;

            // limpa a caixa de texto
            rtbDiag.Text = "";

            // A domain with no institutions leaves the box cleared and prints nothing more.
            if (treeNodeCollection.Count == 0)
                return;
            
            rtbDiag.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
            rtbDiag.SelectionColor = Color.Black;
            rtbDiag.AppendText("Informações Adicionais:\n\n");

            rtbDiag.SelectionColor = Color.Black;
            rtbDiag.SelectionFont = defaultFont;
            rtbDiag.SelectionBullet = true;
            // Uses the singular wording for exactly one institution and the plural otherwise.
            rtbDiag.AppendText(String.Format(treeNodeCollection.Count > 1 ? " {0} instituições no domínio\n" : " {0} instituição no domínio\n", treeNodeCollection.Count.ToString()));
            rtbDiag.SelectionBullet = false;

            rtbDiag.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
            rtbDiag.SelectionColor = Color.Black;
            rtbDiag.AppendText("\nAtivos/Inativos:\n\n");

            rtbDiag.SelectionBullet = true;
            if (icActive > 0)
            {
                rtbDiag.SelectionColor = Color.Blue;
                rtbDiag.SelectionFont = defaultFont;
                rtbDiag.AppendText(String.Format(icActive > 1 ? " {0} certificados ativos\n" : " {0} certificado ativo\n", icActive));
            }

            // Inactive is the institution count minus the active count. For example, 5
            // institutions with 3 active first certificates give 2 inactive.
            int icInactives = treeNodeCollection.Count - icActive;
            if (icInactives > 0)
            {
                rtbDiag.SelectionColor = Color.Chocolate;
                rtbDiag.SelectionFont = defaultFont;
                rtbDiag.AppendText(String.Format(icInactives > 1 ? " {0} certificados inativos\n" : " {0} certificado inativo\n", icInactives));

            }
            rtbDiag.SelectionBullet = false;

            // The breakdown by type is printed only when at least one institution has an active
            // first certificate.
            if (icActive > 0)
            {
                rtbDiag.SelectionFont = new Font(defaultFont.Name, defaultFont.Size, FontStyle.Bold);
                rtbDiag.SelectionColor = Color.Black;
                rtbDiag.AppendText("\nAtivos por Tipo:\n\n");

                rtbDiag.SelectionBullet = true;
                if (icValid > 0)
                {
                    rtbDiag.SelectionColor = Color.Blue;
                    rtbDiag.SelectionFont = defaultFont;
                    rtbDiag.AppendText(String.Format(icValid > 1 ? " {0} certificados válidos e que estão dentro do prazo de validade\n" : " {0} certificado válido e que está dentro do prazo de validade\n", icValid));
                }

                if (icNearExpired > 0)
                {
                    rtbDiag.SelectionColor = Color.Chocolate;
                    rtbDiag.SelectionFont = defaultFont;
                    rtbDiag.AppendText(String.Format(icNearExpired > 1 ? " {0} certificados válidos mas próximos da data de expiração\n" : " {0} certificado válido e próximo da data de expiração\n", icNearExpired));
                }

                if (icExpired > 0)
                {
                    rtbDiag.SelectionColor = Color.Red;
                    rtbDiag.SelectionFont = defaultFont;
                    rtbDiag.AppendText(String.Format(icExpired > 1 ? " {0} certificados expirados\n" : " {0} certificado expirado\n", icExpired));
                }
                rtbDiag.SelectionBullet = false;
            }
        }

        /// <summary>
        /// Returns the first direct child whose Tag is an active SPBObject, or null. It looks at
        /// direct children only, so passing an institution's Nodes finds its certificate. Passing a
        /// domain's Nodes finds nothing, because institution nodes have no Tag.
        /// </summary>
        private SPBObject GetActiveCertificate(TreeNodeCollection treeNodeCollection)
        {
            SPBObject spbTemp = null;
            SPBObject spbObject = null;
            foreach (var subNodoCol in treeNodeCollection)
            {
                    // em cada nodo de Isbacen deve ter apenas um certificado, seja ele ativo ou não
                    if (((TreeNode)subNodoCol).Tag is SPBObject)
                    {
                        spbTemp = ((TreeNode)subNodoCol).Tag as SPBObject;

                        if (spbTemp.IsActive)
                        {
                            spbObject = spbTemp;
                            break;
                        }
                    }
            }

            return spbObject;
        }


        private void btnViewCertificate_Click(object sender, EventArgs e)
        {
            int level = isNamespace_enable ? 1 : 0;

            // Only certificate nodes are handled. The certificate is rebuilt from its raw bytes
            // and shown in the Windows certificate dialog via CertificateAPI.
            if (tvCertificates.SelectedNode.Level == level+2)
            {
                var cert = new X509Certificate2(((SPBObject)tvCertificates.SelectedNode.Tag).Certificate);
                var ui = new CertificateAPI.CRYPTUI_VIEWCERTIFICATE_STRUCT();

                // dwSize must hold the marshalled struct size. The flags hide the add-to-store
                // option, accept an untrusted root and disable the issuer statement.
                ui.dwSize = Marshal.SizeOf(ui);
                ui.hwndParent = this.Handle;
                ui.pCertContext = cert.Handle;
                ui.szTitle = "Informações do Certificado";
                ui.dwFlags = CertificateAPI.CRYPTUI_DISABLE_ADDTOSTORE | CertificateAPI.CRYPTUI_IGNORE_UNTRUSTED_ROOT | CertificateAPI.CRYPTUI_DISABLE_ISSUERSTATEMENT;
                ui.nStartPage = 0;

                bool madeChanges = false;
                // madeChanges is filled by the call but is not read afterwards.
                CertificateAPI.CryptUIDlgViewCertificate(ref ui, ref madeChanges);
            }
        }

        private void btnExportCertificate_Click(object sender, EventArgs e)
        {
            int level = isNamespace_enable ? 1 : 0;

            // Only certificate nodes are handled. The certificate is written out as PEM text.
            if (tvCertificates.SelectedNode.Level == level+2)
            {
                var cert = new X509Certificate2(((SPBObject)tvCertificates.SelectedNode.Tag).Certificate);
                sfDialog.Filter = "Certificados|*.cer|Todos os arquivos|*.*";
                sfDialog.CheckFileExists = false;
                sfDialog.DefaultExt = "cer";
                sfDialog.FileName = "";
                sfDialog.OverwritePrompt = true;
                sfDialog.Title = "Selecione o nome do arquivo de saída";

                if (sfDialog.ShowDialog() == DialogResult.OK)
                {                    
                    // Gera o conteúdo para exportar .cer
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("-----BEGIN CERTIFICATE-----");
                    // The DER bytes from Export are Base64 encoded, with line breaks inserted
                    // every 76 characters, between the BEGIN and END lines.
                    sb.AppendLine(Convert.ToBase64String(cert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
                    sb.AppendLine("-----END CERTIFICATE-----");

                    // OverwritePrompt has already asked before an existing file is replaced.
                    File.WriteAllText(sfDialog.FileName, sb.ToString());

                    MessageBox.Show(this, String.Format("Certificado:\n{0} exportado com sucesso.\nArquivo:{1}", cert.SubjectName.Name, sfDialog.FileName), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
        }

        /// <summary>
        /// Evento para informar que o nó está sendo colapsado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvCertificates_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Only domain-level nodes change icon: index 0 (folder_close) when collapsing and
            // index 1 (folder_open) when expanding. Institution and certificate icons keep their
            // diagnostic images.
            int level = isNamespace_enable ? 1 : 0;

            // caso seja um nó de domínio efetua a troca das imagens
            if (e.Node.Level == level)
            {
                e.Node.ImageIndex = 0;
                e.Node.SelectedImageIndex = 0;
            }
        }

        /// <summary>
        /// Evento para informar que o nó está sendo expandido
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvCertificates_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Counterpart of the collapse handler, setting the open-folder image 1 on domain-level
            // nodes.
            int level = isNamespace_enable ? 1 : 0;

            // caso seja um nó de domínio efetua a troca das imagens
            if (e.Node.Level == level)
            {
                e.Node.ImageIndex = 1;
                e.Node.SelectedImageIndex = 1;
            }
        }

        /// <summary>
        /// Evento de criação de nova chave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNewKeyEntity_Click(object sender, EventArgs e)
        {
            // currentCertificate was set by AfterSelect to the institution's active certificate,
            // whose data prefills the new key dialog.
            NewKey(currentCertificate);
        }

        /// <summary>
        /// With a certificate, the dialog is prefilled with its ISPB, SISBACEN, Domain and
        /// Namespace. Without one, the domain, namespace and domain list come from the selected
        /// node. OnUpdateKey then leads to the CSR dialog, and OnCreateKey adds the key to the
        /// tree.
        /// </summary>
        private void NewKey(SPBObject certificate)
        {
            try
            {
                NewKey frmNewKey = new NewKey();
                if (certificate != null)
                {
                    frmNewKey.ISPB = certificate.ISPB;
                    frmNewKey.SISBACEN = certificate.SISBACEN;
                    frmNewKey.Domain = certificate.Domain;
                    frmNewKey.Namespace = certificate.Namespace;
                }
                else
                {
                    frmNewKey.Domain = GetDomain(tvCertificates.SelectedNode);
                    frmNewKey.Namespace = GetNamespace(tvCertificates.SelectedNode);
                    frmNewKey.Domains = GetDomains(tvCertificates.SelectedNode);
                }

                frmNewKey.OnUpdateKey += EventNewKey;
                frmNewKey.OnCreateKey += CreateKey;

                frmNewKey.ShowDialog(this);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The parent is read before Close and notified once this form has closed.
                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        /// <summary>
        /// Handler for the NewKey dialog's OnUpdateKey event. It opens the CSR dialog for the new
        /// key, prefilled from currentCertificate when one is set or with only the given ISPB
        /// otherwise. Afterwards the tree is reloaded.
        /// </summary>
        private void EventNewKey(String ispb, String domain, String keyName)
        {
            try
            {
                CSR frmGenCSR = new CSR();
                frmGenCSR.KeyName = keyName;

                if (currentCertificate != null)
                {
                    frmGenCSR.ISPB = currentCertificate.ISPB;
                    frmGenCSR.SISBACEN = currentCertificate.SISBACEN;
                    frmGenCSR.Entity = currentCertificate.Entity;
                    frmGenCSR.Subject = currentCertificate.Subject;
                    frmGenCSR.Sequential = currentCertificate.Sequencial;
                    frmGenCSR.City = currentCertificate.City;
                    frmGenCSR.UF = currentCertificate.UF;
                }
                else
                {
                    frmGenCSR.ISPB = ispb;
                }
                
                frmGenCSR.ShowDialog(this);

                // The reload also brings in whatever the CSR dialog changed on the HSM.
                DataRefresh();
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        /// <summary>
        /// Envia para a rotina de criar uma nova chave, com base na entidade do domínio selecionado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNewKeyDominio_Click(object sender, EventArgs e)
        {
            try
            {
                // This button is visible only on the KEYS folder, where currentCertificate is
                // null. NewKey therefore builds its defaults from the selected node.
                NewKey(currentCertificate);
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        /// <summary>
        /// Evento de criação do menu de contexto para a seleção de opção de criação de chave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvCertificates_MouseUp(object sender, MouseEventArgs e)
        {
            // Any mouse button moves the selection to the node under the pointer, which raises
            // AfterSelect. Clicking on empty space selects nothing and ends here.
            tvCertificates.SelectedNode = tvCertificates.GetNodeAt(e.X, e.Y);
            int level = isNamespace_enable ? 1 : 0;
            if (tvCertificates.SelectedNode == null) return;

            // Menu da pasta de escolha da entidade
            if (e.Button == MouseButtons.Right && tvCertificates.SelectedNode.Level == level+1 && tvCertificates.SelectedNode.Tag == null)
            {
                var certificate = GetActiveCertificate(tvCertificates.SelectedNode.Nodes);
                if ((tvCertificates.SelectedNode != null) && (certificate != null))
                {
                    tsmiNewKey.Visible = certificate.IsPrivateKeyPresent;
                    tsmiDeleteDomain.Visible = false;
                    tsmiImportFileCertificates.Visible = false;
                    ctxMenu.Show(tvCertificates, e.Location);
                }
            } // Menu no domínio
            else if (e.Button == MouseButtons.Right && tvCertificates.SelectedNode.Level == level)
            {
                if (tvCertificates.SelectedNode != null)
                {
                    tsmiNewKey.Visible = true;
                    tsmiDeleteDomain.Visible = tvCertificates.SelectedNode.Text == Certificate.KEYS || tvCertificates.SelectedNode.Text == Certificate.CDOMAIN ? false : true;
                    tsmiImportFileCertificates.Visible = true;
                    ctxMenu.Show(tvCertificates, e.Location);
                }
            } // Menu na chave
            else if (e.Button == MouseButtons.Right && tvCertificates.SelectedNode.Level == level+1 && tvCertificates.SelectedNode.Tag is RSAKey)
            {
                // On a loose key, the menu needs the CanDeleteObjects permission, and export is
                // enabled only for an exportable key.
                if (tvCertificates.SelectedNode != null && FrmMain.currentUser.CanDeleteObjects)
                {
                    RSAKey key = tvCertificates.SelectedNode.Tag as RSAKey;
                    tsmiExportKey.Visible = true;
                    tsmiExportKey.Enabled = key.IsExportable;
                    tsmiExportKeyCertificate.Visible = false;
                    ctxMenuKey.Show(tvCertificates, e.Location);
                }
            } // Menu no certificado
            else if (e.Button == MouseButtons.Right && tvCertificates.SelectedNode.Level == level+2 && tvCertificates.SelectedNode.Tag is SPBObject)
            {
                // On a certificate, the menu needs CanUpdateObjects. Activate is shown only for an
                // inactive certificate. Both export entries need the private key to be present and
                // exportable.
                if (tvCertificates.SelectedNode != null && FrmMain.currentUser.CanUpdateObjects)
                {
                    SPBObject spb = tvCertificates.SelectedNode.Tag as SPBObject;
                    bool exportableKeyAndCert = spb.IsPrivateKeyPresent && spb.IsExportable;

                    tsmiActivateCertificate.Visible = !spb.IsActive;
                    tsmiExportKey2.Visible = true;
                    tsmiExportKey2.Enabled = exportableKeyAndCert;
                    tsmiExportKeyCertificate.Visible = true;
                    tsmiExportKeyCertificate.Enabled = exportableKeyAndCert;

                    ctxMenuCertificate.Show(tvCertificates, e.Location);
                }
            }
        }


        /// <summary>
        /// Evento - Click no menu - Nova Chave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiNewKey_Click(object sender, EventArgs e)
        {
            // On a domain node, GetActiveCertificate finds nothing because institution nodes carry
            // no Tag, so the dialog falls back to the node's domain and namespace.
            var cert = GetActiveCertificate(tvCertificates.SelectedNode.Nodes);
            if (cert != null)
            {
                // Rotina de nova chave com base em certificado existente
                NewKey(cert);
            }
            else
            {
                // Rotina de nova chave sem base
                NewKey(null);
            }
        }

        /// <summary>
        /// Evento - Click no menu - Gerar CSR (PKCS10)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiGenerateCSR_Click(object sender, EventArgs e)
        {
            // This menu opens only for key nodes, so the Tag is an RSAKey. The CSR dialog gets the
            // key name and its ISPB.
            if (tvCertificates.SelectedNode != null)
            {
                RSAKey key = (RSAKey)tvCertificates.SelectedNode.Tag;
                CSR frmGenCSR = new CSR();
                frmGenCSR.KeyName = key.ObjName;
                frmGenCSR.ISPB = key.ISPB;
                frmGenCSR.ShowDialog(this);
            }
        }

        /// <summary>
        /// Evento - Click no menu - Deletar chave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiDeleteKey_Click(object sender, EventArgs e)
        {
            try
            {
                if (tvCertificates.SelectedNode != null)
                {
                    // The key is deleted with the flag set to true, then the first node whose key
                    // matches ObjName, searched across the whole tree, is removed.
                    RSAKey key = (RSAKey)tvCertificates.SelectedNode.Tag;
                    if (MessageBox.Show(String.Format("É IMPORTANTE saber que uma vez apagada uma chave só é possível recuperar restaurando um BACKUP. " +
                        "Certifique-se antes desse procedimento que o mesmo se encontra atualizado.\n\nSIM - Apaga chave e certificado\nNÃO - Cancela operação\n\n" +
                        "Apaga a chave {0}. Confirma?", key.ObjName), "Apaga Chave", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        HSMDinamo.Instance.DeleteObject(key, true);
                        var no = tvCertificates.Nodes.Find(key.ObjName, true);
                        if (no.Length > 0)
                            no[0].Remove();
                    }
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        /// <summary>
        /// Evento - Click no menu - Deleta certificado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiDeleteCertificate_Click(object sender, EventArgs e)
        {
            try
            {
                if (tvCertificates.SelectedNode != null)
                { 
                    // A certificate with a private key needs two confirmations and is deleted with
                    // the flag true. One without a key needs one confirmation and is deleted with
                    // false. DeleteEntity then removes the selected node, which is this one, along
                    // with any parents left empty.
                    SPBObject spb = (SPBObject)tvCertificates.SelectedNode.Tag;
                    string message = "É IMPORTANTE saber que uma vez apagada uma chave só é possível recuperar restaurando um BACKUP. " +
                                     "Certifique-se antes desse procedimento que o mesmo se encontra atualizado.\n\nSIM - Apaga chave e certificado\nNÃO - Cancela operação\n\n";

                    if (MessageBox.Show(String.Format("Apaga o {0} {1}. Confirma?", 
                        spb.IsPrivateKeyPresent ? "certificado/chave" : "certificado", spb.Description), "Apaga Certificado", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        if (spb.IsPrivateKeyPresent)
                        {
                            if (MessageBox.Show(String.Format("{0}\nApaga a chave/certificado {1}. Confirma?", message, spb.Description), "Apaga Chave", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                HSMDinamo.Instance.DeleteObject(spb, true);
                                DeleteEntity(spb);
                            }
                        }
                        else
                        {
                            HSMDinamo.Instance.DeleteObject(spb, false);
                            DeleteEntity(spb);
                        }
                    }
                        
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        /// <summary>
        /// Evento - Click no menu - Exportação de chave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiExportKey_Click(object sender, EventArgs e)
        {
            // Shared by the export entries of the key menu and the certificate menu. A loose key
            // exports only its key. A certificate exports its key object plus its certificate id.
            // It returns silently when there is no Tag or the key cannot be exported.
            if (tvCertificates.SelectedNode?.Tag == null)
                return;

            var tNode = tvCertificates.SelectedNode;
            bool exportableKeyAndCert = false;
            string idKey = null;
            string idCert = null;

            // The namespace is taken from the node's root with namespaces enabled, and is the
            // user's name otherwise.
            String ns = GetNamespace(tvCertificates.SelectedNode);

            if (tNode.Tag is RSAKey)
            {
                RSAKey key = tNode.Tag as RSAKey;
                exportableKeyAndCert = key.IsExportable;
                idKey = key.ObjName;
            }
            else if (tNode.Tag is SPBObject)
            {
                SPBObject spb = tNode.Tag as SPBObject;
                exportableKeyAndCert = spb.IsPrivateKeyPresent && spb.IsExportable;
                idKey = spb.ObjKeyName;
                idCert = spb.ObjCertName;
            }

            if (!exportableKeyAndCert)
                return;

            sfDialog.Filter = "Chaves|*.key|Todos os arquivos|*.*";
            sfDialog.CheckFileExists = false;
            sfDialog.DefaultExt = "key";
            sfDialog.FileName = "";
            sfDialog.Title = "Selecione o nome do arquivo que conterá a chave exportada";

            if (sfDialog.ShowDialog() == DialogResult.OK)
            {
                ExportKey frmExportKey = new ExportKey();
                frmExportKey.Namespace = ns;
                frmExportKey.KeyId = idKey;
                if (!String.IsNullOrEmpty(idCert))
                {
                    frmExportKey.CertId = idCert;
                }
                frmExportKey.FileName = sfDialog.FileName;
                frmExportKey.ShowDialog(this);
            }    
        }

        /// <summary>
        /// Evento - Click no menu - Importação de chave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiImportKey_Click(object sender, EventArgs e)
        {
            // The ISPB is prefilled only when the selected node is an institution with an active
            // certificate. The imported key reaches the tree through CreateKey.
            ofDialog.Filter = "Chaves|*.key|Todos os arquivos|*.*";
            ofDialog.CheckFileExists = true;
            ofDialog.DefaultExt = "key";
            ofDialog.FileName = "";
            ofDialog.Title = "Selecione o nome da chave a ser importada";
            
            if (ofDialog.ShowDialog() == DialogResult.OK)
            {
                var certificate = GetActiveCertificate(tvCertificates.SelectedNode.Nodes);
                ImportKey frmImportKey = new ImportKey();
                frmImportKey.Domains = GetDomains(tvCertificates.SelectedNode);
                frmImportKey.Domain = GetDomain(tvCertificates.SelectedNode);
                frmImportKey.Namespace = GetNamespace(tvCertificates.SelectedNode);
                frmImportKey.FileName = ofDialog.FileName;
                frmImportKey.OnCreateKey += CreateKey;

                if (certificate != null)
                {
                    frmImportKey.ISPB = certificate.ISPB;
                }

                frmImportKey.ShowDialog(this);
            }
        }

        /// <summary>
        /// Evento - Click no menu - Importação de certificado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiImportCertificate_Click(object sender, EventArgs e)
        {
            ofDialog.Filter = "Certificados|*.cer|Todos os arquivos|*.*";
            ofDialog.CheckFileExists = true;
            ofDialog.DefaultExt = "cer";
            ofDialog.FileName = "";
            ofDialog.Title = "Selecione o nome do certificado a ser importado";
            
            if (ofDialog.ShowDialog() == DialogResult.OK)
            {
               
                // The whole file is read here and passed as bytes. The import dialog's
                // OnCreateCertificate event adds the result through CreateEntity.
                var certificateBytes = File.ReadAllBytes(ofDialog.FileName);
                ImportCertificate frmImportCertificate = new ImportCertificate();
                frmImportCertificate.Domains = GetDomains(tvCertificates.SelectedNode);
                frmImportCertificate.Domain = GetDomain(tvCertificates.SelectedNode);
                frmImportCertificate.Namespace = GetNamespace(tvCertificates.SelectedNode);
                frmImportCertificate.CertificateV = certificateBytes;
                frmImportCertificate.IsImport = true;
                frmImportCertificate.OnCreateCertificate += CreateEntity;
                frmImportCertificate.Text = "Importa o certificado";
                frmImportCertificate.ShowDialog(this);
            }
        }

        private void tsmiActivateCertificate_Click(object sender, EventArgs e)
        {
            try
            {
                // Activation runs on the HSM first, and the tree is updated through ActiveEntity
                // only if that call returns. If it throws, the tree is left unchanged.
                if (tvCertificates.SelectedNode != null)
                {
                    SPBObject spb = (SPBObject)tvCertificates.SelectedNode.Tag;
                    if (MessageBox.Show(String.Format("Ativa o certificado {0}. Confirma?", spb.Description), "Ativa o certificado", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        HSMDinamo.Instance.SPBActivateCertificate(spb.Namespace, spb.Domain, spb.CAId, spb.SN, spb.IsCIPCertificate);
                        ActiveEntity(spb);

                        MessageBox.Show(String.Format("Certificado {0} ativado.", spb.Description), "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        private void tsmiExportKeyCertificate_Click(object sender, EventArgs e)
        {
            // Exports key and certificate to a PKCS#12 file through the ExportKey dialog. The menu
            // only enables this entry for exportable certificates with a private key.
            SPBObject spb = (SPBObject)tvCertificates.SelectedNode.Tag;

            sfDialog.Filter = "Arquivo (PKCS#12)|*.pfx;*.p12|Todos os arquivos|*.*";
            sfDialog.CheckFileExists = false;
            sfDialog.DefaultExt = "pfx";
            sfDialog.FileName = "";
            sfDialog.Title = "Selecione o nome do arquivo que conterá a chave exportada";

            if (sfDialog.ShowDialog() == DialogResult.OK)
            {
                ExportKey frmExportKey = new ExportKey();
                frmExportKey.KeyId = spb.ObjKeyName;
                frmExportKey.CertId = spb.ObjCertName;
                frmExportKey.FileName = sfDialog.FileName;
                frmExportKey.ShowDialog(this);
            }
        }

        private void tsmiImportKeyCertificate_Click(object sender, EventArgs e)
        {
            // A PFX import can create several objects, so its OnCreateCertificate event reloads
            // the whole tree through RefreshEntity instead of adding nodes one by one.
            ofDialog.Filter = "Arquivos PFX (PKCS#12)|*.pfx|Todos os arquivos|*.*";
            ofDialog.CheckFileExists = true;
            ofDialog.DefaultExt = "pfx";
            ofDialog.FileName = "";
            ofDialog.Title = "Selecione o nome do arquivo com chaves/certificado a ser importado";
            
            if (ofDialog.ShowDialog() == DialogResult.OK)
            {
                ImportFile frmImportKeyFile = new ImportFile();
                frmImportKeyFile.Domains = GetDomains(tvCertificates.SelectedNode);
                frmImportKeyFile.Domain = GetDomain(tvCertificates.SelectedNode);
                frmImportKeyFile.Namespace = GetNamespace(tvCertificates.SelectedNode);
                frmImportKeyFile.FileName = ofDialog.FileName;
                frmImportKeyFile.OnCreateCertificate += RefreshEntity;
                frmImportKeyFile.ShowDialog(this);
            }
        }

        /// <summary>
        /// Matches the OnCreateCertificate event signature, ignores its argument and reloads
        /// everything.
        /// </summary>
        private void RefreshEntity(SPBObject item)
        {
            DataRefresh();
        }

        private void tsmiMoveDomain_Click(object sender, EventArgs e)
        {
            // The domain list is built from the institution node, which GetDomains moves up to its
            // domain. Both CreateEntity and DeleteEntity are wired, and DeleteEntity removes the
            // selected node, so the moved certificate must stay selected while the dialog runs.
            SPBObject spb = (SPBObject)tvCertificates.SelectedNode.Tag;

            byte[] certificateBytes = spb.Certificate;
            ImportCertificate frmImportCertificate = new ImportCertificate();
            frmImportCertificate.Domains = GetDomains(tvCertificates.SelectedNode.Parent);
            frmImportCertificate.Namespace = GetNamespace(tvCertificates.SelectedNode);
            frmImportCertificate.Domain = spb.Domain;
            frmImportCertificate.CertificateV = certificateBytes;
            frmImportCertificate.IsMove = true;
            frmImportCertificate.OnCreateCertificate += CreateEntity;
            frmImportCertificate.OnDeleteCertificate += DeleteEntity;
            frmImportCertificate.ShowDialog(this);
        }

        private void tsmiCopyDomain_Click(object sender, EventArgs e)
        {
            // Same as move, but only CreateEntity is wired, so the source certificate node stays
            // in place.
            var tNode = tvCertificates.SelectedNode;
            SPBObject spb = (SPBObject)tNode.Tag;

            byte[] certificateBytes = spb.Certificate;
            ImportCertificate frmImportCertificate = new ImportCertificate();
            frmImportCertificate.Domains = GetDomains(tNode.Parent);
            frmImportCertificate.Namespace = GetNamespace(tNode);
            frmImportCertificate.Domain = spb.Domain;
            frmImportCertificate.CertificateV = certificateBytes;
            frmImportCertificate.IsCopy = true;
            frmImportCertificate.OnCreateCertificate += CreateEntity;
            frmImportCertificate.ShowDialog(this);
        }

        private void tsmiImportFileCertificates_Click(object sender, EventArgs e)
        {
            // Bulk import from the selected domain. Each imported certificate is added through
            // CreateEntity, and certificates marked active are handled by ActiveEntity.
            var tNode = tvCertificates.SelectedNode;

            ImportFileCertificate frmImportFileCertificate = new ImportFileCertificate();
            frmImportFileCertificate.Domains = GetDomains(tNode);
            frmImportFileCertificate.Domain = GetDomain(tNode);
            frmImportFileCertificate.Namespace = GetNamespace(tNode);
            frmImportFileCertificate.OnCreateCertificate += CreateEntity;
            frmImportFileCertificate.OnActiveCertificate += ActiveEntity;
            frmImportFileCertificate.ShowDialog(this);
        }


        private String GetDomain(TreeNode tNode)
        {
            // For an institution, its parent domain is used. A domain node gives its own text. The
            // KEYS folder, a namespace root, a certificate node or a null node give null. For
            // example, a certificate at level+2 is not moved up, so it yields null.
            int level = isNamespace_enable ? 1 : 0;

            if (tNode != null)
            { 
                if (tNode.Level == level+1)
                    tNode = tNode.Parent;

                if (tNode.Level == level && tNode.Text != KEYS)
                    return tNode.Text;

            }
            return null;
            
        }

        private String GetNamespace(TreeNode tNode)
        {
            if (isNamespace_enable)
            {
                // Climbs recursively to the root, whose text is the namespace name. Without
                // namespaces, the current user's name is used.
                if (tNode.Level > 0)                
                    return GetNamespace(tNode.Parent);

                return tNode.Text;
            }
            else 
            {
                return currentUser.UserName;
            }
        }

        private ICollection<String> GetDomains(TreeNode tNode)
        {
            // Lists the names of the selected domain and its sibling domains, skipping KEYS and
            // adding CDOMAIN if it is absent. For example, siblings KEYS, A and B give A, B and
            // "Sem domínio". Nodes at other levels give an empty list.
            int level = isNamespace_enable ? 1 : 0;
            ICollection<String> dc = new List<String>();
            bool isDomain_flag = false;

            if (tNode != null)
            {
                if (tNode.Level == level+1)
                    tNode = tNode.Parent;

                if (tNode.Level == level)
                {
                    TreeNodeCollection nodes = null;

                    if (isNamespace_enable)
                    {
                        // With namespaces, the siblings are the children of the namespace root;
                        // otherwise they are the tree's root nodes.
                        nodes = tNode.Parent.Nodes;
                    }
                    else
                    {
                        nodes = tvCertificates.Nodes;
                    }

                    foreach (TreeNode item in nodes)
                    {
                        if (item.Text != KEYS)
                            dc.Add(item.Text);

                        if (item.Text == CDOMAIN)
                            isDomain_flag = true;
                    }

                    if (!isDomain_flag)
                        dc.Add(CDOMAIN);

                    return dc;
                }
            }

            return dc;
        }

        private void tsmiDeleteDomain_Click(object sender, EventArgs e)
        {
            try
            {
                if (tvCertificates.SelectedNode != null)
                {
                    String domain = GetDomain(tvCertificates.SelectedNode);
                    var message = "É IMPORTANTE saber que uma vez apagado o domínio só é possível recuperar restaurando um BACKUP. " +
                        "Certifique-se antes desse procedimento que o mesmo se encontra atualizado.\n";

                    if (MessageBox.Show(String.Format("Apaga o domínio {0}. {1}Confirma?", domain, message), "Apaga Domínio", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        try
                        {
                            // Gathers the certificates under each institution of the selected
                            // domain into one list for the HSM. The node is removed only if
                            // DeleteDomain returns without throwing.
                            TreeNode nSelected = tvCertificates.SelectedNode;
                            IList<SPBObject> listSpb = new List<SPBObject>();

                            foreach (var item in nSelected.Nodes)
                            {
                                foreach (TreeNode item2 in ((TreeNode)item).Nodes)
                                {
                                    listSpb.Add((SPBObject) item2.Tag);
                                }
                            }


                            HSMDinamo.Instance.DeleteDomain(listSpb);
                            nSelected.Remove();
                        }
                        catch (SPBSecConsoleException spbc)
                        {
                            throw spbc;
                        }

                    }

                }
            }
            catch (SPBSecConsoleException ex)
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SPBSecNetworkException ex) 
            {
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message),
                    "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);

                FrmMain mdiParent = (FrmMain)this.MdiParent;

                this.Close();
                mdiParent.OnNetworkError();
            }
        }

        private void tsmiPurgeCertificates_Click(object sender, EventArgs e)
        {
            // The purge dialog's OnPurgeCertificate event calls PurgeCertificates, which acts on
            // the node still selected in the tree.
            PurgeCertificate frmPurgeCert = new PurgeCertificate();
            frmPurgeCert.OnPurgeCertificate += PurgeCertificates;
            frmPurgeCert.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the components container, and with it the image list, tooltip and context
            // menus, before the base form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The panel locations set here are replaced in the constructor. The
        /// code relies on these imgList indexes: 0 and 1 for closed and open folders, 6 for keys
        /// and 9 for closed or inactive entries; the other indexes come from CertDiag.Index.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Certificate));
            this.toolStripContainer1 = new ToolStripContainer();
            this.tvCertificates = new TreeView();
            this.imgList = new ImageList(this.components);
            this.toolCertificates = new ToolTip(this.components);
            this.ofDialog = new OpenFileDialog();
            this.pnlCertificate = new Panel();
            this.grpDetalhes = new GroupBox();
            this.txtKeyAlg = new TextBox();
            this.lblAlgKey = new Label();
            this.txtCAId = new TextBox();
            this.lblCAId = new Label();
            this.txtSequencial = new TextBox();
            this.lblSequencial = new Label();
            this.txtSISBACEN = new TextBox();
            this.lblSISBACEN = new Label();
            this.txtISPB = new TextBox();
            this.lblISPB = new Label();
            this.lblA = new Label();
            this.txtSerial = new TextBox();
            this.txtCA = new TextBox();
            this.txtKeySize = new TextBox();
            this.txtAlgorithm = new TextBox();
            this.txtEndDate = new TextBox();
            this.txtStartDate = new TextBox();
            this.txtEntity = new TextBox();
            this.btnExportCertificate = new Button();
            this.btnViewCertificate = new Button();
            this.lblSerial = new Label();
            this.lblIssuer = new Label();
            this.lblLenKey = new Label();
            this.lblSignAlgorithm = new Label();
            this.lblValidade = new Label();
            this.lblEntity = new Label();
            this.grpBanco = new GroupBox();
            this.txtDomainDetail = new TextBox();
            this.lblDomainDetail = new Label();
            this.txtCertObjName = new TextBox();
            this.lblCertName = new Label();
            this.txtKeyObjName = new TextBox();
            this.lblKeyName = new Label();
            this.txtDtCriacao = new TextBox();
            this.lblCreateDate = new Label();
            this.txtDiag = new Label();
            this.txtStatus = new Label();
            this.lblStatus = new Label();
            this.lblDiag = new Label();
            this.lblTitle = new Label();
            this.pnlEntity = new Panel();
            this.grpEntidade = new GroupBox();
            this.rtbDados = new RichTextBox();
            this.txtSISBACEN2 = new TextBox();
            this.lblSISBACEN2 = new Label();
            this.txtISPB2 = new TextBox();
            this.lblISPB2 = new Label();
            this.txtEntity2 = new TextBox();
            this.lblEntity2 = new Label();
            this.btnNewKeyEntity = new Button();
            this.lblTitleEntity = new Label();
            this.pnlDomain = new Panel();
            this.grpDomain = new GroupBox();
            this.txtDomain = new TextBox();
            this.rtbDiag = new RichTextBox();
            this.lblDomain = new Label();
            this.btnNewKeyDominio = new Button();
            this.lblTitleDomain = new Label();
            this.ctxMenu = new ContextMenuStrip(this.components);
            this.tsmiNewKey = new ToolStripMenuItem();
            this.tsmiImportCertificate = new ToolStripMenuItem();
            this.tsmiImportKey = new ToolStripMenuItem();
            this.tsmiImportKeyCertificate = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiImportFileCertificates = new ToolStripMenuItem();
            this.tsmiDeleteDomain = new ToolStripMenuItem();
            this.tsmiPurgeCertificate = new ToolStripMenuItem();
            this.ctxMenuKey = new ContextMenuStrip(this.components);
            this.tsmiGenerateCSR = new ToolStripMenuItem();
            this.tsmiExportKey = new ToolStripMenuItem();
            this.tsmiDeleteKey = new ToolStripMenuItem();
            this.ctxMenuCertificate = new ContextMenuStrip(this.components);
            this.tsmiDeleteCertificate = new ToolStripMenuItem();
            this.tsmiActivateCertificate = new ToolStripMenuItem();
            this.tsmiExportKey2 = new ToolStripMenuItem();
            this.tsmiExportKeyCertificate = new ToolStripMenuItem();
            this.tsmiMoveDomain = new ToolStripMenuItem();
            this.tsmiCopyDomain = new ToolStripMenuItem();
            this.sfDialog = new SaveFileDialog();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.pnlCertificate.SuspendLayout();
            this.grpDetalhes.SuspendLayout();
            this.grpBanco.SuspendLayout();
            this.pnlEntity.SuspendLayout();
            this.grpEntidade.SuspendLayout();
            this.pnlDomain.SuspendLayout();
            this.grpDomain.SuspendLayout();
            this.ctxMenu.SuspendLayout();
            this.ctxMenuKey.SuspendLayout();
            this.ctxMenuCertificate.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            this.toolStripContainer1.ContentPanel.BorderStyle = BorderStyle.FixedSingle;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tvCertificates);
            this.toolStripContainer1.ContentPanel.RenderMode = ToolStripRenderMode.ManagerRenderMode;
            this.toolStripContainer1.ContentPanel.Size = new Size(270, 354);
            this.toolStripContainer1.Dock = DockStyle.Left;
            this.toolStripContainer1.Location = new Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new Size(270, 379);
            this.toolStripContainer1.TabIndex = 2;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // tvCertificates
            // 
            this.tvCertificates.BorderStyle = BorderStyle.None;
            this.tvCertificates.Dock = DockStyle.Fill;
            this.tvCertificates.ImageIndex = 0;
            this.tvCertificates.ImageList = this.imgList;
            this.tvCertificates.Location = new Point(0, 0);
            this.tvCertificates.Name = "tvCertificates";
            this.tvCertificates.SelectedImageIndex = 0;
            this.tvCertificates.Size = new Size(268, 352);
            this.tvCertificates.TabIndex = 0;
            this.tvCertificates.BeforeCollapse += new TreeViewCancelEventHandler(this.tvCertificates_BeforeCollapse);
            this.tvCertificates.BeforeExpand += new TreeViewCancelEventHandler(this.tvCertificates_BeforeExpand);
            this.tvCertificates.AfterSelect += new TreeViewEventHandler(this.tvCertificates_AfterSelect);
            this.tvCertificates.MouseUp += new MouseEventHandler(this.tvCertificates_MouseUp);
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = Color.Transparent;
            this.imgList.Images.SetKeyName(0, "folder_close.png");
            this.imgList.Images.SetKeyName(1, "folder_open.png");
            this.imgList.Images.SetKeyName(2, "certificate.ico");
            this.imgList.Images.SetKeyName(3, "certificateattention.ico");
            this.imgList.Images.SetKeyName(4, "certificateerror.ico");
            this.imgList.Images.SetKeyName(5, "certificatekey.ico");
            this.imgList.Images.SetKeyName(6, "key.png");
            this.imgList.Images.SetKeyName(7, "folder.ico");
            this.imgList.Images.SetKeyName(8, "openfolder.ico");
            this.imgList.Images.SetKeyName(9, "close.png");
            // 
            // toolCertificates
            // 
            this.toolCertificates.ToolTipTitle = "Certificados de outras instituições";
            // 
            // ofDialog
            // 
            this.ofDialog.CheckFileExists = false;
            this.ofDialog.DefaultExt = "cer";
            this.ofDialog.Filter = "Certificados|*.cer|Todos os arquivos|*.*";
            this.ofDialog.Title = "Selecione o nome do arquivo de saída";
            // 
            // pnlCertificate
            // 
            this.pnlCertificate.Controls.Add(this.grpDetalhes);
            this.pnlCertificate.Controls.Add(this.grpBanco);
            this.pnlCertificate.Controls.Add(this.lblTitle);
            this.pnlCertificate.Location = new Point(323, 248);
            this.pnlCertificate.Name = "pnlCertificate";
            this.pnlCertificate.Size = new Size(575, 365);
            this.pnlCertificate.TabIndex = 8;
            // 
            // grpDetalhes
            // 
            this.grpDetalhes.Controls.Add(this.txtKeyAlg);
            this.grpDetalhes.Controls.Add(this.lblAlgKey);
            this.grpDetalhes.Controls.Add(this.txtCAId);
            this.grpDetalhes.Controls.Add(this.lblCAId);
            this.grpDetalhes.Controls.Add(this.txtSequencial);
            this.grpDetalhes.Controls.Add(this.lblSequencial);
            this.grpDetalhes.Controls.Add(this.txtSISBACEN);
            this.grpDetalhes.Controls.Add(this.lblSISBACEN);
            this.grpDetalhes.Controls.Add(this.txtISPB);
            this.grpDetalhes.Controls.Add(this.lblISPB);
            this.grpDetalhes.Controls.Add(this.lblA);
            this.grpDetalhes.Controls.Add(this.txtSerial);
            this.grpDetalhes.Controls.Add(this.txtCA);
            this.grpDetalhes.Controls.Add(this.txtKeySize);
            this.grpDetalhes.Controls.Add(this.txtAlgorithm);
            this.grpDetalhes.Controls.Add(this.txtEndDate);
            this.grpDetalhes.Controls.Add(this.txtStartDate);
            this.grpDetalhes.Controls.Add(this.txtEntity);
            this.grpDetalhes.Controls.Add(this.btnExportCertificate);
            this.grpDetalhes.Controls.Add(this.btnViewCertificate);
            this.grpDetalhes.Controls.Add(this.lblSerial);
            this.grpDetalhes.Controls.Add(this.lblIssuer);
            this.grpDetalhes.Controls.Add(this.lblLenKey);
            this.grpDetalhes.Controls.Add(this.lblSignAlgorithm);
            this.grpDetalhes.Controls.Add(this.lblValidade);
            this.grpDetalhes.Controls.Add(this.lblEntity);
            this.grpDetalhes.Location = new Point(3, 30);
            this.grpDetalhes.Name = "grpDetalhes";
            this.grpDetalhes.Size = new Size(565, 213);
            this.grpDetalhes.TabIndex = 9;
            this.grpDetalhes.TabStop = false;
            this.grpDetalhes.Text = "Detalhes do Certificado";
            // 
            // txtKeyAlg
            // 
            this.txtKeyAlg.BorderStyle = BorderStyle.None;
            this.txtKeyAlg.Location = new Point(109, 158);
            this.txtKeyAlg.Name = "txtKeyAlg";
            this.txtKeyAlg.ReadOnly = true;
            this.txtKeyAlg.Size = new Size(260, 13);
            this.txtKeyAlg.TabIndex = 30;
            // 
            // lblAlgKey
            // 
            this.lblAlgKey.AutoSize = true;
            this.lblAlgKey.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAlgKey.Location = new Point(12, 158);
            this.lblAlgKey.Name = "lblAlgKey";
            this.lblAlgKey.Size = new Size(73, 13);
            this.lblAlgKey.TabIndex = 29;
            this.lblAlgKey.Text = "Alg. Chave:";
            // 
            // txtCAId
            // 
            this.txtCAId.BorderStyle = BorderStyle.None;
            this.txtCAId.Location = new Point(462, 89);
            this.txtCAId.Name = "txtCAId";
            this.txtCAId.ReadOnly = true;
            this.txtCAId.Size = new Size(65, 13);
            this.txtCAId.TabIndex = 28;
            // 
            // lblCAId
            // 
            this.lblCAId.AutoSize = true;
            this.lblCAId.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblCAId.Location = new Point(420, 89);
            this.lblCAId.Name = "lblCAId";
            this.lblCAId.Size = new Size(42, 13);
            this.lblCAId.TabIndex = 27;
            this.lblCAId.Text = "Id AC:";
            // 
            // txtSequencial
            // 
            this.txtSequencial.BorderStyle = BorderStyle.None;
            this.txtSequencial.Location = new Point(494, 43);
            this.txtSequencial.Name = "txtSequencial";
            this.txtSequencial.ReadOnly = true;
            this.txtSequencial.Size = new Size(65, 13);
            this.txtSequencial.TabIndex = 26;
            // 
            // lblSequencial
            // 
            this.lblSequencial.AutoSize = true;
            this.lblSequencial.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSequencial.Location = new Point(420, 43);
            this.lblSequencial.Name = "lblSequencial";
            this.lblSequencial.Size = new Size(71, 13);
            this.lblSequencial.TabIndex = 25;
            this.lblSequencial.Text = "Sequência:";
            // 
            // txtSISBACEN
            // 
            this.txtSISBACEN.BorderStyle = BorderStyle.None;
            this.txtSISBACEN.Location = new Point(309, 43);
            this.txtSISBACEN.Name = "txtSISBACEN";
            this.txtSISBACEN.ReadOnly = true;
            this.txtSISBACEN.Size = new Size(52, 13);
            this.txtSISBACEN.TabIndex = 24;
            // 
            // lblSISBACEN
            // 
            this.lblSISBACEN.AutoSize = true;
            this.lblSISBACEN.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSISBACEN.Location = new Point(239, 43);
            this.lblSISBACEN.Name = "lblSISBACEN";
            this.lblSISBACEN.Size = new Size(72, 13);
            this.lblSISBACEN.TabIndex = 23;
            this.lblSISBACEN.Text = "SISBACEN:";
            // 
            // txtISPB
            // 
            this.txtISPB.BorderStyle = BorderStyle.None;
            this.txtISPB.Location = new Point(109, 43);
            this.txtISPB.Name = "txtISPB";
            this.txtISPB.ReadOnly = true;
            this.txtISPB.Size = new Size(97, 13);
            this.txtISPB.TabIndex = 22;
            // 
            // lblISPB
            // 
            this.lblISPB.AutoSize = true;
            this.lblISPB.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblISPB.Location = new Point(12, 43);
            this.lblISPB.Name = "lblISPB";
            this.lblISPB.Size = new Size(39, 13);
            this.lblISPB.TabIndex = 21;
            this.lblISPB.Text = "ISPB:";
            // 
            // lblA
            // 
            this.lblA.AutoSize = true;
            this.lblA.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblA.Location = new Point(176, 66);
            this.lblA.Name = "lblA";
            this.lblA.Size = new Size(14, 13);
            this.lblA.TabIndex = 20;
            this.lblA.Text = "a";
            // 
            // txtSerial
            // 
            this.txtSerial.BorderStyle = BorderStyle.None;
            this.txtSerial.Location = new Point(109, 181);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.ReadOnly = true;
            this.txtSerial.Size = new Size(309, 13);
            this.txtSerial.TabIndex = 17;
            // 
            // txtCA
            // 
            this.txtCA.BorderStyle = BorderStyle.None;
            this.txtCA.Location = new Point(109, 89);
            this.txtCA.Name = "txtCA";
            this.txtCA.ReadOnly = true;
            this.txtCA.Size = new Size(309, 13);
            this.txtCA.TabIndex = 15;
            // 
            // txtKeySize
            // 
            this.txtKeySize.BorderStyle = BorderStyle.None;
            this.txtKeySize.Location = new Point(109, 135);
            this.txtKeySize.Name = "txtKeySize";
            this.txtKeySize.ReadOnly = true;
            this.txtKeySize.Size = new Size(97, 13);
            this.txtKeySize.TabIndex = 14;
            // 
            // txtAlgorithm
            // 
            this.txtAlgorithm.BorderStyle = BorderStyle.None;
            this.txtAlgorithm.Location = new Point(109, 112);
            this.txtAlgorithm.Name = "txtAlgorithm";
            this.txtAlgorithm.ReadOnly = true;
            this.txtAlgorithm.Size = new Size(260, 13);
            this.txtAlgorithm.TabIndex = 13;
            // 
            // txtEndDate
            // 
            this.txtEndDate.BorderStyle = BorderStyle.None;
            this.txtEndDate.Location = new Point(200, 66);
            this.txtEndDate.Name = "txtEndDate";
            this.txtEndDate.ReadOnly = true;
            this.txtEndDate.Size = new Size(58, 13);
            this.txtEndDate.TabIndex = 12;
            // 
            // txtStartDate
            // 
            this.txtStartDate.BorderStyle = BorderStyle.None;
            this.txtStartDate.Location = new Point(109, 66);
            this.txtStartDate.Name = "txtStartDate";
            this.txtStartDate.ReadOnly = true;
            this.txtStartDate.Size = new Size(58, 13);
            this.txtStartDate.TabIndex = 11;
            // 
            // txtEntity
            // 
            this.txtEntity.BorderStyle = BorderStyle.None;
            this.txtEntity.Location = new Point(109, 20);
            this.txtEntity.Multiline = true;
            this.txtEntity.Name = "txtEntity";
            this.txtEntity.ReadOnly = true;
            this.txtEntity.Size = new Size(450, 13);
            this.txtEntity.TabIndex = 9;
            // 
            // btnExportCertificate
            // 
            this.btnExportCertificate.Enabled = false;
            this.btnExportCertificate.Image = ((Image)(resources.GetObject("btnExportCertificate.Image")));
            this.btnExportCertificate.Location = new Point(441, 170);
            this.btnExportCertificate.Name = "btnExportCertificate";
            this.btnExportCertificate.Size = new Size(109, 34);
            this.btnExportCertificate.TabIndex = 9;
            this.btnExportCertificate.Text = "Exportação";
            this.btnExportCertificate.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnExportCertificate.UseVisualStyleBackColor = true;
            this.btnExportCertificate.Click += new EventHandler(this.btnExportCertificate_Click);
            // 
            // btnViewCertificate
            // 
            this.btnViewCertificate.Enabled = false;
            this.btnViewCertificate.Image = ((Image)(resources.GetObject("btnViewCertificate.Image")));
            this.btnViewCertificate.Location = new Point(441, 136);
            this.btnViewCertificate.Name = "btnViewCertificate";
            this.btnViewCertificate.Size = new Size(109, 34);
            this.btnViewCertificate.TabIndex = 8;
            this.btnViewCertificate.Text = "Visualização";
            this.btnViewCertificate.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnViewCertificate.UseVisualStyleBackColor = true;
            this.btnViewCertificate.Click += new EventHandler(this.btnViewCertificate_Click);
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSerial.Location = new Point(12, 181);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new Size(43, 13);
            this.lblSerial.TabIndex = 5;
            this.lblSerial.Text = "Serial:";
            // 
            // lblIssuer
            // 
            this.lblIssuer.AutoSize = true;
            this.lblIssuer.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblIssuer.Location = new Point(12, 89);
            this.lblIssuer.Name = "lblIssuer";
            this.lblIssuer.Size = new Size(83, 13);
            this.lblIssuer.TabIndex = 5;
            this.lblIssuer.Text = "Certificadora:";
            // 
            // lblLenKey
            // 
            this.lblLenKey.AutoSize = true;
            this.lblLenKey.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblLenKey.Location = new Point(12, 135);
            this.lblLenKey.Name = "lblLenKey";
            this.lblLenKey.Size = new Size(75, 13);
            this.lblLenKey.TabIndex = 4;
            this.lblLenKey.Text = "Tam.Chave:";
            // 
            // lblSignAlgorithm
            // 
            this.lblSignAlgorithm.AutoSize = true;
            this.lblSignAlgorithm.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSignAlgorithm.Location = new Point(12, 112);
            this.lblSignAlgorithm.Name = "lblSignAlgorithm";
            this.lblSignAlgorithm.Size = new Size(96, 13);
            this.lblSignAlgorithm.TabIndex = 3;
            this.lblSignAlgorithm.Text = "Alg. Assinatura:";
            // 
            // lblValidade
            // 
            this.lblValidade.AutoSize = true;
            this.lblValidade.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblValidade.Location = new Point(12, 66);
            this.lblValidade.Name = "lblValidade";
            this.lblValidade.Size = new Size(60, 13);
            this.lblValidade.TabIndex = 2;
            this.lblValidade.Text = "Validade:";
            // 
            // lblEntity
            // 
            this.lblEntity.AutoSize = true;
            this.lblEntity.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblEntity.Location = new Point(12, 20);
            this.lblEntity.Name = "lblEntity";
            this.lblEntity.Size = new Size(61, 13);
            this.lblEntity.TabIndex = 1;
            this.lblEntity.Text = "Entidade:";
            // 
            // grpBanco
            // 
            this.grpBanco.Controls.Add(this.txtDomainDetail);
            this.grpBanco.Controls.Add(this.lblDomainDetail);
            this.grpBanco.Controls.Add(this.txtCertObjName);
            this.grpBanco.Controls.Add(this.lblCertName);
            this.grpBanco.Controls.Add(this.txtKeyObjName);
            this.grpBanco.Controls.Add(this.lblKeyName);
            this.grpBanco.Controls.Add(this.txtDtCriacao);
            this.grpBanco.Controls.Add(this.lblCreateDate);
            this.grpBanco.Controls.Add(this.txtDiag);
            this.grpBanco.Controls.Add(this.txtStatus);
            this.grpBanco.Controls.Add(this.lblStatus);
            this.grpBanco.Controls.Add(this.lblDiag);
            this.grpBanco.Location = new Point(3, 249);
            this.grpBanco.Name = "grpBanco";
            this.grpBanco.Size = new Size(565, 109);
            this.grpBanco.TabIndex = 8;
            this.grpBanco.TabStop = false;
            this.grpBanco.Text = "Detalhes do Banco de Certificados no HSM  ";
            // 
            // txtDomainDetail
            // 
            this.txtDomainDetail.BorderStyle = BorderStyle.None;
            this.txtDomainDetail.Location = new Point(256, 18);
            this.txtDomainDetail.Name = "txtDomainDetail";
            this.txtDomainDetail.ReadOnly = true;
            this.txtDomainDetail.Size = new Size(67, 13);
            this.txtDomainDetail.TabIndex = 17;
            // 
            // lblDomainDetail
            // 
            this.lblDomainDetail.AutoSize = true;
            this.lblDomainDetail.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblDomainDetail.Location = new Point(197, 18);
            this.lblDomainDetail.Name = "lblDomainDetail";
            this.lblDomainDetail.Size = new Size(58, 13);
            this.lblDomainDetail.TabIndex = 16;
            this.lblDomainDetail.Text = "Domínio:";
            // 
            // txtCertObjName
            // 
            this.txtCertObjName.BorderStyle = BorderStyle.None;
            this.txtCertObjName.Location = new Point(143, 61);
            this.txtCertObjName.Name = "txtCertObjName";
            this.txtCertObjName.ReadOnly = true;
            this.txtCertObjName.Size = new Size(407, 13);
            this.txtCertObjName.TabIndex = 15;
            // 
            // lblCertName
            // 
            this.lblCertName.AutoSize = true;
            this.lblCertName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblCertName.Location = new Point(10, 61);
            this.lblCertName.Name = "lblCertName";
            this.lblCertName.Size = new Size(126, 13);
            this.lblCertName.TabIndex = 14;
            this.lblCertName.Text = "Nome do Certificado:";
            // 
            // txtKeyObjName
            // 
            this.txtKeyObjName.BorderStyle = BorderStyle.None;
            this.txtKeyObjName.Location = new Point(143, 82);
            this.txtKeyObjName.Name = "txtKeyObjName";
            this.txtKeyObjName.ReadOnly = true;
            this.txtKeyObjName.Size = new Size(407, 13);
            this.txtKeyObjName.TabIndex = 13;
            // 
            // lblKeyName
            // 
            this.lblKeyName.AutoSize = true;
            this.lblKeyName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblKeyName.Location = new Point(10, 82);
            this.lblKeyName.Name = "lblKeyName";
            this.lblKeyName.Size = new Size(101, 13);
            this.lblKeyName.TabIndex = 12;
            this.lblKeyName.Text = "Nome da Chave:";
            // 
            // txtDtCriacao
            // 
            this.txtDtCriacao.BorderStyle = BorderStyle.None;
            this.txtDtCriacao.Location = new Point(428, 18);
            this.txtDtCriacao.Name = "txtDtCriacao";
            this.txtDtCriacao.ReadOnly = true;
            this.txtDtCriacao.Size = new Size(131, 13);
            this.txtDtCriacao.TabIndex = 11;
            // 
            // lblCreateDate
            // 
            this.lblCreateDate.AutoSize = true;
            this.lblCreateDate.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblCreateDate.Location = new Point(341, 18);
            this.lblCreateDate.Name = "lblCreateDate";
            this.lblCreateDate.Size = new Size(85, 13);
            this.lblCreateDate.TabIndex = 10;
            this.lblCreateDate.Text = "Data Criação:";
            // 
            // txtDiag
            // 
            this.txtDiag.AutoSize = true;
            this.txtDiag.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.txtDiag.ForeColor = Color.ForestGreen;
            this.txtDiag.Location = new Point(101, 41);
            this.txtDiag.Name = "txtDiag";
            this.txtDiag.Size = new Size(0, 13);
            this.txtDiag.TabIndex = 9;
            // 
            // txtStatus
            // 
            this.txtStatus.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.txtStatus.Location = new Point(102, 18);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Size = new Size(96, 13);
            this.txtStatus.TabIndex = 7;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new Point(11, 18);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(47, 13);
            this.lblStatus.TabIndex = 3;
            this.lblStatus.Text = "Status:";
            // 
            // lblDiag
            // 
            this.lblDiag.AutoSize = true;
            this.lblDiag.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblDiag.Location = new Point(10, 40);
            this.lblDiag.Name = "lblDiag";
            this.lblDiag.Size = new Size(78, 13);
            this.lblDiag.TabIndex = 2;
            this.lblDiag.Text = "Diagnóstico:";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new Point(2, 2);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(235, 20);
            this.lblTitle.TabIndex = 5;
            this.lblTitle.Text = "Informações de Certificados";
            // 
            // pnlEntity
            // 
            this.pnlEntity.Controls.Add(this.grpEntidade);
            this.pnlEntity.Controls.Add(this.btnNewKeyEntity);
            this.pnlEntity.Controls.Add(this.lblTitleEntity);
            this.pnlEntity.Location = new Point(294, 12);
            this.pnlEntity.Name = "pnlEntity";
            this.pnlEntity.Size = new Size(573, 365);
            this.pnlEntity.TabIndex = 9;
            // 
            // grpEntidade
            // 
            this.grpEntidade.Controls.Add(this.rtbDados);
            this.grpEntidade.Controls.Add(this.txtSISBACEN2);
            this.grpEntidade.Controls.Add(this.lblSISBACEN2);
            this.grpEntidade.Controls.Add(this.txtISPB2);
            this.grpEntidade.Controls.Add(this.lblISPB2);
            this.grpEntidade.Controls.Add(this.txtEntity2);
            this.grpEntidade.Controls.Add(this.lblEntity2);
            this.grpEntidade.Location = new Point(3, 30);
            this.grpEntidade.Name = "grpEntidade";
            this.grpEntidade.Size = new Size(563, 213);
            this.grpEntidade.TabIndex = 9;
            this.grpEntidade.TabStop = false;
            this.grpEntidade.Text = "Dados da Entidade";
            // 
            // rtbDados
            // 
            this.rtbDados.BorderStyle = BorderStyle.None;
            this.rtbDados.Location = new Point(17, 72);
            this.rtbDados.Name = "rtbDados";
            this.rtbDados.ReadOnly = true;
            this.rtbDados.Size = new Size(539, 123);
            this.rtbDados.TabIndex = 31;
            this.rtbDados.Text = "";
            // 
            // txtSISBACEN2
            // 
            this.txtSISBACEN2.BorderStyle = BorderStyle.None;
            this.txtSISBACEN2.Location = new Point(312, 46);
            this.txtSISBACEN2.Name = "txtSISBACEN2";
            this.txtSISBACEN2.ReadOnly = true;
            this.txtSISBACEN2.Size = new Size(52, 13);
            this.txtSISBACEN2.TabIndex = 30;
            // 
            // lblSISBACEN2
            // 
            this.lblSISBACEN2.AutoSize = true;
            this.lblSISBACEN2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSISBACEN2.Location = new Point(242, 46);
            this.lblSISBACEN2.Name = "lblSISBACEN2";
            this.lblSISBACEN2.Size = new Size(72, 13);
            this.lblSISBACEN2.TabIndex = 29;
            this.lblSISBACEN2.Text = "SISBACEN:";
            // 
            // txtISPB2
            // 
            this.txtISPB2.BorderStyle = BorderStyle.None;
            this.txtISPB2.Location = new Point(104, 46);
            this.txtISPB2.Name = "txtISPB2";
            this.txtISPB2.ReadOnly = true;
            this.txtISPB2.Size = new Size(97, 13);
            this.txtISPB2.TabIndex = 28;
            // 
            // lblISPB2
            // 
            this.lblISPB2.AutoSize = true;
            this.lblISPB2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblISPB2.Location = new Point(15, 46);
            this.lblISPB2.Name = "lblISPB2";
            this.lblISPB2.Size = new Size(39, 13);
            this.lblISPB2.TabIndex = 27;
            this.lblISPB2.Text = "ISPB:";
            // 
            // txtEntity2
            // 
            this.txtEntity2.BorderStyle = BorderStyle.None;
            this.txtEntity2.Location = new Point(104, 22);
            this.txtEntity2.Multiline = true;
            this.txtEntity2.Name = "txtEntity2";
            this.txtEntity2.ReadOnly = true;
            this.txtEntity2.Size = new Size(457, 13);
            this.txtEntity2.TabIndex = 26;
            // 
            // lblEntity2
            // 
            this.lblEntity2.AutoSize = true;
            this.lblEntity2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblEntity2.Location = new Point(15, 22);
            this.lblEntity2.Name = "lblEntity2";
            this.lblEntity2.Size = new Size(61, 13);
            this.lblEntity2.TabIndex = 25;
            this.lblEntity2.Text = "Entidade:";
            // 
            // btnNewKeyEntity
            // 
            this.btnNewKeyEntity.Image = ((Image)(resources.GetObject("btnNewKeyEntity.Image")));
            this.btnNewKeyEntity.Location = new Point(458, 157);
            this.btnNewKeyEntity.Name = "btnNewKeyEntity";
            this.btnNewKeyEntity.Size = new Size(108, 34);
            this.btnNewKeyEntity.TabIndex = 11;
            this.btnNewKeyEntity.Text = "Nova Chave";
            this.btnNewKeyEntity.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnNewKeyEntity.UseVisualStyleBackColor = true;
            this.btnNewKeyEntity.Click += new EventHandler(this.btnNewKeyEntity_Click);
            // 
            // lblTitleEntity
            // 
            this.lblTitleEntity.AutoSize = true;
            this.lblTitleEntity.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblTitleEntity.Location = new Point(2, 2);
            this.lblTitleEntity.Name = "lblTitleEntity";
            this.lblTitleEntity.Size = new Size(211, 20);
            this.lblTitleEntity.TabIndex = 10;
            this.lblTitleEntity.Text = "Informações da Entidade";
            // 
            // pnlDomain
            // 
            this.pnlDomain.Controls.Add(this.grpDomain);
            this.pnlDomain.Controls.Add(this.btnNewKeyDominio);
            this.pnlDomain.Controls.Add(this.lblTitleDomain);
            this.pnlDomain.Location = new Point(377, 99);
            this.pnlDomain.Name = "pnlDomain";
            this.pnlDomain.Size = new Size(573, 366);
            this.pnlDomain.TabIndex = 9;
            // 
            // grpDomain
            // 
            this.grpDomain.Controls.Add(this.txtDomain);
            this.grpDomain.Controls.Add(this.rtbDiag);
            this.grpDomain.Controls.Add(this.lblDomain);
            this.grpDomain.Location = new Point(3, 30);
            this.grpDomain.Name = "grpDomain";
            this.grpDomain.Size = new Size(563, 289);
            this.grpDomain.TabIndex = 7;
            this.grpDomain.TabStop = false;
            this.grpDomain.Text = "Dominios";
            // 
            // txtDomain
            // 
            this.txtDomain.BorderStyle = BorderStyle.None;
            this.txtDomain.Location = new Point(93, 25);
            this.txtDomain.Multiline = true;
            this.txtDomain.Name = "txtDomain";
            this.txtDomain.ReadOnly = true;
            this.txtDomain.Size = new Size(440, 13);
            this.txtDomain.TabIndex = 11;
            // 
            // rtbDiag
            // 
            this.rtbDiag.BorderStyle = BorderStyle.None;
            this.rtbDiag.Location = new Point(19, 55);
            this.rtbDiag.Name = "rtbDiag";
            this.rtbDiag.ReadOnly = true;
            this.rtbDiag.Size = new Size(526, 217);
            this.rtbDiag.TabIndex = 15;
            this.rtbDiag.Text = "";
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblDomain.Location = new Point(16, 25);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new Size(56, 13);
            this.lblDomain.TabIndex = 10;
            this.lblDomain.Text = "Dominio:";
            this.lblDomain.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnNewKeyDominio
            // 
            this.btnNewKeyDominio.Image = ((Image)(resources.GetObject("btnNewKeyDominio.Image")));
            this.btnNewKeyDominio.Location = new Point(458, 325);
            this.btnNewKeyDominio.Name = "btnNewKeyDominio";
            this.btnNewKeyDominio.Size = new Size(108, 34);
            this.btnNewKeyDominio.TabIndex = 8;
            this.btnNewKeyDominio.Text = "Nova Chave";
            this.btnNewKeyDominio.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnNewKeyDominio.UseVisualStyleBackColor = true;
            this.btnNewKeyDominio.Click += new EventHandler(this.btnNewKeyDominio_Click);
            // 
            // lblTitleDomain
            // 
            this.lblTitleDomain.AutoSize = true;
            this.lblTitleDomain.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblTitleDomain.Location = new Point(2, 2);
            this.lblTitleDomain.Name = "lblTitleDomain";
            this.lblTitleDomain.Size = new Size(204, 20);
            this.lblTitleDomain.TabIndex = 6;
            this.lblTitleDomain.Text = "Informações de Dominio";
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new ToolStripItem[] {
            this.tsmiNewKey,
            this.tsmiImportCertificate,
            this.tsmiImportKey,
            this.tsmiImportKeyCertificate,
            this.toolStripSeparator1,
            this.tsmiImportFileCertificates,
            this.tsmiDeleteDomain,
            this.tsmiPurgeCertificate});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.Size = new Size(234, 164);
            // 
            // tsmiNewKey
            // 
            this.tsmiNewKey.Name = "tsmiNewKey";
            this.tsmiNewKey.Size = new Size(233, 22);
            this.tsmiNewKey.Text = "Nova Chave";
            this.tsmiNewKey.Click += new EventHandler(this.tsmiNewKey_Click);
            // 
            // tsmiImportCertificate
            // 
            this.tsmiImportCertificate.Name = "tsmiImportCertificate";
            this.tsmiImportCertificate.Size = new Size(233, 22);
            this.tsmiImportCertificate.Text = "Importa Certificado";
            this.tsmiImportCertificate.Click += new EventHandler(this.tsmiImportCertificate_Click);
            // 
            // tsmiImportKey
            // 
            this.tsmiImportKey.Name = "tsmiImportKey";
            this.tsmiImportKey.Size = new Size(233, 22);
            this.tsmiImportKey.Text = "Importa Chave";
            this.tsmiImportKey.Click += new EventHandler(this.tsmiImportKey_Click);
            // 
            // tsmiImportKeyCertificate
            // 
            this.tsmiImportKeyCertificate.Name = "tsmiImportKeyCertificate";
            this.tsmiImportKeyCertificate.Size = new Size(233, 22);
            this.tsmiImportKeyCertificate.Text = "Importa Chave/Certificado";
            this.tsmiImportKeyCertificate.Click += new EventHandler(this.tsmiImportKeyCertificate_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(230, 6);
            // 
            // tsmiImportFileCertificates
            // 
            this.tsmiImportFileCertificates.Name = "tsmiImportFileCertificates";
            this.tsmiImportFileCertificates.Size = new Size(233, 22);
            this.tsmiImportFileCertificates.Text = "Importa Arquivo Certificados";
            this.tsmiImportFileCertificates.Click += new EventHandler(this.tsmiImportFileCertificates_Click);
            // 
            // tsmiDeleteDomain
            // 
            this.tsmiDeleteDomain.Name = "tsmiDeleteDomain";
            this.tsmiDeleteDomain.Size = new Size(233, 22);
            this.tsmiDeleteDomain.Text = "Apaga Domínio";
            this.tsmiDeleteDomain.Click += new EventHandler(this.tsmiDeleteDomain_Click);
            // 
            // tsmiPurgeCertificate
            // 
            this.tsmiPurgeCertificate.Name = "tsmiPurgeCertificate";
            this.tsmiPurgeCertificate.Size = new Size(233, 22);
            this.tsmiPurgeCertificate.Text = "Expurga Certificados Vencidos";
            this.tsmiPurgeCertificate.Click += new EventHandler(this.tsmiPurgeCertificates_Click);
            // 
            // ctxMenuKey
            // 
            this.ctxMenuKey.Items.AddRange(new ToolStripItem[] {
            this.tsmiGenerateCSR,
            this.tsmiExportKey,
            this.tsmiDeleteKey});
            this.ctxMenuKey.Name = "ctxMenuKey";
            this.ctxMenuKey.Size = new Size(173, 70);
            // 
            // tsmiGenerateCSR
            // 
            this.tsmiGenerateCSR.Name = "tsmiGenerateCSR";
            this.tsmiGenerateCSR.Size = new Size(172, 22);
            this.tsmiGenerateCSR.Text = "Gera CSR (PKCS10)";
            this.tsmiGenerateCSR.Click += new EventHandler(this.tsmiGenerateCSR_Click);
            // 
            // tsmiExportKey
            // 
            this.tsmiExportKey.Name = "tsmiExportKey";
            this.tsmiExportKey.Size = new Size(172, 22);
            this.tsmiExportKey.Text = "Exporta Chave";
            this.tsmiExportKey.Click += new EventHandler(this.tsmiExportKey_Click);
            // 
            // tsmiDeleteKey
            // 
            this.tsmiDeleteKey.Name = "tsmiDeleteKey";
            this.tsmiDeleteKey.Size = new Size(172, 22);
            this.tsmiDeleteKey.Text = "Deleta Chave";
            this.tsmiDeleteKey.Click += new EventHandler(this.tsmiDeleteKey_Click);
            // 
            // ctxMenuCertificate
            // 
            this.ctxMenuCertificate.Items.AddRange(new ToolStripItem[] {
            this.tsmiDeleteCertificate,
            this.tsmiActivateCertificate,
            this.tsmiExportKey2,
            this.tsmiExportKeyCertificate,
            this.tsmiMoveDomain,
            this.tsmiCopyDomain});
            this.ctxMenuCertificate.Name = "ctxMenuCertificate";
            this.ctxMenuCertificate.Size = new Size(214, 136);
            // 
            // tsmiDeleteCertificate
            // 
            this.tsmiDeleteCertificate.Name = "tsmiDeleteCertificate";
            this.tsmiDeleteCertificate.Size = new Size(213, 22);
            this.tsmiDeleteCertificate.Text = "Apaga certificado";
            this.tsmiDeleteCertificate.Click += new EventHandler(this.tsmiDeleteCertificate_Click);
            // 
            // tsmiActivateCertificate
            // 
            this.tsmiActivateCertificate.Name = "tsmiActivateCertificate";
            this.tsmiActivateCertificate.Size = new Size(213, 22);
            this.tsmiActivateCertificate.Text = "Ativa Certificado";
            this.tsmiActivateCertificate.Click += new EventHandler(this.tsmiActivateCertificate_Click);
            // 
            // tsmiExportKey2
            // 
            this.tsmiExportKey2.Name = "tsmiExportKey2";
            this.tsmiExportKey2.Size = new Size(213, 22);
            this.tsmiExportKey2.Text = "Exporta Chave";
            this.tsmiExportKey2.Click += new EventHandler(this.tsmiExportKey_Click);
            // 
            // tsmiExportKeyCertificate
            // 
            this.tsmiExportKeyCertificate.Name = "tsmiExportKeyCertificate";
            this.tsmiExportKeyCertificate.Size = new Size(213, 22);
            this.tsmiExportKeyCertificate.Text = "Exporta Chave/Certificado";
            this.tsmiExportKeyCertificate.Click += new EventHandler(this.tsmiExportKeyCertificate_Click);
            // 
            // tsmiMoveDomain
            // 
            this.tsmiMoveDomain.Name = "tsmiMoveDomain";
            this.tsmiMoveDomain.Size = new Size(213, 22);
            this.tsmiMoveDomain.Text = "Move entre Domínios";
            this.tsmiMoveDomain.Click += new EventHandler(this.tsmiMoveDomain_Click);
            // 
            // tsmiCopyDomain
            // 
            this.tsmiCopyDomain.Name = "tsmiCopyDomain";
            this.tsmiCopyDomain.Size = new Size(213, 22);
            this.tsmiCopyDomain.Text = "Copia entre Domínios";
            this.tsmiCopyDomain.Click += new EventHandler(this.tsmiCopyDomain_Click);
            // 
            // Certificate
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(851, 379);
            this.Controls.Add(this.pnlCertificate);
            this.Controls.Add(this.toolStripContainer1);
            this.Controls.Add(this.pnlDomain);
            this.Controls.Add(this.pnlEntity);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Certificate";
            this.Text = "Certificate";
            this.Load += new EventHandler(this.Certificate_Load);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.pnlCertificate.ResumeLayout(false);
            this.pnlCertificate.PerformLayout();
            this.grpDetalhes.ResumeLayout(false);
            this.grpDetalhes.PerformLayout();
            this.grpBanco.ResumeLayout(false);
            this.grpBanco.PerformLayout();
            this.pnlEntity.ResumeLayout(false);
            this.pnlEntity.PerformLayout();
            this.grpEntidade.ResumeLayout(false);
            this.grpEntidade.PerformLayout();
            this.pnlDomain.ResumeLayout(false);
            this.pnlDomain.PerformLayout();
            this.grpDomain.ResumeLayout(false);
            this.grpDomain.PerformLayout();
            this.ctxMenu.ResumeLayout(false);
            this.ctxMenuKey.ResumeLayout(false);
            this.ctxMenuCertificate.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
