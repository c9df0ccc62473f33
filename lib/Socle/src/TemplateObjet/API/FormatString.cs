using System.Collections.Generic;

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
        /// <summary>Each word with its first letter upper-case.</summary>
        public static string UcWords(string Valeur) => System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase((Valeur ?? "").ToLower());
    }
}
