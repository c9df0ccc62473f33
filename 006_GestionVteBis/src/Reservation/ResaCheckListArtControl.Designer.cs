namespace GestionVteBis.Reservation
{
    partial class ResaCheckListArtControl
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être Dispose ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.vPanelInfos = new VegaControl.VPanel();
            this.vLabelCats = new VegaControl.VLabel();
            this.vLabelModele = new VegaControl.VLabel();
            this.vLabelMarque = new VegaControl.VLabel();
            this.vLabelRFS = new VegaControl.VLabel();
            this.vPanelScanProduct = new VegaControl.VPanel();
            this.vLabel5 = new VegaControl.VLabel();
            this.vPictureBoxScanOK = new VegaControl.VPictureBox();
            this.vTextBoxScanProduit = new VegaControl.VTextBox();
            this.vPanelNoStock = new VegaControl.VPanel();
            this.vButtonAnnulResa = new VegaControl.VButton();
            this.vButtonAttendreStock = new VegaControl.VButton();
            this.vLabel1 = new VegaControl.VLabel();
            this.vPanelQualite = new VegaControl.VPanel();
            this.vLabel2 = new VegaControl.VLabel();
            this.vPictureBoxQualite = new VegaControl.VPictureBox();
            this.vButtonQualiteNon = new VegaControl.VButton();
            this.vButtonQualiteOui = new VegaControl.VButton();
            this.vPanelStockSearch = new VegaControl.VPanel();
            this.vButtonAnnulResa2 = new VegaControl.VButton();
            this.vButtonAttendreStock2 = new VegaControl.VButton();
            this.vLabel3 = new VegaControl.VLabel();
            this.vPanelComplet = new VegaControl.VPanel();
            this.vPictureBoxComplet = new VegaControl.VPictureBox();
            this.vButtonCompletNon = new VegaControl.VButton();
            this.vButtonCompletOui = new VegaControl.VButton();
            this.vLabel4 = new VegaControl.VLabel();
            this.vPanelControls = new VegaControl.VPanel();
            this.vButtonAnnul = new VegaControl.VButton();
            this.vPanelInfos.SuspendLayout();
            this.vPanelScanProduct.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBoxScanOK)).BeginInit();
            this.vPanelNoStock.SuspendLayout();
            this.vPanelQualite.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBoxQualite)).BeginInit();
            this.vPanelStockSearch.SuspendLayout();
            this.vPanelComplet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBoxComplet)).BeginInit();
            this.vPanelControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // vPanelInfos
            // 
            this.vPanelInfos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.vPanelInfos.Controls.Add(this.vLabelCats);
            this.vPanelInfos.Controls.Add(this.vLabelModele);
            this.vPanelInfos.Controls.Add(this.vLabelMarque);
            this.vPanelInfos.Controls.Add(this.vLabelRFS);
            this.vPanelInfos.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelInfos.Location = new System.Drawing.Point(0, 0);
            this.vPanelInfos.Name = "vPanelInfos";
            this.vPanelInfos.Size = new System.Drawing.Size(451, 59);
            this.vPanelInfos.TabIndex = 0;
            // 
            // vLabelCats
            // 
            this.vLabelCats.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabelCats.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabelCats.Location = new System.Drawing.Point(3, 38);
            this.vLabelCats.Name = "vLabelCats";
            this.vLabelCats.Size = new System.Drawing.Size(446, 15);
            this.vLabelCats.TabIndex = 3;
            this.vLabelCats.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabelModele
            // 
            this.vLabelModele.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabelModele.Location = new System.Drawing.Point(3, 17);
            this.vLabelModele.Name = "vLabelModele";
            this.vLabelModele.Size = new System.Drawing.Size(446, 20);
            this.vLabelModele.TabIndex = 2;
            this.vLabelModele.Text = "CHARGEMENT DU PRODUIT EN COURS ...";
            this.vLabelModele.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabelMarque
            // 
            this.vLabelMarque.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabelMarque.Location = new System.Drawing.Point(235, 0);
            this.vLabelMarque.Name = "vLabelMarque";
            this.vLabelMarque.Size = new System.Drawing.Size(214, 15);
            this.vLabelMarque.TabIndex = 1;
            this.vLabelMarque.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // vLabelRFS
            // 
            this.vLabelRFS.Location = new System.Drawing.Point(3, 0);
            this.vLabelRFS.Name = "vLabelRFS";
            this.vLabelRFS.Size = new System.Drawing.Size(233, 15);
            this.vLabelRFS.TabIndex = 0;
            this.vLabelRFS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vPanelScanProduct
            // 
            this.vPanelScanProduct.Controls.Add(this.vLabel5);
            this.vPanelScanProduct.Controls.Add(this.vPictureBoxScanOK);
            this.vPanelScanProduct.Controls.Add(this.vTextBoxScanProduit);
            this.vPanelScanProduct.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelScanProduct.Location = new System.Drawing.Point(0, 59);
            this.vPanelScanProduct.Name = "vPanelScanProduct";
            this.vPanelScanProduct.Size = new System.Drawing.Size(451, 50);
            this.vPanelScanProduct.TabIndex = 1;
            // 
            // vLabel5
            // 
            this.vLabel5.AutoSize = true;
            this.vLabel5.Location = new System.Drawing.Point(10, 4);
            this.vLabel5.Name = "vLabel5";
            this.vLabel5.Size = new System.Drawing.Size(152, 13);
            this.vLabel5.TabIndex = 5;
            this.vLabel5.Text = "Scanner le produit ci-dessous :";
            // 
            // vPictureBoxScanOK
            // 
            this.vPictureBoxScanOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vPictureBoxScanOK.ImageFromIconPack = "Ok";
            this.vPictureBoxScanOK.Location = new System.Drawing.Point(419, 20);
            this.vPictureBoxScanOK.Name = "vPictureBoxScanOK";
            this.vPictureBoxScanOK.Size = new System.Drawing.Size(26, 23);
            this.vPictureBoxScanOK.TabIndex = 4;
            this.vPictureBoxScanOK.TabStop = false;
            // 
            // vTextBoxScanProduit
            // 
            this.vTextBoxScanProduit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBoxScanProduit.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.vTextBoxScanProduit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vTextBoxScanProduit.ForceColor = true;
            this.vTextBoxScanProduit.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.vTextBoxScanProduit.Location = new System.Drawing.Point(10, 20);
            this.vTextBoxScanProduit.Name = "vTextBoxScanProduit";
            this.vTextBoxScanProduit.Size = new System.Drawing.Size(403, 21);
            this.vTextBoxScanProduit.SupportTransparency = false;
            this.vTextBoxScanProduit.TabIndex = 1;
            this.vTextBoxScanProduit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.vTextBoxScanProduit.TextInterieur = "SCANNER LE PRODUIT ICI";
            this.vTextBoxScanProduit.Validated += new System.EventHandler(this.vTextBoxScanProduit_Validated);
            // 
            // vPanelNoStock
            // 
            this.vPanelNoStock.Controls.Add(this.vButtonAnnulResa);
            this.vPanelNoStock.Controls.Add(this.vButtonAttendreStock);
            this.vPanelNoStock.Controls.Add(this.vLabel1);
            this.vPanelNoStock.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelNoStock.Location = new System.Drawing.Point(0, 109);
            this.vPanelNoStock.Name = "vPanelNoStock";
            this.vPanelNoStock.Size = new System.Drawing.Size(451, 102);
            this.vPanelNoStock.TabIndex = 2;
            // 
            // vButtonAnnulResa
            // 
            this.vButtonAnnulResa.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonAnnulResa.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonAnnulResa.ImageFromIconPack = null;
            this.vButtonAnnulResa.Location = new System.Drawing.Point(232, 57);
            this.vButtonAnnulResa.MultiLineLabel = true;
            this.vButtonAnnulResa.Name = "vButtonAnnulResa";
            this.vButtonAnnulResa.Size = new System.Drawing.Size(219, 45);
            this.vButtonAnnulResa.TabIndex = 2;
            this.vButtonAnnulResa.Text = "Confirmer l\'annulation de réservation de cet article";
            this.vButtonAnnulResa.UseVisualStyleBackColor = true;
            this.vButtonAnnulResa.Click += new System.EventHandler(this.vButtonAnnulResa_Click);
            // 
            // vButtonAttendreStock
            // 
            this.vButtonAttendreStock.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonAttendreStock.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonAttendreStock.ImageFromIconPack = null;
            this.vButtonAttendreStock.Location = new System.Drawing.Point(0, 57);
            this.vButtonAttendreStock.MultiLineLabel = true;
            this.vButtonAttendreStock.Name = "vButtonAttendreStock";
            this.vButtonAttendreStock.Size = new System.Drawing.Size(226, 45);
            this.vButtonAttendreStock.TabIndex = 1;
            this.vButtonAttendreStock.Text = "Attendre du stock";
            this.vButtonAttendreStock.UseVisualStyleBackColor = true;
            this.vButtonAttendreStock.Click += new System.EventHandler(this.vButtonAttendreStock_Click);
            // 
            // vLabel1
            // 
            this.vLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabel1.ForeColor = System.Drawing.Color.Firebrick;
            this.vLabel1.Location = new System.Drawing.Point(-3, 0);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(454, 54);
            this.vLabel1.TabIndex = 0;
            this.vLabel1.Text = "Le système a détecté qu\'il n\'y a plus aucune pièce en stock dans ce magasin pour " +
    "réaliser cette réservation.  Que souhaitez-vous faire ?";
            this.vLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // vPanelQualite
            // 
            this.vPanelQualite.Controls.Add(this.vLabel2);
            this.vPanelQualite.Controls.Add(this.vPictureBoxQualite);
            this.vPanelQualite.Controls.Add(this.vButtonQualiteNon);
            this.vPanelQualite.Controls.Add(this.vButtonQualiteOui);
            this.vPanelQualite.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelQualite.Location = new System.Drawing.Point(0, 318);
            this.vPanelQualite.Name = "vPanelQualite";
            this.vPanelQualite.Size = new System.Drawing.Size(451, 40);
            this.vPanelQualite.TabIndex = 3;
            // 
            // vLabel2
            // 
            this.vLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabel2.Location = new System.Drawing.Point(8, 9);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(242, 23);
            this.vLabel2.TabIndex = 0;
            this.vLabel2.Text = "L\'article est-il conforme à la vente ? ";
            this.vLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // vPictureBoxQualite
            // 
            this.vPictureBoxQualite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vPictureBoxQualite.ImageFromIconPack = "Ok";
            this.vPictureBoxQualite.Location = new System.Drawing.Point(421, 9);
            this.vPictureBoxQualite.Name = "vPictureBoxQualite";
            this.vPictureBoxQualite.Size = new System.Drawing.Size(26, 23);
            this.vPictureBoxQualite.TabIndex = 3;
            this.vPictureBoxQualite.TabStop = false;
            // 
            // vButtonQualiteNon
            // 
            this.vButtonQualiteNon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonQualiteNon.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonQualiteNon.ImageFromIconPack = null;
            this.vButtonQualiteNon.Location = new System.Drawing.Point(338, 4);
            this.vButtonQualiteNon.MultiLineLabel = true;
            this.vButtonQualiteNon.Name = "vButtonQualiteNon";
            this.vButtonQualiteNon.Size = new System.Drawing.Size(75, 32);
            this.vButtonQualiteNon.TabIndex = 2;
            this.vButtonQualiteNon.Text = "Non";
            this.vButtonQualiteNon.UseVisualStyleBackColor = true;
            this.vButtonQualiteNon.Click += new System.EventHandler(this.vButtonQualiteNon_Click);
            // 
            // vButtonQualiteOui
            // 
            this.vButtonQualiteOui.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonQualiteOui.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonQualiteOui.ImageFromIconPack = null;
            this.vButtonQualiteOui.Location = new System.Drawing.Point(257, 4);
            this.vButtonQualiteOui.MultiLineLabel = true;
            this.vButtonQualiteOui.Name = "vButtonQualiteOui";
            this.vButtonQualiteOui.Size = new System.Drawing.Size(75, 32);
            this.vButtonQualiteOui.TabIndex = 1;
            this.vButtonQualiteOui.Text = "Oui";
            this.vButtonQualiteOui.UseVisualStyleBackColor = true;
            this.vButtonQualiteOui.Click += new System.EventHandler(this.vButtonQualiteOui_Click);
            // 
            // vPanelStockSearch
            // 
            this.vPanelStockSearch.Controls.Add(this.vButtonAnnulResa2);
            this.vPanelStockSearch.Controls.Add(this.vButtonAttendreStock2);
            this.vPanelStockSearch.Controls.Add(this.vLabel3);
            this.vPanelStockSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelStockSearch.Location = new System.Drawing.Point(0, 211);
            this.vPanelStockSearch.Name = "vPanelStockSearch";
            this.vPanelStockSearch.Size = new System.Drawing.Size(451, 67);
            this.vPanelStockSearch.TabIndex = 3;
            // 
            // vButtonAnnulResa2
            // 
            this.vButtonAnnulResa2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonAnnulResa2.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonAnnulResa2.ImageFromIconPack = null;
            this.vButtonAnnulResa2.Location = new System.Drawing.Point(232, 22);
            this.vButtonAnnulResa2.MultiLineLabel = true;
            this.vButtonAnnulResa2.Name = "vButtonAnnulResa2";
            this.vButtonAnnulResa2.Size = new System.Drawing.Size(219, 45);
            this.vButtonAnnulResa2.TabIndex = 2;
            this.vButtonAnnulResa2.Text = "Annuler la réservation de cet article pour cause de rupture de stock";
            this.vButtonAnnulResa2.UseVisualStyleBackColor = true;
            this.vButtonAnnulResa2.Click += new System.EventHandler(this.vButtonAnnulResa2_Click);
            // 
            // vButtonAttendreStock2
            // 
            this.vButtonAttendreStock2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonAttendreStock2.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonAttendreStock2.ImageFromIconPack = null;
            this.vButtonAttendreStock2.Location = new System.Drawing.Point(0, 22);
            this.vButtonAttendreStock2.MultiLineLabel = true;
            this.vButtonAttendreStock2.Name = "vButtonAttendreStock2";
            this.vButtonAttendreStock2.Size = new System.Drawing.Size(226, 45);
            this.vButtonAttendreStock2.TabIndex = 1;
            this.vButtonAttendreStock2.Text = "Attendre du stock";
            this.vButtonAttendreStock2.UseVisualStyleBackColor = true;
            this.vButtonAttendreStock2.Click += new System.EventHandler(this.vButtonAttendreStock2_Click);
            // 
            // vLabel3
            // 
            this.vLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabel3.ForeColor = System.Drawing.Color.Firebrick;
            this.vLabel3.Location = new System.Drawing.Point(-3, 0);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(454, 19);
            this.vLabel3.TabIndex = 0;
            this.vLabel3.Text = "Vous ne trouvez pas la pièce en stock ?";
            this.vLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // vPanelComplet
            // 
            this.vPanelComplet.Controls.Add(this.vPictureBoxComplet);
            this.vPanelComplet.Controls.Add(this.vButtonCompletNon);
            this.vPanelComplet.Controls.Add(this.vButtonCompletOui);
            this.vPanelComplet.Controls.Add(this.vLabel4);
            this.vPanelComplet.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelComplet.Location = new System.Drawing.Point(0, 278);
            this.vPanelComplet.Name = "vPanelComplet";
            this.vPanelComplet.Size = new System.Drawing.Size(451, 40);
            this.vPanelComplet.TabIndex = 4;
            // 
            // vPictureBoxComplet
            // 
            this.vPictureBoxComplet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vPictureBoxComplet.ImageFromIconPack = "Ok";
            this.vPictureBoxComplet.Location = new System.Drawing.Point(421, 9);
            this.vPictureBoxComplet.Name = "vPictureBoxComplet";
            this.vPictureBoxComplet.Size = new System.Drawing.Size(26, 23);
            this.vPictureBoxComplet.TabIndex = 3;
            this.vPictureBoxComplet.TabStop = false;
            // 
            // vButtonCompletNon
            // 
            this.vButtonCompletNon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonCompletNon.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonCompletNon.ImageFromIconPack = null;
            this.vButtonCompletNon.Location = new System.Drawing.Point(338, 4);
            this.vButtonCompletNon.MultiLineLabel = true;
            this.vButtonCompletNon.Name = "vButtonCompletNon";
            this.vButtonCompletNon.Size = new System.Drawing.Size(75, 32);
            this.vButtonCompletNon.TabIndex = 2;
            this.vButtonCompletNon.Text = "Non";
            this.vButtonCompletNon.UseVisualStyleBackColor = true;
            this.vButtonCompletNon.Click += new System.EventHandler(this.vButtonCompletNon_Click);
            // 
            // vButtonCompletOui
            // 
            this.vButtonCompletOui.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonCompletOui.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonCompletOui.ImageFromIconPack = null;
            this.vButtonCompletOui.Location = new System.Drawing.Point(257, 4);
            this.vButtonCompletOui.MultiLineLabel = true;
            this.vButtonCompletOui.Name = "vButtonCompletOui";
            this.vButtonCompletOui.Size = new System.Drawing.Size(75, 32);
            this.vButtonCompletOui.TabIndex = 1;
            this.vButtonCompletOui.Text = "Oui";
            this.vButtonCompletOui.UseVisualStyleBackColor = true;
            this.vButtonCompletOui.Click += new System.EventHandler(this.vButtonCompletOui_Click);
            // 
            // vLabel4
            // 
            this.vLabel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabel4.Location = new System.Drawing.Point(8, 9);
            this.vLabel4.Name = "vLabel4";
            this.vLabel4.Size = new System.Drawing.Size(242, 23);
            this.vLabel4.TabIndex = 0;
            this.vLabel4.Text = "L\'article est-il complet ?";
            this.vLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // vPanelControls
            // 
            this.vPanelControls.Controls.Add(this.vButtonAnnul);
            this.vPanelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanelControls.Location = new System.Drawing.Point(0, 358);
            this.vPanelControls.Name = "vPanelControls";
            this.vPanelControls.Size = new System.Drawing.Size(451, 51);
            this.vPanelControls.TabIndex = 5;
            // 
            // vButtonAnnul
            // 
            this.vButtonAnnul.IconSize = VegaControl.VButton.EIconSize.Moyen_32;
            this.vButtonAnnul.ImageFromIconPack = null;
            this.vButtonAnnul.Location = new System.Drawing.Point(0, 6);
            this.vButtonAnnul.MultiLineLabel = true;
            this.vButtonAnnul.Name = "vButtonAnnul";
            this.vButtonAnnul.Size = new System.Drawing.Size(159, 42);
            this.vButtonAnnul.TabIndex = 0;
            this.vButtonAnnul.Text = "Traiter plus tard";
            this.vButtonAnnul.UseVisualStyleBackColor = true;
            this.vButtonAnnul.Click += new System.EventHandler(this.vButtonAnnul_Click);
            // 
            // ResaCheckListArtControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vPanelControls);
            this.Controls.Add(this.vPanelQualite);
            this.Controls.Add(this.vPanelComplet);
            this.Controls.Add(this.vPanelStockSearch);
            this.Controls.Add(this.vPanelNoStock);
            this.Controls.Add(this.vPanelScanProduct);
            this.Controls.Add(this.vPanelInfos);
            this.Name = "ResaCheckListArtControl";
            this.Size = new System.Drawing.Size(451, 425);
            this.vPanelInfos.ResumeLayout(false);
            this.vPanelScanProduct.ResumeLayout(false);
            this.vPanelScanProduct.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBoxScanOK)).EndInit();
            this.vPanelNoStock.ResumeLayout(false);
            this.vPanelQualite.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBoxQualite)).EndInit();
            this.vPanelStockSearch.ResumeLayout(false);
            this.vPanelComplet.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBoxComplet)).EndInit();
            this.vPanelControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private VegaControl.VPanel vPanelInfos;
        private VegaControl.VLabel vLabelCats;
        private VegaControl.VLabel vLabelModele;
        private VegaControl.VLabel vLabelMarque;
        private VegaControl.VLabel vLabelRFS;
        private VegaControl.VPanel vPanelScanProduct;
        private VegaControl.VTextBox vTextBoxScanProduit;
        private VegaControl.VPanel vPanelNoStock;
        private VegaControl.VButton vButtonAnnulResa;
        private VegaControl.VButton vButtonAttendreStock;
        private VegaControl.VLabel vLabel1;
        private VegaControl.VPanel vPanelQualite;
        private VegaControl.VLabel vLabel2;
        private VegaControl.VPanel vPanelStockSearch;
        private VegaControl.VButton vButtonAnnulResa2;
        private VegaControl.VButton vButtonAttendreStock2;
        private VegaControl.VLabel vLabel3;
        private VegaControl.VPictureBox vPictureBoxQualite;
        private VegaControl.VButton vButtonQualiteNon;
        private VegaControl.VButton vButtonQualiteOui;
        private VegaControl.VPanel vPanelComplet;
        private VegaControl.VPictureBox vPictureBoxComplet;
        private VegaControl.VButton vButtonCompletNon;
        private VegaControl.VButton vButtonCompletOui;
        private VegaControl.VLabel vLabel4;
        private VegaControl.VPanel vPanelControls;
        private VegaControl.VButton vButtonAnnul;
        private VegaControl.VPictureBox vPictureBoxScanOK;
        private VegaControl.VLabel vLabel5;
    }
}
