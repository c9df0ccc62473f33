/*
 * Loads or creates the sales day (one entvte row) of a store's till at a date, then reads once
 * what its debits consult: store, currency parities, tax groups, payment modes not in quarantine,
 * automatic-check parameters and promotions. Each of the three static loaders sets the flags, runs
 * Load with its own where clause, then Preparer. Debits made by CreateDebit, CreateCloneDebit or
 * LoadAnnulationDebit hold the day and read these caches through its getters. Cloture loads the
 * day's sales one by one and marks the day closed only when none is unbalanced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using logger;
using RepCommon;
using RepGestionBase;
using RepMetier;
using ralrifen_Clients;
using ralrifen_GestionStock.Common.Paiement;
using ralrifen_GestionStock.Metier.Vente;
using ralrifen_GestionStock.Metier.StockMagasin;
using TemplateObjet;
using TemplateObjet.ParamsControl;

namespace evroBex
{
    /// <summary>
    /// Journée de vente (entvte) : la caisse d'un magasin à une date. Elle porte ce que les débits
    /// du jour lisent (magasin, monnaies, taxes, règlements, vendeurs) et crée ces débits.
    /// </summary>
    public class MetierJourneeVente : CMetier
    {
        /// <summary>
        /// The single entvte row of the day, built by NewClass; every header getter and the closing
        /// flags read or write it.
        /// </summary>
        internal TClassTable _EntVte;
        internal IParamsValues _ParamsValues;
        internal MetierMagasin _MetierMagasin;
        internal IFid _IFid;
        internal PromoNF525 _Promo;
        internal MetierParamCHAuto _MetierParamCHAuto;
        internal MetierTicketServiceGestionVente _MetierTicketServiceGestionVente;
        internal Dictionary<long, MetierDebit.Vendeur> _DicVendeur = new Dictionary<long, MetierDebit.Vendeur>();
        internal Dictionary<long, MetierCPParam> _DicParam = new Dictionary<long, MetierCPParam>();
        internal Dictionary<long, MetierCPParam> _DicCritModParam = new Dictionary<long, MetierCPParam>();
        /// <summary>
        /// Parity of each currency row keyed by no_monnaies, filled by Preparer; MonnaiesMagasin
        /// and MonnaiesSDMagasin are entries taken from it.
        /// </summary>
        internal Dictionary<long, Parite> DicParite = new Dictionary<long, Parite>();
        /// <summary>
        /// One taxe table per no_groupe_taxe, each read for that group alone; Taxe() throws when a
        /// key is absent.
        /// </summary>
        readonly Dictionary<long, TClassTable> _Taxes = new Dictionary<long, TClassTable>();
        /// <summary>
        /// Payment modes in ascending no_reglement order; that order decides which mode the
        /// Find-based lookups return when several match.
        /// </summary>
        readonly List<Reglement> _Reglements = new List<Reglement>();

        /// <summary>
        /// Copied onto each debit by CreateDebit.
        /// </summary>
        public bool VteExterieur { get; set; } = true;
        public bool Importation { get; set; }
        /// <summary>
        /// A null findejournee counts as an open day.
        /// </summary>
        public bool IsFinDeJournee => _EntVte["findejournee"] != null && (bool)_EntVte["findejournee"];
        public IParamsValues UserParams => _ParamsValues;
        public Parite MonnaiesMagasin { get; private set; }
        public Parite MonnaiesSDMagasin { get; private set; }

        class Ref_EntVte : TRefTable
        {
            public Ref_EntVte() : base("entvte")
            {
                EvConstruction += (sender, e) =>
                {
                    e.Parent.SetLecture("findejournee", false);
                    e.Parent.SetLecture("modeecole", false);
                };
            }
        }

        /// <summary>
        /// Read-only reglement table whose construction adds a child rev_reglement table, the one
        /// Reglement.ComportementReglement takes its flag from.
        /// </summary>
        class Ref_Reglement : TRefTable
        {
            public Ref_Reglement() : base("reglement", TypeRW.Read)
            {
                EvConstruction += (sender, e) => new TClassTable(e.Parent, new TRefTable("rev_reglement", TypeRW.Read));
            }
        }

        /// <summary>
        /// The day is made of one table only, entvte, kept in _EntVte for the getters.
        /// </summary>
        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _EntVte = new TClassTable(Parent, new Ref_EntVte(), ContexteCMetier);
            return new[] { _EntVte };
        }

        /// <summary>Payment mode of the day: the reglement row and its behaviour (rev_reglement).</summary>
        public class Reglement
        {
            internal TClassTable _Reglement;
            internal Reglement(TClassTable Reglement) { _Reglement = Reglement; }
            /// <summary>
            /// The flag column is converted to int before the cast; TypeReglement then keeps only
            /// the Mask bits so modes compare by type.
            /// </summary>
            public ComportementReglement ComportementReglement => (ComportementReglement)Convert.ToInt32(_Reglement.GetTable("rev_reglement")["flag"]);
            public ComportementReglement TypeReglement => ComportementReglement & ComportementReglement.Mask;
            public string Type_Reg => (string)_Reglement["type_reg"];
        }

        #region Chargement

        /// <summary>Day of a store's till at a date, read when it exists, new otherwise.</summary>
        public static MetierJourneeVente AutoCreateVente(ContexteMetier ContexteMetier, DateTime DateVente, long No_Magasin, short Caisse, bool VteExterieur = true, bool Importation = false)
        {
            // A date in a closed period (before the user's LimitDate) is raised to the limit.
            if (DateVente < ContexteMetier.UserParams.LimitDate) DateVente = ContexteMetier.UserParams.LimitDate;
            // The flags are set before Load and Preparer, so they hold for every debit the day
            // creates.
            var jr = new MetierJourneeVente { VteExterieur = VteExterieur, Importation = Importation };
            // Matches store, till and the date part only; Caisse goes in as int, and a time of day
            // in DateVente is dropped.
            jr.Load(ContexteMetier, new ChampWhere("entvte", "entvte.no_magasin = @m AND entvte.caisse = @c AND entvte.date_vte = @d",
                Parametres: new Dictionary<string, object> { { "m", No_Magasin }, { "c", (int)Caisse }, { "d", DateVente.Date } }));
            // No row matched: the key columns are filled so the row exists with them when saved,
            // modeecole coming from the context.
            if (jr.IsCreation())
            {
                jr._EntVte["no_magasin"] = No_Magasin;
                jr._EntVte["caisse"] = (int)Caisse;
                jr._EntVte["date_vte"] = DateVente.Date;
                jr._EntVte["modeecole"] = ContexteMetier.ModeEcoleCaisse;
            }
            // Runs for a new day too: no_magasin is now set, so Preparer goes past its early
            // return and reads everything.
            jr.Preparer(ContexteMetier);
            return jr;
        }

        /// <summary>Day of an existing sale.</summary>
        public static MetierJourneeVente LoadLigVte(ContexteMetier ContexteMetier, long No_LigVte, bool VteExterieur = true, bool Importation = true)
        {
            var jr = new MetierJourneeVente { VteExterieur = VteExterieur, Importation = Importation };
            // The subquery finds the day owning the sale; an unknown sale number matches nothing,
            // so the day stays in creation.
            jr.Load(ContexteMetier, new ChampWhere("entvte", "entvte.no_entvte = (SELECT no_entvte FROM ligvte WHERE no_ligvte = @no)", Parametres: new Dictionary<string, object> { { "no", No_LigVte } }));
            jr.Preparer(ContexteMetier);
            return jr;
        }

        /// <summary>Day by its number.</summary>
        public static MetierJourneeVente LoadEntVte(ContexteMetier ContexteMetier, long No_EntVte, bool VteExterieur, bool Importation)
        {
            var jr = new MetierJourneeVente { VteExterieur = VteExterieur, Importation = Importation };
            jr.Load(ContexteMetier, new ChampWhere("entvte", "entvte.no_entvte = @no", Parametres: new Dictionary<string, object> { { "no", No_EntVte } }));
            jr.Preparer(ContexteMetier);
            return jr;
        }

        /// <summary>Reads what the debits of the day use: store, currencies, taxes, payment modes.</summary>
        void Preparer(ContexteMetier ContexteMetier)
        {
            _ParamsValues = ContexteMetier.UserParams;
            // A day not found (a sale number that does not exist) stays in creation, with nothing to read.
            if (_EntVte["no_magasin"] == null) return;
            _MetierMagasin = MetierMagasin.LoadFromMagasin(ContexteMetier, GetEntVteNoMagasin());
            // Every currency row is read; a repeated no_monnaies would keep the last row read.
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT * FROM monnaies"))
                DicParite[Convert.ToInt64(r["no_monnaies"])] = new Parite(r);
            // Set only when the store's currency is among the rows read; otherwise it stays null,
            // and GetSecondeNomMonnaire returns null for the second currency.
            if (_MetierMagasin.NoMonnaies != null && DicParite.ContainsKey(_MetierMagasin.NoMonnaies.Value)) MonnaiesMagasin = DicParite[_MetierMagasin.NoMonnaies.Value];
            if (_MetierMagasin.NoMonnaiesSD != null && DicParite.ContainsKey(_MetierMagasin.NoMonnaiesSD.Value)) MonnaiesSDMagasin = DicParite[_MetierMagasin.NoMonnaiesSD.Value];
            // Group numbers are listed first, then each group is read by its own query; a number
            // listed twice is read again and overwrites the entry.
            foreach (var no in ContexteMetier.SqlQueryListInt64("SELECT no_groupe_taxe FROM taxe"))
            {
                var t = new TClassTable(new TRefTable("taxe", TypeRW.Read));
                t.Read(ContexteMetier, new ChampWhere("taxe", "taxe.no_groupe_taxe = @no", Parametres: new Dictionary<string, object> { { "no", no } }));
                _Taxes[no] = t;
            }
            // Each mode is read separately, in number order, skipping those with quarantaine other
            // than 0.
            foreach (var no in ContexteMetier.SqlQueryListInt64("SELECT no_reglement FROM reglement WHERE quarantaine = 0 ORDER BY no_reglement"))
            {
                var t = new TClassTable(new Ref_Reglement());
                t.Read(ContexteMetier, new ChampWhere("reglement", "reglement.no_reglement = @no", Parametres: new Dictionary<string, object> { { "no", no } }));
                _Reglements.Add(new Reglement(t));
            }
            _MetierParamCHAuto = MetierParamCHAuto.LoadFromMagasin(ContexteMetier, GetEntVteNoMagasin());
            _MetierTicketServiceGestionVente = new MetierTicketServiceGestionVente();
            // CreateDebit passes each debit to _Promo, so creating debits needs a day whose
            // Preparer went past the early return.
            _Promo = new PromoNF525(this, "");
            _Promo.Load(ContexteMetier);
        }

        #endregion

        #region Débits

        /// <summary>New debit of the day, with its seller as cashier.</summary>
        public MetierDebit CreateDebit(ContexteMetier ContexteMetier, long No_Vendeur, bool Pause = false)
        {
            var dr = new MetierDebit(this);
            // The new debit is registered with this day's promotions before any of its fields are
            // set.
            _Promo.SetDebit(dr);
            // A day not yet saved has no number, so the debit's no_entvte is left unset.
            if (GetEntVteNoEntVte() != null) dr.SetLigVteNoEntVte(GetEntVteNoEntVte().Value);
            dr.SetLigVteExterieur(VteExterieur);
            dr.SetCaissier(ContexteMetier, No_Vendeur);
            // Pause only sets SetMemAttente; DebitPause also marks the sale as waiting with
            // SetLigVteDebitEnAttente.
            if (Pause) dr.SetMemAttente(true);
            return dr;
        }

        /// <summary>Copy of a debit of another day, made in this day (to cancel it).</summary>
        public MetierDebit CreateCloneDebit(ContexteMetier ContexteMetier, MetierDebit Debit, long? No_Vendeur)
        {
            // The given debit object itself is moved to this day and returned; no second object is
            // made.
            Debit.MetierJourneeVente = this;
            Debit.CloneNew();
            if (GetEntVteNoEntVte() != null) Debit.SetLigVteNoEntVte(GetEntVteNoEntVte().Value);
            return Debit;
        }

        /// <summary>
        /// Loads the sale by its number alone and attaches it to this day, whatever day it was
        /// saved under.
        /// </summary>
        public MetierDebit LoadAnnulationDebit(ContexteMetier ContexteMetier, long No_LigVte)
        {
            var dr = new MetierDebit(this);
            dr.Load(ContexteMetier, new ChampWhere("ligvte", "ligvte.no_ligvte = @no", Parametres: new Dictionary<string, object> { { "no", No_LigVte } }));
            return dr;
        }

        /// <summary>Puts a debit on hold (InPause flag of the sale).</summary>
        public void DebitPause(MetierDebit Debit) { Debit.SetMemAttente(true); Debit.SetLigVteDebitEnAttente(); }

        /// <summary>0 when sales may be entered in this day, negative when the day is closed.</summary>
        public int IsAutoriseSaisie(ContexteMetier ContexteMetier) => IsFinDeJournee ? -1 : 0;

        /// <summary>
        /// Ends the day: 0 when closed, 2 when one of its sales is unbalanced (the day stays open).
        /// </summary>
        public int Cloture(ContexteMetier ContexteMetier)
        {
            // An unsaved day has no sales to check; the first unbalanced sale returns 2 with
            // nothing written, e.g. with three sales and the second unbalanced, the third is never
            // loaded.
            if (GetEntVteNoEntVte() != null)
                foreach (long no in ContexteMetier.SqlQueryListInt64("SELECT no_ligvte FROM ligvte WHERE no_entvte = @no", new Dictionary<string, object> { { "no", GetEntVteNoEntVte() } }))
                    if (!MetierDebit.LoadLigVte(ContexteMetier, no).IsEquilibrer())
                        return 2;
            // Both flags are set before saving; IsFinDeJournee then reads true and
            // IsAutoriseSaisie returns -1.
            _EntVte["findejournee"] = true;
            _EntVte["cloture"] = true;
            Sauvegarde(ContexteMetier);
            return 0;
        }

        /// <summary>
        /// Any code other than 2 is shown as its number.
        /// </summary>
        public static string DescriptionErreurCloture(int Erreur) => Erreur == 2 ? LoadResources.LoadPack.Translate("Débit déséquilibré") : Erreur.ToString();

        #endregion

        #region Entête

        /// <summary>
        /// Null until the day has been saved.
        /// </summary>
        public long? GetEntVteNoEntVte() => (long?)_EntVte["no_entvte"];
        public long GetEntVteNoMagasin() => Convert.ToInt64(_EntVte["no_magasin"]);
        /// <summary>
        /// An unset date falls back to today's date.
        /// </summary>
        public DateTime GetEntVteDateVte() => _EntVte["date_vte"] == null ? DateTime.Today : (DateTime)_EntVte["date_vte"];
        public int GetEntVteCaisse() => Convert.ToInt32(_EntVte["caisse"]);
        /// <summary>
        /// These store getters need Preparer to have loaded _MetierMagasin.
        /// </summary>
        public int GetCodeMagasin() => _MetierMagasin.CodeMagasin;
        public long? GetNoMonnaies() => _MetierMagasin.NoMonnaies;
        public string GetSecondeNomMonnaire() => MonnaiesSDMagasin?.Libelle;
        /// <summary>
        /// Invariant culture whatever the store or its currency.
        /// </summary>
        public NumberFormatInfo GetNumberFormatInfo() => CultureInfo.InvariantCulture.NumberFormat;
        public Arrondi GetArrondiRemise() => _ParamsValues.LocalComportement.OptionVente.ArrondiRemise;
        public Arrondi GetArrondiSolde() => _ParamsValues.LocalComportement.OptionVente.ArrondiSolde;

        #endregion

        #region Taxes et règlements

        TClassTable Taxe(long NoGroupeTaxe)
        {
            // A tax group not read by Preparer raises UEG_Exception with Saisi_Code_Vide, rather
            // than returning a zero rate.
            if (!_Taxes.TryGetValue(NoGroupeTaxe, out var t)) throw new UEG_Exception(RALRIFENContexutel.Saisi_Code_Vide);
            return t;
        }
        /// <summary>
        /// Each rate column is cast straight to decimal, so the column must hold a decimal value.
        /// </summary>
        public decimal GetTaxe(long NoGroupeTaxe) => (decimal)Taxe(NoGroupeTaxe)["taxe1"];
        public decimal GetTaxe1(long NoGroupeTaxe) => (decimal)Taxe(NoGroupeTaxe)["taxe1_1"];
        public decimal GetTaxe1_2(long NoGroupeTaxe) => (decimal)Taxe(NoGroupeTaxe)["taxe1_2"];
        public decimal GetTaxe2(long NoGroupeTaxe) => (decimal)Taxe(NoGroupeTaxe)["taxe2"];
        public int GetCodeTva(long NoGroupeTaxe) => Convert.ToInt32(Taxe(NoGroupeTaxe)["code_tva"]);

        /// <summary>
        /// Returns null when no loaded mode has that number, including a mode in quarantine.
        /// </summary>
        public Reglement GetReglement(long No_Reglement) => _Reglements.Find(r => Convert.ToInt64(r._Reglement["no_reglement"]) == No_Reglement);

        /// <summary>Payment mode by its code (es, cc, ch...).</summary>
        public TClassTable TGetReglement(string Type_Reg) => _Reglements.Find(r => string.Equals(r.Type_Reg, Type_Reg, StringComparison.OrdinalIgnoreCase))?._Reglement;

        /// <summary>First payment mode of that type.</summary>
        public TClassTable TGetReglement(ComportementReglement ComportementReglement) => _Reglements.Find(r => r.TypeReglement == (ComportementReglement & ComportementReglement.Mask))?._Reglement;

        #endregion
    }
}
