/*
 * Edits one customer card type. The base record template calls CreationMetier or
 * ModificationMetier to build the business object, which is kept in _MetierTypeCarteClient and
 * read by every later step. On opening, _Affecte copies the common options into the controls, then
 * the discount, stamp or points branch, and resizes each tier list to the tier count shown. On
 * save, CheckData first turns down the progressive-card plug-in when the licence lacks it. It then
 * cancels pending list edits, lets the business object validate, and maps each error code reported
 * to the control to mark. Selector rows are formatted by the enum procedure and by _PValeur.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Filters;
using LienSGBDM;
using RepMetier;
using RepCommon;
using ExtractionWindow;
using RepGestionSQL;
using RepGestionBase;
using Listes;
using LoadResources;
using AvForm;
using Parametrage;
using RepClient;
using ralrifen_Clients;
using TemplateRecord;

namespace Clients.Carte
{
  public partial class ParamTypeCarteModif: TemplateRecord.RecordMetier
  {

    /// <summary>
    /// Receives the markers created for list-related errors in CheckData; markers for single fields
    /// such as the label or the tier counters are created without being stored here.
    /// </summary>
    private List<VCtrlHotSpot> _ListeErreur = new List<VCtrlHotSpot>();

    /// <summary>
    /// Set only by CreationMetier or ModificationMetier, so one of them must run first. _Affecte,
    /// DataLoaded and CheckData all read it; _Affecte returns early while it is null, but
    /// DataLoaded and CheckData use it directly.
    /// </summary>
    private ralrifen_Clients.MetierTypeCarteClient _MetierTypeCarteClient;

    private System.ComponentModel.IContainer components;
    private LienSGBDM.UIs.SchemaTextBox vLibelle;
    private VegaControl.VLabel vLabel1;
    private VegaControl.VLabel vLabel2;
    private VegaControl.AvComboBoxEnum avTypeCarte;
    private VegaControl.VTabControl vTabTypeCarte;
    private VegaControl.VTabPage vCommun;
    private VegaControl.VTabPage vRemise;
    private VegaControl.VTabPage vFidelite;
    private VegaControl.VTabPage vPoint;
    private VegaControl.VTextBox vEncodage;
    private VegaControl.VCheckBox vCheckCodage;
    private VegaControl.VCheckBox vCheckAutoEdite;
    private VegaControl.AvComboBoxEnum avValidite;
    private VegaControl.VLabel vLabel3;
    private VegaControl.VNumericUpDown vNumericNbj;
    private VegaControl.VTextBox vScriptDate;
    private VegaControl.VLabel vFix;
    private VegaControl.VLabel vNbj;
    private VegaControl.VTextBox vMessageFin;
    private VegaControl.VLabel vLabel4;
    private VegaControl.VTabPage vFiltre;
    private VegaControl.VCheckBox vCheckFiltre;
    private VegaControl.VLabel vLabel5;
    private VegaControl.VNumericUpDown vNumericRemise;
    private VegaControl.AvComboBoxEnum avFideliteDeclancheur;
    private VegaControl.VLabel vLabel6;
    private VegaControl.VCheckBox vCheckSansSolde;
    private VegaControl.VNumericUpDown vFidelitePaliers;
    /// <summary>
    /// Stamp tier rows hold two values, the 1-based rank and the threshold, and
    /// _Controle_listeFidelite keeps them at vFidelitePaliers rows.
    /// </summary>
    private Listes.BListView ListeFideliteSeuil;
    private Listes.BColumnHeader bColumnHeader1;
    private Listes.BColumnHeader bFideliteSeuil;
    private VegaControl.VTabControl vFideliteCalcul;
    private VegaControl.VTabPage vTabFildeliteCAvantage;
    private VegaControl.VTabPage vFideliteAvantage;
    private VegaControl.VSeparator vSeparator1;
    private VegaControl.VCheckBox vFideliteRepate;
    private VegaControl.AvComboBoxEnum avFideliteAvantage;
    private VegaControl.VCheckBox vFideliteCadeaux;
    private VegaControl.VTabControl vFideliteTabAvantage;
    private VegaControl.VTabPage vFideliteTabCadeaux;
    private VegaControl.VTabPage vFideliteTabP100;
    private VegaControl.VTabPage vFideliteTabMontanFix;
    private VegaControl.VTabPage vFideliteTabMessage;
    private VegaControl.VTextBox vMessageTicket;
    private Listes.BListView ListeFideliteCadeaux;
    private VegaControl.VSplitContainer vSplitContainer1;
    private VegaControl.VCheckBox vEnChequeP100;
    private Listes.BListView ListFidelitePourcentage;
    private VegaControl.VCheckBox vEnChequeMontant;
    private Listes.BListView ListFideliteMontant;
    private VegaControl.Templates.VButtonTemplate vBFCSup;
    private VegaControl.Templates.VButtonTemplate vBFCModif;
    private VegaControl.Templates.VButtonTemplate vBFCCreate;
    private VegaControl.VTabControl vPointCalcul;
    private VegaControl.VTabPage vTabPointCAvantage;
    private VegaControl.VCheckBox vPointRepate;
    private VegaControl.VNumericUpDown vPointPaliers;
    private VegaControl.VLabel vLabel15;
    private VegaControl.VSeparator vSeparator3;
    private VegaControl.AvComboBoxEnum avPointDeclancheur;
    private VegaControl.VLabel vLabel14;
    private VegaControl.VTabPage vPointAvantage;
    /// <summary>
    /// Points tier rows hold three values, the 1-based rank and both entries of one tier pair, and
    /// _Controle_listePoint keeps them at vPointPaliers rows.
    /// </summary>
    private Listes.BListView ListePointSeuil;
    private Listes.BColumnHeader bColumnHeader13;
    private Listes.BColumnHeader bPointSeuil;
    private Listes.BColumnHeader bColumnHeader12;
    private VegaControl.VCheckBox vPointMontant;
    private VegaControl.VCheckBox vPointCadeaux;
    private VegaControl.VTabControl vPointTabAvantage;
    private VegaControl.VTabPage vPointTabCadeaux;
    private VegaControl.Templates.VButtonTemplate vBPCSup;
    private VegaControl.Templates.VButtonTemplate vBPCModif;
    private VegaControl.Templates.VButtonTemplate vBPCCreate;
    private BrowseSelecteur TWListeFideliteCadeaux;
    private BrowseSelecteur TWListePointCadeaux;
    private VegaControl.VTabPage vPointTabMontant;
    private Listes.BListView ListPointMontant;
    private Listes.BColumnHeader bColumnHeader15;
    private Listes.BColumnHeader bColumnHeader16;
    private VegaControl.VCheckBox vEnChequeCadeaux;
    private VegaControl.VLabel vLabel8;
    private Listes.BColumnHeader bPalier2;
    private Listes.BColumnHeader bColumnHeader3;
    private Listes.BColumnHeader bColumnHeader2;
    private Listes.BColumnHeader bColumnHeader5;
    private Listes.BColumnHeader bColumnHeader9;
    private Listes.BColumnHeader bColumnHeader8;
    private Listes.BColumnHeader bColumnHeader6;
    private Listes.BColumnHeader bType;
    private Listes.BColumnHeader bValeur;
    private VegaControl.VTabPage vmMagasin;
    private AvControl.AvMultiMag avMultiMagasin;
    private VegaControl.VNumericUpDown vNCreationCarte;
    private VegaControl.VLabel vLabel10;
    private ExtractionWindow.FrontEndFilterComponent extractComponent1;
    private VegaControl.VLabel vLabel7;
    private VegaControl.VCheckBox vCheckSansRemise;
    private VegaControl.VCheckBox vCheckArtErr;
    private VegaControl.VTabPage vTArrondi;
    private Parametrage.Controls.ControlArrondi controlArrondi1;
    private VegaControl.Templates.VButtonTemplate vSuppPoint;
    private VegaControl.Templates.VButtonTemplate vAddPoint;
    private VegaControl.VCheckBox vCheckAutoChange;
    private VegaControl.VCheckBox vCheckCompteur;
    private VegaControl.VCheckBox vCheckCadeuxSup;
    private VegaControl.VCheckBox vCheckResetFidelite;
    private VegaControl.VCheckBox vCheckResetPoint;
    private VegaControl.VCheckBox vCheckResetPointPoint;
    private VegaControl.VCheckBox vPointPourcentage;
    private Listes.BListView ListPointPourcentage;
    private VegaControl.VTabPage vPointTabPourcentage;
    private VegaControl.Templates.VButtonTemplate vSuppPointP;
    private VegaControl.Templates.VButtonTemplate vAddPointP;
    private VegaControl.VCheckBox vEnChequeCadeauxP;
    private Listes.BColumnHeader bColumnHeader11;
    private Listes.BColumnHeader bColumnHeader14;
    private VegaControl.VCheckBox vCheckForcedef;
    private AvControl.CustomReportDefParam customReportDefParam1;
    private VegaControl.VLabel vLabel9;
    private VegaControl.VCheckBox vCheckdebitapresf;
    private VegaControl.VCheckBox vCheckdebitapresp;
    private VegaControl.VCheckBox vCheckPointFlottant;
    private VegaControl.VNumericUpDown vNumericMois;
    private VegaControl.VLabel vLabel11;
    private VegaControl.VCheckBox vCheckVenteEnPoint;
    private VegaControl.VLabel vLabel12;
    private VegaControl.VNumericUpDown vAPoint;
    private VegaControl.VNumericUpDown vPointMin;
    private VegaControl.VCheckBox vVenteUniqueEnPoint;
    private VegaControl.VLabel vLabel13;
    private VegaControl.VNumericUpDown vCptMin;
    private ExtractionWindow.FiltreBouton filtreBouton1;
    private VegaControl.VLabel vLabel16;
    private VegaControl.VTabPage vTabGP;
    private VegaControl.VSeparator vSeparator2;
    private VegaControl.VCheckBox vCheckMAven;
    private VegaControl.VCheckBox vChecksansRB;
    private VegaControl.VLabel vLabel18;
    private VegaControl.VLabel vLabel17;
    private VegaControl.VLabel vLabel19;
    private VegaControl.AvComboBoxEnum avPlugin;
    private VegaControl.VPanel vPanelPointVente;

    public ParamTypeCarteModif()
    {
      InitializeComponent();
      // Every editable list gets a numeric entry control; the points percentage list alone also
      // gets a percentage control on top of it.
      ListeFideliteSeuil.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListeFideliteCadeaux.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListePointSeuil.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListFideliteMontant.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListFidelitePourcentage.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListPointMontant.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListPointPourcentage.ControlSaisies.Add(new AvTextBox.AvRControlNumerique());
      ListPointPourcentage.ControlSaisies.Add(new AvTextBox.AvRControlP100());
      // Selector rows show their type through the enum formatter and their value through _PValeur,
      // which reads both the value and the type column of the row.
      bType.procStyle = RepCommon.ProcedureFormatage.CEnum<TypeSelecteur>.PEnum;
      bValeur.procStyle = _PValeur;
      // The tooltip lists the placeholders accepted in the date script box.
      vToolTip.SetToolTip(vScriptDate, LoadPack.Translate("<Day> Jour en cours\n<EndDay> Dernier jour du mois en cours\n<Month> Mois en cours\n<Year> Année en cours\n<YearPlus1> Année en cours + 1"));
      // Limits the filter editor to the product, category, level, brand, sub-family, collection
      // and season tables named in this FROM clause.
      extractComponent1.FilterQuery("FROM modele, critmod, categorie1, categorie2, categorie3, categorie4, niveau1, niveau2, niveau3, niveau4, marque, sous_famille, collection, saison");
    }

    override protected string GetSQLTableName()
    {
      // Table name handed to the template for loading and saving this record.
      return "typecarte";
    }

    override protected CMetier ModificationMetier(SQLDirectReader LoadingTraitment)
    {
      // Loads the business object for the current reference through a context wrapping the
      // template's reader, and keeps it in the field that the other overrides read.
      this._MetierTypeCarteClient = MetierTypeCarteClient.LoadFromTypeCarteClient(new LienSGBDM.ContexteFrontEnd(LoadingTraitment), System.Convert.ToString(this._Reference), null);
      return _MetierTypeCarteClient;
    }

    override protected CMetier CreationMetier()
    {
      // A new business object, built with a null argument, backs a record being created.
      this._MetierTypeCarteClient = new MetierTypeCarteClient(null);
      return _MetierTypeCarteClient;
    }

    private string _PValeur(TemplateObjet.ParamsControl.IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] Reader)
    {
      // Reader[0] must hold the value as a boxed Decimal and Reader[1] the selector type; any
      // other boxed type makes these casts throw.
      if((TypeSelecteur)Reader[1] == TypeSelecteur.Pourcentage)
      {
        // Divides by 100 because the "p" format multiplies by 100: a stored 15 becomes 0.15 and
        // shows as 15 percent, with the culture's default two decimals and sign placement.
        return string.Format("{0:p}", (Decimal)Reader[0] / 100);
      }
      else
      {
        // Other types show as a plain number with the user's decimal count: with TailleDecimal 2,
        // a value of 12.5 gives "12.50", with separators taken from the current culture.
        return string.Format("{0:n" + Parametre.CurrentUser.Params.LocalComportement.TailleDecimal.ToString() + "}", (Decimal)Reader[0]);
      }
    }

    override protected string GetTitleOnCreate()
    {
      return LoadPack.Translate("Création d'un type de carte");
    }

    override protected string GetTitleOnUpdate()
    {
      return LoadPack.Translate("Modification d'un type de carte");
    }

    override protected void OnOpeningCreation()
    {
      // The base opening runs first so the template has prepared the new record before the
      // controls are filled from it.
      base.OnOpeningCreation();
      // Fills the controls from the freshly created object, then runs the display step and focuses
      // the label, in the same order DataLoaded uses.
      this._Affecte();
      this._ControlAffichage();
      this.vLibelle.Focus();
    }

    override protected bool CheckData()
    {
      // The licence test comes before everything else and returns false at once. With the
      // progressive plug-in selected and no matching licence specific, no field is marked and the
      // business check never runs.
      if((PluginFID)this.avPlugin.SelectedItem == PluginFID.CarteProgressive && !LienSGBDM.SGBDM.Replicateur.CurrentLicence.ContainsAllSpecifics(new string[]{ "CarteProgressive" }))
      {
        MessageBox.Show(this.FindForm(), LoadPack.Translate("Votre licence ne permet pas d'utiliser les cartes progressives.\nPour tout renseignement, contactez-votre commercial au 01 23 45 67 89"), LoadPack.Translate("Licence Alerte"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }
      _SuppErreur();
      // Cancels any in-progress cell entry in each list, including the two selector lists, before
      // the business object is checked.
      this.ListeFideliteSeuil.AnnuleSaisie();
      this.ListFideliteMontant.AnnuleSaisie();
      this.ListFidelitePourcentage.AnnuleSaisie();
      this.ListeFideliteCadeaux.AnnuleSaisie();
      this.TWListeFideliteCadeaux.AnnuleSaisie();
      this.ListePointSeuil.AnnuleSaisie();
      this.ListPointMontant.AnnuleSaisie();
      this.ListPointPourcentage.AnnuleSaisie();
      this.TWListePointCadeaux.AnnuleSaisie();
      // The business object's check decides the result. For each error it reports, this callback
      // receives the code in e.Erreur and marks the matching control; codes not listed below mark
      // nothing.
      return this._MetierTypeCarteClient.CheckData(new LienSGBDM.ContexteFrontEnd(new TemplateObjet.ProgressTraitment(null)), (sender, e) =>
                                          {
                                            switch(e.Erreur)
                                            {
                                              // Codes for single fields create a marker on that
                                              // control without storing it; the list codes further
                                              // down store their marker in _ListeErreur.
                                              case (int)RepClient.TypeCarteError.NomVide:
                                                new VCtrlHotSpot(this.vLibelle, 150994945);
                                                break;
                                              // A missing store selection and the all-stores code
                                              // further down are both flagged through the
                                              // multi-store control's own entry check rather than
                                              // a marker.
                                              case (int)RepClient.TypeCarteError.MagasinsVide:
                                                this.avMultiMagasin.ControlSaisie(true);
                                                break;
                                              case (int)RepClient.TypeCarteError.PaliersNegatif:
                                                new VCtrlHotSpot(this.vFidelitePaliers, 150994945);
                                                break;
                                              case (int)RepClient.TypeCarteError.PaliersPointNegatif:
                                                new VCtrlHotSpot(this.vPointPaliers, 150994945);
                                                break;
                                              case (int)RepClient.TypeCarteError.SeuilNegatif:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListeFideliteSeuil, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.PointSeuilNegatif:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListePointSeuil, 150994977));
                                                break;
                                              // The minimum-points code is marked on the points
                                              // tier list, the same list as negative point
                                              // thresholds.
                                              case (int)RepClient.TypeCarteError.PointMinNegative:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListePointSeuil, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.MontantNegatif:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListFideliteMontant, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.PourcentageNegatif:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListFidelitePourcentage, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.TailleMessageMagasin:
                                                new VCtrlHotSpot(this.vMessageTicket, 150994945);
                                                break;
                                              // Negative and null amounts both mark the points
                                              // amount list; the percentage pair below does the
                                              // same for the points percentage list.
                                              case (int)RepClient.TypeCarteError.MontantPointNegatif:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListPointMontant, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.MontantPointNull:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListPointMontant, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.PourcentagePointNegatif:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListPointPourcentage, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.PourcentagePointNull:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListPointPourcentage, 150994977));
                                                break;
                                              // A wrong gift count marks the selector list of the
                                              // branch concerned: the stamp gift selector here,
                                              // the points one below.
                                              case (int)RepClient.TypeCarteError.NbCadeauxErrue:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.TWListeFideliteCadeaux, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.NbCadeauxPointErrue:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.TWListePointCadeaux, 150994977));
                                                break;
                                              // The amount-or-gift code marks the stamp gift list.
                                              case (int)RepClient.TypeCarteError.MontantOrCadeaux:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.ListeFideliteCadeaux, 150994977));
                                                break;
                                              // Both tier codes mark the whole card-type tab
                                              // control rather than a single list.
                                              case (int)RepClient.TypeCarteError.PalierNullOrNegatif:
                                              case (int)RepClient.TypeCarteError.PalierNullOrNegatif2:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.vTabTypeCarte, 150994977));
                                                break;
                                              // An empty gift list is marked on the stamp reward
                                              // combo box.
                                              case (int)RepClient.TypeCarteError.ListCadeauEmpty:
                                                this._ListeErreur.Add(new VCtrlHotSpot(this.avFideliteAvantage, 150994977));
                                                break;
                                              case (int)RepClient.TypeCarteError.ToutLesMag:
                                                this.avMultiMagasin.ControlSaisie(true);
                                                break;
                                            }
                                          });
    }

    override protected void DataLoaded(object LoadedData)
    {
      // The label and the report format UID are read straight from the business object; everything
      // else goes through _Affecte, which the creation path shares.
      this.vLibelle.Text = this._MetierTypeCarteClient.GetTypeCarteLibelle();
      this.customReportDefParam1.SelectedUID = this._MetierTypeCarteClient.GetTypeCarteFormatDefUID();
      this._Affecte();
      this._ControlAffichage();
      this.vLibelle.Focus();
    }

    private void _Affecte()
    {
      // Guard for calls made before a business object exists: the form keeps its current values.
      if(this._MetierTypeCarteClient == null)
      {
        return;
      }
      TOptionCarte oC = this._MetierTypeCarteClient.GetOptionCarte();
      this.avPlugin.SelectedItem = oC.PluginFID;
      this.avTypeCarte.SelectedItem = oC.ActionCarte;
      // The checkbox holds the opposite of EncodageDefaut, so checked means a custom code format
      // taken from vEncodage.
      this.vCheckCodage.Checked = !oC.EncodageDefaut;
      this.vEncodage.Text = oC.FormatCode;
      this.vCheckAutoEdite.Checked = oC.AutoEditeEtiq;
      this.avValidite.SelectedItem = oC.Validite;
      this.vNumericNbj.ValueInt = oC.NbJour;
      this.vScriptDate.Text = oC.ScriptDate;
      // Splits on '\n' only, so a message stored with "\r\n" keeps a '\r' at the end of every line
      // but the last.
      this.vMessageFin.Lines = oC.MessageFin.Split('\n');
      this.vCheckFiltre.Checked = oC.Filtre;
      this.extractComponent1.XMLFilter = oC.DonneeFiltre;
      this.vCheckSansSolde.Checked = oC.SansSolde;
      this.vCheckSansRemise.Checked = oC.SansRemise;
      this.vChecksansRB.Checked = oC.SansRB;
      this.vCheckCadeuxSup.Checked = oC.GenerationBon;
      this.vCheckArtErr.Checked = oC.ArtErr;
      this.vCheckAutoChange.Checked = oC.AutoModifValidite;
      // Sets the rounding control under a lock on the control instance itself.
      lock(controlArrondi1)
      {
        this.controlArrondi1.Arrondi = oC.Arrondi;
      }
      // Only one of the three branches runs, chosen by the option's runtime type; an option of
      // none of these types leaves the type-specific controls as they were.
      if(oC is TRemise)
      {
        this.vNumericRemise.Value = (Decimal)(oC as TRemise).PourcentageDefaut;
        this.vCheckForcedef.Checked = (oC as TRemise).ForcerPourcentageDefaut;
      }
      else if(oC is TFidelite)
      {
        TFidelite oFid = oC as TFidelite;
        this.avFideliteDeclancheur.SelectedItem = oFid.Declancheur;
        this.vFideliteRepate.Checked = oFid.Repeat;
        // The tier count must be set before the lists are filled, because _Controle_listeFidelite
        // resizes each list to this value.
        this.vFidelitePaliers.ValueInt = oFid.NbPalier;
        this.vCheckCompteur.Checked = oFid.CompteurStrict;
        this.vCheckResetFidelite.Checked = oFid.Reset;
        this.vCheckdebitapresf.Checked = oFid.NoDebitEncours;
        this.ListeFideliteSeuil.Items.Clear();
        for(int iBoucle_Fidelite = 0; iBoucle_Fidelite < oFid.Paliers.Count; iBoucle_Fidelite++)
        {
          // Rows are (rank, threshold), with rank starting at 1.
          this.ListeFideliteSeuil.Items.Add(new BListViewItem(new object[]{ iBoucle_Fidelite + 1, oFid.Paliers[iBoucle_Fidelite] }));
        }
        // Trims or pads to the tier count. With NbPalier 3 and five stored tiers, rows 4 and 5 are
        // dropped; with one stored tier, rows (2, 0) and (3, 0) are added.
        this._Controle_listeFidelite(this.ListeFideliteSeuil);
        this.vFideliteCadeaux.Checked = oFid.Cadeau;
        this.avFideliteAvantage.SelectedItem = oFid.Avantage;
        this.ListeFideliteCadeaux.Items.Clear();
        for(int iBoucle_Fidelite = 0; iBoucle_Fidelite < oFid.PointCadeaux.Count; iBoucle_Fidelite++)
        {
          this.ListeFideliteCadeaux.Items.Add(new BListViewItem(new object[]{ iBoucle_Fidelite + 1, oFid.PointCadeaux[iBoucle_Fidelite] }));
        }
        this._Controle_listeFidelite(this.ListeFideliteCadeaux);
        // Both gift selector lists take the same source from GetSelecteurs and build their rows
        // synchronously.
        this.TWListeFideliteCadeaux.Liste = this._MetierTypeCarteClient.GetSelecteurs();
        this.TWListeFideliteCadeaux.GeneListeNonThread();
        this.ListFidelitePourcentage.Items.Clear();
        for(int iBoucle_Percent = 0; iBoucle_Percent < oFid.ListPourcentage.Count; iBoucle_Percent++)
        {
          this.ListFidelitePourcentage.Items.Add(new BListViewItem(new object[]{ iBoucle_Percent + 1, oFid.ListPourcentage[iBoucle_Percent] }));
        }
        this._Controle_listeFidelite(this.ListFidelitePourcentage);
        this.ListFideliteMontant.Items.Clear();
        for(int iBoucle_Montant = 0; iBoucle_Montant < oFid.ListMontant.Count; iBoucle_Montant++)
        {
          this.ListFideliteMontant.Items.Add(new BListViewItem(new object[]{ iBoucle_Montant + 1, oFid.ListMontant[iBoucle_Montant] }));
        }
        this._Controle_listeFidelite(this.ListFideliteMontant);
        this.vMessageTicket.Text = oFid.MessageTicket;
        // The single Cheque flag appears on the checkbox of the active reward tab. Percentage
        // rewards (Pourcentage or PourcentageLigne) use vEnChequeP100, amount rewards use vEnChequeMontant, and any
        // other reward clears both.
        switch(oFid.Avantage)
        {
          case Avantage.Pourcentage:
          case Avantage.PourcentageLigne:
            this.vEnChequeMontant.Checked = false;
            this.vEnChequeP100.Checked = oFid.Cheque;
            break;
          case Avantage.Montant:
            this.vEnChequeMontant.Checked = oFid.Cheque;
            this.vEnChequeP100.Checked = false;
            break;
          default:
            this.vEnChequeMontant.Checked = false;
            this.vEnChequeP100.Checked = false;
            break;
        }
      }
      else if(oC is TPoint)
      {
        TPoint oFid = oC as TPoint;
        this.avPointDeclancheur.SelectedItem = oFid.Declancheur;
        this.vPointRepate.Checked = oFid.Repeat;
        // As for stamps, vPointPaliers is set before the tier list is resized to it.
        this.vPointPaliers.ValueInt = oFid.NbPalier;
        this.vNCreationCarte.ValueInt = oFid.PointDefaut;
        this.vCheckResetPoint.Checked = oFid.Reset;
        this.vCheckResetPointPoint.Checked = oFid.ResetPoint;
        this.vCheckdebitapresp.Checked = oFid.NoDebitEncours;
        this.vCheckPointFlottant.Checked = oFid.PointFlottant;
        this.vNumericMois.Value = oFid.NMoisPointFlottant;
        this.vCheckVenteEnPoint.Checked = oFid.VenteEnPoint;
        this.vCheckMAven.Checked = oFid.AffectationAuto;
        this.vAPoint.Value = oFid.APoint;
        this.vPointMin.ValueInt = oFid.PointMin;
        this.vCptMin.ValueInt = oFid.CptMin;
        this.vVenteUniqueEnPoint.Checked = oFid.VenteUniquePoint;
        this.ListePointSeuil.Items.Clear();
        for(int iBoucle_Point = 0; iBoucle_Point < oFid.Paliers.Count; iBoucle_Point++)
        {
          // Each tier is a pair; the row holds the rank followed by both entries.
          this.ListePointSeuil.Items.Add(new BListViewItem(new object[]{ iBoucle_Point + 1, oFid.Paliers[iBoucle_Point][0], oFid.Paliers[iBoucle_Point][1] }));
        }
        this._Controle_listePoint(this.ListePointSeuil);
        this.vPointCadeaux.Checked = oFid.Cadeau;
        this.vPointMontant.Checked = oFid.Montant;
        this.vPointPourcentage.Checked = oFid.Pourcentage;
        // The one Cheque flag is copied to both the gift and the percentage checkboxes.
        this.vEnChequeCadeaux.Checked = oFid.Cheque;
        this.vEnChequeCadeauxP.Checked = oFid.Cheque;
        this.TWListePointCadeaux.Liste = this._MetierTypeCarteClient.GetSelecteurs();
        this.TWListePointCadeaux.GeneListeNonThread();
        this.ListPointMontant.Items.Clear();
        for(int iBoucle_Montant = 0; iBoucle_Montant < oFid.ListMontant.Count; iBoucle_Montant++)
        {
          // Amount and percentage rows hold each stored pair with no rank column, and they are not
          // resized to the tier count.
          this.ListPointMontant.Items.Add(new BListViewItem(new object[]{ oFid.ListMontant[iBoucle_Montant][0], oFid.ListMontant[iBoucle_Montant][1] }));
        }
        this.ListPointPourcentage.Items.Clear();
        for(int iBoucle_Percent = 0; iBoucle_Percent < oFid.ListPourcentage.Count; iBoucle_Percent++)
        {
          this.ListPointPourcentage.Items.Add(new BListViewItem(new object[]{ oFid.ListPourcentage[iBoucle_Percent][0], oFid.ListPourcentage[iBoucle_Percent][1] }));
        }
      }
    }

    private void _Controle_listeFidelite(BListView liste)
    {
      // Brings the list to exactly vFidelitePaliers.ValueInt rows; an equal count leaves it
      // untouched and zero empties it.
      if(liste.Items.Count > this.vFidelitePaliers.ValueInt)
      {
        while(liste.Items.Count > this.vFidelitePaliers.ValueInt)
        {
          // Removes from the end, so the highest ranks go first and the kept ranks stay 1 to N.
          liste.Items.RemoveAt(liste.Items.Count - 1);
        }
      }
      else if(liste.Items.Count < this.vFidelitePaliers.ValueInt)
      {
        while(liste.Items.Count < this.vFidelitePaliers.ValueInt)
        {
          // New rows take rank Count + 1 and a zero value, continuing the numbering of the rows
          // kept.
          liste.Items.Add(new BListViewItem(new object[]{ liste.Items.Count + 1, 0 }));
        }
      }
    }

    private void _Controle_listePoint(BListView liste)
    {
      // Same resizing as _Controle_listeFidelite, driven by vPointPaliers instead.
      if(liste.Items.Count > this.vPointPaliers.ValueInt)
      {
        while(liste.Items.Count > this.vPointPaliers.ValueInt)
        {
          liste.Items.RemoveAt(liste.Items.Count - 1);
        }
      }
      else if(liste.Items.Count < this.vPointPaliers.ValueInt)
      {
        while(liste.Items.Count < this.vPointPaliers.ValueInt)
        {
          // Padded rows carry a rank and two zero values, matching the three columns of the points
          // tier list.
          liste.Items.Add(new BListViewItem(new object[]{ liste.Items.Count + 1, 0, 0 }));
        }
      }
    }
  }
}
