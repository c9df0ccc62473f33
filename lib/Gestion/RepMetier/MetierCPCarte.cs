/*
 * Loads and edits prepaid cards and the card kinds they belong to. A kind is built from its
 * cp_param row and the store numbers listed for it in cp_magasin, with its options parsed from the
 * optioncp XML. A card is a single writable cp_carte row held in _CPCarte. The loaders read that
 * row by key or by code, then fetch its kind when the row names one. Getters cast the raw column
 * values, and setters write into the row.
 */
using logger;
using TemplateObjet;
using System;
using System.Collections.Generic;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;

namespace RepMetier
{
    /// <summary>Options of a prepaid card kind (cp_param.optioncp, XML).</summary>
    public class TOptionCP : SerializableXml<TOptionCP>
    {
        public bool ADateDebut, ADateFin, ActiverBonus, RecalculValidite, Rechargeable, ResetMontantSiRechercheDatePerime, UtilisableUneFois;
        public DateTime DateDebut, DateFin;
        public decimal P100;
        /// <summary>Months of validity from the start date (0: no end).</summary>
        public int NbMoisValidite;
        /// <summary>What the sale of a card asks for (start date, password, bar code) and the cap of its value.</summary>
        public bool DemanderDateDeb = true, DemanderLePW = true, ForceBarre = true, ValeurMax;
        public decimal MaxValue = 1000;
    }

    /// <summary>Kind of prepaid card (cp_param): its article, its stores, its options.</summary>
    public class MetierCPParam
    {
        /// <summary>
        /// Raw cp_param columns keyed by column name, kept as the caller's dictionary (not copied).
        /// </summary>
        readonly Dictionary<string, object> _Param;
        readonly HashSet<long> _Magasins;
        public MetierCPParam(Dictionary<string, object> Param, IEnumerable<long> Magasins)
        {
            _Param = Param;
            // Copied into a HashSet so IsMagasin is a hash lookup and duplicate store numbers
            // collapse; later changes to the caller's sequence are not seen.
            _Magasins = new HashSet<long>(Magasins);
            // When optioncp is absent or not a string (a database null, for instance), the kind
            // gets the field defaults: start date, password and bar code asked, MaxValue 1000, and
            // NbMoisValidite 0, which means no end of validity.
            OptionCP = Param.TryGetValue("optioncp", out var o) && o is string s ? TOptionCP.LoadFromXML(s) : new TOptionCP();
        }
        public TOptionCP OptionCP { get; }
        /// <summary>
        /// The indexer throws when the column is missing from the row; Convert.ToInt64 accepts an
        /// int or a long column.
        /// </summary>
        public long GetCPParamNoCP() => Convert.ToInt64(_Param["no_cp_param"]);
        public long GetCPParamNoCritMod() => Convert.ToInt64(_Param["no_critmod"]);
        public bool IsMagasin(long No_Magasin) => _Magasins.Contains(No_Magasin);

        public static MetierCPParam LoadFromCPParam(ContexteMetier ContexteMetier, long No_CP_Param)
        {
            // One parameter dictionary serves both queries, since each binds the same @no.
            var p = new Dictionary<string, object> { { "no", No_CP_Param } };
            var r = ContexteMetier.SqlQueryRows("SELECT * FROM cp_param WHERE no_cp_param = @no", p);
            // The store list is queried only when the kind's row exists.
            return r.Count == 0 ? null : new MetierCPParam(r[0], ContexteMetier.SqlQueryListInt64("SELECT no_magasin FROM cp_magasin WHERE no_cp_param = @no", p));
        }
    }

    /// <summary>Prepaid card (cp_carte).</summary>
    public class MetierCPCarte : CMetier
    {
        public class Ref_CP_Carte : TRefTable
        {
            public Ref_CP_Carte(TypeRW TypeRW) : base("cp_carte")
            {
                this.TypeRW = TypeRW;
                // Runs from the TClassTable constructor, before any read. SetLecture writes a
                // column only when it is not yet present. A read then overwrites these defaults,
                // while a new card starts at value 0, not sold, not locked, quarantine 0.
                EvConstruction += (sender, e) =>
                {
                    e.Parent.SetLecture("valeur", 0m);
                    e.Parent.SetLecture("vendue", false);
                    e.Parent.SetLecture("verrou", false);
                    e.Parent.SetLecture("quarantaine", 0);
                };
            }
        }

        public TClassTable _CPCarte;
        MetierCPParam _MetierCPParam;

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            // The card's only table: a writable cp_carte row whose column defaults come from
            // Ref_CP_Carte.
            _CPCarte = new TClassTable(Parent, new Ref_CP_Carte(TypeRW.Write), ContexteCMetier);
            return new[] { _CPCarte };
        }

        public MetierCPParam MetierCPParam => _MetierCPParam;
        public void SetMetierCPParam(MetierCPParam Param)
        {
            _MetierCPParam = Param;
            // Only the kind's key is written to the row; the card's no_cp_param follows whichever
            // kind is set last.
            _CPCarte["no_cp_param"] = Param.GetCPParamNoCP();
        }

        /// <summary>Card of a sale's payment row.</summary>
        public static MetierCPCarte CreateCPCarte(TClassTable CPCarte)
        {
            var c = new MetierCPCarte();
            // The payment row's values are copied into a new dictionary along with its read state.
            // Later sets on this card do not change the payment row's dictionary, and a null row
            // gives an empty card.
            c._CPCarte.LienTClassTable(CPCarte);
            return c;
        }

        static MetierCPCarte Charger(ContexteMetier ContexteMetier, string Condition, IDictionary<string, object> Parametres)
        {
            var c = new MetierCPCarte();
            c.Load(ContexteMetier, new ChampWhere("cp_carte", Condition, Parametres: Parametres));
            if (c.IsCreation()) return null;
            // Without no_cp_param the kind stays null, so GetCalculDateValidite then gives no end
            // date.
            if (c._CPCarte["no_cp_param"] != null) c._MetierCPParam = MetierCPParam.LoadFromCPParam(ContexteMetier, Convert.ToInt64(c._CPCarte["no_cp_param"]));
            return c;
        }

        public static MetierCPCarte LoadFromCPCarte(ContexteMetier ContexteMetier, long No_CP_Carte) => Charger(ContexteMetier, "cp_carte.no_cp_carte = @no", new Dictionary<string, object> { { "no", No_CP_Carte } });
        public static MetierCPCarte LoadFromCPCarte(ContexteMetier ContexteMetier, string Code)
        {
            // A null code is searched as "". If several cards share a code, LIMIT 1 picks one; the
            // card is then reloaded by its key in a second query.
            var no = ContexteMetier.Execute("SELECT no_cp_carte FROM cp_carte WHERE code = @c LIMIT 1", new Dictionary<string, object> { { "c", Code ?? "" } });
            return no == null ? null : LoadFromCPCarte(ContexteMetier, Convert.ToInt64(no));
        }

        /// <summary>
        /// Direct casts: a column holding a boxed int rather than a long, or a non-string in code,
        /// throws InvalidCastException.
        /// </summary>
        public long? GetCPCarteNoCPCarte() => (long?)_CPCarte["no_cp_carte"];
        public string GetCodeCode() => (string)_CPCarte["code"];
        /// <summary>
        /// A null value reads as 0, matching the 0m default a new card gets.
        /// </summary>
        public decimal GetCPCarteValeur() => _CPCarte["valeur"] == null ? 0 : (decimal)_CPCarte["valeur"];
        public DateTime? GetCPCarteDateDepart() => (DateTime?)_CPCarte["date_depart"];
        public DateTime? GetCPCarteDateValidite() => (DateTime?)_CPCarte["date_validite"];
        public long? GetCPCarteNoMembre() => (long?)_CPCarte["no_membre"];
        /// <summary>
        /// A null column counts as not sold.
        /// </summary>
        public bool GetCPCarteVendue() => _CPCarte["vendue"] != null && (bool)_CPCarte["vendue"];

        public void SetCPCarteValeur(decimal Valeur) => _CPCarte["valeur"] = Valeur;
        /// <summary>
        /// Stores the magnitude, so -25.50 is saved as 25.50.
        /// </summary>
        public void SetCPCarteValeurAbsolue(decimal Valeur) => _CPCarte["valeur"] = Math.Abs(Valeur);
        public void SetCPCarteDateDepart(DateTime Date) => _CPCarte["date_depart"] = Date;
        public void SetCPCarteDateEmit(DateTime Date) => _CPCarte["date_emit"] = Date;
        public void SetCPCarteNoMembre(long? No_Membre) => _CPCarte["no_membre"] = No_Membre;
        public void SetCPCarteVendue(bool Vendue) => _CPCarte["vendue"] = Vendue;

        /// <summary>A card sold here starts with no value of its own: the sale's payment brings it.</summary>
        public void SauveMontantOFF() => _CPCarte["valeur"] = 0m;

        /// <summary>End of validity counted from the date, by the kind's months of validity (none: no end).</summary>
        public DateTime? GetCalculDateValidite(DateTime Date) => _MetierCPParam == null || _MetierCPParam.OptionCP.NbMoisValidite == 0 ? (DateTime?)null : Date.AddMonths(_MetierCPParam.OptionCP.NbMoisValidite);

        /// <summary>
        /// Used by the loaders; such a card has no kind and no start date until they fill it.
        /// </summary>
        public MetierCPCarte() { }
        /// <summary>A new card of the kind, as the prepaid-card dialog fills it.</summary>
        public MetierCPCarte(MetierCPParam MetierCPParam) { _MetierCPParam = MetierCPParam; _CPCarte["date_depart"] = DateTime.Today; }
        /// <summary>
        /// A missing password reads as "", and the setters below store "" for null, so these
        /// columns never get null from here.
        /// </summary>
        public string GetCPCartePW() => (string)_CPCarte["pw"] ?? "";
        public void SetCPCartePW(string PW) => _CPCarte["pw"] = PW ?? "";
        public void SetCodeCode(string Code) => _CPCarte["code"] = Code ?? "";

        /// <summary>True when another card already carries this card's code.</summary>
        public bool IsCodeExsite(ContexteMetier ContexteMetier) => ContexteMetier.Execute("SELECT 1 FROM cp_carte WHERE code = @code AND no_cp_carte <> @no LIMIT 1",
            new Dictionary<string, object> { { "code", GetCodeCode() ?? "" }, { "no", GetCPCarteNoCPCarte() ?? 0L } }) != null;

        /// <summary>A card is active from its start date until its end of validity (none: no end).</summary>
        public bool IsActive(DateTime Date) => (GetCPCarteDateDepart() ?? DateTime.MinValue).Date <= Date.Date && (GetCPCarteDateValidite() == null || GetCPCarteDateValidite().Value.Date >= Date.Date);
    }
}
