// TEMPORARY (until lib/Gestion lands on main): the card-type business object of ralrifen_Clients.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RepClient;
using RepCommon;
using RepGestionBase;
using RepMetier;

namespace ralrifen_Clients
{
    public enum TypeCarte
    {
        [Description("Carte de remise")] Remise,
        [Description("Carte de fidélité")] Fidelite,
        [Description("Carte à points")] Point,
        [Description("Carte QCODE")] QCODE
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
        [Description("Nombre de jours depuis la création")] DepuisCreation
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
        [Description("Facture")] Facture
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
        public Arrondi Arrondi = new Arrondi();

        public static TOptionCarte Create(TypeCarte Type)
        {
            TOptionCarte o = Type == TypeCarte.Remise ? new TRemise() : Type == TypeCarte.Fidelite ? (TOptionCarte)new TFidelite() : new TPoint();
            o.ActionCarte = Type;
            return o;
        }
    }

    public class TRemise : TOptionCarte
    {
        public decimal PourcentageDefaut;
        public bool ForcerPourcentageDefaut;
    }

    public class TFidelite : TOptionCarte
    {
        public Declancheur Declancheur = Declancheur.Passage;
        public bool Repeat;
        public int NbPalier;
        public bool CompteurStrict;
        public bool Reset;
        public bool NoDebitEncours;
        public List<decimal> Paliers = new List<decimal>();
        public bool Cadeau;
        public Avantage Avantage = Avantage.Montant;
        public List<decimal> PointCadeaux = new List<decimal>();
        public List<decimal> ListPourcentage = new List<decimal>();
        public List<decimal> ListMontant = new List<decimal>();
        public string MessageTicket = "";
        public bool Cheque;
    }

    public class TPoint : TOptionCarte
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
    }

    /// <summary>
    /// A customer card type: row of typecarte (label, kind, print layout, options as XML), its stores
    /// (typecarte_magasin) and its gift selectors (typecarte_selecteur).
    /// </summary>
    public class MetierTypeCarteClient : CMetier
    {
        /// <summary>A gift selector: the articles its filter takes, with a kind and a value.</summary>
        public class Selecteur
        {
            public TypeSelecteur Type = TypeSelecteur.Ok;
            public decimal Donnee;
            public string ParamSelecteur = "";
        }

        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(TOptionCarte));

        private int _NoTypeCarte;
        private string _Libelle = "";
        private string _FormatDefUID = "";
        private TOptionCarte _Option = TOptionCarte.Create(TypeCarte.Remise);
        private List<int> _Magasins = new List<int>();
        private List<Selecteur> _Selecteurs = new List<Selecteur>();

        public MetierTypeCarteClient(ContexteMetier ContexteMetier)
        {
        }

        static Dictionary<string, object> P(params object[] NomsValeurs)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < NomsValeurs.Length; i += 2) d[(string)NomsValeurs[i]] = NomsValeurs[i + 1];
            return d;
        }

        public static MetierTypeCarteClient LoadFromTypeCarteClient(ContexteMetier ContexteMetier, string NoTypeCarte, TemplateObjet.Traitment Traitment)
        {
            var m = new MetierTypeCarteClient(ContexteMetier);
            m._NoTypeCarte = int.Parse(NoTypeCarte);
            var no = P("no", m._NoTypeCarte);
            var r = ContexteMetier.SqlQueryRows("SELECT libelle, formatdef_uid, options FROM typecarte WHERE no_typecarte = @no", no).Single();
            m._Libelle = (string)r["libelle"];
            m._FormatDefUID = (string)r["formatdef_uid"];
            m._Option = (TOptionCarte)_Serializer.Deserialize(new StringReader((string)r["options"]));
            m._Magasins = ContexteMetier.SqlQueryRows("SELECT no_magasin FROM typecarte_magasin WHERE no_typecarte = @no ORDER BY no_magasin", no).Select(l => (int)l["no_magasin"]).ToList();
            m._Selecteurs = ContexteMetier.SqlQueryRows("SELECT type, donnee, paramselecteur FROM typecarte_selecteur WHERE no_typecarte = @no ORDER BY rang", no)
                .Select(l => new Selecteur { Type = (TypeSelecteur)(int)l["type"], Donnee = (decimal)l["donnee"], ParamSelecteur = (string)l["paramselecteur"] }).ToList();
            return m;
        }

        public override object GetReference() { return _NoTypeCarte; }
        public string GetTypeCarteLibelle() { return _Libelle; }
        public void SetTypeCarteLibelle(string Libelle) { _Libelle = Libelle; }
        public string GetTypeCarteFormatDefUID() { return _FormatDefUID; }
        public void SetTypeCarteFormatDefUID(string UID) { _FormatDefUID = UID ?? ""; }
        public TOptionCarte GetOptionCarte() { return _Option; }
        public List<Selecteur> GetSelecteurs() { return _Selecteurs; }
        public List<int> GetSMagasins() { return _Magasins; }
        public void SetMagasin(List<int> Magasins) { _Magasins = Magasins; }

        /// <summary>A new kind gets fresh options of its class; the common options are kept.</summary>
        public void SetTypeCarte(TypeCarte Type)
        {
            if (_Option.ActionCarte == Type) return;
            TOptionCarte o = TOptionCarte.Create(Type);
            foreach (var f in typeof(TOptionCarte).GetFields()) f.SetValue(o, f.GetValue(_Option));
            o.ActionCarte = Type;
            _Option = o;
        }

        public override List<int> ListCheckData(ContexteMetier ContexteMetier)
        {
            var e = new List<int>();
            if (string.IsNullOrWhiteSpace(_Libelle)) e.Add((int)TypeCarteError.NomVide);
            if (_Magasins.Count == 0) e.Add((int)TypeCarteError.MagasinsVide);
            if (_Option is TFidelite f)
            {
                if (f.NbPalier < 0) e.Add((int)TypeCarteError.PaliersNegatif);
                if (f.Paliers.Any(p => p < 0)) e.Add((int)TypeCarteError.SeuilNegatif);
                else if (f.Paliers.Any(p => p == 0)) e.Add((int)TypeCarteError.PalierNullOrNegatif);
                if (f.ListMontant.Any(p => p < 0)) e.Add((int)TypeCarteError.MontantNegatif);
                if (f.ListPourcentage.Any(p => p < 0 || p > 100)) e.Add((int)TypeCarteError.PourcentageNegatif);
                if (f.MessageTicket.Length > 255) e.Add((int)TypeCarteError.TailleMessageMagasin);
                if (f.Cadeau && f.PointCadeaux.Count != f.NbPalier) e.Add((int)TypeCarteError.NbCadeauxErrue);
                if (f.Cadeau && _Selecteurs.Count == 0) e.Add((int)TypeCarteError.ListCadeauEmpty);
                if (f.Cadeau && f.Avantage == Avantage.Montant) e.Add((int)TypeCarteError.MontantOrCadeaux);
            }
            else if (_Option is TPoint p)
            {
                if (p.NbPalier < 0) e.Add((int)TypeCarteError.PaliersPointNegatif);
                if (p.Paliers.Any(l => l.Any(v => v < 0))) e.Add((int)TypeCarteError.PointSeuilNegatif);
                else if (p.Paliers.Any(l => l[0] == 0)) e.Add((int)TypeCarteError.PalierNullOrNegatif2);
                if (p.PointMin < 0) e.Add((int)TypeCarteError.PointMinNegative);
                if (p.Montant && p.ListMontant.Any(l => l.Any(v => v < 0))) e.Add((int)TypeCarteError.MontantPointNegatif);
                else if (p.Montant && p.ListMontant.Any(l => l[0] == 0)) e.Add((int)TypeCarteError.MontantPointNull);
                if (p.Pourcentage && p.ListPourcentage.Any(l => l.Any(v => v < 0))) e.Add((int)TypeCarteError.PourcentagePointNegatif);
                else if (p.Pourcentage && p.ListPourcentage.Any(l => l[0] == 0)) e.Add((int)TypeCarteError.PourcentagePointNull);
                if (p.Cadeau && _Selecteurs.Count == 0) e.Add((int)TypeCarteError.NbCadeauxPointErrue);
            }
            return e;
        }

        /// <summary>Writes the card type, then its stores and selectors anew, in one transaction.</summary>
        public override void Sauvegarde(ContexteMetier ctx, bool Reload = false)
        {
            var xml = new StringWriter();
            using (var w = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                _Serializer.Serialize(w, _Option);
            var v = P("no", _NoTypeCarte, "libelle", _Libelle, "action", (int)_Option.ActionCarte, "uid", _FormatDefUID, "options", xml.ToString());
            ctx.Transaction(true);
            try
            {
                if (_NoTypeCarte == 0)
                    _NoTypeCarte = (int)ctx.Execute("INSERT INTO typecarte (libelle, action_carte, formatdef_uid, options) VALUES (@libelle, @action, @uid, @options) RETURNING no_typecarte", v);
                else
                    ctx.Execute("UPDATE typecarte SET libelle = @libelle, action_carte = @action, formatdef_uid = @uid, options = @options WHERE no_typecarte = @no", v);
                ctx.Execute("DELETE FROM typecarte_magasin WHERE no_typecarte = @no", P("no", _NoTypeCarte));
                foreach (int mag in _Magasins)
                    ctx.Execute("INSERT INTO typecarte_magasin (no_typecarte, no_magasin) VALUES (@no, @mag)", P("no", _NoTypeCarte, "mag", mag));
                ctx.Execute("DELETE FROM typecarte_selecteur WHERE no_typecarte = @no", P("no", _NoTypeCarte));
                for (int i = 0; i < _Selecteurs.Count; i++)
                    ctx.Execute("INSERT INTO typecarte_selecteur (no_typecarte, rang, type, donnee, paramselecteur) VALUES (@no, @rang, @type, @donnee, @param)",
                        P("no", _NoTypeCarte, "rang", i + 1, "type", (int)_Selecteurs[i].Type, "donnee", _Selecteurs[i].Donnee, "param", _Selecteurs[i].ParamSelecteur ?? ""));
                ctx.Commit();
            }
            catch
            {
                ctx.RollBack();
                throw;
            }
        }
    }
}
