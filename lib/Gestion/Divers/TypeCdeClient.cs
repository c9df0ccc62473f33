// The RepCommon types 006 uses.
using System;
using System.ComponentModel;
using System.Globalization;

namespace RepCommon
{
    /// <summary>Kind of a customer order.</summary>
    public enum TypeCdeClient
    {
        [Description("Réservation")] Reservation,
        [Description("Devis")] Proposition,
        [Description("Commande client")] Devis
    }

    /// <summary>Unit an article is counted in (modele.unite): pieces, or a length/weight/volume sold by size.</summary>
    public enum SystemeMetrique
    {
        INCONNU = 0, modele = 1,
        [Description("Pièce")] Piece = 0,
        [Description("Mètre")] Metre,
        [Description("Kilogramme")] Kilogramme,
        [Description("Litre")] Litre
    }

    /// <summary>Quantities in sales sizes turned into purchase sizes, and how they read.</summary>
    public static class ConvertionMetrique
    {
        /// <summary>Quantité affichée : en unités, ou en mesure (quantité / taille de vente, 3 décimales) avec l'unité du modèle.</summary>
        public static string AfficheQte(SystemeMetrique Unite, int Qte, int Taille) => Unite == SystemeMetrique.INCONNU || Taille <= 0 ? Qte.ToString() : ((decimal)Qte / Taille).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Qte sales sizes of TailleVente units, in purchase sizes of TailleAchat units.</summary>
        public static decimal Convert(int Qte, int TailleVente, int TailleAchat)
        {
            return TailleAchat == 0 ? Qte : (decimal)Qte * TailleVente / TailleAchat;
        }

        /// <summary>A quantity as shown: pieces as whole numbers, other units with their symbol.</summary>
        public static string AfficheQte(SystemeMetrique Systeme, decimal Qte, int TailleAchat)
        {
            switch (Systeme)
            {
                case SystemeMetrique.Metre: return Qte.ToString("0.###", CultureInfo.CurrentCulture) + " m";
                case SystemeMetrique.Kilogramme: return Qte.ToString("0.###", CultureInfo.CurrentCulture) + " kg";
                case SystemeMetrique.Litre: return Qte.ToString("0.###", CultureInfo.CurrentCulture) + " l";
                default: return Qte.ToString("0.###", CultureInfo.CurrentCulture);
            }
        }
    }
}
