// TEMPORARY (until lib/Gestion lands on main): the card-type business object of ralrifen_Clients.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RepClient;
using RepMetier;

namespace ralrifen_Clients
{
    public enum TypeCarte
    {
        [Description("Carte de remise")] Remise,
        [Description("Carte de fidélité (passages, articles, montant)")] Fidelite,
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

    public enum TypeSelecteur
    {
        [Description("Article offert")] Ok,
        [Description("Bon de remise")] Remise,
        [Description("Pourcentage")] Pourcentage,
        [Description("Montant")] MontantMonnaie,
        [Description("Cellule éditable")] CelluleEditable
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

        public static MetierTypeCarteClient LoadFromTypeCarteClient(ContexteMetier ContexteMetier, string NoTypeCarte, TemplateObjet.Traitment Traitment)
        {
            var m = new MetierTypeCarteClient(ContexteMetier);
            m._NoTypeCarte = int.Parse(NoTypeCarte);
            using (var r = ContexteMetier.Commande("SELECT libelle, formatdef_uid, options FROM typecarte WHERE no_typecarte = @p0", m._NoTypeCarte).ExecuteReader())
            {
                if (!r.Read()) throw new InvalidOperationException("typecarte " + NoTypeCarte + " introuvable");
                m._Libelle = r.GetString(0);
                m._FormatDefUID = r.GetString(1);
                m._Option = (TOptionCarte)_Serializer.Deserialize(new StringReader(r.GetString(2)));
            }
            using (var r = ContexteMetier.Commande("SELECT no_magasin FROM typecarte_magasin WHERE no_typecarte = @p0 ORDER BY no_magasin", m._NoTypeCarte).ExecuteReader())
                while (r.Read()) m._Magasins.Add(r.GetInt32(0));
            using (var r = ContexteMetier.Commande("SELECT type, donnee, paramselecteur FROM typecarte_selecteur WHERE no_typecarte = @p0 ORDER BY rang", m._NoTypeCarte).ExecuteReader())
                while (r.Read()) m._Selecteurs.Add(new Selecteur { Type = (TypeSelecteur)r.GetInt32(0), Donnee = r.GetDecimal(1), ParamSelecteur = r.GetString(2) });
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

        protected override void Ecrire(ContexteMetier ctx)
        {
            var xml = new StringWriter();
            using (var w = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                _Serializer.Serialize(w, _Option);
            if (_NoTypeCarte == 0)
                _NoTypeCarte = (int)ctx.Commande("INSERT INTO typecarte (libelle, action_carte, formatdef_uid, options) VALUES (@p0, @p1, @p2, @p3) RETURNING no_typecarte",
                    _Libelle, (int)_Option.ActionCarte, _FormatDefUID, xml.ToString()).ExecuteScalar();
            else
                ctx.Commande("UPDATE typecarte SET libelle = @p1, action_carte = @p2, formatdef_uid = @p3, options = @p4 WHERE no_typecarte = @p0",
                    _NoTypeCarte, _Libelle, (int)_Option.ActionCarte, _FormatDefUID, xml.ToString()).ExecuteNonQuery();
            ctx.Commande("DELETE FROM typecarte_magasin WHERE no_typecarte = @p0", _NoTypeCarte).ExecuteNonQuery();
            foreach (int mag in _Magasins)
                ctx.Commande("INSERT INTO typecarte_magasin (no_typecarte, no_magasin) VALUES (@p0, @p1)", _NoTypeCarte, mag).ExecuteNonQuery();
            ctx.Commande("DELETE FROM typecarte_selecteur WHERE no_typecarte = @p0", _NoTypeCarte).ExecuteNonQuery();
            for (int i = 0; i < _Selecteurs.Count; i++)
                ctx.Commande("INSERT INTO typecarte_selecteur (no_typecarte, rang, type, donnee, paramselecteur) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    _NoTypeCarte, i + 1, (int)_Selecteurs[i].Type, _Selecteurs[i].Donnee, _Selecteurs[i].ParamSelecteur ?? "").ExecuteNonQuery();
        }
    }
}
