/*
 * Lists a stock card's internal order lines in a detail grid (browse2) and shows summary rows of
 * totals in a second grid (Browse1) above it. ContextControlChanged receives the TabFicheStock
 * context. It records the chosen store, subscribes once to store and model changes, and sets the
 * base SQL filter on the model criteria. UpdateData then adds the order-type and store conditions
 * and regenerates browse2 only when the resulting clause differs from the last one. After each
 * build, browse2_ApresConstructionListe copies the size columns into Browse1 and sums amounts and
 * quantities into three rows per type key. Resize_Browse keeps the summary panel sized to a header
 * plus three rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using RepCommon;
using TemplateObjet;
using VegaControl;
using Listes;
using Browse;
using RepGestionBase;
using AvTextBox;
using AvSaisie.Lieur;
using LoadResources;
using System.Windows.Forms;
using LienSGBDM;
using IOLicence;
using Parametre;
using AvControl;

namespace FicheStock
{
    internal class Commande : AvForm.FormFlottante.TabForm
    {
        /// <summary>
        /// Built in the constructor over browse2 for internal order movements; UpdateData keeps its
        /// MagFilter in step with the store filter, and a double-click on browse2 calls its
        /// Commande method.
        /// </summary>
        LieurMouvements _LieurMouvements;
        /// <summary>
        /// Size columns mirrored into Browse1, one per browse2.TableColAdd entry; stays null until
        /// the first list build and is rebuilt whenever the number of sizes changes.
        /// </summary>
        BrowseColumnHeader[] BTableColAdd;

        private Browse.Browse browse2;
        private BrowseColumnHeader bCollection;
        private BrowseColumnHeader bEnt;
        private BrowseColumnHeader bType;
        private BrowseColumnHeader bMagasin;
        private BrowseColumnHeader bLigne;
        private BrowseColumnHeader bDateLiv;
        private BrowseColumnHeader bMontant;
        private BrowseColumnHeader bCde;
        private BrowseColumnHeader bReste;
        private BrowseColumnHeader bAnnuler;
        internal VComboBox vComboBox1;
        private BStyle bStyle1;
        private BStyle bStyle2;
        private BStyle bStyleCdeAucun;
        private BStyle bStyleCdePartiel;
        private BStyle bStyleCdeTotal;
        private BStyle bStyle7;
        private BStyle bStyle8;
        private BStyle bStyle9;
        private BStyle bStyleCdeAnn;
        private Browse.Browse Browse1;
        private BrowseColumnHeader bInfo;
        private BrowseColumnHeader bMontantTotal;
        private BrowseColumnHeader bTCde;
        private BrowseColumnHeader bTReste;
        private BrowseColumnHeader bTAnnuler;
        public IModele infoModele1;
        private VPanel vPanel1;
        private VPanel vPanel2;
        private VPanel vPanel3;
        private BrowseColumnHeader bdateent;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Cached ordinal of the "maj" column, -1 until IconMaj reads its first row; it is never
        /// reset, so it relies on the fixed column list set in SqlAddColSelect.
        /// </summary>
        private int _EtatMajIconesCde = -1;

        #region Constructeurs
        public Commande()
        {
            InitializeComponent();

            //ON FORCE LE FORMAT DE CERTAINS CHAMPS
            AutoFormat.ForceFormat(bMagasin, FormatHeaderType.HCodeLibNbOrRaisonSocial, "mag");

            AutoFormat.ForceFormat(bType, FormatHeaderType.hTypeCde_Interne, "e");
            AutoFormat.ForceFormat(bCollection, FormatHeaderType.HNoCollection_Libelle, "col");
            AutoFormat.ForceFormat(bLigne, FormatHeaderType.HLigne, "l");
            AutoFormat.ForceFormat(bEnt, FormatHeaderType.HTypes, "e");

            AutoFormat.ForceFormat(bMontant, FormatHeaderType.hPrix, "mag");
            AutoFormat.ForceFormat(bMontantTotal, FormatHeaderType.hPrix, "");

            // Must run after InitializeComponent, because the binder needs the designer-created
            // browse2.
            _LieurMouvements = new LieurMouvements(browse2, TypeMouvement.CommandeInterne);

            //Init du combo à l'état Toutes les commandes
            vComboBox1.SelectedIndex = 0;

            // The model info control lives in vPanel1, which starts hidden and is shown only when
            // the form floats (Commande_EventFlottant); the panel is 4 pixels taller than the
            // control.
            infoModele1 = new IModele();
            vPanel1.Visible = false;
            vPanel1.Controls.Add(infoModele1);
            vPanel1.Height = infoModele1.Height + 4;
            infoModele1.Dock = DockStyle.Top;

            // Replaces the designer save name with one suffixed by the runtime type name.
            browse2.NomDeSauveGarde = "browse2" + GetType().ToString();
            // The order of the images fixes their indices: 0 warning, 1 critical, 2 checked, 3–5
            // echeance statuses, 6 empty, 7 warning, 8 notice, 9 checked, 10 error. The styles'
            // ImageIndex values (0, 1, 2, 7, 8, 9, 10) point into this list, so inserting or
            // reordering images shifts them.
            browse2.SmallImageList = new ImageList();
            browse2.SmallImageList.Images.Add(LoadPack.Images("IconWarning16"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("IconCritical16"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("IconChecked16"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("StatutEcheanceT116"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("StatutEcheanceT316"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("StatutEcheanceT216"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("vide", 48));

            browse2.SmallImageList.Images.Add(LoadPack.Images("IconWarning16"));

            browse2.SmallImageList.Images.Add(LoadPack.Images("IconNotice16"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("IconChecked16"));
            browse2.SmallImageList.Images.Add(LoadPack.Images("IconError16"));

            // The tooltip embeds icons by resource name with the ?IMG<...> markup, so it does not
            // depend on the index order above.
            bCollection.InfoToolTip = LoadPack.Translate("?IMG<IconChecked16>  Bons terminés\n?IMG<IconNotice16>  Bons clôturés automatiquement à la date de validité\n?IMG<IconWarning16>  Brouillons\n?IMG<IconCritical16>  Bons indisponibles pour le moment");

            // Hooks IconMaj so browse2 calls it for each row it reads.
            browse2.procGT = IconMaj;
        }
        #endregion

        #region Icone sur les entêtes
        /// <summary>
        /// Per-row hook: it sets the appearance of the row's first cell from the "maj" state. A
        /// cancelled order then overrides that value. The "action" flag is stored as a CheckState
        /// in the collection cell's Tag. An OpMaj value that is not listed in the switch leaves the
        /// appearance unchanged.
        /// </summary>
        void IconMaj(IDataReader Reader, int l, BrowseColumnHeader[] TmpTableColAdd, BListViewItemCollection items, BListViewItem Item)
        {
            // Works on the last item in the collection, which is the row that was just appended
            // for the current reader position.
            BListViewItem _bitem = items[items.Count - 1];

            if (_EtatMajIconesCde == -1)
            {
                _EtatMajIconesCde = Reader.GetOrdinal("maj");
            }

            OpMaj emaj = (OpMaj)Reader.GetInt32(_EtatMajIconesCde);

            switch (emaj)
            {
                case OpMaj.MajTerminees:
                    _bitem.data[0].Apparence = 2;
                    break;
                case OpMaj.CloturerAuto:
                    _bitem.data[0].Apparence = 5;
                    break;
                case OpMaj.MajBrouillons:
                    _bitem.data[0].Apparence = 6;
                    break;
                case OpMaj.MajIndisponibles:
                    _bitem.data[0].Apparence = 7;
                    break;
            }

            // Checked after the switch so that a cancelled order always wins over its maj state.
            int iAnnul = Reader.GetOrdinal("annulation");
            if (Reader.GetBoolean(iAnnul))
            {
                _bitem.data[0].Apparence = 8;
            }

            int iAction = Reader.GetOrdinal("action");
            items[items.Count - 1].data[bCollection.Index].Tag =
                Reader.GetBoolean(iAction)
                    ? CheckState.Checked
                    : CheckState.Unchecked;
        }
        #endregion

        /// <summary>
        /// Acts only when the context is a TabFicheStock; the base call always runs afterwards.
        /// </summary>
        public override void ContextControlChanged(Control ContextControl, bool IsVisible)
        {
            if (ContextControl is TabFicheStock)
            {
                var tabFichestock = ContextControl as TabFicheStock;
                AvMagasin avMagasin = tabFichestock.CurrentMagasin;
                // _No_Magasin is empty only before the first call, because it is set to "0" just
                // below. The handlers are therefore attached once; without this guard each context
                // change would add another subscription and cause duplicate refreshes.
                if (_No_Magasin == "")
                {
                    avMagasin.DataChanged += CurrentMagasin_DataChanged;
                    tabFichestock.EvEventInfo += (sender, e) =>
                                                     {
                                                         infoModele1.ModifInfo(e.InfoCurrentModele);
                                                         browse2.Text = infoModele1.NomDuModele();
                                                     };
                }
                _No_Magasin = "0";
                // A checked store selector means all stores, which is stored as the code "0" and
                // disables the store condition in UpdateData.
                _AllMag = avMagasin.Checked;
                if (!_AllMag)
                {
                    _No_Magasin = avMagasin.Choix;
                }

                // Users without the article-price right lose both amount columns; EndUpdate sits
                // in finally so the grid is never left frozen.
                if (!SGBDM.Replicateur.CurrentRights.ContainsAll(CSTRights.ViewPrix_Articles))
                {
                    browse2.BeginUpdate();
                    try
                    {
                        bMontant.NonVisible = true;
                        bMontantTotal.NonVisible = true;
                    }
                    finally
                    {
                        browse2.EndUpdate();
                    }
                }
                // The filter is rebuilt only while the tab is visible. The row filter covers every
                // critmod number from the tab, while the size grid uses only the first number.
                if (IsVisible)
                {
                    infoModele1.BrowseRef = tabFichestock.BrowseCritmod;
                    _baseQuery = string.Format("l.no_critmod IN({0})", StringSQL.GenerationIN(tabFichestock.GetNoCritmods()));
                    browse2.SqlWhereGT = string.Format("c.no_critmod = {0}", tabFichestock.GetNoCritmods()[0]);
                    UpdateData();
                }
            }
            base.ContextControlChanged(ContextControl, IsVisible);
        }

        #region Zone de gestion de l'affichage
        /// <summary>
        /// Last WHERE clause given to browse2, used to skip rebuilding when nothing changed.
        /// </summary>
        private string _cacheRef = "";
        /// <summary>
        /// Stays empty until the first visible context change, and UpdateData never regenerates
        /// while it is empty.
        /// </summary>
        string _baseQuery = "";
        private bool _AllMag;
        private string _No_Magasin = "";

        /// <summary>
        /// Builds the clause as base + order-type range + optional store. For example, with combo
        /// index 1 and store 12 it produces "l.no_critmod IN(...) AND e.flag_type &gt;= 'isCdeFile'
        /// AND e.flag_type &lt; 'isFileAController' and e.no_magasin = '12'", with the enum values
        /// in place of their names.
        /// </summary>
        private void UpdateData()
        {
            string query = _baseQuery;

            // The movement binder gets the same store scope as the grid, "0" meaning all stores.
            if (_AllMag)
            {
                _LieurMouvements.MagFilter = "0";
            }
            else
            {
                _LieurMouvements.MagFilter = _No_Magasin;
            }

            // Combo index to range: 0 is below isInterneFile, 1 is réassort [isCdeFile,
            // isFileAController), 2 is saison below isCdeFile, and 3 is control, from
            // isFileAController up. Items 1 and 2 are listed in the opposite order from their
            // labels' numbering.
            if (vComboBox1.SelectedIndex == 0)
            {
                query += string.Format(" AND e.flag_type < '{0}'", (int)FlagTypeBonCde.isInterneFile); // Toutes les commandes
            }
            else if (vComboBox1.SelectedIndex == 2)
            {
                query += string.Format(" AND e.flag_type < '{0}'", (int)FlagTypeBonCde.isCdeFile); // Commandes de saison
            }
            else if (vComboBox1.SelectedIndex == 1)
            {
                query += string.Format(" AND e.flag_type >= '{0}' AND e.flag_type < '{1}'", (int)FlagTypeBonCde.isCdeFile, (int)FlagTypeBonCde.isFileAController); // Commandes de réassort
            }
            else if (vComboBox1.SelectedIndex == 3)
            {
                query += string.Format(" AND e.flag_type >= '{0}'", (int)FlagTypeBonCde.isFileAController); // Contrôle des commandes
            }
            if (!_AllMag)
            {
                // Single quotes are doubled so the store code stays inside its SQL literal; a null
                // code becomes an empty string.
                query += string.Format(" and e.no_magasin = '{0}'", (_No_Magasin ?? "").Replace("'", "''"));
            }
            // Regenerating only on a changed clause means that selecting the same filter again
            // does not reload the list.
            if ((_baseQuery != "") && (_cacheRef != query))
            {
                browse2.SqlAddWhere = query;
                _cacheRef = query;
                browse2.GeneListe();
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur
        /// <summary>
        /// Designer setup. The ChampSQL formulas define the quantities: ordered = (qt_cde - qt_ann)
        /// / metriqueqte, remaining = (qt_cde - qt_liv - qt_ann) / metriqueqte, amount = remaining
        /// quantity × pa. SqlAddColSelect adds maj, annulation and action, which IconMaj reads by
        /// name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Commande));
            this.browse2 = new Browse.Browse();
            this.bCollection = new BrowseColumnHeader();
            this.bEnt = new BrowseColumnHeader();
            this.bType = new BrowseColumnHeader();
            this.bMagasin = new BrowseColumnHeader();
            this.bLigne = new BrowseColumnHeader();
            this.bdateent = new BrowseColumnHeader();
            this.bDateLiv = new BrowseColumnHeader();
            this.bMontant = new BrowseColumnHeader();
            this.bCde = new BrowseColumnHeader();
            this.bReste = new BrowseColumnHeader();
            this.bAnnuler = new BrowseColumnHeader();
            this.bStyleCdeAucun = new BStyle();
            this.bStyle2 = new BStyle();
            this.bStyleCdeTotal = new BStyle();
            this.bStyle7 = new BStyle();
            this.bStyle8 = new BStyle();
            this.bStyle9 = new BStyle();
            this.bStyleCdeAnn = new BStyle();
            this.bStyle1 = new BStyle();
            this.bStyleCdePartiel = new BStyle();
            this.vComboBox1 = new VComboBox();
            this.Browse1 = new Browse.Browse();
            this.bInfo = new BrowseColumnHeader();
            this.bMontantTotal = new BrowseColumnHeader();
            this.bTCde = new BrowseColumnHeader();
            this.bTReste = new BrowseColumnHeader();
            this.bTAnnuler = new BrowseColumnHeader();
            this.vPanel1 = new VPanel();
            this.vPanel2 = new VPanel();
            this.vPanel3 = new VPanel();
            this.vPanel2.SuspendLayout();
            this.vPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // browse2
            // 
            this.browse2.ActiveLecture = false;
            this.browse2.AutoGT = true;
            this.browse2.BackColor_ligne1 = System.Drawing.Color.FromArgb(220, 232, 255);
            this.browse2.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.browse2.BClone = null;
            this.browse2.BCreer = null;
            this.browse2.BLien = null;
            this.browse2.BModifier = null;
            this.browse2.BSelect = null;
            this.browse2.BSupprimer = null;
            this.browse2.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.browse2.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.browse2.ColorGrille = System.Drawing.Color.LightGray;
            this.browse2.ColorPreSelectFond = System.Drawing.Color.FromArgb(224, 238, 249);
            this.browse2.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.browse2.ColorSelectFond = System.Drawing.Color.FromArgb(160, 208, 246);
            this.browse2.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.browse2.Columns.AddRange(new BColumnHeader[] {
            this.bCollection,
            this.bEnt,
            this.bType,
            this.bMagasin,
            this.bLigne,
            this.bdateent,
            this.bDateLiv,
            this.bMontant,
            this.bCde,
            this.bReste,
            this.bAnnuler});
            this.browse2.CreeGT = true;
            this.browse2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browse2.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.browse2.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.browse2.FormatChamp = ColumnCasing.Entier;
            this.browse2.GuidBrowse = "{25E55CF0-AAFB-42FA-B904-F97AE37EADBC}";
            this.browse2.LinkedTabForms = null;
            this.browse2.Location = new System.Drawing.Point(0, 0);
            this.browse2.Metro = false;
            this.browse2.Name = "browse2";
            this.browse2.NomDeSauveGarde = "Fs Commande détail";
            this.browse2.SelectNiveauTree = 0;
            this.browse2.SelectParClickDroit = true;
            this.browse2.Size = new System.Drawing.Size(555, 174);
            this.browse2.SqlAddColSelect = "e.maj, e.annulation, e.action";
            this.browse2.SqlAddOrder = "l.no_ligcde";
            this.browse2.SqlAddTable = resources.GetString("browse2.SqlAddTable");
            this.browse2.SqlADispoGT = "c.t_dispo";
            this.browse2.SqlChampDeReference = "l.no_ligcde";
            this.browse2.SqlChampDonneeGT = "(d.qt_cde-d.qt_ann-d.qt_liv) / d.metriqueqte";
            this.browse2.SqlChampGT = "lt.libelle";
            this.browse2.SqlDispoGT = "dp.dispo, dp.dispopack, dp.date_dispo, dp.date_dispopack, dp.date_mep, dp.vractaille";
            this.browse2.SQLLien = "";
            this.browse2.SqlNoGT = "lt.no_grille_taille";
            this.browse2.SqlOrderGT = "lt.ordre";
            this.browse2.SqlPosGT = "lt.ordre";
            this.browse2.SqlTableGT = resources.GetString("browse2.SqlTableGT");
            this.browse2.StyleCase.AddRange(new BStyle[] {
            this.bStyleCdeAucun,
            this.bStyle2,
            this.bStyleCdeTotal,
            this.bStyle7,
            this.bStyle8,
            this.bStyle9,
            this.bStyleCdeAnn});
            this.browse2.SupportLocalization = false;
            this.browse2.TabIndex = 0;
            this.browse2.TailleHeader = 20;
            this.browse2.Tailleligne = 18;
            this.browse2.TailleSupHeader = 20;
            this.vToolTip.SetToolTip(this.browse2, "");
            this.browse2.TreeColumn = null;
            this.browse2.TypeFormSaisie = "";
            this.browse2.EventDataTotal += new PEventDataTotal(this.browse2_EventDataTotal);
            this.browse2.AvantAddColonneTaille += new PEventAddColonneTaille(this.browse2_AvantAddColonneTaille);
            this.browse2.ApresConstructionListe += new EventBrowse(this.browse2_ApresConstructionListe);
            this.browse2.DoubleClick += new System.EventHandler(this.browse2_DoubleClick);
            // 
            // bCollection
            // 
            this.bCollection.AutoGt = true;
            this.bCollection.ChampSQL = "col.libelle";
            this.bCollection.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCollection.ColForeColor = System.Drawing.Color.Black;
            this.bCollection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCollection.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCollection.IconPackImg = null;
            this.bCollection.ListView = this.browse2;
            this.bCollection.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCollection.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCollection.Text = "Collections";
            this.bCollection.Width = 37;
            // 
            // bEnt
            // 
            this.bEnt.AutoGt = true;
            this.bEnt.ChampSQL = "e.code_ent";
            this.bEnt.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bEnt.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.bEnt.ColForeColor = System.Drawing.Color.Black;
            this.bEnt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bEnt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bEnt.FormatChamp = ColumnCasing.Entier;
            this.bEnt.IconPackImg = null;
            this.bEnt.ImageIndex = 0;
            this.bEnt.InfoToolTip = "Numéro des entêtes";
            this.bEnt.ListView = this.browse2;
            this.bEnt.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bEnt.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bEnt.Text = "Entêtes";
            this.bEnt.Width = 55;
            // 
            // bType
            // 
            this.bType.AutoGt = true;
            this.bType.ChampSQL = "e.flag_type";
            this.bType.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bType.ColForeColor = System.Drawing.Color.Black;
            this.bType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bType.FormatChamp = ColumnCasing.Entier;
            this.bType.IconPackImg = null;
            this.bType.InfoToolTip = "Types de commandes";
            this.bType.ListView = this.browse2;
            this.bType.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bType.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bType.Text = "Types";
            this.bType.Width = 39;
            // 
            // bMagasin
            // 
            this.bMagasin.AutoGt = true;
            this.bMagasin.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bMagasin.ColForeColor = System.Drawing.Color.Black;
            this.bMagasin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMagasin.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bMagasin.IconPackImg = null;
            this.bMagasin.ImageIndex = 0;
            this.bMagasin.ListView = this.browse2;
            this.bMagasin.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bMagasin.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMagasin.Text = "Magasins";
            this.bMagasin.Width = 74;
            // 
            // bLigne
            // 
            this.bLigne.AutoGt = true;
            this.bLigne.ChampSQL = "l.code_ligne";
            this.bLigne.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bLigne.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bLigne.ColForeColor = System.Drawing.Color.Black;
            this.bLigne.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bLigne.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bLigne.FormatChamp = ColumnCasing.Entier;
            this.bLigne.IconPackImg = null;
            this.bLigne.InfoToolTip = "Lignes de commandes";
            this.bLigne.ListView = this.browse2;
            this.bLigne.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bLigne.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bLigne.Text = "Lignes";
            this.bLigne.Width = 47;
            // 
            // bdateent
            // 
            this.bdateent.AutoGt = true;
            this.bdateent.ChampSQL = "e.date_ent";
            this.bdateent.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bdateent.ColForeColor = System.Drawing.Color.Black;
            this.bdateent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bdateent.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bdateent.FormatChamp = ColumnCasing.Date;
            this.bdateent.IconPackImg = null;
            this.bdateent.ListView = this.browse2;
            this.bdateent.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bdateent.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bdateent.Text = "Date de la commande";
            this.bdateent.Width = 60;
            // 
            // bDateLiv
            // 
            this.bDateLiv.AutoGt = true;
            this.bDateLiv.ChampSQL = "l.date_liv";
            this.bDateLiv.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bDateLiv.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bDateLiv.ColForeColor = System.Drawing.Color.Black;
            this.bDateLiv.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bDateLiv.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bDateLiv.FormatChamp = ColumnCasing.Date;
            this.bDateLiv.IconPackImg = null;
            this.bDateLiv.InfoToolTip = "Dates de réceptions prévisionnelles";
            this.bDateLiv.ListView = this.browse2;
            this.bDateLiv.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bDateLiv.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bDateLiv.Text = "Dates prévisionnelles";
            this.bDateLiv.Width = 74;
            // 
            // bMontant
            // 
            this.bMontant.AutoGt = true;
            this.bMontant.AutoTotal = true;
            this.bMontant.ChampSQL = "(d.qt_cde-d.qt_ann-d.qt_liv)*d.pa";
            this.bMontant.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bMontant.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bMontant.ColForeColor = System.Drawing.Color.Black;
            this.bMontant.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMontant.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bMontant.FormatChamp = ColumnCasing.Prix;
            this.bMontant.IconPackImg = null;
            this.bMontant.ImageIndex = 0;
            this.bMontant.InfoToolTip = "Montant total du restant à recevoir";
            this.bMontant.ListView = this.browse2;
            this.bMontant.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bMontant.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMontant.Text = "Montant";
            this.bMontant.Width = 55;
            // 
            // bCde
            // 
            this.bCde.AutoGt = true;
            this.bCde.AutoTotal = true;
            this.bCde.ChampSQL = "(d.qt_cde-d.qt_ann) / d.metriqueqte";
            this.bCde.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bCde.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bCde.ColForeColor = System.Drawing.Color.Black;
            this.bCde.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCde.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCde.FormatChamp = ColumnCasing.Entier;
            this.bCde.IconPackImg = null;
            this.bCde.InfoToolTip = "Total commandé";
            this.bCde.ListView = this.browse2;
            this.bCde.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bCde.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCde.Text = "Total";
            this.bCde.Width = 44;
            // 
            // bReste
            // 
            this.bReste.AutoGt = true;
            this.bReste.AutoTotal = true;
            this.bReste.ChampSQL = "(d.qt_cde-d.qt_liv-d.qt_ann) / d.metriqueqte";
            this.bReste.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bReste.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bReste.ColForeColor = System.Drawing.Color.Black;
            this.bReste.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bReste.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bReste.FormatChamp = ColumnCasing.Entier;
            this.bReste.IconPackImg = null;
            this.bReste.InfoToolTip = "Restant en commande";
            this.bReste.ListView = this.browse2;
            this.bReste.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bReste.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bReste.Text = "Restant";
            this.bReste.Width = 45;
            // 
            // bAnnuler
            // 
            this.bAnnuler.AutoGt = true;
            this.bAnnuler.AutoTotal = true;
            this.bAnnuler.ChampSQL = "d.qt_ann / d.metriqueqte";
            this.bAnnuler.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bAnnuler.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bAnnuler.ColForeColor = System.Drawing.Color.Black;
            this.bAnnuler.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bAnnuler.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bAnnuler.FormatChamp = ColumnCasing.Entier;
            this.bAnnuler.IconPackImg = null;
            this.bAnnuler.InfoToolTip = "Commandes annulées";
            this.bAnnuler.ListView = this.browse2;
            this.bAnnuler.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bAnnuler.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bAnnuler.Text = "Annulées";
            this.bAnnuler.Width = 48;
            // 
            // bStyleCdeAucun
            // 
            this.bStyleCdeAucun.BackColor = System.Drawing.Color.White;
            this.bStyleCdeAucun.CadreColor = System.Drawing.Color.Black;
            this.bStyleCdeAucun.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdeAucun.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyleCdeAucun.IconPackImg = null;
            this.bStyleCdeAucun.IconSize = 32;
            this.bStyleCdeAucun.ImageIndex = 0;
            this.bStyleCdeAucun.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyleCdeAucun.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdeAucun.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyle2
            // 
            this.bStyle2.BackColor = System.Drawing.Color.White;
            this.bStyle2.CadreColor = System.Drawing.Color.Black;
            this.bStyle2.EcritureStyleDefaut = false;
            this.bStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyle2.IconPackImg = null;
            this.bStyle2.IconSize = 32;
            this.bStyle2.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyle2.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle2.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyleCdeTotal
            // 
            this.bStyleCdeTotal.BackColor = System.Drawing.Color.White;
            this.bStyleCdeTotal.CadreColor = System.Drawing.Color.Black;
            this.bStyleCdeTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdeTotal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyleCdeTotal.IconPackImg = null;
            this.bStyleCdeTotal.IconSize = 32;
            this.bStyleCdeTotal.ImageIndex = 2;
            this.bStyleCdeTotal.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyleCdeTotal.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdeTotal.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyle7
            // 
            this.bStyle7.BackColor = System.Drawing.Color.White;
            this.bStyle7.CadreColor = System.Drawing.Color.Black;
            this.bStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyle7.IconPackImg = null;
            this.bStyle7.IconSize = 32;
            this.bStyle7.ImageIndex = 7;
            this.bStyle7.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyle7.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle7.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyle8
            // 
            this.bStyle8.BackColor = System.Drawing.Color.White;
            this.bStyle8.CadreColor = System.Drawing.Color.Black;
            this.bStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyle8.IconPackImg = null;
            this.bStyle8.IconSize = 32;
            this.bStyle8.ImageIndex = 8;
            this.bStyle8.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyle8.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle8.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyle9
            // 
            this.bStyle9.BackColor = System.Drawing.Color.White;
            this.bStyle9.CadreColor = System.Drawing.Color.Black;
            this.bStyle9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyle9.IconPackImg = null;
            this.bStyle9.IconSize = 32;
            this.bStyle9.ImageIndex = 9;
            this.bStyle9.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyle9.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle9.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyleCdeAnn
            // 
            this.bStyleCdeAnn.BackColor = System.Drawing.Color.White;
            this.bStyleCdeAnn.CadreColor = System.Drawing.Color.Black;
            this.bStyleCdeAnn.EcritureStyleDefaut = false;
            this.bStyleCdeAnn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Strikeout, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdeAnn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyleCdeAnn.IconPackImg = null;
            this.bStyleCdeAnn.IconSize = 32;
            this.bStyleCdeAnn.ImageIndex = 10;
            this.bStyleCdeAnn.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyleCdeAnn.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdeAnn.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyle1
            // 
            this.bStyle1.BackColor = System.Drawing.Color.White;
            this.bStyle1.CadreColor = System.Drawing.Color.Black;
            this.bStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyle1.IconPackImg = null;
            this.bStyle1.IconSize = 32;
            this.bStyle1.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyle1.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyle1.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // bStyleCdePartiel
            // 
            this.bStyleCdePartiel.BackColor = System.Drawing.Color.White;
            this.bStyleCdePartiel.CadreColor = System.Drawing.Color.Black;
            this.bStyleCdePartiel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdePartiel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bStyleCdePartiel.IconPackImg = null;
            this.bStyleCdePartiel.IconSize = 32;
            this.bStyleCdePartiel.ImageIndex = 1;
            this.bStyleCdePartiel.SelectBackColor = System.Drawing.SystemColors.Highlight;
            this.bStyleCdePartiel.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStyleCdePartiel.SelectForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // vComboBox1
            // 
            this.vComboBox1.BackColor_ligne1 = System.Drawing.Color.FromArgb(220, 232, 255);
            this.vComboBox1.BackColor_ligne2 = System.Drawing.Color.White;
            this.vComboBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.vComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.vComboBox1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vComboBox1.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.vComboBox1.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.vComboBox1.Items.AddRange(new object[] {
            "1 - Toutes les commandes",
            "2 - Commandes de réassort",
            "3 - Commandes de saison",
            "4 - Contrôle des commandes"});
            this.vComboBox1.Location = new System.Drawing.Point(311, 3);
            this.vComboBox1.Name = "vComboBox1";
            this.vComboBox1.Size = new System.Drawing.Size(168, 21);
            this.vComboBox1.TabIndex = 2;
            this.vToolTip.SetToolTip(this.vComboBox1, "");
            this.vComboBox1.SelectedIndexChanged += new System.EventHandler(this.vComboBox1_SelectedIndexChanged);
            // 
            // Browse1
            // 
            this.Browse1.ActiveLecture = false;
            this.Browse1.BackColor_ligne1 = System.Drawing.Color.FromArgb(220, 232, 255);
            this.Browse1.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.Browse1.BClone = null;
            this.Browse1.BCreer = null;
            this.Browse1.BLien = null;
            this.Browse1.BModifier = null;
            this.Browse1.BSelect = null;
            this.Browse1.BSupprimer = null;
            this.Browse1.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.Browse1.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.Browse1.ColorGrille = System.Drawing.Color.LightGray;
            this.Browse1.ColorPreSelectFond = System.Drawing.Color.FromArgb(224, 238, 249);
            this.Browse1.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.Browse1.ColorSelectFond = System.Drawing.Color.FromArgb(160, 208, 246);
            this.Browse1.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.Browse1.Columns.AddRange(new BColumnHeader[] {
            this.bInfo,
            this.bMontantTotal,
            this.bTCde,
            this.bTReste,
            this.bTAnnuler});
            this.Browse1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Browse1.FenetrePop = false;
            this.Browse1.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.Browse1.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.Browse1.GuidBrowse = "{D4EF1CAA-CAD7-474B-BA15-1475851CE00C}";
            this.Browse1.LinkedTabForms = null;
            this.Browse1.Location = new System.Drawing.Point(0, 0);
            this.Browse1.Metro = false;
            this.Browse1.Name = "Browse1";
            this.Browse1.NomDeSauveGarde = "Fs Commande Total";
            this.Browse1.SelectNiveauTree = 0;
            this.Browse1.Size = new System.Drawing.Size(555, 53);
            this.Browse1.SQLLien = "";
            this.Browse1.SupportLocalization = false;
            this.Browse1.TabIndex = 0;
            this.Browse1.TailleHeader = 20;
            this.Browse1.Tailleligne = 18;
            this.Browse1.TailleSupHeader = 20;
            this.Browse1.Text = "Browse1";
            this.vToolTip.SetToolTip(this.Browse1, "");
            this.Browse1.TreeColumn = null;
            this.Browse1.TypeFormSaisie = "";
            this.Browse1.UneLigneSur_2 = true;
            this.Browse1.AvantAddColonneTaille += new PEventAddColonneTaille(this.Browse1_AvantAddColonneTaille);
            this.Browse1.ApresRestaureColonnes += new System.EventHandler(this.Browse1_ApresRestaureColonnes);
            this.Browse1.ChangeVisibleHScrollbar += new System.EventHandler(this.Browse1_ChangeVisibleHScrollbar);
            // 
            // bInfo
            // 
            this.bInfo.AutoGt = true;
            this.bInfo.AutoTrie = false;
            this.bInfo.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bInfo.ColForeColor = System.Drawing.Color.Black;
            this.bInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bInfo.IconPackImg = null;
            this.bInfo.ListView = this.Browse1;
            this.bInfo.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bInfo.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bInfo.VideSiDouble = true;
            this.bInfo.Width = 115;
            // 
            // bMontantTotal
            // 
            this.bMontantTotal.AutoGt = true;
            this.bMontantTotal.AutoTrie = false;
            this.bMontantTotal.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bMontantTotal.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMontantTotal.ColForeColor = System.Drawing.Color.Black;
            this.bMontantTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMontantTotal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bMontantTotal.FormatChamp = ColumnCasing.Prix;
            this.bMontantTotal.IconPackImg = null;
            this.bMontantTotal.InfoToolTip = "Montant du total du restant à recevoir";
            this.bMontantTotal.ListView = this.Browse1;
            this.bMontantTotal.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bMontantTotal.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bMontantTotal.Text = "Montant";
            this.bMontantTotal.Width = 55;
            // 
            // bTCde
            // 
            this.bTCde.AutoGt = true;
            this.bTCde.AutoTrie = false;
            this.bTCde.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bTCde.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTCde.ColForeColor = System.Drawing.Color.Black;
            this.bTCde.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTCde.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bTCde.FormatChamp = ColumnCasing.Entier;
            this.bTCde.IconPackImg = null;
            this.bTCde.InfoToolTip = "Total commandé";
            this.bTCde.ListView = this.Browse1;
            this.bTCde.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bTCde.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTCde.Text = "Total";
            this.bTCde.Width = 47;
            // 
            // bTReste
            // 
            this.bTReste.AutoGt = true;
            this.bTReste.AutoTrie = false;
            this.bTReste.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bTReste.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTReste.ColForeColor = System.Drawing.Color.Black;
            this.bTReste.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTReste.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bTReste.FormatChamp = ColumnCasing.Entier;
            this.bTReste.IconPackImg = null;
            this.bTReste.InfoToolTip = "Restant en commande";
            this.bTReste.ListView = this.Browse1;
            this.bTReste.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bTReste.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTReste.Text = "Restant";
            this.bTReste.Width = 45;
            // 
            // bTAnnuler
            // 
            this.bTAnnuler.AutoGt = true;
            this.bTAnnuler.AutoTrie = false;
            this.bTAnnuler.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bTAnnuler.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTAnnuler.ColForeColor = System.Drawing.Color.Black;
            this.bTAnnuler.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTAnnuler.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bTAnnuler.FormatChamp = ColumnCasing.Entier;
            this.bTAnnuler.IconPackImg = null;
            this.bTAnnuler.InfoToolTip = "Comnandes annulées";
            this.bTAnnuler.ListView = this.Browse1;
            this.bTAnnuler.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bTAnnuler.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bTAnnuler.Text = "Annulée";
            this.bTAnnuler.Width = 48;
            // 
            // vPanel1
            // 
            this.vPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.vPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanel1.Location = new System.Drawing.Point(0, 0);
            this.vPanel1.Name = "vPanel1";
            this.vPanel1.Size = new System.Drawing.Size(555, 25);
            this.vPanel1.TabIndex = 5;
            this.vToolTip.SetToolTip(this.vPanel1, "");
            // 
            // vPanel2
            // 
            this.vPanel2.BackColor = System.Drawing.SystemColors.Control;
            this.vPanel2.Controls.Add(this.Browse1);
            this.vPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.vPanel2.Location = new System.Drawing.Point(0, 25);
            this.vPanel2.Name = "vPanel2";
            this.vPanel2.Size = new System.Drawing.Size(555, 53);
            this.vPanel2.TabIndex = 6;
            this.vToolTip.SetToolTip(this.vPanel2, "");
            // 
            // vPanel3
            // 
            this.vPanel3.BackColor = System.Drawing.SystemColors.Control;
            this.vPanel3.Controls.Add(this.vComboBox1);
            this.vPanel3.Controls.Add(this.browse2);
            this.vPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vPanel3.Location = new System.Drawing.Point(0, 78);
            this.vPanel3.Name = "vPanel3";
            this.vPanel3.Size = new System.Drawing.Size(555, 174);
            this.vPanel3.TabIndex = 7;
            this.vToolTip.SetToolTip(this.vPanel3, "");
            // 
            // Commande
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.vPanel3);
            this.Controls.Add(this.vPanel2);
            this.Controls.Add(this.vPanel1);
            this.FormHeight = 300;
            this.FormMinimumSize = new System.Drawing.Size(555, 252);
            this.FormSize = new System.Drawing.Size(555, 252);
            this.FormWidth = 624;
            this.Name = "Commande";
            this.NomDeSauveGarde = "";
            this.Size = new System.Drawing.Size(555, 252);
            this.Titre = "Commandes";
            this.vToolTip.SetToolTip(this, "");
            this.EventEncrage += new EventMoveEncrage(this.Commande_EventEncrage);
            this.EventFlottant += new EventMoveEncrage(this.Commande_EventFlottant);
            this.vPanel2.ResumeLayout(false);
            this.vPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Fonctions déclenchées
        /// <summary>
        /// Refreshes only while visible; while the tab is hidden, the next visible context change
        /// rebuilds the filter.
        /// </summary>
        private void avMagasin1_ChangerCodeMag(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                UpdateData();
            }
        }

        /// <summary>
        /// A new order-type choice reloads the grid only while visible; UpdateData itself skips the
        /// reload if the clause is unchanged.
        /// </summary>
        private void vComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                UpdateData();
            }
        }

        /// <summary>
        /// Labels the total line in the store column according to the combo; for index 3 the text
        /// is left unchanged, but the appearance value 3 is always set.
        /// </summary>
        private void browse2_EventDataTotal(object sender, EventDataTotalArgs e)
        {
            switch (vComboBox1.SelectedIndex)
            {
                case 0: //Toutes les commandes
                    e.LigneTotal.data[bMagasin.Index].Text = LoadPack.Translate("Total");
                    break;
                case 2: //Commandes de saison
                    e.LigneTotal.data[bMagasin.Index].Text = LoadPack.Translate("Total saison");
                    break;
                case 1: //Commandes de réassort
                    e.LigneTotal.data[bMagasin.Index].Text = LoadPack.Translate("Total réassort");
                    break;
            }
            e.LigneTotal.data[bMagasin.Index].Apparence = 3;
        }

        /// <summary>
        /// Does nothing in design mode; otherwise it applies the theme colours and resizes the
        /// summary panel.
        /// </summary>
        public override void UpdateIU(UserConfort UserConfort)
        {
            if (Params.DesignMode)
            {
                return;
            }
            base.UpdateIU(UserConfort);

            bStyle2.ForeColor = CurrentUser.Params.LocalComportement.Theme.ParamsCouleurEcriture;
            bType.ColForeColor = CurrentUser.Params.LocalComportement.Theme.ParamsCouleurImportant3;
            Resize_Browse();
        }

        /// <summary>
        /// When all stores are checked, the previous store code is kept, but UpdateData ignores it
        /// while _AllMag is true.
        /// </summary>
        private void CurrentMagasin_DataChanged(object sender, EventArgs e)
        {
            _AllMag = (sender as AvMagasin).Checked;
            if (!_AllMag)
            {
                _No_Magasin = (sender as AvMagasin).Choix;
            }

            if (Visible)
            {
                UpdateData();
            }
        }

        #endregion

        #region MAJ des totaux du tableau de bord et regroupement par type
        /// <summary>
        /// After browse2 builds, this resyncs the size columns of Browse1, groups rows by the type
        /// key, sums amounts and quantities into three rows per key, and then fills Browse1.
        /// </summary>
        private void browse2_ApresConstructionListe(object sender, EventBrowseArgs e)
        {
            //CREER DES COLONNES BROUSE1 COMME BROWSE2
            if (BTableColAdd == null || BTableColAdd.Length != browse2.TableColAdd.Length)
            {
                // The size columns of the summary grid are made again when the number of sizes changes.
                if (BTableColAdd != null) foreach (var c in BTableColAdd) Browse1.Columns.Remove(c);
                // The columns are created by browse2.CreateColTaille so they share the size-column
                // formatting; their count matches browse2.TableColAdd.
                BTableColAdd = new BrowseColumnHeader[browse2.TableColAdd.Length];
                for (int i = 0; i < BTableColAdd.Length; i++)
                {
                    BTableColAdd[i] = browse2.CreateColTaille();
                }
                Browse1.Columns.AddRange(BTableColAdd);
            }

            //VIDER LES LIGNES ET METTRE A JOUR LES NOMS DES COLONNES
            Browse1.BeginUpdate();
            try
            {
                Browse1.Items.Clear();
                // Titles and widths are copied on every build, because the sizes can change even
                // when their number does not.
                for (int i = 0; i < BTableColAdd.Length; i++)
                {
                    BTableColAdd[i].Text = browse2.TableColAdd[i].Text;
                    BTableColAdd[i].Width = browse2.TableColAdd[i].Width;
                }
                // Each key maps to three rows: 0 is the overall total, 1 the season total and 2
                // the réassort total.
                Dictionary<string, List<BListViewItem>> _dicOBItemTotauxType = new Dictionary<string, List<BListViewItem>>();
                for (int i = 0; i < e.Items.Count; i++)
                {
                    // The amount cell's Donnees is read as an object array holding the amount at
                    // [0] and the grouping key at [1]; the cast fails if that shape changes.
                    string type = (string)((object[])e.Items[i].data[bMontant.Index].Donnees)[1];

                    if (!_dicOBItemTotauxType.ContainsKey(type))
                    {
                        _dicOBItemTotauxType.Add(type, new List<BListViewItem>());
                        // Each new row gets one data slot per Browse1 column, size columns
                        // included.
                        for (int j = 0; j < 3; ++j)
                        {
                            _dicOBItemTotauxType[type].Add(new BListViewItem());
                            _dicOBItemTotauxType[type][j].data = new BListViewModule[Browse1.Columns.Count];
                        }

                        switch (vComboBox1.SelectedIndex)
                        {
                            case 0://Toutes les commandes

                                _dicOBItemTotauxType[type][0].data[bInfo.Index].Donnee = LoadPack.Translate("Total");
                                _dicOBItemTotauxType[type][1].data[bInfo.Index].Donnee = LoadPack.Translate("Total saison");
                                _dicOBItemTotauxType[type][2].data[bInfo.Index].Donnee = LoadPack.Translate("Total réassort");
                                break;
                            case 1://Commandes de réassort
                                _dicOBItemTotauxType[type][0].data[bInfo.Index].Donnee = LoadPack.Translate("Total réassort");
                                _dicOBItemTotauxType[type][1].data[bInfo.Index].Donnee = LoadPack.Translate("");
                                _dicOBItemTotauxType[type][2].data[bInfo.Index].Donnee = LoadPack.Translate("");
                                break;
                            case 2://Commandes de saison
                                _dicOBItemTotauxType[type][0].data[bInfo.Index].Donnee = LoadPack.Translate("Total saison");
                                _dicOBItemTotauxType[type][1].data[bInfo.Index].Donnee = LoadPack.Translate("");
                                _dicOBItemTotauxType[type][2].data[bInfo.Index].Donnee = LoadPack.Translate("");
                                break;
                            case 3://Contrôle des commandes
                                _dicOBItemTotauxType[type][0].data[bInfo.Index].Donnee = LoadPack.Translate("Total Contrôle");
                                _dicOBItemTotauxType[type][1].data[bInfo.Index].Donnee = LoadPack.Translate("");
                                _dicOBItemTotauxType[type][2].data[bInfo.Index].Donnee = LoadPack.Translate("");
                                break;
                        }

                        // Amounts start at zero before the first row of this key is added.
                        _dicOBItemTotauxType[type][0].data[bMontantTotal.Index].Decimal = 0;
                        _dicOBItemTotauxType[type][1].data[bMontantTotal.Index].Decimal = 0;
                        _dicOBItemTotauxType[type][2].data[bMontantTotal.Index].Decimal = 0;
                    }

                    //On ajoute systématiquement au total
                    _dicOBItemTotauxType[type][0].data[bMontantTotal.Index].Decimal += Convert.ToDecimal(((object[])e.Items[i].data[bMontant.Index].Donnees)[0]);
                    // Every row adds to row 0 whatever the combo selection.
                    _dicOBItemTotauxType[type][0].data[bTCde.Index].Int64 += e.Items[i].data[bCde.Index].Int64;
                    _dicOBItemTotauxType[type][0].data[bTReste.Index].Int64 += e.Items[i].data[bReste.Index].Int64;
                    _dicOBItemTotauxType[type][0].data[bTAnnuler.Index].Int64 += e.Items[i].data[bAnnuler.Index].Int64;
                    for (int j = 0; j < BTableColAdd.Length; j++)
                    {
                        _dicOBItemTotauxType[type][0].data[BTableColAdd[j].Index].Int64 += e.Items[i].data[browse2.TableColAdd[j].Index].Int64;
                    }

                    // The first element of the type cell is the order's flag type; only combo
                    // index 0 splits rows, so in other modes rows 1 and 2 stay at zero with empty
                    // labels.
                    object[] tmpObj2 = (object[])e.Items[i].data[bType.Index].Donnee;
                    //Dans l'onglet commande
                    if (vComboBox1.SelectedIndex == 0)
                    {
                        //Si d'un type commande de saison
                        if ((BListView.ConvertEntier(tmpObj2[0]) & (int)FlagTypeBonCde.isCdeFile) == 0)
                        {
                            // A row without the isCdeFile bit counts as season. For example, a
                            // flag with that bit set goes to row 2, réassort.
                            _dicOBItemTotauxType[type][1].data[bMontantTotal.Index].Decimal += Convert.ToDecimal(((object[])e.Items[i].data[bMontant.Index].Donnees)[0]);
                            _dicOBItemTotauxType[type][1].data[bTCde.Index].Int64 += e.Items[i].data[bCde.Index].Int64;
                            _dicOBItemTotauxType[type][1].data[bTReste.Index].Int64 += e.Items[i].data[bReste.Index].Int64;
                            _dicOBItemTotauxType[type][1].data[bTAnnuler.Index].Int64 += e.Items[i].data[bAnnuler.Index].Int64;
                            for (int j = 0; j < BTableColAdd.Length; j++)
                            {
                                _dicOBItemTotauxType[type][1].data[BTableColAdd[j].Index].Int64 += e.Items[i].data[browse2.TableColAdd[j].Index].Int64;
                            }
                        }
                        else
                        {
                            _dicOBItemTotauxType[type][2].data[bMontantTotal.Index].Decimal += Convert.ToDecimal(((object[])e.Items[i].data[bMontant.Index].Donnees)[0]);
                            _dicOBItemTotauxType[type][2].data[bTCde.Index].Int64 += e.Items[i].data[bCde.Index].Int64;
                            _dicOBItemTotauxType[type][2].data[bTReste.Index].Int64 += e.Items[i].data[bReste.Index].Int64;
                            _dicOBItemTotauxType[type][2].data[bTAnnuler.Index].Int64 += e.Items[i].data[bAnnuler.Index].Int64;
                            for (int j = 0; j < BTableColAdd.Length; j++)
                            {
                                _dicOBItemTotauxType[type][2].data[BTableColAdd[j].Index].Int64 += e.Items[i].data[browse2.TableColAdd[j].Index].Int64;
                            }
                        }
                    }
                }

                //On push les totaux
                for (int i = 0; i < 3; ++i)
                {
                    // Rows are added by level: every key's row 0, then every key's row 1, then row
                    // 2, each level in dictionary enumeration order.
                    foreach (KeyValuePair<string, List<BListViewItem>> kvp in _dicOBItemTotauxType)
                    {
                        // The amount cell gets the same {amount, key} object array shape that was
                        // read from browse2's amount cells.
                        kvp.Value[i].data[bMontantTotal.Index].donnee = new object[] { kvp.Value[i].data[bMontantTotal.Index].Decimal, kvp.Key };
                        Browse1.Items.Add(kvp.Value[i]);
                    }
                }
            }
            finally //Garentie la terminaison EndUpdate()
            {
                Browse1.EndUpdate();
            }
            // Runs after EndUpdate so the height follows the final scrollbar state.
            Resize_Browse();
        }
        #endregion

        #region Evénement sur le TableauDeBord
        /// <summary>
        /// Docking hides the model info panel, and floating shows it; both change the layout, hence
        /// the resize.
        /// </summary>
        private void Commande_EventEncrage(object sender, EventArgs e)
        {
            vPanel1.Visible = false; 
            Resize_Browse();
        }
        private void Commande_EventFlottant(object sender, EventArgs e)
        {
            vPanel1.Visible = true;
            Resize_Browse();
        }
        /// <summary>
        /// The height fits a header plus three rows, twice the border distance and 2 pixels, plus
        /// the scrollbar height when it is visible. For example, with header 20 and row 18 the
        /// height is 20 + 54 + 2×distance + 2.
        /// </summary>
        private void Resize_Browse()
        {
            if (Browse1.IsHScrollVisible())
            {
                vPanel2.Height = Browse1.TailleHeader + Browse1.Tailleligne * 3 + Browse1.DistanceAvecleBord * 2 + Browse1.HauteurScrollBarH + 2;
            }
            else
            {
                vPanel2.Height = Browse1.TailleHeader + Browse1.Tailleligne * 3 + Browse1.DistanceAvecleBord * 2 + 2;
            }
            // The grid takes the panel's height so all three total rows stay visible.
            Browse1.Height = vPanel2.Height;
            Browse1.Invalidate();
        }
        /// <summary>
        /// Restored column layouts can change the width, and with it the horizontal scrollbar, so
        /// the height is recomputed.
        /// </summary>
        private void Browse1_ApresRestaureColonnes(object sender, EventArgs e)
        {
            Resize_Browse();
        }
        private void Browse1_ChangeVisibleHScrollbar(object sender, EventArgs e)
        {
            Resize_Browse();
        }
        /// <summary>
        /// Size columns are right-aligned in both grids, like the other quantity columns.
        /// </summary>
        private void browse2_AvantAddColonneTaille(object sender, BrowseEventColonnneTaille e)
        {
            e.ColonneTaille.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
        }
        private void Browse1_AvantAddColonneTaille(object sender, BrowseEventColonnneTaille e)
        {
            e.ColonneTaille.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
        }
        #endregion

        /// <summary>
        /// A double-click delegates to the movement binder, which works on browse2's selection.
        /// </summary>
        private void browse2_DoubleClick(object sender, EventArgs e)
        {
            _LieurMouvements.Commande();
        }
    }
}
