// PENDING SOCLE: temporary home of the types evroBex needs from the namespaces of lib/Socle
// (logger, TemplateObjet*, RepCommon*, IOLicence). Once lib/Socle lands on main, what it
// defines is deleted here and the rest moves into lib/Socle.
using System;
using System.Collections.Generic;

namespace RepCommon
{
    public enum TypeRW { None, Read, Write, Creation, Update }
    public enum StatutVte { Normal, Solde, Promotion, Stoppe, enPoint, PvOrigineDifferent, StatutArtOfferte }
    public enum TypeQuarantaine { Aucune = 0, DemandeValidation = 0, QUARANTAINE_PURE = 1, Activer = 1, Inf1Semaine = 2, SupprimeSortie = 3 }
    public enum TypeSelecteur { Ok, Remise, MontantMonnaie }
    public enum OpMaj { Aucune, Ajouter, Modifier, Supprimer }

    /// <summary>
    /// Behaviour of a payment mode (rev_reglement.flag): the type number sits in bits 16-23
    /// (Mask / Nummasque), the low bits are options.
    /// </summary>
    [Flags]
    public enum ComportementReglement
    {
        SignMoins = 0x1, Locked = 0x2, Modifiable = 0x4, ParamReg = 0x8, ModeDePaiementValide = 0x10,
        CarteJetonMulti = 0x80, Cooperative = 0x200, PreReglement = 0x400, Remise = 0x1000,
        Mask = 0x7F80000, Nummasque = 0x7F80000,
        Comptant = 1 << 19, Client = 2 << 19, Carte = 3 << 19, Monnaies = 4 << 19, AutreRegle = 5 << 19,
        BonAvoir = 6 << 19, BonAvoirCon = 7 << 19, BonDavoir = 8 << 19, BonRemise = 9 << 19, BonAchat = 10 << 19,
        Boncadeau = 11 << 19, BonPreavoirDavoir = 12 << 19, BonValueDevoir = 13 << 19, CIbon = 14 << 19, CIbonP = 15 << 19,
        AvoirAutorise = 16 << 19, RemiseP = 17 << 19, BonCarte = 18 << 19, CarteAvoir = 19 << 19, ClientPositif = 20 << 19,
        DetaxeExtern = 21 << 19, ReglementAvoir = 22 << 19, RemiseCarte = 23 << 19, RemiseManuelle = 24 << 19,
        RemiseManuelleCooperative = 25 << 19, RemiseManuellePourcentage = 26 << 19, RemiseVariable = 27 << 19,
        TVA = 28 << 19, TOTAL_DETAIL = 29 << 19, REMBOURSEMENT = 30 << 19, REMISE_FID = 31 << 19, REMISE_RU = 32 << 19,
        TICKET_CREDIT_FIDELITE = 33 << 19, TICKET_CREDIT_UTILISATION_FIDELITE = 34 << 19, TICKET_PAY_CHEQUE = 35 << 19,
        TICKET_REMISE_MONTANT = 36 << 19, TICKET_REMISE_POURCENT = 37 << 19,
        MODE_REGLEMENT_CARTE_AVOIR = 38 << 19, MODE_REGLEMENT_CARTE_CADEAU = 39 << 19, MODE_REGLEMENT_CARTE_RECHARGEABLE = 40 << 19,
        MODE_REGLEMENT_FRAIS_CARTE = 41 << 19, MODE_REGLEMENT_REMISE_FIDELITE = 42 << 19,
        PIECE_SELECT_AVOIR = 43 << 19, PIECE_SELECT_VENTE = 44 << 19,
        Type_AVOIR_MINECO = 45 << 19, Type_AVOIR_MINECO_COMPENSABE = 46 << 19, Type_AVOIR_MINECO_NONUTILISABLE = 47 << 19,
        Type_AVOIR_MINECO_SUFF = 48 << 19, Type_BONREDUCTION = 49 << 19, Type_CHEQUE = 50 << 19, Type_CP_CARTE = 51 << 19,
        Type_CP_CARTE_VIRTUELLE = 52 << 19, Type_FIDELITE = 53 << 19, Type_PARRAINAGE = 54 << 19, bon = 55 << 19,
    }
}

namespace RepCommon.Constantes
{
    public enum RepPriorities { Low, Normal, PriorityHigh, Always, Last }
    public enum JobTypes { SQL, Immediat, Replication, ApresVenteTotale, JOB_LIGVTE }
}

namespace TemplateObjet { public enum TType_Bon { Aucun, Avoir, ChAuto, ChCadeau, DebiteursDivers, RetourChAuto, TBON_ACHAT } }
namespace IOLicence
{
    public enum CSTRights
    {
        None, VENTE_RFS, VENTE_RFS_EDIT, PRESTATION, PRESTATION_EDIT, VENTE_QUARANTAINE, VENTE_QUARANTAINE_EDIT,
        NEGATIF_AUTORISE, NEGATIF_AUTORISE_EDIT, PVU_MODIF, PVU_MODIF_EDIT, RECLAME, RECLAME_EDIT, REGLEMENT_BYON, REGLEMENT_BYON_EDIT,
        REM_SIGNER, SANS_LIBELLE, TaskControleVentes, TaskGrandTotalPeriode, TaskMajVentes, VenteAutorise,
        Vente1, Vente2, Vente7, Vente8, Vente9, Vente10, Vente11, Vente12, Vente13, Vente14, Vente15, Vente16, Vente17, Vente18, Vente19,
        Vente20, Vente21, Vente22, Vente23, Vente24, Vente27, Vente28, Vente29, Vente30, Vente31, Vente32, Vente33, Vente34, Vente35,
        Vente36, Vente37, Vente38, Vente39, Vente40, Vente41, Vente42, Vente43, Vente44, Vente45, Vente46, Vente47, Vente48, Vente49,
        Vente50, Vente51, Vente52, Vente53, Vente54, VenteAvoir1, VenteAvoir2, VenteAvoir3, VenteAvoir4,
        VenteCode1, VenteCode2, VenteCode3, VenteCode4, VenteCode5, VenteCode6, VenteCode7, VenteCode8,
    }
}

namespace logger
{
    public enum FonctionEditeurAuditNF525 { RISQUE, FORMES_CADDIE_ArticlesMisEnAttente, FORMES_Parking_ArticlesRecuperes }

    /// <summary>Journal d'audit NF525 : chaque événement est une ligne du journal.</summary>
    public class LogNF525
    {
        readonly ULog _Log;
        internal LogNF525(ULog Log) { _Log = Log; }
        void Audit(int Code, string Texte) => _Log.Info("NF525 " + Code + " " + Texte);
        public void Audit50_CloturePeriode(string Texte) => Audit(50, Texte);
        public void Audit60_ClotureExercice(string Texte) => Audit(60, Texte);
        public void Audit190_AnnulationComptableTicket(string Texte) => Audit(190, Texte);
        public void Audit270_ModificationParametre(string Texte, string Ancien = null) => Audit(270, Texte + (Ancien == null ? "" : " " + Ancien));
        public void Audit320_Abandonvente(string Texte, object Donnees) => Audit(320, Texte);
        public void Audit330_InitialisationPeriode(string Texte) => Audit(330, Texte);
        public void AuditFonctionEditeur(FonctionEditeurAuditNF525 Fonction, string Texte) => Audit(90, Fonction + " " + Texte);
    }

    /// <summary>Journal : lignes datées écrites sur la sortie d'erreur (et gardées pour qui les lit).</summary>
    public class ULog
    {
        [ThreadStatic] static ULog _ThreadLog;
        /// <summary>Journal du fil courant.</summary>
        public static ULog ThreadLog => _ThreadLog ?? (_ThreadLog = new ULog("Log"));

        public ULog(string Nom) { this.Nom = Nom; NF525 = new LogNF525(this); }
        public string Nom { get; }
        public LogNF525 NF525 { get; }
        public List<string> Lignes { get; } = new List<string>();

        void Ecrire(string Niveau, string Texte)
        {
            var l = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Nom + " " + Niveau + " " + Texte;
            lock (Lignes) Lignes.Add(l);
            Console.Error.WriteLine(l);
        }
        public void Info(string Texte) => Ecrire("INFO", Texte);
        public void Info(string Format, params object[] Valeurs) => Ecrire("INFO", string.Format(Format, Valeurs));
        public void Warning(string Texte) => Ecrire("WARN", Texte);
        public void Error(Exception Ex) => Ecrire("ERROR", Ex.ToString());
    }
}

namespace TemplateObjet
{
    /// <summary>Règle d'arrondi : au pas donné (0 : au nombre de décimales), vers le bas, le haut ou au plus près.</summary>
    public class Arrondi
    {
        public enum TypeArrondi { Proche, Inferieur, Superieur }
        public TypeArrondi Type;
        public decimal Pas;
        public decimal Round(decimal Valeur, int TailleDecimal)
        {
            decimal pas = Pas > 0 ? Pas : (decimal)Math.Pow(10, -TailleDecimal);
            decimal n = Valeur / pas;
            n = Type == TypeArrondi.Inferieur ? Math.Floor(n) : Type == TypeArrondi.Superieur ? Math.Ceiling(n) : Math.Round(n, MidpointRounding.AwayFromZero);
            return Math.Round(n * pas, TailleDecimal);
        }
    }
}

namespace TemplateObjet.API
{
    /// <summary>Mises en forme de textes.</summary>
    public static class FormatString
    {
        /// <summary>Texte tel qu'affiché : sans espaces autour, première lettre en majuscule.</summary>
        public static string Style(string Texte) => string.IsNullOrWhiteSpace(Texte) ? "" : char.ToUpper(Texte.Trim()[0]) + Texte.Trim().Substring(1);
        public static string SansChaineVide(string Texte) => (Texte ?? "").Trim();
        public static string SansChaineVide(params string[] Textes) => SansChaineVide((IEnumerable<string>)Textes);
        /// <summary>Les textes non vides, séparés d'un espace.</summary>
        public static string SansChaineVide(IEnumerable<string> Textes) => string.Join(" ", System.Linq.Enumerable.Where(Textes, t => !string.IsNullOrWhiteSpace(t)));
        public static string SqlEscape(string Texte) => (Texte ?? "").Replace("'", "''");
        /// <summary>Code barres tel que saisi : sans espaces ni zéros de tête.</summary>
        public static string FormatageCodeBarre(string Code) => (Code ?? "").Trim().TrimStart('0');
    }
}

namespace TemplateObjet.ParamsControl
{
    public class OptionVente
    {
        public Arrondi ArrondiRemise = new Arrondi();
        public Arrondi ArrondiSolde = new Arrondi();
        public bool DetaxeFlottant, DetaxeSup, DeviseSup, OpenTiroir, OpenTiroirES, Promotion;
        public string OpenTiroirListeReglement = "";
        public decimal SeuilRb;
        /// <summary>Plafonds de solde et de remise (en %) au-delà desquels un droit est demandé.</summary>
        public bool BP100Solde, BP100Remise;
        public decimal P100Solde, P100Remise;
        public int TypeAffichageVte;
    }

    public class LocalComportement
    {
        public int TailleDecimal = 2;
        public string TaxeDefault = "16384";
        public OptionVente OptionVente = new OptionVente();
    }

    /// <summary>Paramètres de l'utilisateur connecté.</summary>
    public interface IParamsValues
    {
        LocalComportement LocalComportement { get; }
        long No_Profil { get; }
        DateTime LimitDate { get; }
        bool GetBool(string Nom);
        DateTime GetDateTime(string Nom);
    }

}
