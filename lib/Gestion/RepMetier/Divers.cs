/*
 * Gathers the sale's constants and small loaders. ListeBons and EnComptes each run one query
 * through the business context for a set of members at a date, and keep that date with their
 * result. MetierFacture is a one-table business object: it finds an invoice by its sale line and
 * marks it cancelled through the inherited save.
 */
using RepCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using TemplateObjet.ParamsControl;

namespace RepMetier
{
    /// <summary>Type d'une vente (ligvte.typevente).</summary>
    public enum TypeDebit { Normal = 0, Exceptionnel = 1, Rechargement = 2, Annulation = 3 }
    public enum TypeModeles { INCONNU = 0, article = 1, service = 2, MASK = 0xFF }
    /// <summary>Bits de ligvte.flag.</summary>
    public enum TFlagLigvte { InPause = 0x1 }
    /// <summary>Bits de flag d'une ligne de vente.</summary>
    public enum FlagValue { HorsMagasin = 0x4 }
    /// <summary>Affichage des lignes de vente (OptionVente.TypeAffichageVte).</summary>
    public enum TMAffichage { modeleMagasin = 0, marqueReferenceCategorieComplet = 1 }
    /// <summary>Informations article affichées (bits de OptionVente.TypeAffichageVte).</summary>
    public enum TypeInfoArtMag { REFERENCE = 2, LIBELLE, MARQUE, CATEGORIE1, HIERARCHIE, NIVEAU2, TAILLE, LIBELLETAILLE }

    /// <summary>Noms des tables de la vente.</summary>
    public static class TTable
    {
        public const string BON = "bon", BONLIE = "bonlie", CARTE = "carte", CARTEPOINTFLOTTANT = "cartepointflottant", CP_CARTE = "cp_carte",
            DETVTE = "detvte", LIENMODREGDETVTE = "lienmodregdetvte", LIGVTE = "ligvte", MODREG = "modreg", SI_DETCDECLI = "si_detcdecli",
            SI_ENTCDECLI = "si_entcdecli", SI_LIENVTE = "si_lienvte", TS_SUIVIS = "ts_suivis", TVAVTE = "tvavte";
    }

    /// <summary>Visite récente d'un membre.</summary>
    public class Recent
    {
        public DateTime DateVte;
        public long no_ligvte;
        public string Magasin;
    }

    /// <summary>Bons valides des membres d'une carte à une date.</summary>
    public class ListeBons : List<long>
    {
        public ListeBons(DateTime Date) { this.Date = Date; }
        public DateTime Date { get; }
        public static ListeBons LoadFromMembre(ContexteMetier ContexteMetier, List<long> No_Membres, DateTime Date, long No_Monnaies)
        {
            var l = new ListeBons(Date);
            // A voucher counts when it is out of quarantine, has no end date or one on or after
            // the day (Date.Date drops the time), and is in the asked currency or in none. The
            // member list goes as one array to ANY, so an empty list gives no voucher.
            l.AddRange(ContexteMetier.SqlQueryListInt64("SELECT no_bon FROM bon WHERE no_membre = ANY(@m) AND quarantaine = 0 AND (date_validite IS NULL OR date_validite >= @d) AND (no_monnaies IS NULL OR no_monnaies = @mo) ORDER BY no_bon",
                new Dictionary<string, object> { { "m", No_Membres.ToArray() }, { "d", Date.Date }, { "mo", No_Monnaies } }));
            return l;
        }
    }

    /// <summary>Soldes des comptes clients des membres à une date.</summary>
    public class EnComptes : Dictionary<long, decimal>
    {
        public EnComptes(DateTime Date) { this.Date = Date; }
        public DateTime Date { get; }
        public static EnComptes LoadFromMembre(ContexteMetier ContexteMetier, List<long> No_Membres, DateTime Date)
        {
            var c = new EnComptes(Date);
            // Sums every movement dated up to the day at midnight. A member with no movement gets
            // no entry rather than 0. The reads go through LecteurDonnees, so the key and the sum
            // are converted whatever the column types.
            ContexteMetier.SQLReader("SELECT no_membre, sum(montant) FROM compteclient WHERE no_membre = ANY(@m) AND date_mvt <= @d GROUP BY no_membre",
                d => c[d.DataReader.GetInt64(0)] = d.DataReader.GetDecimal(1), new Dictionary<string, object> { { "m", No_Membres.ToArray() }, { "d", Date.Date } });
            return c;
        }
    }

    /// <summary>Facture (facture) d'une vente.</summary>
    public class MetierFacture : CMetier
    {
        TClassTable _Facture;
        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            // Kept in a field so the accessors below read and write the root row directly.
            _Facture = new TClassTable(Parent, new TRefTable("facture"), ContexteCMetier);
            return new[] { _Facture };
        }
        public static MetierFacture ModifyFromNoLigVte(ContexteMetier ContexteMetier, string No_LigVte)
        {
            var f = new MetierFacture();
            // The number comes as text and is converted first, so a non-numeric value throws
            // before any query runs.
            f.Load(ContexteMetier, new ChampWhere("facture", "facture.no_ligvte = @no", Parametres: new Dictionary<string, object> { { "no", Convert.ToInt64(No_LigVte) } }));
            return f;
        }
        public long? GetFactureNoLastFacture() => (long?)_Facture["no_lastfacture"];
        /// <summary>Marque la facture annulée.</summary>
        public void AnnulationFacture(ContexteMetier ContexteMetier, bool Reload)
        {
            // The flag is only set in memory here. The save that follows writes it in one
            // transaction, rolled back if it fails, with Reload passed on.
            _Facture["annulation"] = true;
            Sauvegarde(ContexteMetier, Reload);
        }
    }
}
