namespace GestionVteBis.Cartepaiement
{
	partial class AddInfoCarteNF525
	{
		private System.ComponentModel.IContainer components;
		private VegaControl.Templates.VButtonTemplate vAnnuler;
		private VegaControl.Templates.VButtonTemplate vOk;
		private VegaControl.VTabControl vTabControl1;
		private VegaControl.VTabPage vTabPage1;
		private VegaControl.VLabel vLabel1;
		private AvTextBox.AvRechFile avRechClient;
		private VegaControl.Templates.VButtonTemplate vModifier;
		private VegaControl.Templates.VButtonTemplate vCreer;
		private AvForm.AvDate avDate1;
		private VegaControl.VLabel vLabel2;
		private VegaControl.VTextBox vTextBox1;
		private VegaControl.VLabel vLabel3;
		private LienSGBDM.UIs.SchemaTextBox schemaTextBox1;
		private LienSGBDM.UIs.FileSchema fileCP_Carte;
		private VegaControl.VLabel vLabel4;
		private VegaControl.VLabel vLabel5;
		private LienSGBDM.UIs.SchemaTextBox schemaTextBox2;
		private VegaControl.VSeparator vSeparator1;
		private VegaControl.VLabel vLabel6;
		private LienSGBDM.UIs.SchemaNumericUpDown vValeur;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.vAnnuler = new VegaControl.Templates.VButtonTemplate();
			this.vOk = new VegaControl.Templates.VButtonTemplate();
			this.vTabControl1 = new VegaControl.VTabControl();
			this.vTabPage1 = new VegaControl.VTabPage();
			this.vLabel6 = new VegaControl.VLabel();
			this.vValeur = new LienSGBDM.UIs.SchemaNumericUpDown();
			this.fileCP_Carte = new LienSGBDM.UIs.FileSchema(this.components);
			this.vSeparator1 = new VegaControl.VSeparator();
			this.vLabel5 = new VegaControl.VLabel();
			this.schemaTextBox2 = new LienSGBDM.UIs.SchemaTextBox();
			this.schemaTextBox1 = new LienSGBDM.UIs.SchemaTextBox();
			this.vLabel4 = new VegaControl.VLabel();
			this.vTextBox1 = new VegaControl.VTextBox();
			this.vLabel3 = new VegaControl.VLabel();
			this.vLabel2 = new VegaControl.VLabel();
			this.avDate1 = new AvForm.AvDate();
			this.vModifier = new VegaControl.Templates.VButtonTemplate();
			this.vLabel1 = new VegaControl.VLabel();
			this.vCreer = new VegaControl.Templates.VButtonTemplate();
			this.avRechClient = new AvTextBox.AvRechFile();
			this.vTabControl1.SuspendLayout();
			this.vTabPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// vAnnuler
			// 
			this.vAnnuler.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Annuler;
			this.vAnnuler.Location = new System.Drawing.Point(366, 263);
			this.vAnnuler.Name = "vAnnuler";
			this.vAnnuler.TabIndex = 2;
			this.vToolTip.SetToolTip(this.vAnnuler, "Annule la modification des données et revient aux valeurs précédentes");
			this.vAnnuler.UseVisualStyleBackColor = true;
			this.vAnnuler.Click += new System.EventHandler(this.vAnnuler_Click);
			// 
			// vOk
			// 
			this.vOk.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Ok;
			this.vOk.Location = new System.Drawing.Point(285, 263);
			this.vOk.Name = "vOk";
			this.vOk.TabIndex = 1;
			this.vToolTip.SetToolTip(this.vOk, "Valide les modifications et ferme la fenêtre");
			this.vOk.UseVisualStyleBackColor = true;
			this.vOk.Click += new System.EventHandler(this.vOk_Click);
			// 
			// vTabControl1
			// 
			this.vTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.vTabControl1.Controls.Add(this.vTabPage1);
			this.vTabControl1.Location = new System.Drawing.Point(12, 12);
			this.vTabControl1.Name = "vTabControl1";
			this.vTabControl1.SelectedIndex = 0;
			this.vTabControl1.Size = new System.Drawing.Size(429, 245);
			this.vTabControl1.TabIndex = 0;
			this.vTabControl1.TabStop = false;
			this.vToolTip.SetToolTip(this.vTabControl1, "");
			// 
			// vTabPage1
			// 
			this.vTabPage1.Controls.Add(this.vLabel6);
			this.vTabPage1.Controls.Add(this.vValeur);
			this.vTabPage1.Controls.Add(this.vSeparator1);
			this.vTabPage1.Controls.Add(this.schemaTextBox2);
			this.vTabPage1.Controls.Add(this.schemaTextBox1);
			this.vTabPage1.Controls.Add(this.vLabel4);
			this.vTabPage1.Controls.Add(this.vTextBox1);
			this.vTabPage1.Controls.Add(this.vLabel3);
			this.vTabPage1.Controls.Add(this.vLabel2);
			this.vTabPage1.Controls.Add(this.avDate1);
			this.vTabPage1.Controls.Add(this.vModifier);
			this.vTabPage1.Controls.Add(this.vLabel1);
			this.vTabPage1.Controls.Add(this.vCreer);
			this.vTabPage1.Controls.Add(this.avRechClient);
			this.vTabPage1.Controls.Add(this.vLabel5);
			this.vTabPage1.Location = new System.Drawing.Point(4, 22);
			this.vTabPage1.Name = "vTabPage1";
			this.vTabPage1.Size = new System.Drawing.Size(421, 219);
			this.vTabPage1.TabIndex = 0;
			this.vTabPage1.Text = "Informations";
			this.vToolTip.SetToolTip(this.vTabPage1, "");
			// 
			// vLabel6
			// 
			this.vLabel6.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel6.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel6.Location = new System.Drawing.Point(3, 123);
			this.vLabel6.Name = "vLabel6";
			this.vLabel6.Size = new System.Drawing.Size(103, 21);
			this.vLabel6.TabIndex = 8;
			this.vLabel6.Text = "&Montant sur la carte";
			this.vLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vLabel6, "");
			// 
			// vValeur
			// 
			this.vValeur.AutoIntervale = false;
			this.vValeur.BackColor = System.Drawing.SystemColors.Window;
			this.vValeur.Champs = "valeur";
			this.vValeur.FileSchema = this.fileCP_Carte;
			this.vValeur.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vValeur.Location = new System.Drawing.Point(136, 123);
			this.vValeur.Maximum = new decimal(new int[] {
			1000000000,
			0,
			0,
			0});
			this.vValeur.Name = "vValeur";
			this.vValeur.Size = new System.Drawing.Size(101, 21);
			this.vValeur.TabIndex = 9;
			this.vToolTip.SetToolTip(this.vValeur, "");
			// 
			// fileCP_Carte
			// 
			this.fileCP_Carte.Table = "cp_carte";
			// 
			// vSeparator1
			// 
			this.vSeparator1.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator1.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator1.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator1.Location = new System.Drawing.Point(6, 150);
			this.vSeparator1.Name = "vSeparator1";
			this.vSeparator1.Size = new System.Drawing.Size(402, 10);
			this.vSeparator1.TabIndex = 10;
			this.vSeparator1.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator1, "");
			// 
			// vLabel5
			// 
			this.vLabel5.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel5.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel5.Location = new System.Drawing.Point(3, 191);
			this.vLabel5.Name = "vLabel5";
			this.vLabel5.Size = new System.Drawing.Size(142, 21);
			this.vLabel5.TabIndex = 13;
			this.vLabel5.Text = "Ressaisie du m&ot de passe";
			this.vLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vLabel5, "");
			// 
			// schemaTextBox2
			// 
			this.schemaTextBox2.Champs = "code";
			this.schemaTextBox2.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
			this.schemaTextBox2.FileSchema = this.fileCP_Carte;
			this.schemaTextBox2.ForceColor = false;
			this.schemaTextBox2.Location = new System.Drawing.Point(136, 192);
			this.schemaTextBox2.Name = "schemaTextBox2";
			this.schemaTextBox2.PasswordChar = '*';
			this.schemaTextBox2.Size = new System.Drawing.Size(272, 20);
			this.schemaTextBox2.SupportTransparency = false;
			this.schemaTextBox2.TabIndex = 14;
			this.schemaTextBox2.TextInterieur = "";
			this.vToolTip.SetToolTip(this.schemaTextBox2, "");
			// 
			// schemaTextBox1
			// 
			this.schemaTextBox1.Champs = "code";
			this.schemaTextBox1.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
			this.schemaTextBox1.FileSchema = this.fileCP_Carte;
			this.schemaTextBox1.ForceColor = false;
			this.schemaTextBox1.Location = new System.Drawing.Point(136, 166);
			this.schemaTextBox1.Name = "schemaTextBox1";
			this.schemaTextBox1.PasswordChar = '*';
			this.schemaTextBox1.Size = new System.Drawing.Size(272, 20);
			this.schemaTextBox1.SupportTransparency = false;
			this.schemaTextBox1.TabIndex = 12;
			this.schemaTextBox1.TextInterieur = "";
			this.vToolTip.SetToolTip(this.schemaTextBox1, "");
			// 
			// vLabel4
			// 
			this.vLabel4.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel4.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel4.Location = new System.Drawing.Point(3, 166);
			this.vLabel4.Name = "vLabel4";
			this.vLabel4.Size = new System.Drawing.Size(127, 21);
			this.vLabel4.TabIndex = 11;
			this.vLabel4.Text = "&Mot de passe ";
			this.vLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vLabel4, "");
			// 
			// vTextBox1
			// 
			this.vTextBox1.ForceColor = false;
			this.vTextBox1.Location = new System.Drawing.Point(136, 14);
			this.vTextBox1.Name = "vTextBox1";
			this.vTextBox1.Size = new System.Drawing.Size(272, 20);
			this.vTextBox1.SupportTransparency = false;
			this.vTextBox1.TabIndex = 1;
			this.vTextBox1.TextInterieur = "";
			this.vToolTip.SetToolTip(this.vTextBox1, "");
			// 
			// vLabel3
			// 
			this.vLabel3.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel3.Location = new System.Drawing.Point(3, 13);
			this.vLabel3.Name = "vLabel3";
			this.vLabel3.Size = new System.Drawing.Size(127, 21);
			this.vLabel3.TabIndex = 0;
			this.vLabel3.Text = "&Code barres de la carte";
			this.vLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vLabel3, "");
			// 
			// vLabel2
			// 
			this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel2.Location = new System.Drawing.Point(3, 40);
			this.vLabel2.Name = "vLabel2";
			this.vLabel2.Size = new System.Drawing.Size(103, 21);
			this.vLabel2.TabIndex = 2;
			this.vLabel2.Text = "&Date de début";
			this.vLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vLabel2, "");
			// 
			// avDate1
			// 
			this.avDate1.BackColor = System.Drawing.SystemColors.Control;
			this.avDate1.DateMin = null;
			this.avDate1.Location = new System.Drawing.Point(136, 40);
			this.avDate1.Name = "avDate1";
			this.avDate1.Size = new System.Drawing.Size(101, 21);
			this.avDate1.TabIndex = 3;
			this.vToolTip.SetToolTip(this.avDate1, "Date de début de validité de la carte");
			// 
			// vModifier
			// 
			this.vModifier.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Modifier;
			this.vModifier.Enabled = false;
			this.vModifier.Location = new System.Drawing.Point(217, 94);
			this.vModifier.Name = "vModifier";
			this.vModifier.TabIndex = 7;
			this.vModifier.TabStop = false;
			this.vToolTip.SetToolTip(this.vModifier, "Modifie l'enregistrement actuellement sélectionné");
			this.vModifier.UseVisualStyleBackColor = true;
			this.vModifier.Click += new System.EventHandler(this.vModifier_Click);
			// 
			// vLabel1
			// 
			this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel1.Location = new System.Drawing.Point(3, 67);
			this.vLabel1.Name = "vLabel1";
			this.vLabel1.Size = new System.Drawing.Size(103, 21);
			this.vLabel1.TabIndex = 4;
			this.vLabel1.Text = "&Client";
			this.vLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vLabel1, "");
			// 
			// vCreer
			// 
			this.vCreer.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Creer;
			this.vCreer.Location = new System.Drawing.Point(136, 94);
			this.vCreer.Name = "vCreer";
			this.vCreer.TabIndex = 6;
			this.vCreer.TabStop = false;
			this.vToolTip.SetToolTip(this.vCreer, "Crée un nouvel enregistrement");
			this.vCreer.UseVisualStyleBackColor = true;
			this.vCreer.Click += new System.EventHandler(this.vCreer_Click);
			// 
			// avRechClient
			// 
			this.avRechClient.BackColor = System.Drawing.SystemColors.Control;
			this.avRechClient.FormSize = new System.Drawing.Size(0, 0);
			this.avRechClient.IgnoreRef = "";
			this.avRechClient.Location = new System.Drawing.Point(136, 67);
			this.avRechClient.Name = "avRechClient";
			this.avRechClient.Size = new System.Drawing.Size(272, 21);
			this.avRechClient.TabIndex = 5;
			this.avRechClient.TableToUse = AvTextBox.AvRechFile.table.Clients;
			this.vToolTip.SetToolTip(this.avRechClient, "");
			this.avRechClient.DataValidated += new System.EventHandler(this.avRechClient_DataValidated);
			// 
			// AddInfoCarteNF525
			// 
			this.AcceptButton = this.vOk;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.vAnnuler;
			this.ClientSize = new System.Drawing.Size(453, 298);
			this.Controls.Add(this.vTabControl1);
			this.Controls.Add(this.vOk);
			this.Controls.Add(this.vAnnuler);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AddInfoCarteNF525";
			this.Text = "Complément d'informations sur la carte pré-payée";
			this.vToolTip.SetToolTip(this, "");
			this.Shown += new System.EventHandler(this.AddInfoCarte_Shown);
			this.vTabControl1.ResumeLayout(false);
			this.vTabPage1.ResumeLayout(false);
			this.vTabPage1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
