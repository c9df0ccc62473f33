/*
 * Builds and edits one customer document (reservation, quote or proposal) in a browse form whose
 * grid lists the document's article lines. Every edit goes through _CommandeClient, and the grid
 * is rebuilt from it with browseReservation1.Load. A new document comes from EnCreation. An
 * existing one comes from LoadingData and then DataLoaded, which makes the header read-only.
 * Articles are added from controlCode1 or from the AideArticle helper, whose result is sent back
 * through controlCode1's search. That search runs a Traitment that loads product, size and
 * per-size prices into _DictNoLibTailleDetCdeClientArgs before AddQte uses them. vOk validates the
 * form, then saves in another Traitment, closes the form and, for a new document opened from a
 * ListeReservation, hands the result to that list. Values given by SetBrowseContext are only used
 * if it runs before EnCreation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using piu_iCatalog;
using InfosReaders;
using RepCommon;
using RepGestionBase;
using VegaControl;
using DesignProgress;
using RepMetier;
using AvForm.VirtualForms;
using AvForm;
using GestionVteBis;
using LectureCodeBarres;
using LoadResources;
using LienSGBDM;
using System.ComponentModel;
using TemplateObjet;
using Listes;
using RepGestionSQL;
using TemplateObjet.API;
using AvSaisie.Lieur;
using AvTextBox;
using ralrifen_GestionStock;
using ralrifen_GestionStock.QueVeuxTu;
using TemplateRecord;
using Parametre;
using piu_iCatalog.GestionCdes;
using logger;
using Traitment = DesignProgress.Traitment;

namespace GestionVteBis.Reservation
{
    /// <summary>
    /// Form around a single CommandeClient held in _CommandeClient; each grid edit updates that
    /// object and then the grid's cells and total row.
    /// </summary>
    public class ModifReservation : BrowseForm
    {
        private AvSaisie.Lieur.GenericLieurFiche _GenericLieurFiche;
        /// <summary>
        /// Grid total of the bPvt column read at save time; it is handed to
        /// ListeReservation._MontantTotal when a new document is saved.
        /// </summary>
        private decimal _Total;
        /// <summary>
        /// Store number from SetBrowseContext; when empty, EnCreation falls back to the replication
        /// service's current store and leaves the store field editable.
        /// </summary>
        private string _No_Nagasin = "";
        /// <summary>
        /// Member number from SetBrowseContext; a non-empty value locks the client field in
        /// creation mode.
        /// </summary>
        private string _No_Membre = "";
        /// <summary>
        /// Document date, defaulting to the moment the form is built and replaced by
        /// SetBrowseContext; it is used for creation, price lookup and PasseNew.
        /// </summary>
        private DateTime _Date_Cde = DateTime.Now;
        /// <summary>
        /// Owner list form, set only by SetBrowseContext when a store number is given; after a new
        /// document is saved it receives the results and is force-closed.
        /// </summary>
        private ListeReservation _ListeReservation;
        /// <summary>
        /// The edited document; it is null until EnCreation or LoadingData has run, and every
        /// handler that touches it relies on that.
        /// </summary>
        private piu_iCatalog.GestionCdes.CommandeClient _CommandeClient;
        VMenuItem _DevisBase;
        VMenuItem _CdeClient;
        /// <summary>
        /// Context menu shown under vAction, holding the two PasseNew items.
        /// </summary>
        VContextMenu _Menu = new VContextMenu();


        /// <summary>
        /// Price arguments keyed by size number (no_libtaille) for the model last passed to
        /// LoadTaillesPV; the scan handler reads the entry for the scanned size.
        /// </summary>
        Dictionary<string, DetailLigneCommandeClient.DetailCommandeClientArgs> _DictNoLibTailleDetCdeClientArgs = new Dictionary<string, DetailLigneCommandeClient.DetailCommandeClientArgs>();
        /// <summary>
        /// Formatter for price cells, cloned once from the current culture and then reused, with
        /// its symbol and decimal count overwritten on each call.
        /// </summary>
        System.Globalization.NumberFormatInfo _Num;
        /// <summary>
        /// Marker on the control that failed validation; _Checked replaces it, and both _Checked
        /// and FormClosed close it. When the date and the grid both fail, the grid marker is kept
        /// because it is assigned last.
        /// </summary>
        AvForm.VCtrlHotSpot _VCtrlHotSpot;
        private System.ComponentModel.IContainer components;
        private AvDateNull avDateNull1;
        private VLabel vLabel1;
        private AvRechFile avClient;
        private VLabel vLabel3;
        private VLabel vLabel4;
        private VTextBox vInfo;
        private BrowseReservation browseReservation1;
        private VTabControl vTabControl1;
        private VTabPage vTabPage1;
        private VSeparator vSeparator1;
        private VLabel vLabel5;

        private ControlCode controlCode1;
        private LienSGBDM.UIs.FileSchema fileCode;
        private BColumnHeader bCodeModele;
        private BColumnHeader bCat1;
        private BColumnHeader bCat2;
        private BColumnHeader bCat3;
        private BColumnHeader bCat4;
        private BColumnHeader bMarque;
        private BColumnHeader bRFS;
        private BColumnHeader bTaille;
        private BColumnHeader bQte;
        private BColumnHeader bDate;
        private BColumnHeader bCollection;

        private VegaControl.Templates.VButtonTemplate vAnnuler;
        private VegaControl.Templates.VButtonTemplate vOk;
        private VCheckBox vRappel;
        private VLabel vLabel6;
        private AvRechFile avRechMagasin;
        private VButton vAdd;

        private VegaControl.Templates.VButtonTemplate vSupprimer;
        private BColumnHeader bPv;
        private BColumnHeader bPvt;
        private VLabel vLabel2;
        private AvComboBoxEnum avTypeCde;
        private BColumnHeader bCodeRef;

        /// <summary>
        /// Constructeur
        /// </summary>
        public ModifReservation()
        {
            // Must run first, because the following lines configure the columns it creates.
            InitializeComponent();

            // Forces the shared article formats on the descriptive columns so they match other
            // browse lists.
            Browse.AutoFormat.ForceFormat(bCat1, Browse.FormatHeaderType.Cat1);
            Browse.AutoFormat.ForceFormat(bCat2, Browse.FormatHeaderType.Cat2);
            Browse.AutoFormat.ForceFormat(bCat3, Browse.FormatHeaderType.Cat3);
            Browse.AutoFormat.ForceFormat(bCat4, Browse.FormatHeaderType.Cat4);
            Browse.AutoFormat.ForceFormat(bCodeModele, Browse.FormatHeaderType.CodeModele);
            Browse.AutoFormat.ForceFormat(bCollection, Browse.FormatHeaderType.Collection);
            Browse.AutoFormat.ForceFormat(bMarque, Browse.FormatHeaderType.Marque);
            Browse.AutoFormat.ForceFormat(bCodeRef, Browse.FormatHeaderType.CodeRef);
            Browse.AutoFormat.ForceFormat(bRFS, Browse.FormatHeaderType.RFS);
            browseReservation1.ActiveFocus = false;

            _GenericLieurFiche = new GenericLieurFicheR(this.browseReservation1);

            // Limits the type combo to these three document types.
            avTypeCde.Filter(TypeCdeClient.Devis, TypeCdeClient.Proposition, TypeCdeClient.Reservation);
            _DevisBase = new VMenuItem(LoadResources.LoadPack.Translate("Refaire un devis avec la même base"));
            // The "redo a quote" item passes Proposition and the "turn into customer order" item
            // passes Devis to PasseNew.
            _DevisBase.Click += (sender, e) => this.PasseNew(TypeCdeClient.Proposition);
            _CdeClient = new VMenuItem(LoadResources.LoadPack.Translate("Transformer le devis en commande client"));
            _CdeClient.Click += (sender, e) => this.PasseNew(TypeCdeClient.Devis);
            _Menu.MenuItems.Add(_DevisBase);
            _Menu.MenuItems.Add(_CdeClient);

            // The quantity column is shown and edited in metric form, which ValideChampSaisie
            // fills with the value and its converted text.
            bQte.FormatChamp = RepCommon.ColumnCasing.Metrique;
            bQte.procStyle = ProcedureFormatage.PSaisieMetrique;



            // Both price columns use _AfficherPv instead of the default format, so each cell
            // carries its own currency.
            Browse.AutoFormat.ForceFormat(bPv, Browse.FormatHeaderType.Pv, "");
            bPv.procStyle = _AfficherPv;
            Browse.AutoFormat.ForceFormat(bPvt, Browse.FormatHeaderType.Pv, "");
            bPvt.procStyle = _AfficherPv;
        }


        /// <summary>
        /// Formats a price cell where Reader[0] is the amount and Reader[1] the currency code. The
        /// result is blank when the currency is missing or the amount is null or zero. It uses the
        /// user's decimal count, unless the amount has more digits than that.
        /// </summary>
        private string _AfficherPv(TemplateObjet.ParamsControl.IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] Reader)
        {
            int nbDecimal = Parametre.CurrentUser.Params.LocalComportement.TailleDecimal;
            decimal Value = (Reader[0] == null || Reader[0] == DBNull.Value) ? 0 : Convert.ToDecimal(Reader[0]);
            ///recuperer le nombre de décimal maximum actuel pour afficher corectement le prix 
            ///Exemple : si le maximum actuel est 2 alors je dois afficher 2 décimals pour les pv de 16.990 au lieu de 16.99
            decimal RoundDiv = (decimal)Math.Pow(10, nbDecimal);
            // With 2 decimals, 16.99 gives 1699, a whole number, so 2 digits are shown; 16.995
            // gives 1699.5, so 4 digits are shown.
            if (Value * RoundDiv != Math.Truncate(Value * RoundDiv))
                nbDecimal = 4;



            // Cloning gives a writable copy, so setting the symbol and digits does not change the
            // shared culture.
            if (_Num == null)
                _Num = (System.Globalization.NumberFormatInfo)LoadPack.CurrentCulture.NumberFormat.Clone();
            // Without a currency the cell is blank even when an amount exists.
            if (Reader[1] == null || Reader[1] == DBNull.Value)
                return "";

            // The currency code goes through FormatString.Style and is trimmed before it is used
            // as the symbol.
            _Num.CurrencySymbol = FormatString.Style((string)Reader[1]).Trim();
            _Num.CurrencyDecimalDigits = nbDecimal;

            // A zero amount is also shown blank.
            if (Reader[0] != null && Reader[0] != DBNull.Value && Convert.ToDecimal(Reader[0]) != 0)
                return string.Format(_Num, "{0:c}", Reader[0]);
            else
                return "";
        }

        /// <summary>
        /// Turns the current document into a new document of the given type through PasseEnNewCde,
        /// with "0", the form date and an empty date. It then puts the form back into creation
        /// mode: header and article controls enabled, type locked, vAction disabled and grid
        /// editable.
        /// </summary>
        public void PasseNew(TypeCdeClient TypeClient)
        {
            _CommandeClient.PasseEnNewCde(TypeClient, "0", _Date_Cde, DateTime.MinValue);

            Text = LoadPack.Translate("Création d'une réservation, d'un devis ou d'une commande clients");
            vRappel.Text = LoadPack.Translate("Rester en création");
            vLabel2.Text = LoadPack.StringFormat("à la date du : {0:d}", _CommandeClient.DateCde);

            avDateNull1.Date = _CommandeClient.Date_Annulation;
            // The validity date only counts as used when the document carries a real date.
            avDateNull1.IsUsed = (avDateNull1.Date != DateTime.MinValue);
            avTypeCde.SelectedItem = _CommandeClient.CdeClient;
            avTypeCde.Enabled = false;
            avClient.Enabled = true;
            avDateNull1.Enabled = true;
            avRechMagasin.Enabled = true;
            controlCode1.Enabled = true;
            vAdd.Enabled = true;
            vSupprimer.Enabled = true;
            vAction.Enabled = false;
            this.browseReservation1.SaisieBox = true;
        }

        #region IForm Membres

        /// <summary>
        /// Starts a blank document dated _Date_Cde with the user's parameters and an empty grid.
        /// The client and store fields are locked when SetBrowseContext supplied them.
        /// </summary>
        public override void EnCreation()
        {
            Text = LoadPack.Translate("Création d'une réservation, d'un devis ou d'une commande clients");
            vRappel.Text = LoadPack.Translate("Rester en création");

            this._CommandeClient = piu_iCatalog.GestionCdes.CommandeClient.CreateCommande(this._Date_Cde, Parametre.CurrentUser.Params);

            browseReservation1.Liste = new List<DonneeReservation>();
            vLabel2.Text = LoadPack.StringFormat("à la date du : {0:d}", _CommandeClient.DateCde);
            if (this._No_Membre != "")
                avClient.Enabled = false;
            // No store given: the current service's store becomes the default, and the field stays
            // editable.
            if (this._No_Nagasin != "")
                avRechMagasin.Enabled = false;
            else this._No_Nagasin = LienSGBDM.SGBDM.Replicateur.CurrentService.NoMagasin;
            avClient.Choix = _No_Membre;
            avRechMagasin.Choix = _No_Nagasin;
            // The action menu only applies to saved documents, so it is off during creation.
            vAction.Enabled = false;
        }

        /// <summary>
        /// Runs inside the reading Traitment and loads the document whose internal number is
        /// _No_Interne, which must be a string.
        /// </summary>
        protected override object LoadingData(Traitment ReadingTraitment)
        {
            this._CommandeClient = CommandeClient.CreateFromNoCdeClient(ReadingTraitment, LienSGBDM.SGBDM.ListeConnexions, Parametre.CurrentUser.Params, (string)this._No_Interne);
            return this._CommandeClient;
        }

        /// <summary>
        /// Fills the header from _CommandeClient rather than from LoadedData and locks header and
        /// article entry, so only grid cells stay editable. vAction is disabled for every type
        /// except Proposition, which keeps its current state so the PasseNew menu can be reached.
        /// </summary>
        protected override void DataLoaded(object LoadedData, bool Clone = false, string NamePluginsAddons = "")
        {
            Text = LoadPack.Translate("Modification d'une réservation");
            vRappel.Text = LoadPack.Translate("Rester en modification");
            browseReservation1.Load(this._CommandeClient, null);
            avClient.Choix = this._CommandeClient.Client.NoMembre;
            avRechMagasin.Choix = this._CommandeClient.No_Magasin;
            avDateNull1.Date = this._CommandeClient.Date_Annulation;
            avDateNull1.IsUsed = (this.avDateNull1.Date != DateTime.MinValue);
            vLabel2.Text = LoadPack.StringFormat("à la date du : {0:d}", _CommandeClient.DateCde);
            vInfo.Text = this._CommandeClient.Texte;
            avTypeCde.SelectedItem = this._CommandeClient.CdeClient;
            avTypeCde.Enabled = false;
            avClient.Enabled = false;
            avDateNull1.Enabled = false;
            avRechMagasin.Enabled = false;
            controlCode1.Enabled = false;
            vAdd.Enabled = false;
            vSupprimer.Enabled = false;
            this.browseReservation1.SaisieBox = false;
            if (_CommandeClient.CdeClient != TypeCdeClient.Proposition)
                vAction.Enabled = false;
        }

        #endregion

        /// <summary>
        /// _Checked returns true when something is invalid, and the save is then skipped.
        /// </summary>
        private void vOk_Click(object sender, EventArgs e)
        {
            if (_Checked()) return;
            _Enregistrement();
        }


        /// <summary>
        /// Runs every check even after a failure and returns true to cancel. Client and store must
        /// exist, a used validity date must be set, and the grid must hold at least one line.
        /// </summary>
        private bool _Checked()
        {
            // Removes the previous marker so only the current failure is shown.
            if (_VCtrlHotSpot != null)
            {
                _VCtrlHotSpot.Close();
                _VCtrlHotSpot = null;
            }
            bool Cancel = false;

            if (!avClient.CheckMustExist(true))
                Cancel = true;
            if (!avRechMagasin.CheckMustExist(true))
                Cancel = true;
            // The date box is ticked but holds no date.
            if (this.avDateNull1.IsUsed && this.avDateNull1.Date == DateTime.MinValue)
            {
                Cancel = true;
                _VCtrlHotSpot = new AvForm.VCtrlHotSpot(this.avDateNull1);
            }
            // A document with no lines cannot be saved.
            if (this.browseReservation1.Items.Count == 0)
            {
                Cancel = true;
                _VCtrlHotSpot = new AvForm.VCtrlHotSpot(browseReservation1);
            }



            return Cancel;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; null stays
        /// null.
        /// </summary>
        private static string _EchapSQL(string Valeur)
        {
            return Valeur == null ? null : Valeur.Replace("'", "''");
        }

        /// <summary>
        /// Copies the form values and the grid total before the Traitment starts, so the save body
        /// works from these copies rather than reading controls.
        /// </summary>
        private void _Enregistrement()
        {
            string no_membre = avClient.Choix;
            string no_magasin = avRechMagasin.Choix;
            DateTime dateCde = _CommandeClient.DateCde;
            string info = vInfo.Text;
            DateTime datepreviu = DateTime.MinValue;
            if (avDateNull1.IsUsed)
                datepreviu = avDateNull1.Date;
            string no_profil = "%nil%";
            TypeCdeClient cdeclient = (TypeCdeClient)avTypeCde.SelectedItem;

            //info calcul montant total 
            this._Total = Convert.ToDecimal(((object[])this.browseReservation1.donneeTotal.data[bPvt.Index].Donnees)[0]);

            //envoi les infos en base
            var nocde = _CommandeClient.NoCde;
            // The save runs in a Traitment: the address lookup first, then filling and saving the
            // document.
            Traitment Save = new Traitment();
            Save.TraitmentProc += (Source, Stats) =>
            {

                // Stays empty when the member has no family address; with several rows the last
                // one read is kept.
                var no_adresses = "";
                // Finds the address number through the member's customer family.
                SQLDirectReader ReaderAdresses = new SQLDirectReader(SGBDM.ListeConnexions, $"SELECT no_adresses FROM familleclient AS fc LEFT JOIN membre AS m ON(fc.no_familleclient = m.no_familleclient) WHERE m.no_membre = '{_EchapSQL(no_membre)}'");
                ReaderAdresses.DatasTraitment += (Reader, SqlDataResult) =>
                   {
                       while (SqlDataResult.DataReader.Read())
                       {
                           Reader.CancelCheck();
                           no_adresses = SqlDataResult.DataReader.GetString(0);
                       }
                   };
                ReaderAdresses.Execute(Source);
                // Must follow the address lookup, because no_adresses is only known after Execute
                // returns.
                _CommandeClient.SetCommandeClient(cdeclient, no_magasin, no_membre, no_adresses, dateCde, info, datepreviu, no_profil);
                RepGestionBase.Replication.NoReturns NoInt = _CommandeClient.Sauvegarde(new ContexteFrontEnd(Source));
                // A null result leaves _EngOk and _No_Interne unchanged.
                if (NoInt != null)
                {
                    this._EngOk = true;
                    this._No_Interne = NoInt.ReturnNo_Interne("si_entcdecli");
                }
            };
            // Only on success does the form close with OK. The owner list is filled and
            // force-closed only when the document had no number before saving, that is, when it is
            // new.
            Save.TraitmentComplete += (Traitment Source, Exception Error, ref bool ExceptionHandled) =>
            {
                if (Error == null)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                    if (this._ListeReservation != null && nocde == "")
                    {
                        this._ListeReservation._No_Si_EntCdeCli = (string)this._No_Interne;
                        this._ListeReservation._MontantTotal = _Total;
                        this._ListeReservation._No_MembreRet = no_membre;
                        this._ListeReservation._TypeCommande = cdeclient;
                        this._ListeReservation.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this._ListeReservation.CloseForce();
                    }

                }
            };
            // Starts the save with the top-level form as owner.
            Save.BeginExecute(this.FindForm());


        }

        private void vAnnuler_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The hidden vRappel checkbox holds the "stay in creation/modification" flag that the base
        /// form reads and writes through these two overrides.
        /// </summary>
        public override void SetCanGetBack(bool Value)
        {
            vRappel.Checked = Value;
        }
        public override bool GetCanGetBack()
        {
            return vRappel.Checked;
        }

        /// <summary>
        /// Runs after a code search. It loads the product, the size and the per-size prices in a
        /// Traitment, then adds one unit of the scanned size, reloads the grid on the new line and
        /// clears the code field for the next scan.
        /// </summary>
        private void controlCode1_EvRechercheTerminee(object sender, EventArgsSelect e)
        {
            RetourArticle ra = (RetourArticle)e.Parametre;

            // The try covers only building and starting the Traitment; when TraitmentComplete gets
            // an Error the line is not added.
            try
            {
                InfosReaders.InfosProduit infosProdToAdd = InfosReaders.InfosProduit.Empty;
                InfosReaders.InfosTaille infosTailleToAdd = InfosReaders.InfosTaille.Empty;
                // Store read now, so the Traitment uses the value chosen when the search ended.
                string No_Magasin = avRechMagasin.Choix;

                //info récupère les infos du produit et de la taille 
                Traitment Recup = new Traitment();
                Recup.TraitmentProc += (Source, Stats) =>
                {
                    infosProdToAdd = InfosReaders.InfosProduit.CreateFromNo(Source, LienSGBDM.SGBDM.ListeConnexions, "null", ra.No_CritMod.ToString());
                    infosTailleToAdd = InfosReaders.InfosTaille.CreateFromNo(Source, LienSGBDM.SGBDM.ListeConnexions, ra.No_LibTaille.ToString());

                    // Rebuilds the price dictionary for this model before the completion handler
                    // reads it.
                    this.LoadTaillesPV(Source, ra.No_CritMod.ToString(), No_Magasin, _Date_Cde);

                };
                Recup.TraitmentComplete += (Traitment Source, Exception Error, ref bool ExceptionHandled) =>
                {
                    if (Error == null)
                    {
                        // Relies on LoadTaillesPV having stored an entry for the scanned size
                        // number.
                        DetailLigneCommandeClient dc = _CommandeClient.AddQte(infosProdToAdd, infosTailleToAdd, 1, _DictNoLibTailleDetCdeClientArgs[infosTailleToAdd.NoLibTaille]);
                        this.browseReservation1.Load(_CommandeClient, dc);
                        controlCode1.Text = "";
                        controlCode1.Focus();
                    }
                };
                Recup.BeginExecute(this);

            }
            catch (Exception ex)
            {
                logger.ULog.AppLog.Error(ex);
                return;
            }

        }
        /// <summary>
        /// Fills _DictNoLibTailleDetCdeClientArgs with one price entry per size of a model for the
        /// sale date. When a size's chosen row comes from another store, its prices are then
        /// replaced by a GuessPrice lookup for the selected store.
        /// </summary>
        private void LoadTaillesPV(Traitment Source, string No_CritMod, string No_Magasin, DateTime DateVte)
        {
            // The two returnsolde calls differ only in their second and third flags; their results
            // are read as pvs and pvp.
            string PVA = $"(SELECT returnsolde(a.no_article, '{StringSQL.FormatSQLDate(DateVte)}' :: date, true, false, false, true, ''))";
            string PVBOut = $"(SELECT returnsolde(a.no_article, '{StringSQL.FormatSQLDate(DateVte)}' :: date, false, true, false, true, ''))";
            var req = new StringBuilder();
            // Tax columns are multipliers: a rate of 0.2 gives 1.2, and a missing rate gives 1.
            req.AppendFormat("SELECT a.no_libtaille as libtaille, a.pva AS pv, {0} AS pvs, {1} AS pvp, 1::numeric + COALESCE(tt1.taux, 0::numeric) AS taxe1, 1::numeric + COALESCE(tt2.taux, 0::numeric) AS taxe2, a.no_magasin, monmag.no_monnaies, c.pm ", PVA, PVBOut);
            req.Append("FROM article AS a ");
            req.Append("LEFT JOIN critmod c ON(c.no_critmod = a.no_critmod) ");
            req.Append("LEFT JOIN modele mod ON (mod.no_modele = c.no_modele) ");
            req.Append("LEFT JOIN magasin mag ON(mag.no_magasin = a.no_magasin) ");
            req.AppendFormat("LEFT JOIN magasin AS monmag ON(monmag.no_magasin = '{0}') ", _EchapSQL(No_Magasin));
            // Tax order 1 feeds taxe1 and order 10 feeds taxe2, each for the selected store's
            // country and the model's tax group.
            req.Append("LEFT JOIN taxe t1 ON(t1.no_groupe_taxe = mod.no_groupe_taxe AND t1.no_pays = monmag.no_pays AND t1.ordre = 1)");
            req.Append("LEFT JOIN taxe t2 ON t2.no_groupe_taxe = mod.no_groupe_taxe AND t2.no_pays = monmag.no_pays AND t2.ordre = 10 ");
            // A rate applies when date_debut is on or before the sale date and date_fin is after
            // it.
            req.AppendFormat("LEFT JOIN tauxtaxe tt1 ON(tt1.no_taxe = t1.no_taxe AND tt1.date_debut <= '{0}' AND tt1.date_fin > '{0}') ", StringSQL.FormatSQLDate(DateVte));
            req.AppendFormat("LEFT JOIN tauxtaxe tt2 ON(tt2.no_taxe = t2.no_taxe AND tt2.date_debut <= '{0}' AND tt2.date_fin > '{0}') ", StringSQL.FormatSQLDate(DateVte));
            req.AppendFormat("WHERE a.no_critmod = '{0}' ", _EchapSQL(No_CritMod));
            // Nearest store first: with selected store code 5, rows from stores 5, 7 and 2 come in
            // that order, distances 0, 2 and 3.
            req.Append("ORDER BY abs(monmag.code_magasin - mag.code_magasin) ");

            List<string> listetaille = new List<string>();
            bool pm = false;
            string no_monnaies = "";
            SQLDirectReader ReaderTailles = new SQLDirectReader(LienSGBDM.SGBDM.ListeConnexions, req.ToString());
            ReaderTailles.DatasTraitment += (Reader, SqlDataResult) =>
                {
                    // The dictionary is shared across calls, so it is emptied here and only this
                    // model's sizes remain.
                    _DictNoLibTailleDetCdeClientArgs.Clear();

                    while (SqlDataResult.DataReader.Read())
                    {
                        Reader.CancelCheck();
                        string lt = SqlDataResult.DataReader.GetString(SqlDataResult.DataReader.GetOrdinal("libtaille"));
                        string no_mag = SqlDataResult.DataReader.GetString(SqlDataResult.DataReader.GetOrdinal("no_magasin"));

                        // Only the first, nearest row for each size is used; later duplicates are
                        // skipped.
                        if (!_DictNoLibTailleDetCdeClientArgs.ContainsKey(lt))
                        {
                            // Sizes first found in another store are queued for repricing. pm and
                            // no_monnaies keep the last such row's values and are used for every
                            // queued size.
                            if (no_mag != No_Magasin)
                            {
                                listetaille.Add(lt);
                                pm = SqlDataResult.DataReader.GetBoolean(SqlDataResult.DataReader.GetOrdinal("pm"));
                                no_monnaies = SqlDataResult.DataReader.GetString(SqlDataResult.DataReader.GetOrdinal("no_monnaies"));
                            }
                            decimal pvu = SqlDataResult.DataReader.GetDecimal(SqlDataResult.DataReader.GetOrdinal("pv"));
                            decimal pvu_affiche = pvu;
                            decimal pvub = SqlDataResult.DataReader.GetDecimal(SqlDataResult.DataReader.GetOrdinal("pvs"));
                            decimal pvup = SqlDataResult.DataReader.GetDecimal(SqlDataResult.DataReader.GetOrdinal("pvp"));
                            StatutVte etat = StatutVte.Normal;
                            // The sale price wins over the promotion price. With pv 50, pvs 40 and
                            // pvp 45 the line shows 40 as Solde; with pvs 0 it shows 45 as
                            // Promotion; with both 0 it shows 50 as Normal.
                            if (pvub != 0)
                            {
                                pvu_affiche = pvub;
                                etat = StatutVte.Solde;
                            }
                            else if (pvup != 0)
                            {
                                pvu_affiche = pvup;
                                etat = StatutVte.Promotion;
                            }

                            // Stored as displayed price, normal price, taxe1, taxe2, no planned
                            // date and status.
                            _DictNoLibTailleDetCdeClientArgs.Add(lt, new DetailLigneCommandeClient.DetailCommandeClientArgs(
                                pvu_affiche,
                                pvu,
                                SqlDataResult.DataReader.GetDecimal(SqlDataResult.DataReader.GetOrdinal("taxe1")),
                                SqlDataResult.DataReader.GetDecimal(SqlDataResult.DataReader.GetOrdinal("taxe2")),
                                DateTime.MinValue,
                                etat));
                        }
                    }
                };
            ReaderTailles.Execute(Source);

            // Queued sizes take the guessed price as both displayed and normal price, and keep
            // their taxes and status.
            foreach (string ltstring in listetaille)
            {

                RepGestionBase.Replication.InstArticle.GuessPrice g = new RepGestionBase.Replication.InstArticle.GuessPrice();
                g.FindPrice(new ContexteFrontEnd(Source), pm, No_CritMod, No_Magasin, ltstring, no_monnaies, Parametre.CurrentUser.Params.LocalComportement.MonnaieDefaut, Parametre.CurrentUser.Params.LocalComportement.TailleDecimal);
                _DictNoLibTailleDetCdeClientArgs[ltstring].Pvuttc = g.PVA;
                _DictNoLibTailleDetCdeClientArgs[ltstring].Pvuttc_normal = g.PVA;
            }
        }

        /// <summary>
        /// Needs a valid selection and a Yes answer (No is the default). The row's
        /// DonneeReservation sits in the extra data slot at index Columns.Count, one past the last
        /// column.
        /// </summary>
        private void vSupprimer_Click(object sender, EventArgs e)
        {
            if (browseReservation1.SelectValide())
                if (MessageBox.Show(
                    this.FindForm(),
                    LoadPack.Translate("Voulez-vous réellement supprimer cet enregistrement?"),
                    LoadPack.Translate("Demande de confirmation"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2
                    ) == System.Windows.Forms.DialogResult.Yes)
                {

                    DonneeReservation dr = (DonneeReservation)browseReservation1.Items[browseReservation1.Selected].data[browseReservation1.Columns.Count].donnee;
                    // Cancels the row's model, size and quantity in the document; the grid is then
                    // rebuilt from the document with no line selected.
                    _CommandeClient.Annulation(dr.No_CritMod, dr.No_LibTaille, dr.Qte);
                    browseReservation1.Load(_CommandeClient, null);
                }
        }

        /// <summary>
        /// Applies a validated cell edit to both the row's DonneeReservation and the document, then
        /// repaints.
        /// </summary>
        private void browseReservation1_ValideChampSaisie(object sender, EventArgsEdit e)
        {
            DonneeReservation dr = (DonneeReservation)browseReservation1.Items[browseReservation1.Selected].data[browseReservation1.Columns.Count].donnee;

            // Quantity edit: the line total becomes the rounded quantity times the unit price, so
            // 3 × 19.90 gives 59.70, and then totals are recomputed.
            if (e.Column == bQte)
            {
                Int32 val = Convert.ToInt32(((object[])e.ControlSaisie.Donnee)[0]);
                browseReservation1.Items[browseReservation1.Selected].data[bPvt.Index].donnee = new object[] { browseReservation1._RoundTruncate(val * dr.DetailLigneCommandeClient.Pvuttc), "" };
                dr.Qte = val;
                _CommandeClient.ChangeQte(dr.LigneCommandeClient.Produit, dr.DetailLigneCommandeClient.Taille, val, dr.DetailLigneCommandeClient.Pvuttc);


                // The cell keeps the raw quantity plus its text converted from sale size to
                // purchase size.
                browseReservation1.Items[browseReservation1.Selected].data[e.Column.Index].donnee = new object[]{
                     val, RepCommon.ConvertionMetrique.AfficheQte(dr.SystemeMetrique,
                                                                    ConvertionMetrique.Convert(val, dr.tailleenvente, dr.tailleenachat),
                                                                    dr.tailleenachat) };
                //recalcul montant total 
                _TotalPV();
            }
            else if (e.Column == bPv)
            {
                // Price edit: the line total is the new price times the remaining quantity, so
                // 12.50 × 2 gives 25.00; ChangeQte keeps that quantity.
                decimal val = Convert.ToDecimal(((object[])e.ControlSaisie.Donnee)[0]);
                dr.Pv = val;
                browseReservation1.Items[browseReservation1.Selected].data[bPvt.Index].donnee = new object[] { browseReservation1._RoundTruncate(val * dr.DetailLigneCommandeClient.Qte_restante), "" };
                _CommandeClient.ChangeQte(dr.LigneCommandeClient.Produit, dr.DetailLigneCommandeClient.Taille, dr.DetailLigneCommandeClient.Qte_restante, val);
                browseReservation1.Items[browseReservation1.Selected].data[e.Column.Index].donnee = new object[] { val, "" };
                _TotalPV();
            }
            else if (e.Column == bDate)
            {
                // A cleared date empties the cell; if setting a date throws, the edit is rejected
                // through e.Valide.
                DateTime val = (DateTime)e.ControlSaisie.Donnee;
                if (val == DateTime.MinValue)
                {
                    dr.DatePre = DateTime.MinValue;
                    dr.DetailLigneCommandeClient.Date_Pre = DateTime.MinValue;
                    browseReservation1.Items[browseReservation1.Selected].data[e.Column.Index].donnee = null;
                }
                else
                {
                    try
                    {
                        dr.DatePre = val;
                        dr.DetailLigneCommandeClient.Date_Pre = val;
                        browseReservation1.Items[browseReservation1.Selected].data[e.Column.Index].donnee = dr.DetailLigneCommandeClient.Date_Pre;
                    }
                    catch
                    {
                        e.Valide = false;
                    }
                }
            }

            // Repaints so the changed cells and total row show at once.
            browseReservation1.Invalidate();

        }

        //pour recalculer total PV
        private void _TotalPV()
        {
            // Holds the grid's lock while summing every row's first bPvt and bQte values into the
            // total row; rows of 59.70 and 25.00 give 84.70.
            lock (this.browseReservation1)
            {
                decimal PVTotal = new decimal();
                long QteTotal = 0;
                foreach (Listes.BListViewItem item in this.browseReservation1.Items)
                {
                    PVTotal = PVTotal + Convert.ToDecimal(((object[])item.data[bPvt.Index].Donnees)[0]);
                    QteTotal = QteTotal + Convert.ToInt32(((object[])item.data[bQte.Index].Donnees)[0]);
                }
                this.browseReservation1.donneeTotal.data[bPvt.Index].donnee = new object[] { PVTotal, "" };
                this.browseReservation1.donneeTotal.data[bQte.Index].donnee = new object[] { QteTotal, QteTotal.ToString() };
            }
        }



        /// <summary>
        /// For a document with no number yet, delete is enabled only when the grid has lines;
        /// loaded documents keep the state set by DataLoaded.
        /// </summary>
        private void browseReservation1_ApresConstructionListe(object sender, Browse.EventBrowseArgs e)
        {
            if (this._CommandeClient.NoCde == "")
            {
                this.vSupprimer.Enabled = (this.browseReservation1.Items.Count != 0);
            }
        }

        /// <summary>
        /// Sends Alt+C, the mnemonic of the "&amp;Client" label, so focus lands on the client
        /// field.
        /// </summary>
        private void ModifReservation_Load(object sender, EventArgs e)
        {
            SendKeys.Send("%c");
        }

        /// <summary>
        /// Opens the article helper with the sale options, the form date, and the store and
        /// currency of the chosen store, which must exist in SGBDM.Magasins.
        /// </summary>
        private void vAdd_Click(object sender, EventArgs e)
        {
            AideArticle AideArt = new AideArticle(
                piu_ChangePrices.ParamVente.OptionVente.ListeDesMagasin,
                piu_ChangePrices.ParamVente.OptionVente.LigneCommande,
                piu_ChangePrices.ParamVente.OptionVente.LigneDateCommande,
                piu_ChangePrices.ParamVente.OptionVente.LigneVente,
                this._Date_Cde,
                LienSGBDM.SGBDM.Magasins.GetByNo(avRechMagasin.Choix).Monnaie.NoMonnaie, this.avRechMagasin.Choix);
            AideArt.ApresParentReactive += new EventHandler(aideArticle_ApresParentReactive);
            AideArt.ShowOwned(this.FindForm());
        }

        /// <summary>
        /// On OK, the trimmed returned code goes through controlCode1's search, so the article is
        /// added by the same path as a scan.
        /// </summary>
        private void aideArticle_ApresParentReactive(object sender, EventArgs e)
        {
            if (((AideArticle)sender).DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                string NoStyl = ((AideArticle)sender).Ret.Trim();
                this.controlCode1.RechercheParCode(NoStyl);
            }
        }

        /// <summary>
        /// Data is {store, member, date} and is applied only when the store is non-empty. Owner
        /// must then be a ListeReservation, because the cast is direct.
        /// </summary>
        public override void SetBrowseContext(object Data)
        {
            if (Data is object[])
            {
                object[] tmp = (object[])Data;
                if (((string)tmp[0]) != "")
                {
                    this._No_Nagasin = (string)tmp[0];
                    this._No_Membre = (string)tmp[1];
                    this._Date_Cde = (DateTime)tmp[2];

                    this.avRechMagasin.Enabled = false;
                    this._ListeReservation = (ListeReservation)this.Owner;
                }
            }
        }

        /// <summary>
        /// Deletion of the document goes through the si_entcdecli instruction with the given
        /// reference and quarantine value.
        /// </summary>
        protected override RepGestionBase.Replication.Instruction InstructionDelete(string reference, string Quarantaine)
        {
            return GestionBase.Delete.Si_EntCdeCli(reference, Quarantaine);
        }

        /// <summary>
        /// Opens the PasseNew menu just below the button.
        /// </summary>
        private void vAction_Click(object sender, EventArgs e)
        {
            _Menu.Show(vAction, new System.Drawing.Point(0, vAction.Height));
        }

        /// <summary>
        /// Closes any validation marker left open.
        /// </summary>
        private void ModifReservation_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_VCtrlHotSpot != null)
            {
                _VCtrlHotSpot.Close();
                _VCtrlHotSpot = null;
            }
        }
        #region code généré

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private VButton vAction;


        #region Code généré par le Concepteur Windows Form

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code .
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.avDateNull1 = new AvDateNull();
            this.vLabel1 = new VegaControl.VLabel("NoRef");
            this.avClient = new AvRechFile();
            this.vLabel3 = new VegaControl.VLabel("NoRef");
            this.vLabel4 = new VegaControl.VLabel("NoRef");
            this.vInfo = new VegaControl.VTextBox();
            this.vTabControl1 = new VTabControl();
            this.vTabPage1 = new VTabPage();
            this.browseReservation1 = new GestionVteBis.Reservation.BrowseReservation();
            this.bCodeModele = new Listes.BColumnHeader();
            this.bTaille = new Listes.BColumnHeader();
            this.bQte = new Listes.BColumnHeader();
            this.bPv = new Listes.BColumnHeader();
            this.bPvt = new Listes.BColumnHeader();
            this.bDate = new Listes.BColumnHeader();
            this.bRFS = new Listes.BColumnHeader();
            this.bMarque = new Listes.BColumnHeader();
            this.bCat1 = new Listes.BColumnHeader();
            this.bCat2 = new Listes.BColumnHeader();
            this.bCat3 = new Listes.BColumnHeader();
            this.bCat4 = new Listes.BColumnHeader();
            this.bCollection = new Listes.BColumnHeader();
            this.bCodeRef = new Listes.BColumnHeader();
            this.vSeparator1 = new VegaControl.VSeparator();
            this.vLabel5 = new VegaControl.VLabel("NoRef");
            this.controlCode1 = new LectureCodeBarres.ControlCode();
            this.fileCode = new LienSGBDM.UIs.FileSchema(this.components);
            this.vAnnuler = new VegaControl.Templates.VButtonTemplate();
            this.vOk = new VegaControl.Templates.VButtonTemplate();
            this.vRappel = new VegaControl.VCheckBox();
            this.vLabel6 = new VegaControl.VLabel("NoRef");
            this.avRechMagasin = new AvRechFile();
            this.vAdd = new VegaControl.VButton();
            this.vSupprimer = new VegaControl.Templates.VButtonTemplate();
            this.vLabel2 = new VegaControl.VLabel("NoRef");
            this.avTypeCde = new VegaControl.AvComboBoxEnum();
            this.vAction = new VegaControl.VButton();
            this.vTabControl1.SuspendLayout();
            this.vTabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // avDateNull1
            // 
            this.avDateNull1.BackColor = System.Drawing.SystemColors.Control;
            this.avDateNull1.IsUsed = false;
            this.avDateNull1.Location = new System.Drawing.Point(217, 64);
            this.avDateNull1.Name = "avDateNull1";
            this.avDateNull1.Size = new System.Drawing.Size(125, 20);
            this.avDateNull1.TabIndex = 3;
            this.vToolTip.SetToolTip(this.avDateNull1, "");
            // 
            // vLabel1
            // 
            this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(3, 64);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(208, 22);
            this.vLabel1.TabIndex = 2;
            this.vLabel1.Text = "&Date de validité";
            this.vLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vLabel1, "");
            // 
            // avClient
            // 
            this.avClient.BackColor = System.Drawing.SystemColors.Control;
            this.avClient.FormSize = new System.Drawing.Size(0, 0);
            this.avClient.IgnoreRef = "";
            this.avClient.Location = new System.Drawing.Point(217, 37);
            this.avClient.MaxLength = 0;
            this.avClient.Name = "avClient";
            this.avClient.Size = new System.Drawing.Size(176, 21);
            this.avClient.TabIndex = 1;
            this.avClient.TableToUse = AvTextBox.AvRechFile.table.membre;
            this.vToolTip.SetToolTip(this.avClient, "");
            // 
            // vLabel3
            // 
            this.vLabel3.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel3.Location = new System.Drawing.Point(3, 37);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(45, 22);
            this.vLabel3.TabIndex = 0;
            this.vLabel3.Text = "&Client";
            this.vLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vLabel3, "");
            // 
            // vLabel4
            // 
            this.vLabel4.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel4.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel4.Location = new System.Drawing.Point(428, 9);
            this.vLabel4.Name = "vLabel4";
            this.vLabel4.Size = new System.Drawing.Size(217, 22);
            this.vLabel4.TabIndex = 11;
            this.vLabel4.Text = "&Informations complémentaires ";
            this.vLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vLabel4, "");
            // 
            // vInfo
            // 
            this.vInfo.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.vInfo.ForceColor = false;
            this.vInfo.Location = new System.Drawing.Point(428, 35);
            this.vInfo.Multiline = true;
            this.vInfo.Name = "vInfo";
            this.vInfo.Size = new System.Drawing.Size(275, 76);
            this.vInfo.SupportTransparency = false;
            this.vInfo.TabIndex = 12;
            this.vInfo.TextInterieur = "";
            this.vToolTip.SetToolTip(this.vInfo, "");
            // 
            // vTabControl1
            // 
            this.vTabControl1.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.vTabControl1.Controls.Add(this.vTabPage1);
            this.vTabControl1.Location = new System.Drawing.Point(6, 117);
            this.vTabControl1.Name = "vTabControl1";
            this.vTabControl1.SelectedIndex = 0;
            this.vTabControl1.Size = new System.Drawing.Size(697, 290);
            this.vTabControl1.TabIndex = 13;
            this.vToolTip.SetToolTip(this.vTabControl1, "");
            // 
            // vTabPage1
            // 
            this.vTabPage1.Controls.Add(this.browseReservation1);
            this.vTabPage1.Location = new System.Drawing.Point(4, 22);
            this.vTabPage1.Name = "vTabPage1";
            this.vTabPage1.Size = new System.Drawing.Size(689, 264);
            this.vTabPage1.TabIndex = 0;
            this.vTabPage1.Text = "Articles réservés";
            this.vToolTip.SetToolTip(this.vTabPage1, "");
            // 
            // browseReservation1
            // 
            this.browseReservation1.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.browseReservation1.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.browseReservation1.BClone = null;
            this.browseReservation1.BCreer = null;
            this.browseReservation1.BModifier = null;
            this.browseReservation1.BSelect = null;
            this.browseReservation1.BSupprimer = null;
            this.browseReservation1.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.browseReservation1.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.browseReservation1.ColorGrille = System.Drawing.Color.LightGray;
            this.browseReservation1.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
            this.browseReservation1.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.browseReservation1.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(208)))), ((int)(((byte)(246)))));
            this.browseReservation1.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.browseReservation1.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bCodeModele,
            this.bTaille,
            this.bQte,
            this.bPv,
            this.bPvt,
            this.bDate,
            this.bRFS,
            this.bMarque,
            this.bCat1,
            this.bCat2,
            this.bCat3,
            this.bCat4,
            this.bCollection,
            this.bCodeRef});
            this.browseReservation1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browseReservation1.FenetrePop = false;
            this.browseReservation1.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.browseReservation1.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.browseReservation1.LigneTotal = true;
            this.browseReservation1.Location = new System.Drawing.Point(0, 0);
            this.browseReservation1.Metro = false;
            this.browseReservation1.Name = "browseReservation1";
            this.browseReservation1.SaisieBox = true;
            this.browseReservation1.SelectNiveauTree = 0;
            this.browseReservation1.Size = new System.Drawing.Size(689, 264);
            this.browseReservation1.TabIndex = 0;
            this.browseReservation1.TailleHeader = 20;
            this.browseReservation1.Tailleligne = 18;
            this.browseReservation1.TailleSupHeader = 20;
            this.browseReservation1.Text = "browseReservation1";
            this.vToolTip.SetToolTip(this.browseReservation1, "");
            this.browseReservation1.TreeColumn = null;
            this.browseReservation1.TypeFormSaisie = "";
            this.browseReservation1.ApresConstructionListe += new Browse.EventBrowse(this.browseReservation1_ApresConstructionListe);
            this.browseReservation1.ValideChampSaisie += new Listes.BListView.PEdit(this.browseReservation1_ValideChampSaisie);
            // 
            // bCodeModele
            // 
            this.bCodeModele.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCodeModele.ColForeColor = System.Drawing.Color.Black;
            this.bCodeModele.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCodeModele.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCodeModele.ListView = this.browseReservation1;
            this.bCodeModele.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCodeModele.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCodeModele.Width = 90;
            // 
            // bTaille
            // 
            this.bTaille.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bTaille.ColForeColor = System.Drawing.Color.Black;
            this.bTaille.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bTaille.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bTaille.FormatChamp = RepCommon.ColumnCasing.Normal;
            this.bTaille.ListView = this.browseReservation1;
            this.bTaille.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bTaille.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bTaille.Text = "Taille";
            this.bTaille.Width = 60;
            // 
            // bQte
            // 
            this.bQte.AutoTotal = true;
            this.bQte.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bQte.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bQte.ColForeColor = System.Drawing.Color.Black;
            this.bQte.ColonneEdit = true;
            this.bQte.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bQte.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bQte.FormatChamp = RepCommon.ColumnCasing.Metrique;
            this.bQte.ListView = this.browseReservation1;
            this.bQte.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bQte.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bQte.Text = "Quantité";
            this.bQte.TypeSaisie = (Listes.BColumnHeader.TypeSaisieX)2;
            this.bQte.Width = 60;
            // 
            // bPv
            // 
            this.bPv.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bPv.ColForeColor = System.Drawing.Color.Black;
            this.bPv.ColonneEdit = true;
            this.bPv.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bPv.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bPv.FormatChamp = RepCommon.ColumnCasing.PvTtc;
            this.bPv.ListView = this.browseReservation1;
            this.bPv.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bPv.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bPv.Text = "Prix de ventes";
            this.bPv.TypeSaisie = (Listes.BColumnHeader.TypeSaisieX)1;
            this.bPv.Width = 60;
            // 
            // bPvt
            // 
            this.bPvt.AutoTotal = true;
            this.bPvt.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bPvt.ColForeColor = System.Drawing.Color.Black;
            this.bPvt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bPvt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bPvt.FormatChamp = RepCommon.ColumnCasing.PvTtc;
            this.bPvt.InfoToolTip = "Prix de vente total de l\'article";
            this.bPvt.ListView = this.browseReservation1;
            this.bPvt.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bPvt.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bPvt.Text = "Prix de ventes total";
            this.bPvt.Width = 60;
            // 
            // bDate
            // 
            this.bDate.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bDate.ColForeColor = System.Drawing.Color.Black;
            this.bDate.ColonneEdit = true;
            this.bDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bDate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bDate.FormatChamp = RepCommon.ColumnCasing.TypeDate;
            this.bDate.ListView = this.browseReservation1;
            this.bDate.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bDate.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bDate.Text = "Date prévisionnelle";
            this.bDate.TypeSaisie = (Listes.BColumnHeader.TypeSaisieX)3;
            this.bDate.Width = 60;
            // 
            // bRFS
            // 
            this.bRFS.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bRFS.ColForeColor = System.Drawing.Color.Black;
            this.bRFS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bRFS.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bRFS.ListView = this.browseReservation1;
            this.bRFS.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bRFS.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bRFS.Width = 90;
            // 
            // bMarque
            // 
            this.bMarque.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bMarque.ColForeColor = System.Drawing.Color.Black;
            this.bMarque.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bMarque.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bMarque.ListView = this.browseReservation1;
            this.bMarque.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bMarque.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bMarque.Width = 90;
            // 
            // bCat1
            // 
            this.bCat1.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat1.ColForeColor = System.Drawing.Color.Black;
            this.bCat1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCat1.ListView = this.browseReservation1;
            this.bCat1.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCat1.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat1.Width = 60;
            // 
            // bCat2
            // 
            this.bCat2.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat2.ColForeColor = System.Drawing.Color.Black;
            this.bCat2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCat2.ListView = this.browseReservation1;
            this.bCat2.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCat2.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat2.Width = 60;
            // 
            // bCat3
            // 
            this.bCat3.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat3.ColForeColor = System.Drawing.Color.Black;
            this.bCat3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCat3.ListView = this.browseReservation1;
            this.bCat3.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCat3.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat3.Width = 60;
            // 
            // bCat4
            // 
            this.bCat4.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat4.ColForeColor = System.Drawing.Color.Black;
            this.bCat4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCat4.ListView = this.browseReservation1;
            this.bCat4.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCat4.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCat4.Width = 60;
            // 
            // bCollection
            // 
            this.bCollection.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCollection.ColForeColor = System.Drawing.Color.Black;
            this.bCollection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCollection.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCollection.ListView = this.browseReservation1;
            this.bCollection.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCollection.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCollection.Width = 60;
            // 
            // bCodeRef
            // 
            this.bCodeRef.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCodeRef.ColForeColor = System.Drawing.Color.Black;
            this.bCodeRef.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCodeRef.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCodeRef.ListView = this.browseReservation1;
            this.bCodeRef.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCodeRef.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            // 
            // vSeparator1
            // 
            this.vSeparator1.BackColor = System.Drawing.SystemColors.Control;
            this.vSeparator1.ColorEnd = System.Drawing.SystemColors.Control;
            this.vSeparator1.ColorStart = System.Drawing.SystemColors.Control;
            this.vSeparator1.Location = new System.Drawing.Point(410, 9);
            this.vSeparator1.Name = "vSeparator1";
            this.vSeparator1.Size = new System.Drawing.Size(12, 102);
            this.vSeparator1.TabIndex = 10;
            this.vSeparator1.TabStop = false;
            this.vToolTip.SetToolTip(this.vSeparator1, "");
            this.vSeparator1.VerticalSeparator = true;
            // 
            // vLabel5
            // 
            this.vLabel5.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.vLabel5.AutoSize = true;
            this.vLabel5.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel5.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel5.Location = new System.Drawing.Point(3, 418);
            this.vLabel5.Name = "vLabel5";
            this.vLabel5.Size = new System.Drawing.Size(63, 13);
            this.vLabel5.TabIndex = 6;
            this.vLabel5.Text = "C&ode article";
            this.vToolTip.SetToolTip(this.vLabel5, "");
            // 
            // controlCode1
            // 
            this.controlCode1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.controlCode1.Champs = "code";
            this.controlCode1.FileSchema = this.fileCode;
            this.controlCode1.ForceColor = false;
            this.controlCode1.KeepDisplay = false;
            this.controlCode1.Location = new System.Drawing.Point(109, 415);
            this.controlCode1.Name = "controlCode1";
            this.controlCode1.Size = new System.Drawing.Size(176, 20);
            this.controlCode1.SupportTransparency = false;
            this.controlCode1.TabIndex = 7;
            this.controlCode1.TextInterieur = "Rechercher par codes...";
            this.vToolTip.SetToolTip(this.controlCode1, "");
            this.controlCode1.TypeRecherche = LectureCodeBarres.TypeRecherche.AvecCodeLibre;
            this.controlCode1.EvRechercheTerminee += new System.EventHandler<ralrifen_GestionStock.EventArgsSelect>(this.controlCode1_EvRechercheTerminee);
            // 
            // fileCode
            // 
            this.fileCode.Table = "code";
            // 
            // vAnnuler
            // 
            this.vAnnuler.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Annuler;
            this.vAnnuler.Location = new System.Drawing.Point(628, 442);
            this.vAnnuler.Name = "vAnnuler";
            this.vAnnuler.TabIndex = 16;
            this.vToolTip.SetToolTip(this.vAnnuler, "Annule la modification des données et revient aux valeurs précédentes");
            this.vAnnuler.UseVisualStyleBackColor = true;
            this.vAnnuler.Click += new System.EventHandler(this.vAnnuler_Click);
            // 
            // vOk
            // 
            this.vOk.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Valider;
            this.vOk.Location = new System.Drawing.Point(547, 442);
            this.vOk.Name = "vOk";
            this.vOk.TabIndex = 15;
            this.vToolTip.SetToolTip(this.vOk, "Valide les modifications et ferme la fenêtre");
            this.vOk.UseVisualStyleBackColor = true;
            this.vOk.Click += new System.EventHandler(this.vOk_Click);
            // 
            // vRappel
            // 
            this.vRappel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.vRappel.AutoSize = true;
            this.vRappel.BackColor = System.Drawing.SystemColors.Control;
            this.vRappel.ImageFromIconPack = null;
            this.vRappel.Location = new System.Drawing.Point(6, 447);
            this.vRappel.Name = "vRappel";
            this.vRappel.Size = new System.Drawing.Size(15, 14);
            this.vRappel.TabIndex = 14;
            this.vToolTip.SetToolTip(this.vRappel, "");
            this.vRappel.UseVisualStyleBackColor = true;
            this.vRappel.Visible = false;
            // 
            // vLabel6
            // 
            this.vLabel6.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel6.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel6.Location = new System.Drawing.Point(3, 89);
            this.vLabel6.Name = "vLabel6";
            this.vLabel6.Size = new System.Drawing.Size(208, 22);
            this.vLabel6.TabIndex = 4;
            this.vLabel6.Text = "&Magasin";
            this.vLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vLabel6, "");
            // 
            // avRechMagasin
            // 
            this.avRechMagasin.BackColor = System.Drawing.SystemColors.Control;
            this.avRechMagasin.FormSize = new System.Drawing.Size(0, 0);
            this.avRechMagasin.IgnoreRef = "";
            this.avRechMagasin.Location = new System.Drawing.Point(217, 90);
            this.avRechMagasin.MaxLength = 0;
            this.avRechMagasin.Name = "avRechMagasin";
            this.avRechMagasin.Size = new System.Drawing.Size(176, 21);
            this.avRechMagasin.TabIndex = 5;
            this.avRechMagasin.TableToUse = AvTextBox.AvRechFile.table.magasin;
            this.vToolTip.SetToolTip(this.avRechMagasin, "");
            // 
            // vAdd
            // 
            this.vAdd.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.vAdd.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.vAdd.IconSize = 32;
            this.vAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vAdd.ImageFromIconPack = "Modifier";
            this.vAdd.Location = new System.Drawing.Point(291, 413);
            this.vAdd.MultiLineLabel = true;
            this.vAdd.Name = "vAdd";
            this.vAdd.Size = new System.Drawing.Size(75, 23);
            this.vAdd.TabIndex = 8;
            this.vAdd.Text = "A&jouter";
            this.vToolTip.SetToolTip(this.vAdd, "Ajoute un enregistrement à la liste");
            this.vAdd.UseVisualStyleBackColor = true;
            this.vAdd.Click += new System.EventHandler(this.vAdd_Click);
            // 
            // vSupprimer
            // 
            this.vSupprimer.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Poubelle;
            this.vSupprimer.Location = new System.Drawing.Point(372, 413);
            this.vSupprimer.Name = "vSupprimer";
            this.vSupprimer.TabIndex = 9;
            this.vToolTip.SetToolTip(this.vSupprimer, "Supprime l\'enregistrement actuellement sélectionné");
            this.vSupprimer.UseVisualStyleBackColor = true;
            this.vSupprimer.Click += new System.EventHandler(this.vSupprimer_Click);
            // 
            // vLabel2
            // 
            this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(217, 9);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(176, 21);
            this.vLabel2.TabIndex = 17;
            this.vLabel2.Text = "Réservation :";
            this.vLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vLabel2, "");
            // 
            // avTypeCde
            // 
            this.avTypeCde.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.avTypeCde.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.avTypeCde.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.avTypeCde.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.avTypeCde.DropDownWidth = 126;
            this.avTypeCde.Enumeration = "RepCommon.TypeCdeClient, Gestion";
            this.avTypeCde.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.avTypeCde.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.avTypeCde.FormattingEnabled = true;
            this.avTypeCde.Location = new System.Drawing.Point(6, 9);
            this.avTypeCde.Name = "avTypeCde";
            this.avTypeCde.Size = new System.Drawing.Size(205, 21);
            this.avTypeCde.TabIndex = 19;
            this.vToolTip.SetToolTip(this.avTypeCde, "");
            // 
            // vAction
            // 
            this.vAction.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.vAction.IconSize = 32;
            this.vAction.ImageFromIconPack = null;
            this.vAction.Location = new System.Drawing.Point(547, 413);
            this.vAction.MultiLineLabel = true;
            this.vAction.Name = "vAction";
            this.vAction.Size = new System.Drawing.Size(156, 23);
            this.vAction.TabIndex = 20;
            this.vAction.Text = "Ac&tion";
            this.vToolTip.SetToolTip(this.vAction, "");
            this.vAction.UseVisualStyleBackColor = true;
            this.vAction.Click += new System.EventHandler(this.vAction_Click);
            // 
            // ModifReservation
            // 
            this.AcceptButton = this.vOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.vAnnuler;
            this.ClientSize = new System.Drawing.Size(715, 477);
            this.Controls.Add(this.vAction);
            this.Controls.Add(this.avTypeCde);
            this.Controls.Add(this.vSupprimer);
            this.Controls.Add(this.vAdd);
            this.Controls.Add(this.avRechMagasin);
            this.Controls.Add(this.vLabel6);
            this.Controls.Add(this.vRappel);
            this.Controls.Add(this.vOk);
            this.Controls.Add(this.vAnnuler);
            this.Controls.Add(this.controlCode1);
            this.Controls.Add(this.vLabel5);
            this.Controls.Add(this.vSeparator1);
            this.Controls.Add(this.vTabControl1);
            this.Controls.Add(this.vInfo);
            this.Controls.Add(this.vLabel4);
            this.Controls.Add(this.vLabel3);
            this.Controls.Add(this.avClient);
            this.Controls.Add(this.vLabel2);
            this.Controls.Add(this.vLabel1);
            this.Controls.Add(this.avDateNull1);
            this.MinimumSize = new System.Drawing.Size(700, 400);
            this.Name = "ModifReservation";
            this.vToolTip.SetToolTip(this, "");
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ModifReservation_FormClosed);
            this.Load += new System.EventHandler(this.ModifReservation_Load);
            this.vTabControl1.ResumeLayout(false);
            this.vTabPage1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

    }

}
