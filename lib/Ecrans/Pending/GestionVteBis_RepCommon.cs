// TEMPORARY (until lib/Socle lands on main): the RepCommon types 006 uses.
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

    /// <summary>Price state of a sold article.</summary>
    public enum StatutVte { Normal, Solde, Promotion }

    /// <summary>Unit an article is counted in (modele.unite): pieces, or a length/weight/volume sold by size.</summary>
    public enum SystemeMetrique
    {
        [Description("Pièce")] Piece,
        [Description("Mètre")] Metre,
        [Description("Kilogramme")] Kilogramme,
        [Description("Litre")] Litre
    }

    /// <summary>Quantities in sales sizes turned into purchase sizes, and how they read.</summary>
    public static class ConvertionMetrique
    {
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

    public static class FormatString
    {
        /// <summary>A currency code as written beside an amount (its symbol when known).</summary>
        public static string Style(string Valeur)
        {
            switch ((Valeur ?? "").Trim().ToUpper())
            {
                case "EUR": return "€";
                case "USD": return "$";
                case "GBP": return "£";
                case "CHF": return "CHF";
                default: return Valeur ?? "";
            }
        }

        /// <summary>Each word with its first letter upper-case.</summary>
        public static string UcWords(string Valeur)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase((Valeur ?? "").ToLower());
        }
    }
}
