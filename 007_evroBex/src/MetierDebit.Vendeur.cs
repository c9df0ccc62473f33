/*
 * Declares, inside the partial MetierDebit class, an immutable seller record and two enums: one
 * for card filter outcomes and one for error codes. Vendeur values are fixed at construction,
 * because its properties only have getters.
 */
namespace evroBex
{
    public partial class MetierDebit
    {
        /// <summary>Vendeur (ou caissier) d'une vente, tel que lu dans vendeur et rev_user.</summary>
        public class Vendeur
        {
            public Vendeur(int Code_Vendeur, string Nom, string Prenom, long No_Vendeur, long No_Rev_User)
            {
                // Parameters share names with the properties, so each assignment needs this. to
                // reach the property; without it, the parameter would be assigned to itself and
                // the property would keep its default.
                this.Code_Vendeur = Code_Vendeur;
                this.Nom = Nom;
                this.Prenom = Prenom;
                this.No_Vendeur = No_Vendeur;
                this.No_Rev_User = No_Rev_User;
            }
            public int Code_Vendeur { get; }
            public string Nom { get; }
            public string Prenom { get; }
            public long No_Vendeur { get; }
            public long No_Rev_User { get; }
        }

        /// <summary>Place d'une ligne dans le filtre de la carte du client.</summary>
        public enum OptionCarteComportement { Non, OK, Refus, Inconnue }

        /// <summary>Codes de ListCheckData, décrits par son ErreurAttribut.</summary>
        public enum TIndiceErreur
        {
            ERREUR_CHARGEMENT = 0,
            FRAIS_ANNULER = 1,
            DESEQUILIBRE = 2,
            DEBITVIDE = 3,
            /// <summary>
            /// Numbering jumps from 3 to 6, so casting 4 or 5 to TIndiceErreur gives a value with
            /// no named member.
            /// </summary>
            MEDIA_NON_TROUVE = 6,
            MEDIA_NON_RECHARGEABLE = 7,
            MEDIA_NON_VENDUE = 8,
            MEDIA_NONENCORE_VALIDE = 9,
            MEDIA_NON_VALIDE = 10,
            CARTE_DEJA_DEBITEE = 11,
            ERREUR_FIN_DE_JOURNEE = 12,
            ERREUR_SUR_FINDEJOURNEE = 13,
            EB_DEPRECATED = 14,
            VENTEPOINT_IMPOSSIBLE = 15,
            POINT_INSUFFISANT = 16,
            MINPOINT_INSUFFISANT = 17,
            VALEUR_ASBOLUE_TROP_LOURDE = 18,
        }
    }
}
