/*
 * Shows a dialog that gathers extra details for a prepaid card held in a MetierCPCarte: start
 * date, password typed twice, barcode, client and amount. The constructor copies the card's
 * current values into the controls and enables each field according to the card's OptionCP flags,
 * and the Shown handler then loads the amount. On OK, vOk_Click checks every input, marking each
 * bad control with VCtrlHotSpot, then writes the values back to MetierCPCarte. When a barcode is
 * required, it first looks in the database for another card with the same code before closing. The
 * Créer and Modifier buttons open a client record window, and a validated record becomes the
 * chosen client.
 */
#pragma warning disable 109

#region Import

using System;
using System.Windows.Forms;
using System.Xml.XPath;
using AvForm;
using Listes;
using LoadResources;
using logger;
using LienSGBDM;
using LienSGBDM.UIs;
using RepGestionBase;
using Clients;
using ralrifen_Clients;
using RepMetier;
using AvControl;
using AvTextBox;
using Filters;
using CustomReports;
using DesignProgress;
using TemplateObjet.API;

#endregion

namespace GestionVteBis.Cartepaiement
{
	public partial class AddInfoCarteNF525 : VForm
	{
		private TOptionCP _OptionCP;
		public RepMetier.MetierCPCarte MetierCPCarte;
		private DateTime _DateVte;
		
        /// <summary>
        /// DialogResult starts as Cancel, so closing the window any other way than a successful OK
        /// reports Cancel.
        /// </summary>
        public AddInfoCarteNF525()
        {
            InitializeComponent();
            this.DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// The card must carry MetierCPParam.OptionCP. The start date falls back to DateVte when
        /// the card has none, and DateVte is kept as the lower bound checked in vOk_Click.
        /// </summary>
        public AddInfoCarteNF525(RepMetier.MetierCPCarte MetierCPCarte, DateTime DateVte):this()
        {
        	this._OptionCP = MetierCPCarte.MetierCPParam.OptionCP;
        	this.MetierCPCarte = MetierCPCarte;
        	avDate1.Date = MetierCPCarte.GetCPCarteDateDepart() ?? DateVte;
        	schemaTextBox1.Text = MetierCPCarte.GetCPCartePW();
        	schemaTextBox2.Text = MetierCPCarte.GetCPCartePW();
        	vTextBox1.Text = MetierCPCarte.GetCodeCode();
        	avRechClient.NextGenChoix = MetierCPCarte.GetCPCarteNoMembre();
        	this._DateVte = DateVte;
        	avDate1.Enabled = this._OptionCP.DemanderDateDeb;
        	schemaTextBox1.Enabled = this._OptionCP.DemanderLePW;
        	schemaTextBox2.Enabled = this._OptionCP.DemanderLePW;
        	vTextBox1.Enabled = this._OptionCP.ForceBarre;
        	// With ValeurMax off, decimal.MaxValue replaces the designer's cap of 1,000,000,000,
        	// so the amount has no practical upper limit.
        	if (this._OptionCP.ValeurMax)
        	{
        		vValeur.Maximum = this._OptionCP.MaxValue;
        	}
        	else
        	{
        		vValeur.Maximum = decimal.MaxValue;
        	}
        }

        /// <summary>
        /// Modifier is usable only while a client is chosen, because vModifier_Click needs that
        /// reference to load the record.
        /// </summary>
        void avRechClient_DataValidated(object sender, EventArgs e)
        {
        	if (avRechClient.Choix != "")
        		vModifier.Enabled = true;
        	else
        		vModifier.Enabled = false;
        }
        /// <summary>
        /// Opens an empty client record. The handler is attached before LoadData so that
        /// Window_ApresParentReactive can pick up the new client.
        /// </summary>
        void vCreer_Click(object sender, EventArgs e)
        {
        	var Cl = new ClientsModif();
        	var window = Cl.CreateRecordWindow(this.FindForm());
        	window.Owner = this.FindForm();
        	window.ApresParentReactive += Window_ApresParentReactive;
        	Cl.LoadData(string.Empty, false, string.Empty);
        }
        void vModifier_Click(object sender, EventArgs e)
        {
        	if (avRechClient.Choix != "")
        	{
        		var Cl = new ClientsModif();
        		var window = Cl.CreateRecordWindow(this.FindForm());
        		window.Owner = this.FindForm();
        		window.ApresParentReactive += Window_ApresParentReactive;
        		Cl.LoadData(avRechClient.Choix, false, string.Empty);
        	}
        }
        /// <summary>
        /// Only a validated record replaces the chosen client, so cancelling the client window
        /// keeps the previous choice.
        /// </summary>
        void Window_ApresParentReactive(object sender, EventArgs e)
        {
        	var CliGe = ((IBrowseRecordFormTemplateContainer)sender).GetContain();
        	if (CliGe.GetIfRecordValidated())
        	{
        		avRechClient.Choix = (string)CliGe.GetActiveReference();
        	}
        }
        
        void vOk_Click(object sender, EventArgs e)
        {
        	// Every check runs before returning, so all bad controls are marked at once rather
        	// than only the first.
        	bool erreur = false;
        	if (this._OptionCP.DemanderLePW){
        		if (schemaTextBox1.Text == "")
        		{
        			// The empty test comes first, so a mismatch between the two boxes is reported
        			// only once a password has been entered.
        			new VCtrlHotSpot(schemaTextBox1,150994945);
        			erreur = true;
        		}
        		else if (schemaTextBox1.Text != schemaTextBox2.Text)
        		{
        			new VCtrlHotSpot(schemaTextBox2,150995019);
        			erreur = true;
        		}
        	}
        	// The start date is checked against the sale date only when DemanderDateDeb lets
        	// the user edit it.
        	if (this._OptionCP.DemanderDateDeb && avDate1.Date < this._DateVte)
        	{
        		new VCtrlHotSpot(avDate1,150994945);
        		erreur = true;
        	}
        	// The amount must be strictly positive whatever the option flags are, so zero is
        	// refused.
        	if (vValeur.Value <= 0)
        	{
        		new VCtrlHotSpot(vValeur,150994945);
        		erreur = true;
        	}
        	if (this._OptionCP.ForceBarre)
        	{
        		// Spaces and leading zeros are dropped before the numeric and check-digit tests.
        		// SetCodeCode later stores the raw text, not this trimmed value.
        		var r = vTextBox1.Text.Trim().TrimStart('0');
        		if (!Ean13.Numeric(r))
        		{
        			new VCtrlHotSpot(vTextBox1, new UEG_Error(150994960, LoadPack.Translate("Le code barres n'est pas numérique"))); 
        			erreur = true;
        		}
        		else if (!Ean13.VerificationKey(r))
        		{
        			// For a wrong check digit, the message shows the key computed from every digit
        			// but the last.
        			new VCtrlHotSpot(vTextBox1,new UEG_Error(150994960,Ean13.CalCulKey(r.Substring(0,r.Length-1)))); 
        			erreur = true;
        		}
        	}
        		
        	this.DialogResult = DialogResult.Cancel;
        	if (erreur)
        	{
        		return;
        	}
        	// From here DialogResult is OK before the barcode lookup runs. The form only closes
        	// through the Close() calls below; a refused code sets it back to Cancel.
        	this.DialogResult = DialogResult.OK;
        	// Date and password are written back only when the user could edit them. Client and
        	// amount are always written.
        	if (this._OptionCP.DemanderDateDeb)
        	{
        		MetierCPCarte.SetCPCarteDateDepart(avDate1.Date);
        	}
        	if (this._OptionCP.DemanderLePW)
        	{
        	    MetierCPCarte.SetCPCartePW(schemaTextBox1.Text);
        	}
        	MetierCPCarte.SetCPCarteNoMembre(avRechClient.NextGenChoix);
            MetierCPCarte.SetCPCarteValeur(vValeur.Value);
            if (this._OptionCP.ForceBarre)
            {
            	MetierCPCarte.SetCodeCode(vTextBox1.Text);
            	bool testcode = false;
            	bool testvalider = false;
            	// The first delegate uses the DAO to fill testcode and testvalider. The second
            	// delegate reads those two flags to decide whether to close.
            	SGBDM.Action(FindForm(),(DAO)=>{
            	             testcode = MetierCPCarte.IsCodeExsite(DAO);
            	             if (testcode)
            	             {
            	             	MetierCPCarte mCPCarteEncours= MetierCPCarte.LoadFromCPCarte(DAO,MetierCPCarte.GetCodeCode());
            	             	// Reuse is blocked only if the other card is active at the current
            	             	// time, not at the sale date.
            	             	testvalider = mCPCarteEncours.IsActive(DateTime.Now);
            	             }
            	             }
            	             ,(t)=>{
            	             // If the code is on an active card, it is refused. If it is on an
            	             // inactive card, the user is asked, with No as the default. If the
            	             // code is unused, the dialog closes.
            	             if (testvalider && testcode)
            	             {
            	             	MessageBox.Show(this.FindForm(),LoadPack.Translate("Le code est déjà utilisé sur une autre carte et la carte est toujous valide\nVous ne pouvez pas l'utiliser!"),LoadPack.Translate("Attention"));
            	             	DialogResult = DialogResult.Cancel;
            	             }
            	             else if (testcode)
            	             {
            	             	if (MessageBox.Show(this.FindForm(),LoadPack.Translate("Le code est déjà utilisé sur une autre carte\nVoulez-vous l'utiliser?"),LoadPack.Translate("Attention"),MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2)==DialogResult.Yes)
            	             	{
            	             		Close();	
            	             	}
            	             	else DialogResult = DialogResult.Cancel;
            	             }
            	             else
            	             {
            	             	Close();	
            	             }
            	}
            	);
            }
            else
            {
        		Close();	
        	}
        }
		
        void vAnnuler_Click(object sender, EventArgs e)
        {
        	DialogResult = DialogResult.Cancel;
        	Close();
        }

		
		void AddInfoCarte_Shown(object sender, EventArgs e)
		{
        	if (this._OptionCP.ValeurMax)
        	{
        		vValeur.Maximum = this._OptionCP.MaxValue;
        	}
			// The amount is loaded only when the form is shown, after the constructor has set
			// Maximum, so it is measured against the option's cap.
			vValeur.Value = MetierCPCarte.GetCPCarteValeur();
		}
	}
}
