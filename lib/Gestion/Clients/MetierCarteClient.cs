/*
 * Models customer card types and cards over the typecarte, typecarte_magasin, typecarte_selecteur,
 * carte, membre and cartepointflottant tables, plus a store's automatic voucher options. A card
 * type's options are one TOptionCarte subclass per kind, read from and written back to XML.
 * MetierTypeCarteClient loads those options with the type's selectors and stores, checks them in
 * ListCheckData and writes all three tables in one transaction. MetierCarteClient reads a card
 * with its member, builds its type and its floating points, and judges validity by quarantine, end
 * date and the type's stores. MetierClient finds a member by external key, then by mail, and
 * creates one when asked.
 */
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using TemplateObjet;
using System;
using System.Collections.Generic;
using System.Linq;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;

namespace ralrifen_Clients
{
    public enum TypeChAuto { Aucun, Pourcentage_Inf_Seuil, Pourcentage_Suivant_Achat, Pourcentage_sup_seuil }
    public enum CalculChAuto { PVTsaisi_Promo_Fid, PVTsaisi_Promo_Fid_sans_Solde, PVTsaisi_sans_Promo_Fid }

    // The card-type options below are those of the card-type editor (001, typecarte.options as
    // XML), with the values and members the sales (007) also read.
    public enum TypeCarte
    {
        [Description("Carte de remise")] Remise,
        [Description("Carte de fidélité")] Fidelite,
        [Description("Carte à points")] Point,
        [Description("Carte QCODE")] QCODE,
        ActionCarteFID, Flottante,
        /// <summary>The sale's name (007) of the points card.</summary>
        [Description("Carte à points")] Permanente = Point
    }

    public enum PluginFID
    {
        [Description("Standard")] Generic,
        [Description("Carte progressive")] CarteProgressive,
        [Description("MyQLOOP")] MyQLOOP
    }

    public enum Validite
    {
        [Description("Illimitée")] Illimite,
        [Description("Date fixe")] Fixe,
        [Description("Nombre de jours depuis la création")] DepuisCreation,
        Duree, DateAnniv, DureeEtPointFlottant
    }

    public enum Declancheur
    {
        [Description("Nombre d'articles")] Article,
        [Description("Nombre d'articles hors taxes")] HT,
        [Description("Nombre de passages")] Passage,
        [Description("Montant réel")] Reel,
        [Description("Montant HT remisé")] HTRemise,
        [Description("Code d'affranchissement")] CodeAffranchissement,
        [Description("Retour de vente")] RetourVente,
        [Description("Sur montant")] SurMontant,
        [Description("Facture")] Facture,
        Aucun, MontantEtTDC, MontantEtUnCdx, QuantiteEtTDC, TDC
    }

    public enum Avantage
    {
        [Description("Message")] Message,
        [Description("Montant fixe")] Montant,
        [Description("Pourcentage")] Pourcentage,
        [Description("Pourcentage sur la ligne")] PourcentageLigne,
        [Description("Pourcentage sur l'article")] PourcentageArticle
    }

    /// <summary>Options of a card type, common to every kind; saved as XML in typecarte.options.</summary>
    [XmlInclude(typeof(TRemise)), XmlInclude(typeof(TFidelite)), XmlInclude(typeof(TPoint))]
    public class TOptionCarte
    {
        public PluginFID PluginFID;
        public TypeCarte ActionCarte;
        public bool EncodageDefaut = true;
        public string FormatCode = "";
        public bool AutoEditeEtiq;
        public Validite Validite;
        public int NbJour;
        public string ScriptDate = "";
        public string MessageFin = "";
        public bool Filtre;
        public string DonneeFiltre = "";
        public bool SansSolde;
        public bool SansRemise = true;
        public bool SansRB;
        public bool GenerationBon = true;
        public bool ArtErr;
        public bool AutoModifValidite = true;
        /// <summary>
        /// Arrondi is a reference object, so SetTypeCarte's field copy shares it between the old
        /// and new options.
        /// </summary>
        public Arrondi Arrondi = new Arrondi();

        /// <summary>
        /// The XmlInclude attributes make the serializer know TRemise, TFidelite and TPoint, so the
        /// XML of a subclass comes back as that subclass.
        /// </summary>
        static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(TOptionCarte));
        /// <summary>
        /// Null or empty XML gives null, not default options; GetOptionCarte is where callers get
        /// defaults instead.
        /// </summary>
        public static TOptionCarte LoadFromXML(string Xml) => string.IsNullOrEmpty(Xml) ? null : (TOptionCarte)_Serializer.Deserialize(new StringReader(Xml));

        /// <summary>Options of the class of a kind of card (points for the other kinds).</summary>
        public static TOptionCarte Create(TypeCarte Type)
        {
            TOptionCarte o = Type == TypeCarte.Remise ? new TRemise() : Type == TypeCarte.Fidelite ? (TOptionCarte)new TFidelite() : new TPoint();
            // ActionCarte is set after construction, so for QCODE, ActionCarteFID or Flottante the
            // object is a TPoint while ActionCarte keeps the requested kind.
            o.ActionCarte = Type;
            return o;
        }
    }

    public class TRemise : TOptionCarte
    {
        public decimal PourcentageDefaut;
        public bool ForcerPourcentageDefaut;
    }

    public class TFidelite : TOptionCarte, IOptionDeclancheur
    {
        /// <summary>
        /// New fidelity options count visits by default, while new points options count the real
        /// amount.
        /// </summary>
        public Declancheur Declancheur = Declancheur.Passage;
        public bool Repeat;
        public int NbPalier;
        public bool CompteurStrict;
        public bool Reset;
        public bool NoDebitEncours;
        /// <summary>
        /// Each entry here is a single threshold per tier, whereas TPoint's Paliers holds a pair
        /// per tier.
        /// </summary>
        public List<decimal> Paliers = new List<decimal>();
        public bool Cadeau;
        public Avantage Avantage = Avantage.Montant;
        /// <summary>
        /// When Cadeau is set, ListCheckData expects exactly NbPalier entries here.
        /// </summary>
        public List<decimal> PointCadeaux = new List<decimal>();
        public List<decimal> ListPourcentage = new List<decimal>();
        public List<decimal> ListMontant = new List<decimal>();
        public string MessageTicket = "";
        public bool Cheque;
        /// <summary>
        /// Explicit interface members expose the public fields through IOptionDeclancheur, since
        /// fields alone cannot implement interface properties.
        /// </summary>
        Declancheur IOptionDeclancheur.Declancheur => Declancheur;
        bool IOptionDeclancheur.Cadeau => Cadeau;
    }

    public class TPoint : TOptionCarte, IOptionDeclancheur
    {
        public Declancheur Declancheur = Declancheur.Reel;
        public bool Repeat;
        public int NbPalier;
        public int PointDefaut;
        public bool Reset;
        public bool ResetPoint;
        public bool NoDebitEncours;
        public bool PointFlottant;
        public int NMoisPointFlottant;
        public bool VenteEnPoint;
        public bool AffectationAuto;
        public decimal APoint;
        public int PointMin;
        public int CptMin;
        public bool VenteUniquePoint;
        /// <summary>Tiers as (threshold, points).</summary>
        public List<List<decimal>> Paliers = new List<List<decimal>>();
        public bool Cadeau;
        public bool Montant;
        public bool Pourcentage;
        public bool Cheque;
        /// <summary>Rewards as (points, amount) and (points, percentage).</summary>
        public List<List<decimal>> ListMontant = new List<List<decimal>>();
        public List<List<decimal>> ListPourcentage = new List<List<decimal>>();

        /// <summary>Index of the highest tier whose threshold the value reaches, -1 below the first.</summary>
        public int ReturnPalier(decimal Valeur)
        {
            // Tiers are scanned in list order and the last one reached wins, so with ascending
            // thresholds 100, 200 and 500 a value of 250 gives 1, 500 gives 2 and 50 gives -1.
            // Only the first element of each pair is compared.
            int r = -1;
            for (int i = 0; i < Paliers.Count; i++)
                if (Paliers[i][0] <= Valeur) r = i;
            return r;
        }
        Declancheur IOptionDeclancheur.Declancheur => Declancheur;
        bool IOptionDeclancheur.Cadeau => Cadeau;
    }

    /// <summary>Automatic end-of-ticket voucher options of a store (paramchauto.optionchauto, XML).</summary>
    public class TOptionChAuto : SerializableXml<TOptionChAuto>
    {
        public class Palier { public decimal Seuil; public decimal Remise; }
        public TypeChAuto TypeChAuto;
        public CalculChAuto CalculChAuto;
        public bool ArtErr, Filtre, Repeat, SansFidelite, SansRemise, DDEnJour, DFEnJour;
        public int DDNJour, DFNJour;
        public DateTime DDDateFixe, DFDateFixe;
        public string DonneeFiltre = "";
        public List<Palier> Paliers = new List<Palier>();
        /// <summary>
        /// Computed from the list, so it always equals the number of tiers, unlike the stored
        /// NbPalier of the card options.
        /// </summary>
        public int NbPalier => Paliers.Count;
        public Arrondi Arrondi = new Arrondi();
    }

    /// <summary>Automatic voucher parameters of a store.</summary>
    public class MetierParamCHAuto
    {
        public TOptionChAuto OptionChAuto { get; private set; }

        /// <summary>Parameters of the store, null when it has none.</summary>
        public static MetierParamCHAuto LoadFromMagasin(ContexteMetier ContexteMetier, long No_Magasin)
        {
            // The result is taken as the XML string; any result that is not a string becomes null
            // through the as cast, and the store then counts as having no parameters.
            var xml = ContexteMetier.Execute("SELECT optionchauto FROM paramchauto WHERE no_magasin = @m", new Dictionary<string, object> { { "m", No_Magasin } }) as string;
            return xml == null ? null : new MetierParamCHAuto { OptionChAuto = TOptionChAuto.LoadFromXML(xml) };
        }
    }

    /// <summary>
    /// Card type: its options and gift selectors; the card-type editor (001) also creates, checks
    /// and saves it: row of typecarte (label, kind, print layout, options as XML), its stores
    /// (typecarte_magasin) and its selectors (typecarte_selecteur).
    /// </summary>
    public class MetierTypeCarteClient : CMetier
    {
        public class Selecteur
        {
            /// <summary>
            /// Selectors read by the loading constructor are always marked Activer.
            /// </summary>
            public TypeQuarantaine Quarantaine;
            public TypeSelecteur Type;
            public string ParamSelecteur;
            public decimal Donnee;
        }

        TOptionCarte _Option;
        readonly List<Selecteur> _Selecteurs = new List<Selecteur>();

        /// <summary>
        /// Loading constructor used for a card's type. A null number leaves _Option null, so
        /// GetOptionCarte returns defaults, the typed getters return null and the selector and
        /// store lists stay empty.
        /// </summary>
        internal MetierTypeCarteClient(ContexteMetier ContexteMetier, long? No_TypeCarte)
        {
            if (No_TypeCarte == null) return;
            // One parameter dictionary serves all three queries below.
            var p = new Dictionary<string, object> { { "no", (int)No_TypeCarte.Value } };
            // No matching row leaves _Option null; if several matched, the last row's options
            // would be kept.
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT options FROM typecarte WHERE no_typecarte = @no", p))
                _Option = TOptionCarte.LoadFromXML((string)r["options"]);
            // The selectors listed for a card type are the active ones.
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT type, donnee, paramselecteur FROM typecarte_selecteur WHERE no_typecarte = @no ORDER BY rang", p))
                _Selecteurs.Add(new Selecteur { Quarantaine = TypeQuarantaine.Activer, Type = (TypeSelecteur)Convert.ToInt32(r["type"]), Donnee = Convert.ToDecimal(r["donnee"]), ParamSelecteur = (string)r["paramselecteur"] });
            // The store numbers replace the empty default list; unlike LoadFromTypeCarteClient,
            // this query is not ordered.
            _Magasins = ContexteMetier.SqlQueryRows("SELECT no_magasin FROM typecarte_magasin WHERE no_typecarte = @no", p).Select(l => Convert.ToInt32(l["no_magasin"])).ToList();
        }

        /// <summary>
        /// Never returns null. A type without options reads as a base TOptionCarte with its field
        /// defaults, and its ActionCarte is Remise, the enum's first member.
        /// </summary>
        public TOptionCarte GetOptionCarte() => _Option ?? new TOptionCarte();
        /// <summary>
        /// The as casts return null when the options are of another class, so callers must test the
        /// result; a QCODE type yields a TPoint here.
        /// </summary>
        public TPoint GetOptionPoint() => _Option as TPoint;
        /// <summary>Options that have a trigger and gifts: those of a fidelity or a points card.</summary>
        public IOptionDeclancheur GetOptionDeclancheur() => _Option as IOptionDeclancheur;
        public TFidelite GetOptionFidelite() => _Option as TFidelite;
        /// <summary>
        /// The live list is returned, so callers' edits change what Sauvegarde writes.
        /// </summary>
        public List<Selecteur> GetSelecteurs() => _Selecteurs;

        /// <summary>
        /// A value of 0 marks a type not yet saved; Sauvegarde inserts it then and keeps the new
        /// number.
        /// </summary>
        int _NoTypeCarte;
        string _Libelle = "";
        string _FormatDefUID = "";
        List<int> _Magasins = new List<int>();

        /// <summary>A new card type, a discount card until its kind is set.</summary>
        public MetierTypeCarteClient(ContexteMetier ContexteMetier)
        {
            // Nothing is read from the database: the number stays 0, the label, layout and stores
            // stay empty until set, and the options are a TRemise.
            _Option = TOptionCarte.Create(TypeCarte.Remise);
        }

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            // Declares typecarte with TypeRW.Read; the writes are done by Sauvegarde's own SQL.
            return new[] { new TClassTable(Parent, new TRefTable("typecarte", TypeRW.Read), ContexteCMetier) };
        }

        /// <summary>
        /// Builds parameters from alternating names and values, so P("no", 5, "mag", 2) gives no =
        /// 5 and mag = 2. A repeated name keeps its last value, and an odd count throws on the
        /// missing value.
        /// </summary>
        static Dictionary<string, object> P(params object[] NomsValeurs)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < NomsValeurs.Length; i += 2) d[(string)NomsValeurs[i]] = NomsValeurs[i + 1];
            return d;
        }

        public static MetierTypeCarteClient LoadFromTypeCarteClient(ContexteMetier ContexteMetier, string NoTypeCarte, Traitment Traitment)
        {
            // The number is parsed twice: to long for the loading constructor and to int for the
            // reference. A non-numeric string throws FormatException.
            var m = new MetierTypeCarteClient(ContexteMetier, long.Parse(NoTypeCarte));
            m._NoTypeCarte = int.Parse(NoTypeCarte);
            var no = P("no", m._NoTypeCarte);
            // Single throws when no type has that number or when several rows match.
            var r = ContexteMetier.SqlQueryRows("SELECT libelle, formatdef_uid FROM typecarte WHERE no_typecarte = @no", no).Single();
            m._Libelle = (string)r["libelle"];
            m._FormatDefUID = (string)r["formatdef_uid"];
            // Reads the stores again, ordered by number, replacing the constructor's unordered
            // list.
            m._Magasins = ContexteMetier.SqlQueryRows("SELECT no_magasin FROM typecarte_magasin WHERE no_typecarte = @no ORDER BY no_magasin", no).Select(l => Convert.ToInt32(l["no_magasin"])).ToList();
            return m;
        }

        public override object GetReference() => _NoTypeCarte;
        public string GetTypeCarteLibelle() => _Libelle;
        public void SetTypeCarteLibelle(string Libelle) { _Libelle = Libelle; }
        public string GetTypeCarteFormatDefUID() => _FormatDefUID;
        /// <summary>
        /// A null layout becomes an empty string.
        /// </summary>
        public void SetTypeCarteFormatDefUID(string UID) { _FormatDefUID = UID ?? ""; }
        public List<int> GetSMagasins() => _Magasins;
        /// <summary>
        /// The list is kept as given, not copied, so later edits to it change what is checked and
        /// saved.
        /// </summary>
        public void SetMagasin(List<int> Magasins) { _Magasins = Magasins; }

        /// <summary>A new kind gets fresh options of its class; the common options are kept.</summary>
        public void SetTypeCarte(TypeCarte Type)
        {
            var o = GetOptionCarte();
            // For the same kind nothing changes, including the subclass fields.
            if (o.ActionCarte == Type) return;
            TOptionCarte n = TOptionCarte.Create(Type);
            // Copies by reflection every public field TOptionCarte declares, ActionCarte among
            // them. The old subclass's own fields are dropped, and reference fields such as
            // Arrondi are shared, not cloned. Going from Fidelite to Remise keeps Validite and
            // Filtre but loses Paliers.
            foreach (var f in typeof(TOptionCarte).GetFields()) f.SetValue(n, f.GetValue(o));
            // This is needed because the field copy has just set ActionCarte back to the old kind.
            n.ActionCarte = Type;
            _Option = n;
        }

        public override List<int> ListCheckData(ContexteMetier ContexteMetier)
        {
            // Collects every failing code instead of stopping at the first; an empty list means no
            // check failed.
            var e = new List<int>();
            if (string.IsNullOrWhiteSpace(_Libelle)) e.Add((int)RepClient.TypeCarteError.NomVide);
            if (_Magasins.Count == 0) e.Add((int)RepClient.TypeCarteError.MagasinsVide);
            // Only fidelity and points options get further checks; discount options get just the
            // label and store checks.
            if (_Option is TFidelite f)
            {
                if (f.NbPalier < 0) e.Add((int)RepClient.TypeCarteError.PaliersNegatif);
                // A negative threshold hides the zero check, so only one of the two codes is
                // reported: thresholds 0 and -5 give SeuilNegatif alone.
                if (f.Paliers.Any(p => p < 0)) e.Add((int)RepClient.TypeCarteError.SeuilNegatif);
                else if (f.Paliers.Any(p => p == 0)) e.Add((int)RepClient.TypeCarteError.PalierNullOrNegatif);
                if (f.ListMontant.Any(p => p < 0)) e.Add((int)RepClient.TypeCarteError.MontantNegatif);
                if (f.ListPourcentage.Any(p => p < 0 || p > 100)) e.Add((int)RepClient.TypeCarteError.PourcentageNegatif);
                if (f.MessageTicket.Length > 255) e.Add((int)RepClient.TypeCarteError.TailleMessageMagasin);
                // With gifts, one gift entry is needed per tier, so NbPalier 3 with two
                // PointCadeaux entries fails.
                if (f.Cadeau && f.PointCadeaux.Count != f.NbPalier) e.Add((int)RepClient.TypeCarteError.NbCadeauxErrue);
                if (f.Cadeau && _Selecteurs.Count == 0) e.Add((int)RepClient.TypeCarteError.ListCadeauEmpty);
                // Gifts and a fixed-amount advantage exclude each other. Because Montant is
                // TFidelite's default Avantage, turning on Cadeau also needs another Avantage.
                if (f.Cadeau && f.Avantage == Avantage.Montant) e.Add((int)RepClient.TypeCarteError.MontantOrCadeaux);
            }
            else if (_Option is TPoint p)
            {
                if (p.NbPalier < 0) e.Add((int)RepClient.TypeCarteError.PaliersPointNegatif);
                // Every value of a tier pair is tested for negatives, but only its threshold, the
                // first value, is tested for zero.
                if (p.Paliers.Any(l => l.Any(v => v < 0))) e.Add((int)RepClient.TypeCarteError.PointSeuilNegatif);
                else if (p.Paliers.Any(l => l[0] == 0)) e.Add((int)RepClient.TypeCarteError.PalierNullOrNegatif2);
                if (p.PointMin < 0) e.Add((int)RepClient.TypeCarteError.PointMinNegative);
                // Reward lists are checked only when their option is on; with Montant off,
                // negative amounts pass.
                if (p.Montant && p.ListMontant.Any(l => l.Any(v => v < 0))) e.Add((int)RepClient.TypeCarteError.MontantPointNegatif);
                else if (p.Montant && p.ListMontant.Any(l => l[0] == 0)) e.Add((int)RepClient.TypeCarteError.MontantPointNull);
                if (p.Pourcentage && p.ListPourcentage.Any(l => l.Any(v => v < 0))) e.Add((int)RepClient.TypeCarteError.PourcentagePointNegatif);
                else if (p.Pourcentage && p.ListPourcentage.Any(l => l[0] == 0)) e.Add((int)RepClient.TypeCarteError.PourcentagePointNull);
                // As for fidelity cards, gifts need at least one selector to choose from.
                if (p.Cadeau && _Selecteurs.Count == 0) e.Add((int)RepClient.TypeCarteError.NbCadeauxPointErrue);
            }
            return e;
        }

        /// <summary>
        /// The serializer is built for the base type, so a subclass is written with an xsi:type
        /// attribute that LoadFromXML uses to restore it.
        /// </summary>
        static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(TOptionCarte));

        /// <summary>Writes the card type, then its stores and selectors anew, in one transaction.</summary>
        public override void Sauvegarde(ContexteMetier ContexteMetier, bool Reload = false)
        {
            var xml = new StringWriter();
            // The XmlWriter must be disposed before xml.ToString() so that its buffered output
            // reaches the StringWriter.
            using (var w = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                _Serializer.Serialize(w, GetOptionCarte());
            // The kind is stored as the enum's number in its own action_carte column, besides
            // being inside the XML.
            var v = P("no", _NoTypeCarte, "libelle", _Libelle, "action", (int)GetOptionCarte().ActionCarte, "uid", _FormatDefUID, "options", xml.ToString());
            ContexteMetier.Transaction(true);
            try
            {
                // A number of 0 means a new type. The inserted row's number is read back through
                // RETURNING and kept, so the link rows below and any later save use it.
                if (_NoTypeCarte == 0)
                    _NoTypeCarte = Convert.ToInt32(ContexteMetier.Execute("INSERT INTO typecarte (libelle, action_carte, formatdef_uid, options) VALUES (@libelle, @action, @uid, @options) RETURNING no_typecarte", v));
                else
                    ContexteMetier.Execute("UPDATE typecarte SET libelle = @libelle, action_carte = @action, formatdef_uid = @uid, options = @options WHERE no_typecarte = @no", v);
                // Store and selector links are replaced wholesale, deleted then inserted, so
                // removed entries disappear. The order of _Magasins does not matter, but each
                // selector's list position becomes its rang, starting at 1, which the loading
                // constructor sorts by.
                ContexteMetier.Execute("DELETE FROM typecarte_magasin WHERE no_typecarte = @no", P("no", _NoTypeCarte));
                foreach (int mag in _Magasins)
                    ContexteMetier.Execute("INSERT INTO typecarte_magasin (no_typecarte, no_magasin) VALUES (@no, @mag)", P("no", _NoTypeCarte, "mag", (long)mag));
                ContexteMetier.Execute("DELETE FROM typecarte_selecteur WHERE no_typecarte = @no", P("no", _NoTypeCarte));
                for (int i = 0; i < _Selecteurs.Count; i++)
                    ContexteMetier.Execute("INSERT INTO typecarte_selecteur (no_typecarte, rang, type, donnee, paramselecteur) VALUES (@no, @rang, @type, @donnee, @param)",
                        P("no", _NoTypeCarte, "rang", i + 1, "type", (int)_Selecteurs[i].Type, "donnee", _Selecteurs[i].Donnee, "param", _Selecteurs[i].ParamSelecteur ?? ""));
                ContexteMetier.Commit();
            }
            catch
            {
                // Any failure rolls back the card-type row and its links together and rethrows the
                // original exception.
                ContexteMetier.RollBack();
                throw;
            }
        }
    }
}

namespace ralrifen_Clients
{
    /// <summary>
    /// Carte client (table carte, avec son membre) : ses cumuls de fidélité, ses cadeaux, son type.
    /// </summary>
    public partial class MetierCarteClient : CMetier
    {
        public class InfoCadeaux
        {
            public string Libelle;
            public decimal? Montant;
            public decimal? Pourcentage;
            public int Point;
            public bool cheque;
            public string code_barre;
            public long? No_CritMod;
            public long? No_LibTaille;
        }

        public class CodeCarte
        {
            public string Code;
        }

        class Ref_Carte : TRefTable
        {
            /// <summary>
            /// The construction handler builds a membre table under the event's parent; Membre
            /// reaches it through GetTable("membre").
            /// </summary>
            public Ref_Carte(TypeRW TypeRW) : base("carte")
            {
                this.TypeRW = TypeRW;
                EvConstruction += (sender, e) => new TClassTable(e.Parent, new TRefTable("membre", TypeRW.Read));
            }
        }

        TClassTable _Carte;
        MetierTypeCarteClient _MetierTypeCarteClient;

        /// <summary>
        /// Used by LoadFromCarteClient, which fills the card through the base Load before building
        /// its type.
        /// </summary>
        MetierCarteClient() { }

        public MetierCarteClient(ContexteMetier ContexteMetier, TClassTable CarteClient)
        {
            _Carte = CarteClient;
            // The type number comes from the card row. A null number gives a type with default
            // options and no stores, so IsCarteValide is false in every store.
            _MetierTypeCarteClient = new MetierTypeCarteClient(ContexteMetier, (long?)_Carte["no_typecarte"]);
            LoadPointsFlottants(ContexteMetier);
        }

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            // The card is opened with TypeRW.Write, while the card-type table is declared with
            // TypeRW.Read.
            _Carte = new TClassTable(Parent, new Ref_Carte(TypeRW.Write), ContexteCMetier);
            return new[] { _Carte };
        }

        public static TRefTable GetRefCarte(TypeRW TypeRW) => new Ref_Carte(TypeRW);

        public List<InfoCadeaux> Cadeaux { get; set; } = new List<InfoCadeaux>();
        /// <summary>
        /// Also false when the list has been set to null.
        /// </summary>
        public bool IsCadeaux => Cadeaux != null && Cadeaux.Count > 0;
        /// <summary>The card's counters are to be reset (validity over).</summary>
        public bool Reset { get; private set; }
        public bool IsMail => !string.IsNullOrEmpty(GetMembreMail1());
        public MetierTypeCarteClient MetierTypeCarteClient => _MetierTypeCarteClient;

        TClassTable Membre => _Carte.GetTable("membre");
        /// <summary>
        /// Reads a column with a default for null, so a null cptbonus reads as 0. Other values go
        /// through Convert.ChangeType, which throws when a stored number does not fit the target
        /// type.
        /// </summary>
        T Val<T>(TClassTable t, string c, T d = default(T)) => t[c] == null ? d : (T)Convert.ChangeType(t[c], typeof(T));

        public long? GetCarteNoCarte() => (long?)_Carte["no_carte"];
        public long? GetCarteClientNoCarte() => (long?)_Carte["no_carte"];
        public long? GetCarteClientNoMembre() => (long?)_Carte["no_membre"];
        public int GetCarteClientCptBonus() => Val(_Carte, "cptbonus", 0);
        /// <summary>
        /// Unlike GetCarteClientCptBonus, this keeps a null counter distinct from 0.
        /// </summary>
        public int? GetCarteClientCptBonusReel() => _Carte["cptbonus"] == null ? (int?)null : Convert.ToInt32(_Carte["cptbonus"]);
        public void SetCarteClientCptBonus(int CptBonus) => _Carte["cptbonus"] = CptBonus;
        public decimal GetCarteClientPRemise() => Val(_Carte, "p_remise", 0m);
        public decimal GetCarteMetaCarteMontantCadeaux() => Val(_Carte, "montant_cadeaux", 0m);
        /// <summary>
        /// One code per card; a null code comes back as an empty string.
        /// </summary>
        public List<CodeCarte> GetCodes() => new List<CodeCarte> { new CodeCarte { Code = (string)_Carte["code"] ?? "" } };

        public bool IsMembre() => _Carte["no_membre"] != null;
        public string GetMembreIdent() => Val(Membre, "ident", "");
        public string GetMembreNom() => Val(Membre, "nom", "");
        public string GetMembrePrenom() => Val(Membre, "prenom", "");
        public string GetMembreAdresse1() => Val(Membre, "adresse1", "");
        public string GetMembreAdresse2() => Val(Membre, "adresse2", "");
        public string GetMembreAdresse3() => Val(Membre, "adresse3", "");
        public string GetMembreCodePostal() => Val(Membre, "codepostal", "");
        public string GetMembreVille() => Val(Membre, "ville", "");
        public string GetMembreProvince() => Val(Membre, "province", "");
        public string GetMembrePays() => Val(Membre, "pays", "");
        public string GetMembreTel1() => Val(Membre, "tel1", "");
        public string GetMembreTel2() => Val(Membre, "tel2", "");
        public string GetMembreMail1() => Val(Membre, "mail1", "");
        public bool GetMembreOkMail() => Val(Membre, "okmail", false);
        public int GetMembreSexe() => Val(Membre, "sexe", 0);

        public List<long> GetMetaCartNoMembres() => IsMembre() ? new List<long> { (long)_Carte["no_membre"] } : new List<long>();
        public int GetMetaCarteNArticle() => Val(_Carte, "n_article", 0);
        public int GetMetaCarteNPassage() => Val(_Carte, "n_passage", 0);
        public int GetMetaCarteNPoint() => Val(_Carte, "n_point", 0);
        public decimal GetMetaCarteVente() => Val(_Carte, "vente", 0m);
        public DateTime? GetMetaCarteDateValidite() => (DateTime?)_Carte["date_validite"];

        /// <summary>Floating points of the card (cartepointflottant) as (date earned, points).</summary>
        List<KeyValuePair<DateTime, int>> _PointsFlottants = new List<KeyValuePair<DateTime, int>>();

        /// <summary>
        /// Only rows with quarantine 0 count. A card without a number keeps its current list.
        /// </summary>
        void LoadPointsFlottants(ContexteMetier ContexteMetier)
        {
            if (GetCarteNoCarte() != null)
                _PointsFlottants = ContexteMetier.SqlQueryRows("SELECT datecreation, point FROM cartepointflottant WHERE no_carte = @c AND quarantaine = 0", new Dictionary<string, object> { { "c", GetCarteNoCarte().Value } })
                    .Select(r => new KeyValuePair<DateTime, int>((DateTime)r["datecreation"], Convert.ToInt32(r["point"]))).ToList();
        }

        /// <summary>Floating points of the card still valid at the date: those earned in the type's last NMoisPointFlottant months (all of them when 0).</summary>
        public int GetMetaCartePointFlottantRestant(DateTime Date)
        {
            // A type without points options reads as 0 months, which counts every floating point.
            int mois = _MetierTypeCarteClient.GetOptionPoint()?.NMoisPointFlottant ?? 0;
            // The cut-off is the date's midnight moved back mois months, so the time of day plays
            // no part. With 6 months, points earned on the day six months back still count, and
            // those earned a day earlier do not.
            return _PointsFlottants.Where(p => mois <= 0 || p.Key >= Date.Date.AddMonths(-mois)).Sum(p => p.Value);
        }

        /// <summary>Reads the card's counters again (they may have moved since the card was read).</summary>
        public void LoadMetaCarte(ContexteMetier ContexteMetier, DateTime Date)
        {
            // Each returned column is written back into the card row, replacing the in-memory
            // values of those columns.
            if (GetCarteNoCarte() != null)
                foreach (var r in ContexteMetier.SqlQueryRows("SELECT n_article, n_passage, n_point, vente, montant_cadeaux, cptbonus, pointflottant, date_validite FROM carte WHERE no_carte = @c", new Dictionary<string, object> { { "c", GetCarteNoCarte().Value } }))
                    foreach (var c in r) _Carte[c.Key] = c.Value;
            LoadPointsFlottants(ContexteMetier);
            // The result is dropped; the call is made to refresh Reset for the date.
            MiseAJourDate(0, Date);
        }

        /// <summary>
        /// Whether the card's counters apply at that date: false for a card past its end date; a
        /// card past its validity date has its counters to reset (Reset).
        /// </summary>
        public bool MiseAJourDate(long No_Magasin, DateTime Date)
        {
            // Reset is recomputed at every call, so the last date checked decides it. A validity
            // date equal to the date does not reset yet.
            Reset = GetMetaCarteDateValidite() != null && GetMetaCarteDateValidite().Value < Date;
            // A missing end date means no end, and the end date itself still counts as valid.
            return _Carte["date_fin"] == null || (DateTime)_Carte["date_fin"] >= Date;
        }

        /// <summary>A card is valid when not in quarantine, not past its end date and its type is open in the store.</summary>
        public bool IsCarteValide(long No_Magasin, DateTime Date)
        {
            // The checks short-circuit left to right, so a quarantined card leaves Reset as it
            // was. The store number is narrowed to int to match the type's store list.
            return Val(_Carte, "quarantaine", 0) == 0 && MiseAJourDate(No_Magasin, Date) && _MetierTypeCarteClient.GetSMagasins().Contains((int)No_Magasin);
        }

        /// <summary>Cards matching the criteria given (the first one given is used).</summary>
        public static List<MetierCarteClient> LoadFromCarteClient(ContexteMetier ContexteMetier, long? No_FamilleClient = null, long? No_Membre = null, long? No_Carte = null, string CodeCarte = null, string Email = null)
        {
            string where;
            var p = new Dictionary<string, object>();
            // Criteria are taken in the order card number, code, member, client family, mail,
            // whatever order they were passed in, and the rest are ignored. With none given, no
            // query runs.
            if (No_Carte != null) { where = "c.no_carte = @v"; p["v"] = No_Carte.Value; }
            else if (CodeCarte != null) { where = "c.code = @v"; p["v"] = CodeCarte.Trim(); }
            else if (No_Membre != null) { where = "c.no_membre = @v"; p["v"] = No_Membre.Value; }
            else if (No_FamilleClient != null) { where = "m.no_familleclient = @v"; p["v"] = No_FamilleClient.Value; }
            else if (Email != null) { where = "m.mail1 = @v"; p["v"] = Email; }
            else return new List<MetierCarteClient>();
            var l = new List<MetierCarteClient>();
            // Only the criterion's value is passed as a parameter; the where text is one of the
            // fixed strings above. The LEFT JOIN keeps cards without a member, and quarantined
            // cards are left out.
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT c.no_carte FROM carte AS c LEFT JOIN membre AS m USING(no_membre) WHERE c.quarantaine = 0 AND " + where + " ORDER BY c.no_carte", p))
            {
                var m = new MetierCarteClient();
                // Each card is then loaded separately, with its own queries for the card, its type
                // and its floating points.
                m.Load(ContexteMetier, new ChampWhere("carte", "carte.no_carte = @k", Parametres: new Dictionary<string, object> { { "k", Convert.ToInt64(r["no_carte"]) } }));
                m._MetierTypeCarteClient = new MetierTypeCarteClient(ContexteMetier, (long?)m._Carte["no_typecarte"]);
                m.LoadPointsFlottants(ContexteMetier);
                l.Add(m);
            }
            return l;
        }

        /// <summary>
        /// Returns null when the card is missing or in quarantine.
        /// </summary>
        public static MetierCarteClient LoadFromCarteClient(ContexteMetier ContexteMetier, long No_Carte) => LoadFromCarteClient(ContexteMetier, null, null, No_Carte).FirstOrDefault();

        /// <summary>Sorts cards into valid ones, cards of another store and the others.</summary>
        public static void TriDesCartes(ContexteMetier ContexteMetier, List<MetierCarteClient> Cartes, out List<MetierCarteClient> CarteValide, out List<MetierCarteClient> CarteMagasin, out List<MetierCarteClient> AutreCarte, long No_Magasin, DateTime Date)
        {
            CarteValide = new List<MetierCarteClient>();
            CarteMagasin = new List<MetierCarteClient>();
            AutreCarte = new List<MetierCarteClient>();
            foreach (var c in Cartes)
            {
                // CarteMagasin gets cards that pass the quarantine and end-date tests but whose
                // type is closed in this store; AutreCarte gets quarantined or expired cards.
                if (c.IsCarteValide(No_Magasin, Date)) CarteValide.Add(c);
                else if (c.Val(c._Carte, "quarantaine", 0) == 0 && c.MiseAJourDate(No_Magasin, Date)) CarteMagasin.Add(c);
                else AutreCarte.Add(c);
            }
        }
    }

    /// <summary>Client (membre) of a sale.</summary>
    public partial class MetierClient : CMetier
    {
        TClassTable _Membre;

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _Membre = new TClassTable(Parent, new TRefTable("membre"), ContexteCMetier);
            return new[] { _Membre };
        }

        public long? GetMembreNoMembre() => (long?)_Membre["no_membre"];

        /// <summary>Client found by its external key, or created from the data given.</summary>
        static MetierClient TrouveOuCree(ContexteMetier ContexteMetier, string Cle, string Nom, string Prenom, string Mail, bool Creer)
        {
            var c = new MetierClient();
            // The external key is tried first, and the mail only if the key found nobody, so a
            // matching mail reuses a member whose stored key differs.
            if (!string.IsNullOrEmpty(Cle))
                foreach (var r in ContexteMetier.SqlQueryRows("SELECT no_membre FROM membre WHERE cleext = @v LIMIT 1", new Dictionary<string, object> { { "v", Cle } }))
                    c.Load(ContexteMetier, new ChampWhere("membre", "membre.no_membre = @k", Parametres: new Dictionary<string, object> { { "k", Convert.ToInt64(r["no_membre"]) } }));
            if (c.IsCreation() && !string.IsNullOrEmpty(Mail))
                foreach (var r in ContexteMetier.SqlQueryRows("SELECT no_membre FROM membre WHERE mail1 = @v LIMIT 1", new Dictionary<string, object> { { "v", Mail } }))
                    c.Load(ContexteMetier, new ChampWhere("membre", "membre.no_membre = @k", Parametres: new Dictionary<string, object> { { "k", Convert.ToInt64(r["no_membre"]) } }));
            if (c.IsCreation())
            {
                // When nobody matches and Creer is false, the result is null; both callers shown
                // pass true.
                if (!Creer) return null;
                // A null key is stored as given, so a web client without RefExt is created without
                // an external key.
                c._Membre["cleext"] = Cle;
                c._Membre["nom"] = Nom;
                c._Membre["prenom"] = Prenom;
                c._Membre["mail1"] = Mail;
                c.Sauvegarde(ContexteMetier);
            }
            return c;
        }

        /// <summary>Client as sent with a ticket.</summary>
        public class Client
        {
            public string Cle;
            public string Nom;
            public string Prenom;
            public string Mail;

            /// <summary>Client of a member, as sent with an exported ticket (its key is prefixed for the central site).</summary>
            public static Client GetClient(ContexteMetier ContexteMetier, ralrifen_Systeme.MetaCentral.MetaComportement MetaComportement, string Cle, long? No_Membre)
            {
                if (No_Membre == null) return null;
                var r = ContexteMetier.SqlQueryRows("SELECT nom, prenom, mail1, cleext FROM membre WHERE no_membre = @m", new Dictionary<string, object> { { "m", No_Membre.Value } });
                if (r.Count == 0) return null;
                // The key falls back from the one given, to the member's stored cleext, then to
                // its number as text.
                return new Client { Cle = Cle ?? (string)r[0]["cleext"] ?? No_Membre.Value.ToString(), Nom = (string)r[0]["nom"], Prenom = (string)r[0]["prenom"], Mail = (string)r[0]["mail1"] };
            }

            /// <summary>Creates the client of an imported ticket when it is not known yet.</summary>
            public static void Importation(ContexteMetier ContexteMetier, ralrifen_Systeme.MetaCentral.MetaComportement MetaComportement, Client Client)
            {
                // Nothing happens for a null client or when GestionClient is off. Otherwise the
                // key is looked up with PrefixClient in front, so key 42 with prefix C looks up
                // C42.
                if (Client != null && MetaComportement.GestionClient)
                    TrouveOuCree(ContexteMetier, MetaComportement.PrefixClient + Client.Cle, Client.Nom, Client.Prenom, Client.Mail, true);
            }
        }

        /// <summary>Client of a web sale.</summary>
        public class WebConnectClientMinimal
        {
            public string RefExt;
            public string Nom;
            public string Prenom;
            public string Mail;

            public MetierClient GetOrCreateMetierClient(ContexteMetier ContexteMetier, RepGestionBase.Methodes.WebConnectConfig Config)
            {
                // A web key is the configured prefix, a dash and RefExt, so prefix W with RefExt
                // 123 gives W-123. Without RefExt, only the mail can match an existing member.
                return TrouveOuCree(ContexteMetier, string.IsNullOrEmpty(RefExt) ? null : Config.Prefix + "-" + RefExt, Nom, Prenom, Mail, true);
            }
        }
    }
}
