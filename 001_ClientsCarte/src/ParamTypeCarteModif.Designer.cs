namespace Clients.Carte
{
    public partial class ParamTypeCarteModif : TemplateRecord.RecordMetier
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParamTypeCarteModif));
            this.vLibelle = new LienSGBDM.UIs.SchemaTextBox();
            this.vLabel1 = new VegaControl.VLabel();
            this.vLabel2 = new VegaControl.VLabel();
            this.vTabTypeCarte = new VegaControl.VTabControl();
            this.vCommun = new VegaControl.VTabPage();
            this.vChecksansRB = new VegaControl.VCheckBox();
            this.customReportDefParam1 = new AvControl.CustomReportDefParam();
            this.vLabel9 = new VegaControl.VLabel();
            this.vCheckCadeuxSup = new VegaControl.VCheckBox();
            this.vCheckAutoChange = new VegaControl.VCheckBox();
            this.vCheckSansRemise = new VegaControl.VCheckBox();
            this.vLabel8 = new VegaControl.VLabel();
            this.vMessageFin = new VegaControl.VTextBox();
            this.vLabel4 = new VegaControl.VLabel();
            this.vNumericNbj = new VegaControl.VNumericUpDown();
            this.vScriptDate = new VegaControl.VTextBox();
            this.vFix = new VegaControl.VLabel();
            this.vNbj = new VegaControl.VLabel();
            this.avValidite = new VegaControl.AvComboBoxEnum();
            this.vLabel3 = new VegaControl.VLabel();
            this.vCheckAutoEdite = new VegaControl.VCheckBox();
            this.vEncodage = new VegaControl.VTextBox();
            this.vCheckCodage = new VegaControl.VCheckBox();
            this.vmMagasin = new VegaControl.VTabPage();
            this.avMultiMagasin = new AvControl.AvMultiMag();
            this.vFiltre = new VegaControl.VTabPage();
            this.vLabel16 = new VegaControl.VLabel();
            this.filtreBouton1 = new ExtractionWindow.FiltreBouton();
            this.extractComponent1 = new ExtractionWindow.FrontEndFilterComponent(this.components);
            this.vCheckArtErr = new VegaControl.VCheckBox();
            this.vCheckSansSolde = new VegaControl.VCheckBox();
            this.vCheckFiltre = new VegaControl.VCheckBox();
            this.vRemise = new VegaControl.VTabPage();
            this.vCheckForcedef = new VegaControl.VCheckBox();
            this.vNumericRemise = new VegaControl.VNumericUpDown();
            this.vLabel5 = new VegaControl.VLabel();
            this.vFidelite = new VegaControl.VTabPage();
            this.vFideliteCalcul = new VegaControl.VTabControl();
            this.vTabFildeliteCAvantage = new VegaControl.VTabPage();
            this.vLabel18 = new VegaControl.VLabel();
            this.vCheckdebitapresf = new VegaControl.VCheckBox();
            this.vCheckResetFidelite = new VegaControl.VCheckBox();
            this.vCheckCompteur = new VegaControl.VCheckBox();
            this.vLabel7 = new VegaControl.VLabel();
            this.vFideliteRepate = new VegaControl.VCheckBox();
            this.vSeparator1 = new VegaControl.VSeparator();
            this.vLabel6 = new VegaControl.VLabel();
            this.avFideliteDeclancheur = new VegaControl.AvComboBoxEnum();
            this.ListeFideliteSeuil = new Listes.BListView();
            this.bColumnHeader1 = new Listes.BColumnHeader();
            this.bFideliteSeuil = new Listes.BColumnHeader();
            this.vFidelitePaliers = new VegaControl.VNumericUpDown();
            this.vFideliteAvantage = new VegaControl.VTabPage();
            this.vFideliteTabAvantage = new VegaControl.VTabControl();
            this.vFideliteTabCadeaux = new VegaControl.VTabPage();
            this.vSplitContainer1 = new VegaControl.VSplitContainer();
            this.ListeFideliteCadeaux = new Listes.BListView();
            this.bPalier2 = new Listes.BColumnHeader();
            this.bColumnHeader3 = new Listes.BColumnHeader();
            this.vBFCSup = new VegaControl.Templates.VButtonTemplate();
            this.vBFCModif = new VegaControl.Templates.VButtonTemplate();
            this.vBFCCreate = new VegaControl.Templates.VButtonTemplate();
            this.TWListeFideliteCadeaux = new BrowseSelecteur();
            this.vFideliteTabP100 = new VegaControl.VTabPage();
            this.vEnChequeP100 = new VegaControl.VCheckBox();
            this.ListFidelitePourcentage = new Listes.BListView();
            this.bColumnHeader9 = new Listes.BColumnHeader();
            this.bColumnHeader8 = new Listes.BColumnHeader();
            this.vFideliteTabMontanFix = new VegaControl.VTabPage();
            this.vEnChequeMontant = new VegaControl.VCheckBox();
            this.ListFideliteMontant = new Listes.BListView();
            this.bColumnHeader2 = new Listes.BColumnHeader();
            this.bColumnHeader5 = new Listes.BColumnHeader();
            this.vFideliteTabMessage = new VegaControl.VTabPage();
            this.vMessageTicket = new VegaControl.VTextBox();
            this.vFideliteCadeaux = new VegaControl.VCheckBox();
            this.avFideliteAvantage = new VegaControl.AvComboBoxEnum();
            this.vPoint = new VegaControl.VTabPage();
            this.vPointCalcul = new VegaControl.VTabControl();
            this.vTabPointCAvantage = new VegaControl.VTabPage();
            this.vLabel19 = new VegaControl.VLabel();
            this.vCheckMAven = new VegaControl.VCheckBox();
            this.vCheckdebitapresp = new VegaControl.VCheckBox();
            this.vCheckResetPointPoint = new VegaControl.VCheckBox();
            this.vCheckResetPoint = new VegaControl.VCheckBox();
            this.vNCreationCarte = new VegaControl.VNumericUpDown();
            this.vLabel10 = new VegaControl.VLabel();
            this.ListePointSeuil = new Listes.BListView();
            this.bColumnHeader13 = new Listes.BColumnHeader();
            this.bPointSeuil = new Listes.BColumnHeader();
            this.bColumnHeader12 = new Listes.BColumnHeader();
            this.vPointRepate = new VegaControl.VCheckBox();
            this.vPointPaliers = new VegaControl.VNumericUpDown();
            this.vLabel15 = new VegaControl.VLabel();
            this.vSeparator3 = new VegaControl.VSeparator();
            this.avPointDeclancheur = new VegaControl.AvComboBoxEnum();
            this.vLabel14 = new VegaControl.VLabel();
            this.vTabGP = new VegaControl.VTabPage();
            this.vPanelPointVente = new VegaControl.VPanel();
            this.vCheckVenteEnPoint = new VegaControl.VCheckBox();
            this.vPointMin = new VegaControl.VNumericUpDown();
            this.vCptMin = new VegaControl.VNumericUpDown();
            this.vLabel12 = new VegaControl.VLabel();
            this.vAPoint = new VegaControl.VNumericUpDown();
            this.vVenteUniqueEnPoint = new VegaControl.VCheckBox();
            this.vLabel13 = new VegaControl.VLabel();
            this.vSeparator2 = new VegaControl.VSeparator();
            this.vCheckPointFlottant = new VegaControl.VCheckBox();
            this.vLabel11 = new VegaControl.VLabel();
            this.vNumericMois = new VegaControl.VNumericUpDown();
            this.vPointAvantage = new VegaControl.VTabPage();
            this.vPointPourcentage = new VegaControl.VCheckBox();
            this.vPointTabAvantage = new VegaControl.VTabControl();
            this.vPointTabCadeaux = new VegaControl.VTabPage();
            this.vBPCSup = new VegaControl.Templates.VButtonTemplate();
            this.vBPCModif = new VegaControl.Templates.VButtonTemplate();
            this.vBPCCreate = new VegaControl.Templates.VButtonTemplate();
            this.TWListePointCadeaux = new BrowseSelecteur();
            this.vPointTabMontant = new VegaControl.VTabPage();
            this.vSuppPoint = new VegaControl.Templates.VButtonTemplate();
            this.vAddPoint = new VegaControl.Templates.VButtonTemplate();
            this.ListPointMontant = new Listes.BListView();
            this.bColumnHeader16 = new Listes.BColumnHeader();
            this.bColumnHeader15 = new Listes.BColumnHeader();
            this.vEnChequeCadeaux = new VegaControl.VCheckBox();
            this.vPointTabPourcentage = new VegaControl.VTabPage();
            this.vSuppPointP = new VegaControl.Templates.VButtonTemplate();
            this.vAddPointP = new VegaControl.Templates.VButtonTemplate();
            this.ListPointPourcentage = new Listes.BListView();
            this.bColumnHeader11 = new Listes.BColumnHeader();
            this.bColumnHeader14 = new Listes.BColumnHeader();
            this.vEnChequeCadeauxP = new VegaControl.VCheckBox();
            this.vPointMontant = new VegaControl.VCheckBox();
            this.vPointCadeaux = new VegaControl.VCheckBox();
            this.vTArrondi = new VegaControl.VTabPage();
            this.controlArrondi1 = new Parametrage.Controls.ControlArrondi();
            this.avPlugin = new VegaControl.AvComboBoxEnum();
            this.vLabel17 = new VegaControl.VLabel();
            this.bColumnHeader6 = new Listes.BColumnHeader();
            this.bType = new Listes.BColumnHeader();
            this.bValeur = new Listes.BColumnHeader();
            this.avTypeCarte = new VegaControl.AvComboBoxEnum();
            this.vTabTypeCarte.SuspendLayout();
            this.vCommun.SuspendLayout();
            this.vmMagasin.SuspendLayout();
            this.vFiltre.SuspendLayout();
            this.vRemise.SuspendLayout();
            this.vFidelite.SuspendLayout();
            this.vFideliteCalcul.SuspendLayout();
            this.vTabFildeliteCAvantage.SuspendLayout();
            this.vFideliteAvantage.SuspendLayout();
            this.vFideliteTabAvantage.SuspendLayout();
            this.vFideliteTabCadeaux.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vSplitContainer1)).BeginInit();
            this.vSplitContainer1.Panel1.SuspendLayout();
            this.vSplitContainer1.Panel2.SuspendLayout();
            this.vSplitContainer1.SuspendLayout();
            this.vFideliteTabP100.SuspendLayout();
            this.vFideliteTabMontanFix.SuspendLayout();
            this.vFideliteTabMessage.SuspendLayout();
            this.vPoint.SuspendLayout();
            this.vPointCalcul.SuspendLayout();
            this.vTabPointCAvantage.SuspendLayout();
            this.vTabGP.SuspendLayout();
            this.vPanelPointVente.SuspendLayout();
            this.vPointAvantage.SuspendLayout();
            this.vPointTabAvantage.SuspendLayout();
            this.vPointTabCadeaux.SuspendLayout();
            this.vPointTabMontant.SuspendLayout();
            this.vPointTabPourcentage.SuspendLayout();
            this.vTArrondi.SuspendLayout();
            this.SuspendLayout();
            // 
            // vLibelle
            // 
            this.vLibelle.Champs = "libelle";
            this.vLibelle.ForceColor = false;
            this.vLibelle.Location = new System.Drawing.Point(6, 31);
            this.vLibelle.Name = "vLibelle";
            this.vLibelle.Size = new System.Drawing.Size(292, 20);
            this.vLibelle.SupportTransparency = false;
            this.vLibelle.TabIndex = 1;
            this.vLibelle.TextInterieur = "";
            // 
            // vLabel1
            // 
            this.vLabel1.AutoSize = true;
            this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(3, 6);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(109, 13);
            this.vLabel1.TabIndex = 0;
            this.vLabel1.Text = "&Nom du type de carte";
            // 
            // vLabel2
            // 
            this.vLabel2.AutoSize = true;
            this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(304, 33);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(73, 13);
            this.vLabel2.TabIndex = 4;
            this.vLabel2.Text = "&Type de carte";
            // 
            // vTabTypeCarte
            // 
            this.vTabTypeCarte.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vTabTypeCarte.Controls.Add(this.vCommun);
            this.vTabTypeCarte.Controls.Add(this.vmMagasin);
            this.vTabTypeCarte.Controls.Add(this.vFiltre);
            this.vTabTypeCarte.Controls.Add(this.vRemise);
            this.vTabTypeCarte.Controls.Add(this.vFidelite);
            this.vTabTypeCarte.Controls.Add(this.vPoint);
            this.vTabTypeCarte.Controls.Add(this.vTArrondi);
            this.vTabTypeCarte.Location = new System.Drawing.Point(0, 57);
            this.vTabTypeCarte.Name = "vTabTypeCarte";
            this.vTabTypeCarte.SelectedIndex = 0;
            this.vTabTypeCarte.Size = new System.Drawing.Size(610, 387);
            this.vTabTypeCarte.TabIndex = 6;
            // 
            // vCommun
            // 
            this.vCommun.Controls.Add(this.vChecksansRB);
            this.vCommun.Controls.Add(this.customReportDefParam1);
            this.vCommun.Controls.Add(this.vLabel9);
            this.vCommun.Controls.Add(this.vCheckCadeuxSup);
            this.vCommun.Controls.Add(this.vCheckAutoChange);
            this.vCommun.Controls.Add(this.vCheckSansRemise);
            this.vCommun.Controls.Add(this.vLabel8);
            this.vCommun.Controls.Add(this.vMessageFin);
            this.vCommun.Controls.Add(this.vLabel4);
            this.vCommun.Controls.Add(this.vNumericNbj);
            this.vCommun.Controls.Add(this.vScriptDate);
            this.vCommun.Controls.Add(this.vFix);
            this.vCommun.Controls.Add(this.vNbj);
            this.vCommun.Controls.Add(this.avValidite);
            this.vCommun.Controls.Add(this.vLabel3);
            this.vCommun.Controls.Add(this.vCheckAutoEdite);
            this.vCommun.Controls.Add(this.vEncodage);
            this.vCommun.Controls.Add(this.vCheckCodage);
            this.vCommun.Location = new System.Drawing.Point(4, 22);
            this.vCommun.Name = "vCommun";
            this.vCommun.Size = new System.Drawing.Size(602, 361);
            this.vCommun.TabIndex = 0;
            this.vCommun.Text = "Commun";
            // 
            // vChecksansRB
            // 
            this.vChecksansRB.BackColor = System.Drawing.SystemColors.Control;
            this.vChecksansRB.ImageFromIconPack = null;
            this.vChecksansRB.Location = new System.Drawing.Point(230, 119);
            this.vChecksansRB.Name = "vChecksansRB";
            this.vChecksansRB.Size = new System.Drawing.Size(213, 44);
            this.vChecksansRB.TabIndex = 18;
            this.vChecksansRB.Text = "Désactiver la fidélité, si un RB est saisi";
            this.vChecksansRB.UseVisualStyleBackColor = true;
            // 
            // customReportDefParam1
            // 
            this.customReportDefParam1.BackColor = System.Drawing.SystemColors.Control;
            this.customReportDefParam1.DefaultUID = "";
            this.customReportDefParam1.Location = new System.Drawing.Point(11, 291);
            this.customReportDefParam1.Name = "customReportDefParam1";
            this.customReportDefParam1.SelectedUID = "";
            this.customReportDefParam1.Size = new System.Drawing.Size(368, 24);
            this.customReportDefParam1.TabIndex = 17;
            // 
            // vLabel9
            // 
            this.vLabel9.AutoSize = true;
            this.vLabel9.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel9.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel9.Location = new System.Drawing.Point(8, 277);
            this.vLabel9.Name = "vLabel9";
            this.vLabel9.Size = new System.Drawing.Size(158, 13);
            this.vLabel9.TabIndex = 16;
            this.vLabel9.Text = "&Format d\'impression de la carte :";
            // 
            // vCheckCadeuxSup
            // 
            this.vCheckCadeuxSup.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckCadeuxSup.Checked = true;
            this.vCheckCadeuxSup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.vCheckCadeuxSup.ImageFromIconPack = null;
            this.vCheckCadeuxSup.Location = new System.Drawing.Point(450, 119);
            this.vCheckCadeuxSup.Name = "vCheckCadeuxSup";
            this.vCheckCadeuxSup.Size = new System.Drawing.Size(146, 44);
            this.vCheckCadeuxSup.TabIndex = 15;
            this.vCheckCadeuxSup.Text = "Éditer un bon de remise, si la remise est supérieur au montant du débit ";
            this.vCheckCadeuxSup.UseVisualStyleBackColor = true;
            this.vCheckCadeuxSup.Visible = false;
            // 
            // vCheckAutoChange
            // 
            this.vCheckAutoChange.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckAutoChange.Checked = true;
            this.vCheckAutoChange.CheckState = System.Windows.Forms.CheckState.Checked;
            this.vCheckAutoChange.ImageFromIconPack = null;
            this.vCheckAutoChange.Location = new System.Drawing.Point(11, 92);
            this.vCheckAutoChange.Name = "vCheckAutoChange";
            this.vCheckAutoChange.Size = new System.Drawing.Size(588, 21);
            this.vCheckAutoChange.TabIndex = 14;
            this.vCheckAutoChange.Text = "Changer la date de validité en ré-initialisant automatiquement la carte, si elle e" +
    "st périmée";
            this.vCheckAutoChange.UseVisualStyleBackColor = true;
            // 
            // vCheckSansRemise
            // 
            this.vCheckSansRemise.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckSansRemise.Checked = true;
            this.vCheckSansRemise.CheckState = System.Windows.Forms.CheckState.Checked;
            this.vCheckSansRemise.ImageFromIconPack = null;
            this.vCheckSansRemise.Location = new System.Drawing.Point(11, 119);
            this.vCheckSansRemise.Name = "vCheckSansRemise";
            this.vCheckSansRemise.Size = new System.Drawing.Size(213, 44);
            this.vCheckSansRemise.TabIndex = 13;
            this.vCheckSansRemise.Text = "Désactiver la fidélité, si une &remise caisse règlement est saisie (sauf RF, RU et" +
    " RB)";
            this.vCheckSansRemise.UseVisualStyleBackColor = true;
            this.vCheckSansRemise.CheckedChanged += new System.EventHandler(this.vCheckSansRemise_CheckedChanged);
            // 
            // vLabel8
            // 
            this.vLabel8.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vLabel8.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel8.Location = new System.Drawing.Point(385, 182);
            this.vLabel8.Name = "vLabel8";
            this.vLabel8.Size = new System.Drawing.Size(211, 85);
            this.vLabel8.TabIndex = 12;
            this.vLabel8.Text = resources.GetString("vLabel8.Text");
            // 
            // vMessageFin
            // 
            this.vMessageFin.AcceptsReturn = true;
            this.vMessageFin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vMessageFin.ForceColor = false;
            this.vMessageFin.Location = new System.Drawing.Point(11, 182);
            this.vMessageFin.Multiline = true;
            this.vMessageFin.Name = "vMessageFin";
            this.vMessageFin.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.vMessageFin.Size = new System.Drawing.Size(368, 92);
            this.vMessageFin.SupportTransparency = false;
            this.vMessageFin.TabIndex = 11;
            this.vMessageFin.TextInterieur = "";
            this.vMessageFin.WordWrap = false;
            // 
            // vLabel4
            // 
            this.vLabel4.AutoSize = true;
            this.vLabel4.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel4.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel4.Location = new System.Drawing.Point(8, 166);
            this.vLabel4.Name = "vLabel4";
            this.vLabel4.Size = new System.Drawing.Size(123, 13);
            this.vLabel4.TabIndex = 10;
            this.vLabel4.Text = "&Message de fin de ticket";
            // 
            // vNumericNbj
            // 
            this.vNumericNbj.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vNumericNbj.BackColor = System.Drawing.SystemColors.Window;
            this.vNumericNbj.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNumericNbj.Location = new System.Drawing.Point(479, 65);
            this.vNumericNbj.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.vNumericNbj.Name = "vNumericNbj";
            this.vNumericNbj.Size = new System.Drawing.Size(120, 20);
            this.vNumericNbj.TabIndex = 6;
            // 
            // vScriptDate
            // 
            this.vScriptDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vScriptDate.ForceColor = false;
            this.vScriptDate.Location = new System.Drawing.Point(479, 65);
            this.vScriptDate.Name = "vScriptDate";
            this.vScriptDate.Size = new System.Drawing.Size(120, 20);
            this.vScriptDate.SupportTransparency = false;
            this.vScriptDate.TabIndex = 8;
            this.vScriptDate.TextInterieur = "";
            // 
            // vFix
            // 
            this.vFix.AutoSize = true;
            this.vFix.BackColor = System.Drawing.SystemColors.Control;
            this.vFix.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vFix.Location = new System.Drawing.Point(385, 68);
            this.vFix.Name = "vFix";
            this.vFix.Size = new System.Drawing.Size(84, 13);
            this.vFix.TabIndex = 5;
            this.vFix.Text = "Script de la date";
            // 
            // vNbj
            // 
            this.vNbj.AutoSize = true;
            this.vNbj.BackColor = System.Drawing.SystemColors.Control;
            this.vNbj.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNbj.Location = new System.Drawing.Point(385, 68);
            this.vNbj.Name = "vNbj";
            this.vNbj.Size = new System.Drawing.Size(84, 13);
            this.vNbj.TabIndex = 6;
            this.vNbj.Text = "Nombre de jours";
            // 
            // avValidite
            // 
            this.avValidite.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avValidite.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avValidite.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avValidite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avValidite.DropDownWidth = 259;
            this.avValidite.Enumeration = "ralrifen_Clients.Validite, Gestion";
            this.avValidite.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avValidite.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avValidite.FormattingEnabled = true;
            this.avValidite.Location = new System.Drawing.Point(142, 65);
            this.avValidite.Name = "avValidite";
            this.avValidite.Size = new System.Drawing.Size(219, 21);
            this.avValidite.TabIndex = 4;
            this.avValidite.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vLabel3
            // 
            this.vLabel3.AutoSize = true;
            this.vLabel3.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel3.Location = new System.Drawing.Point(8, 68);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(81, 13);
            this.vLabel3.TabIndex = 3;
            this.vLabel3.Text = "&Date de validité";
            // 
            // vCheckAutoEdite
            // 
            this.vCheckAutoEdite.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckAutoEdite.Enabled = false;
            this.vCheckAutoEdite.ImageFromIconPack = null;
            this.vCheckAutoEdite.Location = new System.Drawing.Point(11, 35);
            this.vCheckAutoEdite.Name = "vCheckAutoEdite";
            this.vCheckAutoEdite.Size = new System.Drawing.Size(277, 19);
            this.vCheckAutoEdite.TabIndex = 2;
            this.vCheckAutoEdite.Text = "Editer une étiquette à la &création de la carte";
            this.vCheckAutoEdite.UseVisualStyleBackColor = true;
            // 
            // vEncodage
            // 
            this.vEncodage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vEncodage.ForceColor = false;
            this.vEncodage.Location = new System.Drawing.Point(388, 11);
            this.vEncodage.Name = "vEncodage";
            this.vEncodage.Size = new System.Drawing.Size(211, 20);
            this.vEncodage.SupportTransparency = false;
            this.vEncodage.TabIndex = 1;
            this.vEncodage.TextInterieur = "";
            // 
            // vCheckCodage
            // 
            this.vCheckCodage.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckCodage.ImageFromIconPack = null;
            this.vCheckCodage.Location = new System.Drawing.Point(11, 11);
            this.vCheckCodage.Name = "vCheckCodage";
            this.vCheckCodage.Size = new System.Drawing.Size(277, 18);
            this.vCheckCodage.TabIndex = 0;
            this.vCheckCodage.Text = "Définir un &encodage spécifique (non recommandé)";
            this.vCheckCodage.UseVisualStyleBackColor = true;
            this.vCheckCodage.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vmMagasin
            // 
            this.vmMagasin.Controls.Add(this.avMultiMagasin);
            this.vmMagasin.Location = new System.Drawing.Point(4, 22);
            this.vmMagasin.Name = "vmMagasin";
            this.vmMagasin.Size = new System.Drawing.Size(602, 361);
            this.vmMagasin.TabIndex = 5;
            this.vmMagasin.Text = "Magasins";
            // 
            // avMultiMagasin
            // 
            this.avMultiMagasin.BackColor = System.Drawing.SystemColors.Control;
            this.avMultiMagasin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.avMultiMagasin.LiaisonFiltre = null;
            this.avMultiMagasin.Location = new System.Drawing.Point(0, 0);
            this.avMultiMagasin.Name = "avMultiMagasin";
            this.avMultiMagasin.Size = new System.Drawing.Size(602, 361);
            this.avMultiMagasin.TabIndex = 0;
            this.avMultiMagasin.BrowseGenerated += new System.EventHandler(this.avMultiMagasin_BrowseGenerated);
            // 
            // vFiltre
            // 
            this.vFiltre.Controls.Add(this.vLabel16);
            this.vFiltre.Controls.Add(this.filtreBouton1);
            this.vFiltre.Controls.Add(this.vCheckArtErr);
            this.vFiltre.Controls.Add(this.vCheckSansSolde);
            this.vFiltre.Controls.Add(this.vCheckFiltre);
            this.vFiltre.Location = new System.Drawing.Point(4, 22);
            this.vFiltre.Name = "vFiltre";
            this.vFiltre.Size = new System.Drawing.Size(602, 361);
            this.vFiltre.TabIndex = 4;
            this.vFiltre.Text = "Filtre";
            // 
            // vLabel16
            // 
            this.vLabel16.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel16.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel16.Location = new System.Drawing.Point(3, 46);
            this.vLabel16.Name = "vLabel16";
            this.vLabel16.Size = new System.Drawing.Size(138, 45);
            this.vLabel16.TabIndex = 5;
            this.vLabel16.Text = "Vous pouvez choisir les filtres à appliquer à l\'aide de ce bouton :";
            // 
            // filtreBouton1
            // 
            this.filtreBouton1.BackColor = System.Drawing.SystemColors.Control;
            this.filtreBouton1.ButtonType = ExtractionWindow.FiltreBouton.FilterButtonType.Classic;
            this.filtreBouton1.FilterComponent = this.extractComponent1;
            this.filtreBouton1.Location = new System.Drawing.Point(143, 44);
            this.filtreBouton1.Name = "filtreBouton1";
            this.filtreBouton1.Size = new System.Drawing.Size(108, 47);
            this.filtreBouton1.TabIndex = 4;            
            // 
            // extractComponent1
            // 
            this.extractComponent1.IncludeQuarantineDatas = Filters.Extractor.Filters.QuarantineState.None;
            this.extractComponent1.Name_OwnedFilter = "";
            this.extractComponent1.No_OwnedFilter = "";
            this.extractComponent1.XMLFilter = "";
            // 
            // vCheckArtErr
            // 
            this.vCheckArtErr.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckArtErr.ImageFromIconPack = null;
            this.vCheckArtErr.Location = new System.Drawing.Point(313, 3);
            this.vCheckArtErr.Name = "vCheckArtErr";
            this.vCheckArtErr.Size = new System.Drawing.Size(244, 17);
            this.vCheckArtErr.TabIndex = 3;
            this.vCheckArtErr.Text = "Tenir compte des ventes des articles en erreur";
            this.vCheckArtErr.UseVisualStyleBackColor = true;
            // 
            // vCheckSansSolde
            // 
            this.vCheckSansSolde.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckSansSolde.ImageFromIconPack = null;
            this.vCheckSansSolde.Location = new System.Drawing.Point(2, 26);
            this.vCheckSansSolde.Name = "vCheckSansSolde";
            this.vCheckSansSolde.Size = new System.Drawing.Size(310, 17);
            this.vCheckSansSolde.TabIndex = 1;
            this.vCheckSansSolde.Text = "Ne pas tenir compte des articles soldés ou en promotions";
            this.vCheckSansSolde.UseVisualStyleBackColor = true;
            // 
            // vCheckFiltre
            // 
            this.vCheckFiltre.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckFiltre.ImageFromIconPack = null;
            this.vCheckFiltre.Location = new System.Drawing.Point(2, 3);
            this.vCheckFiltre.Name = "vCheckFiltre";
            this.vCheckFiltre.Size = new System.Drawing.Size(249, 17);
            this.vCheckFiltre.TabIndex = 0;
            this.vCheckFiltre.Text = "Filtrer les articles vendus";
            this.vCheckFiltre.UseVisualStyleBackColor = true;
            this.vCheckFiltre.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vRemise
            // 
            this.vRemise.Controls.Add(this.vCheckForcedef);
            this.vRemise.Controls.Add(this.vNumericRemise);
            this.vRemise.Controls.Add(this.vLabel5);
            this.vRemise.Location = new System.Drawing.Point(4, 22);
            this.vRemise.Name = "vRemise";
            this.vRemise.Size = new System.Drawing.Size(602, 361);
            this.vRemise.TabIndex = 1;
            this.vRemise.Text = "Remise immédiate";
            // 
            // vCheckForcedef
            // 
            this.vCheckForcedef.BackColor = System.Drawing.Color.Transparent;
            this.vCheckForcedef.ImageFromIconPack = null;
            this.vCheckForcedef.Location = new System.Drawing.Point(6, 37);
            this.vCheckForcedef.Name = "vCheckForcedef";
            this.vCheckForcedef.Size = new System.Drawing.Size(593, 22);
            this.vCheckForcedef.TabIndex = 2;
            this.vCheckForcedef.Text = "Forcer le pourcentage par défaut";
            this.vCheckForcedef.UseVisualStyleBackColor = true;
            // 
            // vNumericRemise
            // 
            this.vNumericRemise.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vNumericRemise.BackColor = System.Drawing.SystemColors.Window;
            this.vNumericRemise.DecimalPlaces = 2;
            this.vNumericRemise.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNumericRemise.Location = new System.Drawing.Point(489, 13);
            this.vNumericRemise.Name = "vNumericRemise";
            this.vNumericRemise.Size = new System.Drawing.Size(110, 21);
            this.vNumericRemise.TabIndex = 1;
            // 
            // vLabel5
            // 
            this.vLabel5.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel5.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel5.Location = new System.Drawing.Point(3, 13);
            this.vLabel5.Name = "vLabel5";
            this.vLabel5.Size = new System.Drawing.Size(450, 21);
            this.vLabel5.TabIndex = 0;
            this.vLabel5.Text = "Pourcentage de remise immédiate par défaut";
            this.vLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vFidelite
            // 
            this.vFidelite.Controls.Add(this.vFideliteCalcul);
            this.vFidelite.Location = new System.Drawing.Point(4, 22);
            this.vFidelite.Name = "vFidelite";
            this.vFidelite.Size = new System.Drawing.Size(602, 361);
            this.vFidelite.TabIndex = 2;
            this.vFidelite.Text = "Carte de fidélité";
            // 
            // vFideliteCalcul
            // 
            this.vFideliteCalcul.Controls.Add(this.vTabFildeliteCAvantage);
            this.vFideliteCalcul.Controls.Add(this.vFideliteAvantage);
            this.vFideliteCalcul.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vFideliteCalcul.Location = new System.Drawing.Point(0, 0);
            this.vFideliteCalcul.Name = "vFideliteCalcul";
            this.vFideliteCalcul.SelectedIndex = 0;
            this.vFideliteCalcul.Size = new System.Drawing.Size(602, 361);
            this.vFideliteCalcul.TabIndex = 0;
            // 
            // vTabFildeliteCAvantage
            // 
            this.vTabFildeliteCAvantage.Controls.Add(this.vLabel18);
            this.vTabFildeliteCAvantage.Controls.Add(this.vCheckdebitapresf);
            this.vTabFildeliteCAvantage.Controls.Add(this.vCheckResetFidelite);
            this.vTabFildeliteCAvantage.Controls.Add(this.vCheckCompteur);
            this.vTabFildeliteCAvantage.Controls.Add(this.vLabel7);
            this.vTabFildeliteCAvantage.Controls.Add(this.vFideliteRepate);
            this.vTabFildeliteCAvantage.Controls.Add(this.vSeparator1);
            this.vTabFildeliteCAvantage.Controls.Add(this.vLabel6);
            this.vTabFildeliteCAvantage.Controls.Add(this.avFideliteDeclancheur);
            this.vTabFildeliteCAvantage.Controls.Add(this.ListeFideliteSeuil);
            this.vTabFildeliteCAvantage.Controls.Add(this.vFidelitePaliers);
            this.vTabFildeliteCAvantage.Location = new System.Drawing.Point(4, 22);
            this.vTabFildeliteCAvantage.Name = "vTabFildeliteCAvantage";
            this.vTabFildeliteCAvantage.Size = new System.Drawing.Size(594, 335);
            this.vTabFildeliteCAvantage.TabIndex = 0;
            this.vTabFildeliteCAvantage.Text = "Calcul des avantages client";
            // 
            // vLabel18
            // 
            this.vLabel18.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel18.ColorFix = true;
            this.vLabel18.ForeColor = System.Drawing.Color.Red;
            this.vLabel18.Location = new System.Drawing.Point(3, 7);
            this.vLabel18.Name = "vLabel18";
            this.vLabel18.Size = new System.Drawing.Size(271, 17);
            this.vLabel18.TabIndex = 13;
            this.vLabel18.Text = "Il est recommandé d\'utiliser les cartes à points";
            this.vLabel18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // vCheckdebitapresf
            // 
            this.vCheckdebitapresf.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckdebitapresf.ImageFromIconPack = null;
            this.vCheckdebitapresf.Location = new System.Drawing.Point(6, 127);
            this.vCheckdebitapresf.Name = "vCheckdebitapresf";
            this.vCheckdebitapresf.Size = new System.Drawing.Size(268, 17);
            this.vCheckdebitapresf.TabIndex = 12;
            this.vCheckdebitapresf.Text = "Déclencher l\'avantage au prochain débit";
            this.vToolTip.SetToolTip(this.vCheckdebitapresf, "Ignoré le débit en cours pour le déclenchement du seuil ");
            this.vCheckdebitapresf.UseVisualStyleBackColor = true;
            this.vCheckdebitapresf.CheckedChanged += new System.EventHandler(this.vCheckdebitapresf_CheckedChanged);
            // 
            // vCheckResetFidelite
            // 
            this.vCheckResetFidelite.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckResetFidelite.ImageFromIconPack = null;
            this.vCheckResetFidelite.Location = new System.Drawing.Point(6, 104);
            this.vCheckResetFidelite.Name = "vCheckResetFidelite";
            this.vCheckResetFidelite.Size = new System.Drawing.Size(268, 17);
            this.vCheckResetFidelite.TabIndex = 11;
            this.vCheckResetFidelite.Text = "Remise à zéro";
            this.vToolTip.SetToolTip(this.vCheckResetFidelite, "Remise à zéro complète de la carte après chaque attribution d\'un bonus");
            this.vCheckResetFidelite.UseVisualStyleBackColor = true;
            // 
            // vCheckCompteur
            // 
            this.vCheckCompteur.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckCompteur.ImageFromIconPack = null;
            this.vCheckCompteur.Location = new System.Drawing.Point(6, 81);
            this.vCheckCompteur.Name = "vCheckCompteur";
            this.vCheckCompteur.Size = new System.Drawing.Size(268, 17);
            this.vCheckCompteur.TabIndex = 10;
            this.vCheckCompteur.Text = "Compteur strict";
            this.vToolTip.SetToolTip(this.vCheckCompteur, resources.GetString("vCheckCompteur.ToolTip"));
            this.vCheckCompteur.UseVisualStyleBackColor = true;
            this.vCheckCompteur.CheckedChanged += new System.EventHandler(this.vCheckCompteur_CheckedChanged);
            // 
            // vLabel7
            // 
            this.vLabel7.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel7.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel7.Location = new System.Drawing.Point(293, 3);
            this.vLabel7.Name = "vLabel7";
            this.vLabel7.Size = new System.Drawing.Size(101, 21);
            this.vLabel7.TabIndex = 9;
            this.vLabel7.Text = "Nombre de paliers";
            this.vLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vFideliteRepate
            // 
            this.vFideliteRepate.BackColor = System.Drawing.SystemColors.Control;
            this.vFideliteRepate.ImageFromIconPack = null;
            this.vFideliteRepate.Location = new System.Drawing.Point(293, 274);
            this.vFideliteRepate.Name = "vFideliteRepate";
            this.vFideliteRepate.Size = new System.Drawing.Size(295, 17);
            this.vFideliteRepate.TabIndex = 6;
            this.vFideliteRepate.Text = "Répéter X fois le palier maximum";
            this.vFideliteRepate.UseVisualStyleBackColor = true;
            this.vFideliteRepate.CheckedChanged += new System.EventHandler(this.vFideliteRepate_CheckedChanged);
            // 
            // vSeparator1
            // 
            this.vSeparator1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.vSeparator1.BackColor = System.Drawing.SystemColors.Control;
            this.vSeparator1.ColorEnd = System.Drawing.SystemColors.Control;
            this.vSeparator1.ColorStart = System.Drawing.SystemColors.Control;
            this.vSeparator1.Location = new System.Drawing.Point(277, 6);
            this.vSeparator1.Name = "vSeparator1";
            this.vSeparator1.Size = new System.Drawing.Size(10, 326);
            this.vSeparator1.TabIndex = 2;
            this.vSeparator1.TabStop = false;
            this.vSeparator1.VerticalSeparator = true;
            // 
            // vLabel6
            // 
            this.vLabel6.AutoSize = true;
            this.vLabel6.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel6.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel6.Location = new System.Drawing.Point(3, 30);
            this.vLabel6.Name = "vLabel6";
            this.vLabel6.Size = new System.Drawing.Size(122, 13);
            this.vLabel6.TabIndex = 0;
            this.vLabel6.Text = "Type de déclenchement";
            // 
            // avFideliteDeclancheur
            // 
            this.avFideliteDeclancheur.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.avFideliteDeclancheur.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avFideliteDeclancheur.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avFideliteDeclancheur.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avFideliteDeclancheur.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avFideliteDeclancheur.DropDownWidth = 251;
            this.avFideliteDeclancheur.Enumeration = "ralrifen_Clients.Declancheur, Gestion";
            this.avFideliteDeclancheur.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avFideliteDeclancheur.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avFideliteDeclancheur.FormattingEnabled = true;
            this.avFideliteDeclancheur.Location = new System.Drawing.Point(6, 54);
            this.avFideliteDeclancheur.Name = "avFideliteDeclancheur";
            this.avFideliteDeclancheur.Size = new System.Drawing.Size(268, 21);
            this.avFideliteDeclancheur.TabIndex = 1;
            this.avFideliteDeclancheur.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // ListeFideliteSeuil
            // 
            this.ListeFideliteSeuil.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListeFideliteSeuil.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListeFideliteSeuil.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListeFideliteSeuil.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListeFideliteSeuil.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListeFideliteSeuil.ColorGrille = System.Drawing.Color.LightGray;
            this.ListeFideliteSeuil.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListeFideliteSeuil.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListeFideliteSeuil.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListeFideliteSeuil.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListeFideliteSeuil.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader1,
            this.bFideliteSeuil});
            this.ListeFideliteSeuil.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListeFideliteSeuil.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListeFideliteSeuil.Location = new System.Drawing.Point(293, 30);
            this.ListeFideliteSeuil.Metro = false;
            this.ListeFideliteSeuil.Name = "ListeFideliteSeuil";
            this.ListeFideliteSeuil.SaisieBox = true;
            this.ListeFideliteSeuil.Size = new System.Drawing.Size(298, 238);
            this.ListeFideliteSeuil.TabIndex = 5;
            this.ListeFideliteSeuil.TailleHeader = 20;
            this.ListeFideliteSeuil.Tailleligne = 18;
            this.ListeFideliteSeuil.TailleSupHeader = 20;
            this.ListeFideliteSeuil.Text = "bListView1";
            this.ListeFideliteSeuil.TreeColumn = null;
            // 
            // bColumnHeader1
            // 
            this.bColumnHeader1.AutoTrie = false;
            this.bColumnHeader1.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader1.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader1.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader1.IconPackImg = null;
            this.bColumnHeader1.ListView = this.ListeFideliteSeuil;
            this.bColumnHeader1.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader1.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader1.Text = "Paliers";
            this.bColumnHeader1.Width = 50;
            // 
            // bFideliteSeuil
            // 
            this.bFideliteSeuil.AutoTrie = false;
            this.bFideliteSeuil.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bFideliteSeuil.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bFideliteSeuil.ColForeColor = System.Drawing.Color.Black;
            this.bFideliteSeuil.ColonneEdit = true;
            this.bFideliteSeuil.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bFideliteSeuil.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bFideliteSeuil.FormatChamp = RepCommon.ColumnCasing.Disable;
            this.bFideliteSeuil.IconPackImg = null;
            this.bFideliteSeuil.ListView = this.ListeFideliteSeuil;
            this.bFideliteSeuil.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bFideliteSeuil.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bFideliteSeuil.Text = "Seuil";
            this.bFideliteSeuil.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bFideliteSeuil.Width = 90;
            // 
            // vFidelitePaliers
            // 
            this.vFidelitePaliers.BackColor = System.Drawing.SystemColors.Window;
            this.vFidelitePaliers.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vFidelitePaliers.Location = new System.Drawing.Point(476, 3);
            this.vFidelitePaliers.Name = "vFidelitePaliers";
            this.vFidelitePaliers.Size = new System.Drawing.Size(115, 21);
            this.vFidelitePaliers.TabIndex = 4;
            this.vFidelitePaliers.DataChanged += new System.EventHandler(this.vFidelitePaliers_DataChanged);
            // 
            // vFideliteAvantage
            // 
            this.vFideliteAvantage.Controls.Add(this.vFideliteTabAvantage);
            this.vFideliteAvantage.Controls.Add(this.vFideliteCadeaux);
            this.vFideliteAvantage.Controls.Add(this.avFideliteAvantage);
            this.vFideliteAvantage.Location = new System.Drawing.Point(4, 22);
            this.vFideliteAvantage.Name = "vFideliteAvantage";
            this.vFideliteAvantage.Size = new System.Drawing.Size(594, 335);
            this.vFideliteAvantage.TabIndex = 1;
            this.vFideliteAvantage.Text = "Avantage client";
            // 
            // vFideliteTabAvantage
            // 
            this.vFideliteTabAvantage.Controls.Add(this.vFideliteTabCadeaux);
            this.vFideliteTabAvantage.Controls.Add(this.vFideliteTabP100);
            this.vFideliteTabAvantage.Controls.Add(this.vFideliteTabMontanFix);
            this.vFideliteTabAvantage.Controls.Add(this.vFideliteTabMessage);
            this.vFideliteTabAvantage.Location = new System.Drawing.Point(0, 34);
            this.vFideliteTabAvantage.Name = "vFideliteTabAvantage";
            this.vFideliteTabAvantage.SelectedIndex = 0;
            this.vFideliteTabAvantage.Size = new System.Drawing.Size(594, 261);
            this.vFideliteTabAvantage.TabIndex = 3;
            // 
            // vFideliteTabCadeaux
            // 
            this.vFideliteTabCadeaux.Controls.Add(this.vSplitContainer1);
            this.vFideliteTabCadeaux.Location = new System.Drawing.Point(4, 22);
            this.vFideliteTabCadeaux.Name = "vFideliteTabCadeaux";
            this.vFideliteTabCadeaux.Size = new System.Drawing.Size(586, 235);
            this.vFideliteTabCadeaux.TabIndex = 0;
            this.vFideliteTabCadeaux.Text = "Cadeaux";
            // 
            // vSplitContainer1
            // 
            this.vSplitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.vSplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vSplitContainer1.Location = new System.Drawing.Point(0, 0);
            this.vSplitContainer1.Name = "vSplitContainer1";            
            // 
            // vSplitContainer1.Panel1
            // 
            this.vSplitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.vSplitContainer1.Panel1.Controls.Add(this.ListeFideliteCadeaux);
            // 
            // vSplitContainer1.Panel2
            // 
            this.vSplitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.vSplitContainer1.Panel2.Controls.Add(this.vBFCSup);
            this.vSplitContainer1.Panel2.Controls.Add(this.vBFCModif);
            this.vSplitContainer1.Panel2.Controls.Add(this.vBFCCreate);
            this.vSplitContainer1.Panel2.Controls.Add(this.TWListeFideliteCadeaux);
            this.vSplitContainer1.Size = new System.Drawing.Size(586, 235);
            this.vSplitContainer1.SplitterDistance = 195;
            this.vSplitContainer1.TabIndex = 1;
            this.vSplitContainer1.TabStop = false;
            // 
            // ListeFideliteCadeaux
            // 
            this.ListeFideliteCadeaux.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListeFideliteCadeaux.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListeFideliteCadeaux.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListeFideliteCadeaux.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListeFideliteCadeaux.ColorGrille = System.Drawing.Color.LightGray;
            this.ListeFideliteCadeaux.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListeFideliteCadeaux.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListeFideliteCadeaux.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListeFideliteCadeaux.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListeFideliteCadeaux.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bPalier2,
            this.bColumnHeader3});
            this.ListeFideliteCadeaux.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListeFideliteCadeaux.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListeFideliteCadeaux.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListeFideliteCadeaux.Location = new System.Drawing.Point(0, 0);
            this.ListeFideliteCadeaux.Metro = false;
            this.ListeFideliteCadeaux.Name = "ListeFideliteCadeaux";
            this.ListeFideliteCadeaux.SaisieBox = true;
            this.ListeFideliteCadeaux.Size = new System.Drawing.Size(195, 235);
            this.ListeFideliteCadeaux.TabIndex = 0;
            this.ListeFideliteCadeaux.TailleHeader = 20;
            this.ListeFideliteCadeaux.Tailleligne = 18;
            this.ListeFideliteCadeaux.TailleSupHeader = 20;
            this.ListeFideliteCadeaux.TreeColumn = null;
            // 
            // bPalier2
            // 
            this.bPalier2.AutoTrie = false;
            this.bPalier2.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPalier2.ColForeColor = System.Drawing.Color.Black;
            this.bPalier2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPalier2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bPalier2.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bPalier2.IconPackImg = null;
            this.bPalier2.ListView = this.ListeFideliteCadeaux;
            this.bPalier2.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bPalier2.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPalier2.Text = "Paliers";
            this.bPalier2.Width = 50;
            // 
            // bColumnHeader3
            // 
            this.bColumnHeader3.AutoTrie = false;
            this.bColumnHeader3.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bColumnHeader3.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader3.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader3.ColonneEdit = true;
            this.bColumnHeader3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader3.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader3.IconPackImg = null;
            this.bColumnHeader3.ListView = this.ListeFideliteCadeaux;
            this.bColumnHeader3.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader3.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader3.Text = "Points";
            this.bColumnHeader3.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader3.Width = 70;
            // 
            // vBFCSup
            // 
            this.vBFCSup.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Delete;
            this.vBFCSup.Location = new System.Drawing.Point(164, 212);
            this.vBFCSup.Name = "vBFCSup";
            this.vBFCSup.TabIndex = 3;
            this.vBFCSup.UseVisualStyleBackColor = true;
            // 
            // vBFCModif
            // 
            this.vBFCModif.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Edit;
            this.vBFCModif.Location = new System.Drawing.Point(83, 212);
            this.vBFCModif.Name = "vBFCModif";
            this.vBFCModif.TabIndex = 2;
            this.vBFCModif.UseVisualStyleBackColor = true;
            // 
            // vBFCCreate
            // 
            this.vBFCCreate.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Create;
            this.vBFCCreate.Location = new System.Drawing.Point(2, 212);
            this.vBFCCreate.Name = "vBFCCreate";
            this.vBFCCreate.TabIndex = 1;
            this.vBFCCreate.UseVisualStyleBackColor = true;
            // 
            // TWListeFideliteCadeaux
            // 
            this.TWListeFideliteCadeaux.ActiveLecture = false;
            this.TWListeFideliteCadeaux.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.TWListeFideliteCadeaux.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.TWListeFideliteCadeaux.BClone = null;
            this.TWListeFideliteCadeaux.BCreer = this.vBFCCreate;
            this.TWListeFideliteCadeaux.BModifier = this.vBFCModif;
            this.TWListeFideliteCadeaux.BSelect = null;
            this.TWListeFideliteCadeaux.BSupprimer = this.vBFCSup;
            this.TWListeFideliteCadeaux.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.TWListeFideliteCadeaux.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.TWListeFideliteCadeaux.ColorGrille = System.Drawing.Color.LightGray;
            this.TWListeFideliteCadeaux.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.TWListeFideliteCadeaux.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.TWListeFideliteCadeaux.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.TWListeFideliteCadeaux.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.TWListeFideliteCadeaux.FenetrePop = false;
            this.TWListeFideliteCadeaux.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.TWListeFideliteCadeaux.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.TWListeFideliteCadeaux.Location = new System.Drawing.Point(2, 0);
            this.TWListeFideliteCadeaux.Metro = false;
            this.TWListeFideliteCadeaux.Name = "TWListeFideliteCadeaux";
            this.TWListeFideliteCadeaux.SelectNiveauTree = ((byte)(0));
            this.TWListeFideliteCadeaux.Size = new System.Drawing.Size(385, 206);
            this.TWListeFideliteCadeaux.TabIndex = 0;
            this.TWListeFideliteCadeaux.TailleHeader = 20;
            this.TWListeFideliteCadeaux.Tailleligne = 18;
            this.TWListeFideliteCadeaux.TailleSupHeader = 20;
            this.TWListeFideliteCadeaux.Text = "browseClassWrites1";
            this.TWListeFideliteCadeaux.TreeColumn = null;
            this.TWListeFideliteCadeaux.TypeFormSaisie = "Clients.Carte.ParamFiltre,Clients";
            this.TWListeFideliteCadeaux.EventApresValidation += new System.EventHandler(this.TWListeFideliteCadeaux_EventApresValidation);
            this.TWListeFideliteCadeaux.EventCreation += new Listes.EventData(this._EventCreation);
            this.TWListeFideliteCadeaux.EventModification += new Listes.EventData(this._EventModification);
            this.TWListeFideliteCadeaux.EventSuppression += new Listes.EventData(this._EventSuppression);
            // 
            // vFideliteTabP100
            // 
            this.vFideliteTabP100.Controls.Add(this.vEnChequeP100);
            this.vFideliteTabP100.Controls.Add(this.ListFidelitePourcentage);
            this.vFideliteTabP100.Location = new System.Drawing.Point(4, 22);
            this.vFideliteTabP100.Name = "vFideliteTabP100";
            this.vFideliteTabP100.Size = new System.Drawing.Size(586, 235);
            this.vFideliteTabP100.TabIndex = 1;
            this.vFideliteTabP100.Text = "En Pourcentage";
            // 
            // vEnChequeP100
            // 
            this.vEnChequeP100.BackColor = System.Drawing.SystemColors.Control;
            this.vEnChequeP100.ImageFromIconPack = null;
            this.vEnChequeP100.Location = new System.Drawing.Point(3, 214);
            this.vEnChequeP100.Name = "vEnChequeP100";
            this.vEnChequeP100.Size = new System.Drawing.Size(278, 18);
            this.vEnChequeP100.TabIndex = 1;
            this.vEnChequeP100.Text = "Créer et éditer un chèque cadeau";
            this.vEnChequeP100.UseVisualStyleBackColor = true;
            // 
            // ListFidelitePourcentage
            // 
            this.ListFidelitePourcentage.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListFidelitePourcentage.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListFidelitePourcentage.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListFidelitePourcentage.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListFidelitePourcentage.ColorGrille = System.Drawing.Color.LightGray;
            this.ListFidelitePourcentage.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListFidelitePourcentage.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListFidelitePourcentage.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListFidelitePourcentage.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListFidelitePourcentage.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader9,
            this.bColumnHeader8});
            this.ListFidelitePourcentage.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListFidelitePourcentage.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListFidelitePourcentage.Location = new System.Drawing.Point(0, 0);
            this.ListFidelitePourcentage.Metro = false;
            this.ListFidelitePourcentage.Name = "ListFidelitePourcentage";
            this.ListFidelitePourcentage.SaisieBox = true;
            this.ListFidelitePourcentage.Size = new System.Drawing.Size(587, 208);
            this.ListFidelitePourcentage.TabIndex = 0;
            this.ListFidelitePourcentage.TailleHeader = 20;
            this.ListFidelitePourcentage.Tailleligne = 18;
            this.ListFidelitePourcentage.TailleSupHeader = 20;
            this.ListFidelitePourcentage.Text = "bListView3";
            this.ListFidelitePourcentage.TreeColumn = null;
            // 
            // bColumnHeader9
            // 
            this.bColumnHeader9.AutoTrie = false;
            this.bColumnHeader9.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader9.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader9.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader9.IconPackImg = null;
            this.bColumnHeader9.ListView = this.ListFidelitePourcentage;
            this.bColumnHeader9.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader9.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader9.Text = "Paliers";
            this.bColumnHeader9.Width = 50;
            // 
            // bColumnHeader8
            // 
            this.bColumnHeader8.AutoTrie = false;
            this.bColumnHeader8.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bColumnHeader8.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader8.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader8.ColonneEdit = true;
            this.bColumnHeader8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader8.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader8.FormatChamp = RepCommon.ColumnCasing.Disable;
            this.bColumnHeader8.IconPackImg = null;
            this.bColumnHeader8.ListView = this.ListFidelitePourcentage;
            this.bColumnHeader8.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader8.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader8.Text = "Pourcentage";
            this.bColumnHeader8.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader8.Width = 90;
            // 
            // vFideliteTabMontanFix
            // 
            this.vFideliteTabMontanFix.Controls.Add(this.vEnChequeMontant);
            this.vFideliteTabMontanFix.Controls.Add(this.ListFideliteMontant);
            this.vFideliteTabMontanFix.Location = new System.Drawing.Point(4, 22);
            this.vFideliteTabMontanFix.Name = "vFideliteTabMontanFix";
            this.vFideliteTabMontanFix.Size = new System.Drawing.Size(586, 235);
            this.vFideliteTabMontanFix.TabIndex = 2;
            this.vFideliteTabMontanFix.Text = "Montant";
            // 
            // vEnChequeMontant
            // 
            this.vEnChequeMontant.BackColor = System.Drawing.SystemColors.Control;
            this.vEnChequeMontant.ImageFromIconPack = null;
            this.vEnChequeMontant.Location = new System.Drawing.Point(0, 214);
            this.vEnChequeMontant.Name = "vEnChequeMontant";
            this.vEnChequeMontant.Size = new System.Drawing.Size(278, 18);
            this.vEnChequeMontant.TabIndex = 1;
            this.vEnChequeMontant.Text = "Créer et éditer un chèque cadeau";
            this.vEnChequeMontant.UseVisualStyleBackColor = true;
            // 
            // ListFideliteMontant
            // 
            this.ListFideliteMontant.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListFideliteMontant.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListFideliteMontant.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListFideliteMontant.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListFideliteMontant.ColorGrille = System.Drawing.Color.LightGray;
            this.ListFideliteMontant.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListFideliteMontant.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListFideliteMontant.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListFideliteMontant.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListFideliteMontant.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader2,
            this.bColumnHeader5});
            this.ListFideliteMontant.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListFideliteMontant.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListFideliteMontant.Location = new System.Drawing.Point(0, 0);
            this.ListFideliteMontant.Metro = false;
            this.ListFideliteMontant.Name = "ListFideliteMontant";
            this.ListFideliteMontant.SaisieBox = true;
            this.ListFideliteMontant.Size = new System.Drawing.Size(587, 208);
            this.ListFideliteMontant.TabIndex = 0;
            this.ListFideliteMontant.TailleHeader = 20;
            this.ListFideliteMontant.Tailleligne = 18;
            this.ListFideliteMontant.TailleSupHeader = 20;
            this.ListFideliteMontant.Text = "bListView4";
            this.ListFideliteMontant.TreeColumn = null;
            // 
            // bColumnHeader2
            // 
            this.bColumnHeader2.AutoTrie = false;
            this.bColumnHeader2.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader2.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader2.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader2.IconPackImg = null;
            this.bColumnHeader2.ListView = this.ListFideliteMontant;
            this.bColumnHeader2.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader2.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader2.Text = "Paliers";
            this.bColumnHeader2.Width = 50;
            // 
            // bColumnHeader5
            // 
            this.bColumnHeader5.AutoTrie = false;
            this.bColumnHeader5.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bColumnHeader5.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader5.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader5.ColonneEdit = true;
            this.bColumnHeader5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader5.FormatChamp = RepCommon.ColumnCasing.Disable;
            this.bColumnHeader5.IconPackImg = null;
            this.bColumnHeader5.ListView = this.ListFideliteMontant;
            this.bColumnHeader5.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader5.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader5.Text = "Montant";
            this.bColumnHeader5.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader5.Width = 90;
            // 
            // vFideliteTabMessage
            // 
            this.vFideliteTabMessage.Controls.Add(this.vMessageTicket);
            this.vFideliteTabMessage.Location = new System.Drawing.Point(4, 22);
            this.vFideliteTabMessage.Name = "vFideliteTabMessage";
            this.vFideliteTabMessage.Size = new System.Drawing.Size(586, 235);
            this.vFideliteTabMessage.TabIndex = 3;
            this.vFideliteTabMessage.Text = "Message";
            // 
            // vMessageTicket
            // 
            this.vMessageTicket.AcceptsReturn = true;
            this.vMessageTicket.AcceptsTab = true;
            this.vMessageTicket.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vMessageTicket.ForceColor = false;
            this.vMessageTicket.Location = new System.Drawing.Point(0, 0);
            this.vMessageTicket.Multiline = true;
            this.vMessageTicket.Name = "vMessageTicket";
            this.vMessageTicket.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.vMessageTicket.Size = new System.Drawing.Size(586, 235);
            this.vMessageTicket.SupportTransparency = false;
            this.vMessageTicket.TabIndex = 0;
            this.vMessageTicket.TextInterieur = "";
            this.vMessageTicket.WordWrap = false;
            // 
            // vFideliteCadeaux
            // 
            this.vFideliteCadeaux.AutoSize = true;
            this.vFideliteCadeaux.BackColor = System.Drawing.SystemColors.Control;
            this.vFideliteCadeaux.ImageFromIconPack = null;
            this.vFideliteCadeaux.Location = new System.Drawing.Point(3, 9);
            this.vFideliteCadeaux.Name = "vFideliteCadeaux";
            this.vFideliteCadeaux.Size = new System.Drawing.Size(169, 17);
            this.vFideliteCadeaux.TabIndex = 0;
            this.vFideliteCadeaux.Text = "Cadeaux (Limités à 50 articles)";
            this.vFideliteCadeaux.UseVisualStyleBackColor = true;
            this.vFideliteCadeaux.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // avFideliteAvantage
            // 
            this.avFideliteAvantage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.avFideliteAvantage.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avFideliteAvantage.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avFideliteAvantage.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avFideliteAvantage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avFideliteAvantage.DropDownWidth = 342;
            this.avFideliteAvantage.Enumeration = "ralrifen_Clients.Avantage, Gestion";
            this.avFideliteAvantage.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avFideliteAvantage.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avFideliteAvantage.FormattingEnabled = true;
            this.avFideliteAvantage.Location = new System.Drawing.Point(265, 7);
            this.avFideliteAvantage.Name = "avFideliteAvantage";
            this.avFideliteAvantage.Size = new System.Drawing.Size(326, 21);
            this.avFideliteAvantage.TabIndex = 2;
            this.avFideliteAvantage.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vPoint
            // 
            this.vPoint.Controls.Add(this.vPointCalcul);
            this.vPoint.Location = new System.Drawing.Point(4, 22);
            this.vPoint.Name = "vPoint";
            this.vPoint.Size = new System.Drawing.Size(602, 361);
            this.vPoint.TabIndex = 3;
            this.vPoint.Text = "Carte à points";
            // 
            // vPointCalcul
            // 
            this.vPointCalcul.Controls.Add(this.vTabPointCAvantage);
            this.vPointCalcul.Controls.Add(this.vTabGP);
            this.vPointCalcul.Controls.Add(this.vPointAvantage);
            this.vPointCalcul.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vPointCalcul.Location = new System.Drawing.Point(0, 0);
            this.vPointCalcul.Name = "vPointCalcul";
            this.vPointCalcul.SelectedIndex = 0;
            this.vPointCalcul.Size = new System.Drawing.Size(602, 361);
            this.vPointCalcul.TabIndex = 0;
            // 
            // vTabPointCAvantage
            // 
            this.vTabPointCAvantage.Controls.Add(this.vLabel19);
            this.vTabPointCAvantage.Controls.Add(this.vCheckMAven);
            this.vTabPointCAvantage.Controls.Add(this.vCheckdebitapresp);
            this.vTabPointCAvantage.Controls.Add(this.vCheckResetPointPoint);
            this.vTabPointCAvantage.Controls.Add(this.vCheckResetPoint);
            this.vTabPointCAvantage.Controls.Add(this.vNCreationCarte);
            this.vTabPointCAvantage.Controls.Add(this.vLabel10);
            this.vTabPointCAvantage.Controls.Add(this.ListePointSeuil);
            this.vTabPointCAvantage.Controls.Add(this.vPointRepate);
            this.vTabPointCAvantage.Controls.Add(this.vPointPaliers);
            this.vTabPointCAvantage.Controls.Add(this.vLabel15);
            this.vTabPointCAvantage.Controls.Add(this.vSeparator3);
            this.vTabPointCAvantage.Controls.Add(this.avPointDeclancheur);
            this.vTabPointCAvantage.Controls.Add(this.vLabel14);
            this.vTabPointCAvantage.Location = new System.Drawing.Point(4, 22);
            this.vTabPointCAvantage.Name = "vTabPointCAvantage";
            this.vTabPointCAvantage.Size = new System.Drawing.Size(594, 335);
            this.vTabPointCAvantage.TabIndex = 0;
            this.vTabPointCAvantage.Text = "Calcul des avantages des cartes à points";
            // 
            // vLabel19
            // 
            this.vLabel19.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel19.ColorFix = true;
            this.vLabel19.ForeColor = System.Drawing.Color.Green;
            this.vLabel19.Location = new System.Drawing.Point(27, 98);
            this.vLabel19.Name = "vLabel19";
            this.vLabel19.Size = new System.Drawing.Size(248, 37);
            this.vLabel19.TabIndex = 17;
            this.vLabel19.Text = "L\'option ci dessus est fortement recommandée, si vous n\'imprimez pas de bon cadea" +
    "u";
            this.vLabel19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vCheckMAven
            // 
            this.vCheckMAven.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckMAven.ImageFromIconPack = null;
            this.vCheckMAven.Location = new System.Drawing.Point(6, 138);
            this.vCheckMAven.Name = "vCheckMAven";
            this.vCheckMAven.Size = new System.Drawing.Size(268, 17);
            this.vCheckMAven.TabIndex = 15;
            this.vCheckMAven.Text = "Déclencher le meilleur avantage automatiquement";
            this.vToolTip.SetToolTip(this.vCheckMAven, "Déclencher le meilleur avantage automatiquement, mais seulement pour les bons ou " +
        "les remises");
            this.vCheckMAven.UseVisualStyleBackColor = true;
            // 
            // vCheckdebitapresp
            // 
            this.vCheckdebitapresp.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckdebitapresp.ImageFromIconPack = null;
            this.vCheckdebitapresp.Location = new System.Drawing.Point(6, 78);
            this.vCheckdebitapresp.Name = "vCheckdebitapresp";
            this.vCheckdebitapresp.Size = new System.Drawing.Size(268, 17);
            this.vCheckdebitapresp.TabIndex = 14;
            this.vCheckdebitapresp.Text = "Ajout des points à la fin du ticket";
            this.vToolTip.SetToolTip(this.vCheckdebitapresp, "Ne pas tenir compte du débit en cours pour le calcul des points");
            this.vCheckdebitapresp.UseVisualStyleBackColor = true;
            this.vCheckdebitapresp.CheckedChanged += new System.EventHandler(this.vCheckdebitapresp_CheckedChanged);
            // 
            // vCheckResetPointPoint
            // 
            this.vCheckResetPointPoint.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckResetPointPoint.ImageFromIconPack = null;
            this.vCheckResetPointPoint.Location = new System.Drawing.Point(7, 184);
            this.vCheckResetPointPoint.Name = "vCheckResetPointPoint";
            this.vCheckResetPointPoint.Size = new System.Drawing.Size(268, 17);
            this.vCheckResetPointPoint.TabIndex = 13;
            this.vCheckResetPointPoint.Text = "Remise à zéro des points";
            this.vToolTip.SetToolTip(this.vCheckResetPointPoint, "Remise à zéro des points de la carte après chaque attribution d\'un bonus");
            this.vCheckResetPointPoint.UseVisualStyleBackColor = true;
            // 
            // vCheckResetPoint
            // 
            this.vCheckResetPoint.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckResetPoint.ImageFromIconPack = null;
            this.vCheckResetPoint.Location = new System.Drawing.Point(7, 161);
            this.vCheckResetPoint.Name = "vCheckResetPoint";
            this.vCheckResetPoint.Size = new System.Drawing.Size(268, 17);
            this.vCheckResetPoint.TabIndex = 12;
            this.vCheckResetPoint.Text = "Remise à zéro de tous les pointeurs";
            this.vToolTip.SetToolTip(this.vCheckResetPoint, "Remise à zéro complète de la carte après chaque attribution d\'un bonus");
            this.vCheckResetPoint.UseVisualStyleBackColor = true;
            // 
            // vNCreationCarte
            // 
            this.vNCreationCarte.BackColor = System.Drawing.SystemColors.Window;
            this.vNCreationCarte.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNCreationCarte.Location = new System.Drawing.Point(217, 51);
            this.vNCreationCarte.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.vNCreationCarte.Name = "vNCreationCarte";
            this.vNCreationCarte.Size = new System.Drawing.Size(57, 21);
            this.vNCreationCarte.TabIndex = 8;
            // 
            // vLabel10
            // 
            this.vLabel10.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel10.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel10.Location = new System.Drawing.Point(3, 51);
            this.vLabel10.Name = "vLabel10";
            this.vLabel10.Size = new System.Drawing.Size(207, 21);
            this.vLabel10.TabIndex = 7;
            this.vLabel10.Text = "Nombre de points à la création d\'une carte";
            this.vLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ListePointSeuil
            // 
            this.ListePointSeuil.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListePointSeuil.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListePointSeuil.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListePointSeuil.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListePointSeuil.ColorGrille = System.Drawing.Color.LightGray;
            this.ListePointSeuil.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListePointSeuil.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListePointSeuil.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListePointSeuil.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListePointSeuil.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader13,
            this.bPointSeuil,
            this.bColumnHeader12});
            this.ListePointSeuil.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListePointSeuil.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListePointSeuil.Location = new System.Drawing.Point(293, 30);
            this.ListePointSeuil.Metro = false;
            this.ListePointSeuil.Name = "ListePointSeuil";
            this.ListePointSeuil.SaisieBox = true;
            this.ListePointSeuil.Size = new System.Drawing.Size(298, 238);
            this.ListePointSeuil.TabIndex = 5;
            this.ListePointSeuil.TailleHeader = 20;
            this.ListePointSeuil.Tailleligne = 18;
            this.ListePointSeuil.TailleSupHeader = 20;
            this.ListePointSeuil.Text = "bListView9";
            this.ListePointSeuil.TreeColumn = null;
            // 
            // bColumnHeader13
            // 
            this.bColumnHeader13.AutoTrie = false;
            this.bColumnHeader13.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader13.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader13.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader13.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader13.IconPackImg = null;
            this.bColumnHeader13.ListView = this.ListePointSeuil;
            this.bColumnHeader13.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader13.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader13.Text = "Paliers";
            this.bColumnHeader13.Width = 63;
            // 
            // bPointSeuil
            // 
            this.bPointSeuil.AutoTrie = false;
            this.bPointSeuil.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bPointSeuil.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPointSeuil.ColForeColor = System.Drawing.Color.Black;
            this.bPointSeuil.ColonneEdit = true;
            this.bPointSeuil.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPointSeuil.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bPointSeuil.FormatChamp = RepCommon.ColumnCasing.Disable;
            this.bPointSeuil.IconPackImg = null;
            this.bPointSeuil.ListView = this.ListePointSeuil;
            this.bPointSeuil.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bPointSeuil.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPointSeuil.Text = "Valeur";
            this.bPointSeuil.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bPointSeuil.Width = 90;
            // 
            // bColumnHeader12
            // 
            this.bColumnHeader12.AutoTrie = false;
            this.bColumnHeader12.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bColumnHeader12.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader12.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader12.ColonneEdit = true;
            this.bColumnHeader12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader12.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader12.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader12.IconPackImg = null;
            this.bColumnHeader12.ListView = this.ListePointSeuil;
            this.bColumnHeader12.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader12.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader12.Text = "Nombre de points";
            this.bColumnHeader12.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader12.Width = 90;
            // 
            // vPointRepate
            // 
            this.vPointRepate.BackColor = System.Drawing.SystemColors.Control;
            this.vPointRepate.ImageFromIconPack = null;
            this.vPointRepate.Location = new System.Drawing.Point(293, 274);
            this.vPointRepate.Name = "vPointRepate";
            this.vPointRepate.Size = new System.Drawing.Size(295, 17);
            this.vPointRepate.TabIndex = 6;
            this.vPointRepate.Text = "Répéter X fois le palier maximum";
            this.vPointRepate.UseVisualStyleBackColor = true;
            // 
            // vPointPaliers
            // 
            this.vPointPaliers.BackColor = System.Drawing.SystemColors.Window;
            this.vPointPaliers.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vPointPaliers.Location = new System.Drawing.Point(476, 3);
            this.vPointPaliers.Name = "vPointPaliers";
            this.vPointPaliers.Size = new System.Drawing.Size(115, 21);
            this.vPointPaliers.TabIndex = 4;
            this.vPointPaliers.DataChanged += new System.EventHandler(this.vPointPaliers_DataChanged);
            // 
            // vLabel15
            // 
            this.vLabel15.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel15.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel15.Location = new System.Drawing.Point(290, 2);
            this.vLabel15.Name = "vLabel15";
            this.vLabel15.Size = new System.Drawing.Size(101, 21);
            this.vLabel15.TabIndex = 3;
            this.vLabel15.Text = "Nombre de paliers";
            this.vLabel15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vSeparator3
            // 
            this.vSeparator3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.vSeparator3.BackColor = System.Drawing.SystemColors.Control;
            this.vSeparator3.ColorEnd = System.Drawing.SystemColors.Control;
            this.vSeparator3.ColorStart = System.Drawing.SystemColors.Control;
            this.vSeparator3.Location = new System.Drawing.Point(277, 6);
            this.vSeparator3.Name = "vSeparator3";
            this.vSeparator3.Size = new System.Drawing.Size(10, 326);
            this.vSeparator3.TabIndex = 2;
            this.vSeparator3.TabStop = false;
            this.vSeparator3.VerticalSeparator = true;
            // 
            // avPointDeclancheur
            // 
            this.avPointDeclancheur.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.avPointDeclancheur.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avPointDeclancheur.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avPointDeclancheur.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avPointDeclancheur.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avPointDeclancheur.DropDownWidth = 251;
            this.avPointDeclancheur.Enumeration = "ralrifen_Clients.Declancheur, Gestion";
            this.avPointDeclancheur.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avPointDeclancheur.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avPointDeclancheur.FormattingEnabled = true;
            this.avPointDeclancheur.Location = new System.Drawing.Point(6, 27);
            this.avPointDeclancheur.Name = "avPointDeclancheur";
            this.avPointDeclancheur.Size = new System.Drawing.Size(268, 21);
            this.avPointDeclancheur.TabIndex = 1;
            this.avPointDeclancheur.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vLabel14
            // 
            this.vLabel14.AutoSize = true;
            this.vLabel14.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel14.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel14.Location = new System.Drawing.Point(3, 11);
            this.vLabel14.Name = "vLabel14";
            this.vLabel14.Size = new System.Drawing.Size(122, 13);
            this.vLabel14.TabIndex = 0;
            this.vLabel14.Text = "Type de déclenchement";
            // 
            // vTabGP
            // 
            this.vTabGP.Controls.Add(this.vPanelPointVente);
            this.vTabGP.Controls.Add(this.vSeparator2);
            this.vTabGP.Controls.Add(this.vCheckPointFlottant);
            this.vTabGP.Controls.Add(this.vLabel11);
            this.vTabGP.Controls.Add(this.vNumericMois);
            this.vTabGP.Location = new System.Drawing.Point(4, 22);
            this.vTabGP.Name = "vTabGP";
            this.vTabGP.Size = new System.Drawing.Size(594, 335);
            this.vTabGP.TabIndex = 2;
            this.vTabGP.Text = "Gestion avancée des points";
            // 
            // vPanelPointVente
            // 
            this.vPanelPointVente.Controls.Add(this.vCheckVenteEnPoint);
            this.vPanelPointVente.Controls.Add(this.vPointMin);
            this.vPanelPointVente.Controls.Add(this.vCptMin);
            this.vPanelPointVente.Controls.Add(this.vLabel12);
            this.vPanelPointVente.Controls.Add(this.vAPoint);
            this.vPanelPointVente.Controls.Add(this.vVenteUniqueEnPoint);
            this.vPanelPointVente.Controls.Add(this.vLabel13);
            this.vPanelPointVente.Location = new System.Drawing.Point(3, 90);
            this.vPanelPointVente.Name = "vPanelPointVente";
            this.vPanelPointVente.Size = new System.Drawing.Size(271, 100);
            this.vPanelPointVente.TabIndex = 26;            
            // 
            // vCheckVenteEnPoint
            // 
            this.vCheckVenteEnPoint.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckVenteEnPoint.ImageFromIconPack = null;
            this.vCheckVenteEnPoint.Location = new System.Drawing.Point(0, 0);
            this.vCheckVenteEnPoint.Name = "vCheckVenteEnPoint";
            this.vCheckVenteEnPoint.Size = new System.Drawing.Size(199, 21);
            this.vCheckVenteEnPoint.TabIndex = 18;
            this.vCheckVenteEnPoint.Text = "Vente en point avec un minimum de";
            this.vToolTip.SetToolTip(this.vCheckVenteEnPoint, "Les articles peuvent être achetés en point 1 = une unité monétaire de vente. Les " +
        "points ne sont pas sécable");
            this.vCheckVenteEnPoint.UseVisualStyleBackColor = true;
            // 
            // vPointMin
            // 
            this.vPointMin.BackColor = System.Drawing.SystemColors.Window;
            this.vPointMin.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vPointMin.Location = new System.Drawing.Point(214, 0);
            this.vPointMin.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.vPointMin.Name = "vPointMin";
            this.vPointMin.Size = new System.Drawing.Size(57, 21);
            this.vPointMin.TabIndex = 21;            
            this.vToolTip.SetToolTip(this.vPointMin, "Nombre de points minimum pour la vente en point");
            // 
            // vCptMin
            // 
            this.vCptMin.BackColor = System.Drawing.SystemColors.Window;
            this.vCptMin.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vCptMin.Location = new System.Drawing.Point(214, 75);
            this.vCptMin.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.vCptMin.Name = "vCptMin";
            this.vCptMin.Size = new System.Drawing.Size(57, 21);
            this.vCptMin.TabIndex = 24;
            this.vToolTip.SetToolTip(this.vCptMin, "Les ventes en points sont possibles si et seulement si le compte est crédité d\'au" +
        " moins X points");
            // 
            // vLabel12
            // 
            this.vLabel12.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel12.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel12.Location = new System.Drawing.Point(26, 27);
            this.vLabel12.Name = "vLabel12";
            this.vLabel12.Size = new System.Drawing.Size(173, 21);
            this.vLabel12.TabIndex = 20;
            this.vLabel12.Text = "\"Arrondi points\"";
            this.vLabel12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vAPoint
            // 
            this.vAPoint.BackColor = System.Drawing.SystemColors.Window;
            this.vAPoint.DecimalPlaces = 2;
            this.vAPoint.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vAPoint.Location = new System.Drawing.Point(214, 27);
            this.vAPoint.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.vAPoint.Name = "vAPoint";
            this.vAPoint.Size = new System.Drawing.Size(57, 21);
            this.vAPoint.TabIndex = 19;            
            this.vToolTip.SetToolTip(this.vAPoint, "Somme a jouter dans les calcules des points ");
            // 
            // vVenteUniqueEnPoint
            // 
            this.vVenteUniqueEnPoint.BackColor = System.Drawing.SystemColors.Control;
            this.vVenteUniqueEnPoint.ImageFromIconPack = null;
            this.vVenteUniqueEnPoint.Location = new System.Drawing.Point(0, 51);
            this.vVenteUniqueEnPoint.Name = "vVenteUniqueEnPoint";
            this.vVenteUniqueEnPoint.Size = new System.Drawing.Size(199, 21);
            this.vVenteUniqueEnPoint.TabIndex = 22;
            this.vVenteUniqueEnPoint.Text = "Vente unique en point";
            this.vToolTip.SetToolTip(this.vVenteUniqueEnPoint, "Autorise les débits avec des ventes qu\'en point");
            this.vVenteUniqueEnPoint.UseVisualStyleBackColor = true;
            // 
            // vLabel13
            // 
            this.vLabel13.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel13.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel13.Location = new System.Drawing.Point(26, 75);
            this.vLabel13.Name = "vLabel13";
            this.vLabel13.Size = new System.Drawing.Size(153, 21);
            this.vLabel13.TabIndex = 23;
            this.vLabel13.Text = "Vente possible à partir de";
            this.vLabel13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vSeparator2
            // 
            this.vSeparator2.BackColor = System.Drawing.SystemColors.Control;
            this.vSeparator2.ColorEnd = System.Drawing.SystemColors.Control;
            this.vSeparator2.ColorStart = System.Drawing.SystemColors.Control;
            this.vSeparator2.Location = new System.Drawing.Point(3, 65);
            this.vSeparator2.Name = "vSeparator2";
            this.vSeparator2.Size = new System.Drawing.Size(268, 10);
            this.vSeparator2.TabIndex = 25;
            this.vSeparator2.TabStop = false;
            // 
            // vCheckPointFlottant
            // 
            this.vCheckPointFlottant.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckPointFlottant.ImageFromIconPack = null;
            this.vCheckPointFlottant.Location = new System.Drawing.Point(3, 3);
            this.vCheckPointFlottant.Name = "vCheckPointFlottant";
            this.vCheckPointFlottant.Size = new System.Drawing.Size(268, 17);
            this.vCheckPointFlottant.TabIndex = 17;
            this.vCheckPointFlottant.Text = "Gestion des points Flottants";
            this.vToolTip.SetToolTip(this.vCheckPointFlottant, "Les points de fidélité ont une duré de vie maximum");
            this.vCheckPointFlottant.UseVisualStyleBackColor = true;
            // 
            // vLabel11
            // 
            this.vLabel11.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel11.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel11.Location = new System.Drawing.Point(0, 26);
            this.vLabel11.Name = "vLabel11";
            this.vLabel11.Size = new System.Drawing.Size(208, 21);
            this.vLabel11.TabIndex = 15;
            this.vLabel11.Text = "Durée de vie maximum des points en mois";
            this.vLabel11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vNumericMois
            // 
            this.vNumericMois.BackColor = System.Drawing.SystemColors.Window;
            this.vNumericMois.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNumericMois.Location = new System.Drawing.Point(214, 26);
            this.vNumericMois.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.vNumericMois.Name = "vNumericMois";
            this.vNumericMois.Size = new System.Drawing.Size(57, 21);
            this.vNumericMois.TabIndex = 16;            
            // 
            // vPointAvantage
            // 
            this.vPointAvantage.Controls.Add(this.vPointPourcentage);
            this.vPointAvantage.Controls.Add(this.vPointTabAvantage);
            this.vPointAvantage.Controls.Add(this.vPointMontant);
            this.vPointAvantage.Controls.Add(this.vPointCadeaux);
            this.vPointAvantage.Location = new System.Drawing.Point(4, 22);
            this.vPointAvantage.Name = "vPointAvantage";
            this.vPointAvantage.Size = new System.Drawing.Size(594, 335);
            this.vPointAvantage.TabIndex = 1;
            this.vPointAvantage.Text = "Avantages des cartes à points";
            // 
            // vPointPourcentage
            // 
            this.vPointPourcentage.AutoSize = true;
            this.vPointPourcentage.BackColor = System.Drawing.SystemColors.Control;
            this.vPointPourcentage.ImageFromIconPack = null;
            this.vPointPourcentage.Location = new System.Drawing.Point(316, 3);
            this.vPointPourcentage.Name = "vPointPourcentage";
            this.vPointPourcentage.Size = new System.Drawing.Size(87, 17);
            this.vPointPourcentage.TabIndex = 3;
            this.vPointPourcentage.Text = "Pourcentage";
            this.vToolTip.SetToolTip(this.vPointPourcentage, "Le montant de la remise est défini par un pourcentage du débit en cours");
            this.vPointPourcentage.UseVisualStyleBackColor = true;
            this.vPointPourcentage.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vPointTabAvantage
            // 
            this.vPointTabAvantage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vPointTabAvantage.Controls.Add(this.vPointTabCadeaux);
            this.vPointTabAvantage.Controls.Add(this.vPointTabMontant);
            this.vPointTabAvantage.Controls.Add(this.vPointTabPourcentage);
            this.vPointTabAvantage.Location = new System.Drawing.Point(0, 26);
            this.vPointTabAvantage.Name = "vPointTabAvantage";
            this.vPointTabAvantage.SelectedIndex = 0;
            this.vPointTabAvantage.Size = new System.Drawing.Size(594, 310);
            this.vPointTabAvantage.TabIndex = 2;
            // 
            // vPointTabCadeaux
            // 
            this.vPointTabCadeaux.Controls.Add(this.vBPCSup);
            this.vPointTabCadeaux.Controls.Add(this.vBPCModif);
            this.vPointTabCadeaux.Controls.Add(this.vBPCCreate);
            this.vPointTabCadeaux.Controls.Add(this.TWListePointCadeaux);
            this.vPointTabCadeaux.Location = new System.Drawing.Point(4, 22);
            this.vPointTabCadeaux.Name = "vPointTabCadeaux";
            this.vPointTabCadeaux.Size = new System.Drawing.Size(586, 284);
            this.vPointTabCadeaux.TabIndex = 0;
            this.vPointTabCadeaux.Text = "Cadeaux";
            // 
            // vBPCSup
            // 
            this.vBPCSup.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Delete;
            this.vBPCSup.Location = new System.Drawing.Point(161, 261);
            this.vBPCSup.Name = "vBPCSup";
            this.vBPCSup.TabIndex = 3;
            this.vBPCSup.UseVisualStyleBackColor = true;
            // 
            // vBPCModif
            // 
            this.vBPCModif.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Edit;
            this.vBPCModif.Location = new System.Drawing.Point(80, 261);
            this.vBPCModif.Name = "vBPCModif";
            this.vBPCModif.TabIndex = 2;
            this.vBPCModif.UseVisualStyleBackColor = true;
            // 
            // vBPCCreate
            // 
            this.vBPCCreate.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Create;
            this.vBPCCreate.Location = new System.Drawing.Point(-1, 261);
            this.vBPCCreate.Name = "vBPCCreate";
            this.vBPCCreate.TabIndex = 1;
            this.vBPCCreate.UseVisualStyleBackColor = true;
            // 
            // TWListePointCadeaux
            // 
            this.TWListePointCadeaux.ActiveLecture = false;
            this.TWListePointCadeaux.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.TWListePointCadeaux.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.TWListePointCadeaux.BClone = null;
            this.TWListePointCadeaux.BCreer = this.vBPCCreate;
            this.TWListePointCadeaux.BModifier = this.vBPCModif;
            this.TWListePointCadeaux.BSelect = null;
            this.TWListePointCadeaux.BSupprimer = this.vBPCSup;
            this.TWListePointCadeaux.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.TWListePointCadeaux.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.TWListePointCadeaux.ColorGrille = System.Drawing.Color.LightGray;
            this.TWListePointCadeaux.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.TWListePointCadeaux.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.TWListePointCadeaux.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.TWListePointCadeaux.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.TWListePointCadeaux.FenetrePop = false;
            this.TWListePointCadeaux.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.TWListePointCadeaux.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.TWListePointCadeaux.Location = new System.Drawing.Point(0, 0);
            this.TWListePointCadeaux.Metro = false;
            this.TWListePointCadeaux.Name = "TWListePointCadeaux";
            this.TWListePointCadeaux.SelectNiveauTree = ((byte)(0));
            this.TWListePointCadeaux.Size = new System.Drawing.Size(586, 255);
            this.TWListePointCadeaux.TabIndex = 0;
            this.TWListePointCadeaux.TailleHeader = 20;
            this.TWListePointCadeaux.Tailleligne = 18;
            this.TWListePointCadeaux.TailleSupHeader = 20;
            this.TWListePointCadeaux.TreeColumn = null;
            this.TWListePointCadeaux.TypeFormSaisie = "Clients.Carte.ParamFiltre,Clients";
            this.TWListePointCadeaux.EventApresValidation += new System.EventHandler(this.TWListePointCadeaux_EventApresValidation);
            this.TWListePointCadeaux.EventCreation += new Listes.EventData(this._EventCreation);
            this.TWListePointCadeaux.EventModification += new Listes.EventData(this._EventModification);
            this.TWListePointCadeaux.EventSuppression += new Listes.EventData(this._EventSuppression);
            // 
            // vPointTabMontant
            // 
            this.vPointTabMontant.Controls.Add(this.vSuppPoint);
            this.vPointTabMontant.Controls.Add(this.vAddPoint);
            this.vPointTabMontant.Controls.Add(this.ListPointMontant);
            this.vPointTabMontant.Controls.Add(this.vEnChequeCadeaux);
            this.vPointTabMontant.Location = new System.Drawing.Point(4, 22);
            this.vPointTabMontant.Name = "vPointTabMontant";
            this.vPointTabMontant.Size = new System.Drawing.Size(586, 284);
            this.vPointTabMontant.TabIndex = 1;
            this.vPointTabMontant.Text = "Montant";
            // 
            // vSuppPoint
            // 
            this.vSuppPoint.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Delete;
            this.vSuppPoint.Location = new System.Drawing.Point(81, 261);
            this.vSuppPoint.Name = "vSuppPoint";
            this.vSuppPoint.TabIndex = 3;
            this.vSuppPoint.UseVisualStyleBackColor = true;
            this.vSuppPoint.Click += new System.EventHandler(this.vSuppPoint_Click);
            // 
            // vAddPoint
            // 
            this.vAddPoint.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Add;
            this.vAddPoint.Location = new System.Drawing.Point(0, 261);
            this.vAddPoint.Name = "vAddPoint";
            this.vAddPoint.TabIndex = 2;
            this.vAddPoint.UseVisualStyleBackColor = true;
            this.vAddPoint.Click += new System.EventHandler(this.vAddPoint_Click);
            // 
            // ListPointMontant
            // 
            this.ListPointMontant.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListPointMontant.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListPointMontant.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListPointMontant.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListPointMontant.ColorGrille = System.Drawing.Color.LightGray;
            this.ListPointMontant.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListPointMontant.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListPointMontant.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListPointMontant.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListPointMontant.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader16,
            this.bColumnHeader15});
            this.ListPointMontant.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListPointMontant.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListPointMontant.Location = new System.Drawing.Point(0, 0);
            this.ListPointMontant.Metro = false;
            this.ListPointMontant.Name = "ListPointMontant";
            this.ListPointMontant.SaisieBox = true;
            this.ListPointMontant.Size = new System.Drawing.Size(586, 255);
            this.ListPointMontant.TabIndex = 0;
            this.ListPointMontant.TailleHeader = 20;
            this.ListPointMontant.Tailleligne = 18;
            this.ListPointMontant.TailleSupHeader = 20;
            this.ListPointMontant.Text = "bListView10";
            this.ListPointMontant.TreeColumn = null;
            // 
            // bColumnHeader16
            // 
            this.bColumnHeader16.AutoTrie = false;
            this.bColumnHeader16.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bColumnHeader16.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader16.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader16.ColonneEdit = true;
            this.bColumnHeader16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader16.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader16.FormatChamp = RepCommon.ColumnCasing.Disable;
            this.bColumnHeader16.IconPackImg = null;
            this.bColumnHeader16.ListView = this.ListPointMontant;
            this.bColumnHeader16.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader16.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader16.Text = "Montant";
            this.bColumnHeader16.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader16.Width = 73;
            // 
            // bColumnHeader15
            // 
            this.bColumnHeader15.AutoTrie = false;
            this.bColumnHeader15.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bColumnHeader15.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader15.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader15.ColonneEdit = true;
            this.bColumnHeader15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader15.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader15.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader15.IconPackImg = null;
            this.bColumnHeader15.ListView = this.ListPointMontant;
            this.bColumnHeader15.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader15.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader15.Text = "Nombre de points";
            this.bColumnHeader15.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader15.Width = 100;
            // 
            // vEnChequeCadeaux
            // 
            this.vEnChequeCadeaux.BackColor = System.Drawing.SystemColors.Control;
            this.vEnChequeCadeaux.ImageFromIconPack = null;
            this.vEnChequeCadeaux.Location = new System.Drawing.Point(335, 264);
            this.vEnChequeCadeaux.Name = "vEnChequeCadeaux";
            this.vEnChequeCadeaux.Size = new System.Drawing.Size(236, 18);
            this.vEnChequeCadeaux.TabIndex = 1;
            this.vEnChequeCadeaux.Text = "Créer et éditer un chèque cadeau";
            this.vEnChequeCadeaux.UseVisualStyleBackColor = true;
            this.vEnChequeCadeaux.CheckedChanged += new System.EventHandler(this.vEnChequeCadeaux_CheckedChanged);
            // 
            // vPointTabPourcentage
            // 
            this.vPointTabPourcentage.Controls.Add(this.vSuppPointP);
            this.vPointTabPourcentage.Controls.Add(this.vAddPointP);
            this.vPointTabPourcentage.Controls.Add(this.ListPointPourcentage);
            this.vPointTabPourcentage.Controls.Add(this.vEnChequeCadeauxP);
            this.vPointTabPourcentage.Location = new System.Drawing.Point(4, 22);
            this.vPointTabPourcentage.Name = "vPointTabPourcentage";
            this.vPointTabPourcentage.Size = new System.Drawing.Size(586, 284);
            this.vPointTabPourcentage.TabIndex = 2;
            this.vPointTabPourcentage.Text = "Pourcentage";
            // 
            // vSuppPointP
            // 
            this.vSuppPointP.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Delete;
            this.vSuppPointP.Location = new System.Drawing.Point(81, 261);
            this.vSuppPointP.Name = "vSuppPointP";
            this.vSuppPointP.TabIndex = 7;
            this.vSuppPointP.UseVisualStyleBackColor = true;
            this.vSuppPointP.Click += new System.EventHandler(this.vSuppPointP_Click);
            // 
            // vAddPointP
            // 
            this.vAddPointP.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Add;
            this.vAddPointP.Location = new System.Drawing.Point(0, 261);
            this.vAddPointP.Name = "vAddPointP";
            this.vAddPointP.TabIndex = 6;
            this.vAddPointP.UseVisualStyleBackColor = true;
            this.vAddPointP.Click += new System.EventHandler(this.vAddPointP_Click);
            // 
            // ListPointPourcentage
            // 
            this.ListPointPourcentage.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.ListPointPourcentage.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.ListPointPourcentage.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.ListPointPourcentage.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.ListPointPourcentage.ColorGrille = System.Drawing.Color.LightGray;
            this.ListPointPourcentage.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(242)))), ((int)(((byte)(250)))));
            this.ListPointPourcentage.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.ListPointPourcentage.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(219)))), ((int)(((byte)(248)))));
            this.ListPointPourcentage.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.ListPointPourcentage.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader11,
            this.bColumnHeader14});
            this.ListPointPourcentage.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.ListPointPourcentage.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.ListPointPourcentage.Location = new System.Drawing.Point(0, 0);
            this.ListPointPourcentage.Metro = false;
            this.ListPointPourcentage.Name = "ListPointPourcentage";
            this.ListPointPourcentage.SaisieBox = true;
            this.ListPointPourcentage.Size = new System.Drawing.Size(586, 255);
            this.ListPointPourcentage.TabIndex = 4;
            this.ListPointPourcentage.TailleHeader = 20;
            this.ListPointPourcentage.Tailleligne = 18;
            this.ListPointPourcentage.TailleSupHeader = 20;
            this.ListPointPourcentage.Text = "bListView10";
            this.ListPointPourcentage.TreeColumn = null;
            // 
            // bColumnHeader11
            // 
            this.bColumnHeader11.AutoTrie = false;
            this.bColumnHeader11.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader11.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader11.ColonneEdit = true;
            this.bColumnHeader11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader11.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader11.FormatChamp = RepCommon.ColumnCasing.IntPositive;
            this.bColumnHeader11.IconPackImg = null;
            this.bColumnHeader11.ListView = this.ListPointPourcentage;
            this.bColumnHeader11.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader11.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader11.Text = "Pourcentage";
            this.bColumnHeader11.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.ComBobox;
            this.bColumnHeader11.Width = 90;
            // 
            // bColumnHeader14
            // 
            this.bColumnHeader14.AutoTrie = false;
            this.bColumnHeader14.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader14.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader14.ColonneEdit = true;
            this.bColumnHeader14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader14.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader14.FormatChamp = RepCommon.ColumnCasing.Humanized;
            this.bColumnHeader14.IconPackImg = null;
            this.bColumnHeader14.ListView = this.ListPointPourcentage;
            this.bColumnHeader14.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader14.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader14.Text = "Nombre de points";
            this.bColumnHeader14.TypeSaisie = Listes.BColumnHeader.TypeSaisieX.Tdecimal;
            this.bColumnHeader14.Width = 90;
            // 
            // vEnChequeCadeauxP
            // 
            this.vEnChequeCadeauxP.BackColor = System.Drawing.SystemColors.Control;
            this.vEnChequeCadeauxP.ImageFromIconPack = null;
            this.vEnChequeCadeauxP.Location = new System.Drawing.Point(347, 264);
            this.vEnChequeCadeauxP.Name = "vEnChequeCadeauxP";
            this.vEnChequeCadeauxP.Size = new System.Drawing.Size(236, 18);
            this.vEnChequeCadeauxP.TabIndex = 5;
            this.vEnChequeCadeauxP.Text = "Créer et éditer un chèque cadeau";
            this.vEnChequeCadeauxP.UseVisualStyleBackColor = true;
            this.vEnChequeCadeauxP.CheckedChanged += new System.EventHandler(this.vEnChequeCadeauxP_CheckedChanged);
            // 
            // vPointMontant
            // 
            this.vPointMontant.AutoSize = true;
            this.vPointMontant.BackColor = System.Drawing.SystemColors.Control;
            this.vPointMontant.ImageFromIconPack = null;
            this.vPointMontant.Location = new System.Drawing.Point(219, 3);
            this.vPointMontant.Name = "vPointMontant";
            this.vPointMontant.Size = new System.Drawing.Size(65, 17);
            this.vPointMontant.TabIndex = 1;
            this.vPointMontant.Text = "Montant";
            this.vPointMontant.UseVisualStyleBackColor = true;
            this.vPointMontant.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vPointCadeaux
            // 
            this.vPointCadeaux.AutoSize = true;
            this.vPointCadeaux.BackColor = System.Drawing.SystemColors.Control;
            this.vPointCadeaux.ImageFromIconPack = null;
            this.vPointCadeaux.Location = new System.Drawing.Point(3, 3);
            this.vPointCadeaux.Name = "vPointCadeaux";
            this.vPointCadeaux.Size = new System.Drawing.Size(169, 17);
            this.vPointCadeaux.TabIndex = 0;
            this.vPointCadeaux.Text = "Cadeaux (Limités à 50 articles)";
            this.vPointCadeaux.UseVisualStyleBackColor = true;
            this.vPointCadeaux.DataChanged += new System.EventHandler(this._DataChanged);
            // 
            // vTArrondi
            // 
            this.vTArrondi.Controls.Add(this.controlArrondi1);
            this.vTArrondi.Location = new System.Drawing.Point(4, 22);
            this.vTArrondi.Name = "vTArrondi";
            this.vTArrondi.Size = new System.Drawing.Size(602, 361);
            this.vTArrondi.TabIndex = 6;
            this.vTArrondi.Text = "Arrondi";
            // 
            // controlArrondi1
            // 
            this.controlArrondi1.BackColor = System.Drawing.SystemColors.Control;
            this.controlArrondi1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlArrondi1.Location = new System.Drawing.Point(0, 0);
            this.controlArrondi1.Name = "controlArrondi1";
            this.controlArrondi1.Size = new System.Drawing.Size(602, 361);
            this.controlArrondi1.TabIndex = 0;
            // 
            // avPlugin
            // 
            this.avPlugin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.avPlugin.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avPlugin.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avPlugin.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avPlugin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avPlugin.DropDownWidth = 129;
            this.avPlugin.Enumeration = "ralrifen_Clients.PluginFID, Gestion";
            this.avPlugin.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avPlugin.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avPlugin.FormattingEnabled = true;
            this.avPlugin.Location = new System.Drawing.Point(388, 3);
            this.avPlugin.Name = "avPlugin";
            this.avPlugin.Size = new System.Drawing.Size(211, 21);
            this.avPlugin.TabIndex = 3;
            this.avPlugin.SelectedIndexChanged += new System.EventHandler(this.avPlugin_SelectedIndexChanged);
            // 
            // vLabel17
            // 
            this.vLabel17.AutoSize = true;
            this.vLabel17.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel17.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel17.Location = new System.Drawing.Point(304, 6);
            this.vLabel17.Name = "vLabel17";
            this.vLabel17.Size = new System.Drawing.Size(84, 13);
            this.vLabel17.TabIndex = 2;
            this.vLabel17.Text = "Module de carte";
            // 
            // bColumnHeader6
            // 
            this.bColumnHeader6.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader6.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader6.IconPackImg = null;
            this.bColumnHeader6.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader6.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader6.Width = 90;
            // 
            // bType
            // 
            this.bType.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bType.ColForeColor = System.Drawing.Color.Black;
            this.bType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bType.FormatChamp = RepCommon.ColumnCasing.LowerHumanized;
            this.bType.IconPackImg = null;
            this.bType.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bType.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bType.Width = 90;
            // 
            // bValeur
            // 
            this.bValeur.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bValeur.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bValeur.ColForeColor = System.Drawing.Color.Black;
            this.bValeur.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bValeur.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bValeur.FormatChamp = RepCommon.ColumnCasing.NumPositive;
            this.bValeur.IconPackImg = null;
            this.bValeur.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bValeur.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bValeur.Width = 50;
            // 
            // avTypeCarte
            // 
            this.avTypeCarte.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avTypeCarte.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avTypeCarte.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avTypeCarte.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avTypeCarte.DropDownWidth = 268;
            this.avTypeCarte.Enumeration = "ralrifen_Clients.TypeCarte, Gestion";
            this.avTypeCarte.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avTypeCarte.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avTypeCarte.FormattingEnabled = true;
            this.avTypeCarte.Location = new System.Drawing.Point(388, 30);
            this.avTypeCarte.Name = "avTypeCarte";
            this.avTypeCarte.Size = new System.Drawing.Size(211, 21);
            this.avTypeCarte.TabIndex = 5;
            this.avTypeCarte.DataChanged += new System.EventHandler(this.avTypeCarte_DataChanged);
            // 
            // ParamTypeCarteModif
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.avPlugin);
            this.Controls.Add(this.vLabel17);
            this.Controls.Add(this.vTabTypeCarte);
            this.Controls.Add(this.avTypeCarte);
            this.Controls.Add(this.vLabel2);
            this.Controls.Add(this.vLabel1);
            this.Controls.Add(this.vLibelle);
            this.Name = "ParamTypeCarteModif";
            this.Size = new System.Drawing.Size(611, 444);
            this.vTabTypeCarte.ResumeLayout(false);
            this.vCommun.ResumeLayout(false);
            this.vCommun.PerformLayout();
            this.vmMagasin.ResumeLayout(false);
            this.vFiltre.ResumeLayout(false);
            this.vRemise.ResumeLayout(false);
            this.vFidelite.ResumeLayout(false);
            this.vFideliteCalcul.ResumeLayout(false);
            this.vTabFildeliteCAvantage.ResumeLayout(false);
            this.vTabFildeliteCAvantage.PerformLayout();
            this.vFideliteAvantage.ResumeLayout(false);
            this.vFideliteAvantage.PerformLayout();
            this.vFideliteTabAvantage.ResumeLayout(false);
            this.vFideliteTabCadeaux.ResumeLayout(false);
            this.vSplitContainer1.Panel1.ResumeLayout(false);
            this.vSplitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vSplitContainer1)).EndInit();
            this.vSplitContainer1.ResumeLayout(false);
            this.vFideliteTabP100.ResumeLayout(false);
            this.vFideliteTabMontanFix.ResumeLayout(false);
            this.vFideliteTabMessage.ResumeLayout(false);
            this.vFideliteTabMessage.PerformLayout();
            this.vPoint.ResumeLayout(false);
            this.vPointCalcul.ResumeLayout(false);
            this.vTabPointCAvantage.ResumeLayout(false);
            this.vTabPointCAvantage.PerformLayout();
            this.vTabGP.ResumeLayout(false);
            this.vPanelPointVente.ResumeLayout(false);
            this.vPointAvantage.ResumeLayout(false);
            this.vPointAvantage.PerformLayout();
            this.vPointTabAvantage.ResumeLayout(false);
            this.vPointTabCadeaux.ResumeLayout(false);
            this.vPointTabMontant.ResumeLayout(false);
            this.vPointTabPourcentage.ResumeLayout(false);
            this.vTArrondi.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
