/*
 * Imports an X.509 certificate into an HSM namespace and domain chosen in a dialog, and for a move
 * deletes the source object afterwards. On load, the bytes in CertificateV are parsed into an
 * SPBObject whose entity, ISPB and serial are shown. OK imports that object through HSMDinamo,
 * reloads the object list, locates the new object with FindObject and raises OnCreateCertificate;
 * for a move it then deletes the old object and raises OnDeleteCertificate. Domain names pass
 * between the combo box and the HSM through FillDomains and GetDomain, which map
 * Certificate.CDOMAIN to the empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SPBSecConsole
{
    /// <summary>
    /// Dialog that imports CertificateV into a domain picked by the user. It serves the plain
    /// import (IsImport), the move (IsMove) and the copy (IsCopy) between domains; for the last two
    /// Domain is the certificate's current domain and the target must differ from it.
    /// </summary>
    public class ImportCertificate : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblEntity;
        private System.Windows.Forms.Label txtEntity;
        private System.Windows.Forms.Label lblISPB;
        private System.Windows.Forms.Label txtISPB;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.Label txtSerial;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.ComboBox cmbDomain;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Parsed from CertificateV on load, or null when parsing failed, in which case btnOk is
        /// disabled.
        /// </summary>
        private SPBObject certificate;

        /// <summary>
        /// May be null; FillDomains then lists only the preselected domain and Certificate.CDOMAIN.
        /// </summary>
        public ICollection<String> Domains { get; set; }
        /// <summary>
        /// Domain preselected; null or empty means no domain (Certificate.CDOMAIN).
        /// </summary>
        public String Domain { get; set; }
        /// <summary>
        /// User name whose namespace receives the certificate.
        /// </summary>
        public String Namespace { get; set; }
        /// <summary>
        /// Must be set before the form loads, because ImportCertificate_Load parses it once.
        /// </summary>
        public byte[] CertificateV { get; set; }
        public bool IsImport { get; set; }
        public bool IsMove { get; set; }
        public bool IsCopy { get; set; }

        /// <summary>
        /// Raised with the object found after the import and, for a move, with the deleted source
        /// object.
        /// </summary>
        public event CreateCertificateHandle OnCreateCertificate;
        public event DeleteCertificateHandle OnDeleteCertificate;

        public ImportCertificate()
        {
            InitializeComponent();
        }

        private void ImportCertificate_Load(object sender, EventArgs e)
        {
            // Only the move and copy cases change the title; otherwise the title set in
            // InitializeComponent stays.
            if (IsMove)
                this.Text = "Move o certificado entre domínios";
            else if (IsCopy)
                this.Text = "Copia o certificado entre domínios";

            FillDomains(cmbDomain, Domains, Domain);

            try
            {
                certificate = new SPBObject();
                certificate.LoadX509Certificate(CertificateV);
                txtEntity.Text = certificate.Entity;
                txtISPB.Text = certificate.ISPB;
                txtSerial.Text = certificate.SN;
            }
            catch (Exception ex)
            {
                // A file that holds no certificate leaves nothing to import.
                certificate = null;
                txtEntity.Text = "Arquivo não contém um certificado válido: " + ex.Message;
                btnOk.Enabled = false;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            String domain = GetDomain(cmbDomain);

            // Both sides use "" for no domain. For example, with Domain null and
            // Certificate.CDOMAIN left selected, "" == "" and the warning stops the move.
            if ((IsMove || IsCopy) && domain == (Domain ?? ""))
            {
                MessageBox.Show("O domínio de destino deve ser diferente do domínio de origem.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // An empty domain is passed to the HSM as null.
                HSMDinamo.Instance.SPBImportCertificate(Namespace, domain == "" ? null : domain, certificate, certificate.IsCIPCertificate);

                // Reloads the objects, so the node gets the names the HSM gave the new certificate.
                HSMDinamo.Instance.ResetObjects();
                // Looks in the given namespace and chosen domain; with domain "", this matches
                // objects whose Domain is null or empty.
                SPBObject created = FindObject(Namespace, domain, certificate);

                // If no matching object is found after the reload, no event is raised, but the
                // dialog still closes.
                if (OnCreateCertificate != null && created != null)
                    OnCreateCertificate(created);

                if (IsMove)
                {
                    // The source is looked up in the original domain, after the reload, so it is
                    // an object as currently stored.
                    SPBObject source = FindObject(Namespace, Domain ?? "", certificate);
                    if (source != null)
                    {
                        // The key stays: the copy in the target domain maps it too.
                        HSMDinamo.Instance.DeleteObject(source, false);
                        // Raised only after DeleteObject returns, since an exception jumps to the
                        // catch blocks first.
                        if (OnDeleteCertificate != null)
                            OnDeleteCertificate(source);
                    }
                }
            }
            catch (SPBSecConsoleException ex)
            {
                // Returning here keeps the dialog open so the user can try another domain.
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (SPBSecNetworkException ex)
            {
                // After a network error, the main form is told and the dialog then closes below.
                MessageBox.Show(String.Format("{0} - {1}:{2}", ex.ErrorCode, ex.Function, ex.Message), "Erro de rede", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmMain main = FrmMain.GetMainForm();
                if (main != null)
                    main.OnNetworkError();
            }

            // Reached after a success or a network error.
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lists Domains (always with the domain given and Certificate.CDOMAIN) and selects domain,
        /// CDOMAIN when empty. A domain not listed can be typed.
        /// </summary>
        internal static void FillDomains(ComboBox combo, ICollection<String> domains, String domain)
        {
            // For example, with domains {"A"} and domain null, the items are A and CDOMAIN and the
            // text is CDOMAIN; with domain "B", the items are A, B and CDOMAIN.
            domain = String.IsNullOrEmpty(domain) ? Certificate.CDOMAIN : domain;
            combo.Items.Clear();
            if (domains != null)
                foreach (var item in domains)
                    combo.Items.Add(item);
            foreach (var item in new String[] { domain, Certificate.CDOMAIN })
                if (!combo.Items.Contains(item))
                    combo.Items.Add(item);

            // Setting Text rather than picking an item also shows a domain that came only from the
            // caller.
            combo.Text = domain;
        }

        /// <summary>
        /// The chosen domain, "" for Certificate.CDOMAIN or an empty field.
        /// </summary>
        internal static String GetDomain(ComboBox combo)
        {
            // Trimming means a field holding only spaces also counts as no domain.
            String domain = combo.Text.Trim();
            return domain == Certificate.CDOMAIN ? "" : domain;
        }

        /// <summary>
        /// Finds in the reloaded collection the certificate item as stored in the namespace and
        /// domain given, preferring a new (inactive) one.
        /// </summary>
        internal static SPBObject FindObject(String ns, String domain, SPBObject item)
        {
            // Objects with no Namespace are treated as belonging to the logged-in user; with
            // nobody logged in, such objects match no non-empty ns.
            String user = FrmMain.currentUser != null ? FrmMain.currentUser.UserName : null;

            // An empty or null ns matches any namespace. Matches are sorted by ascending IsActive
            // and then by newest CreationDate, and the first one is taken, or null when nothing
            // matches.
            return HSMDinamo.Instance.CollectionSPB
                .Where(x => x.SN == item.SN && x.CAId == item.CAId && (x.Domain ?? "") == (domain ?? "")
                    && (String.IsNullOrEmpty(ns) || (x.Namespace ?? user) == ns))
                .OrderBy(x => x.IsActive)
                .ThenByDescending(x => x.CreationDate)
                .FirstOrDefault();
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
        /// The combo box keeps its default editable style, which allows typing a domain. Enter
        /// triggers btnOk and Esc triggers btnCancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblEntity = new System.Windows.Forms.Label();
            this.txtEntity = new System.Windows.Forms.Label();
            this.lblISPB = new System.Windows.Forms.Label();
            this.txtISPB = new System.Windows.Forms.Label();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.Label();
            this.lblDomain = new System.Windows.Forms.Label();
            this.cmbDomain = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEntity
            // 
            this.lblEntity.AutoSize = true;
            this.lblEntity.Location = new System.Drawing.Point(12, 15);
            this.lblEntity.Name = "lblEntity";
            this.lblEntity.Text = "Entidade:";
            // 
            // txtEntity
            // 
            this.txtEntity.AutoSize = true;
            this.txtEntity.Location = new System.Drawing.Point(90, 15);
            this.txtEntity.Name = "txtEntity";
            // 
            // lblISPB
            // 
            this.lblISPB.AutoSize = true;
            this.lblISPB.Location = new System.Drawing.Point(12, 38);
            this.lblISPB.Name = "lblISPB";
            this.lblISPB.Text = "ISPB:";
            // 
            // txtISPB
            // 
            this.txtISPB.AutoSize = true;
            this.txtISPB.Location = new System.Drawing.Point(90, 38);
            this.txtISPB.Name = "txtISPB";
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(12, 61);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Text = "Nº de Série:";
            // 
            // txtSerial
            // 
            this.txtSerial.AutoSize = true;
            this.txtSerial.Location = new System.Drawing.Point(90, 61);
            this.txtSerial.Name = "txtSerial";
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(12, 88);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Text = "Domínio:";
            // 
            // cmbDomain
            // 
            this.cmbDomain.Location = new System.Drawing.Point(90, 85);
            this.cmbDomain.Name = "cmbDomain";
            this.cmbDomain.Size = new System.Drawing.Size(300, 21);
            this.cmbDomain.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(210, 120);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 24);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(303, 120);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancela";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ImportCertificate
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(404, 156);
            this.Controls.Add(this.lblEntity);
            this.Controls.Add(this.txtEntity);
            this.Controls.Add(this.lblISPB);
            this.Controls.Add(this.txtISPB);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.cmbDomain);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportCertificate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Importa o certificado";
            this.Load += new System.EventHandler(this.ImportCertificate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
