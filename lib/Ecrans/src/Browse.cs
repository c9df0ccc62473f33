using System;
using System.Linq;
using Listes;
using LoadResources;

namespace Browse
{
    /// <summary>The standard columns of the article lists.</summary>
    public enum FormatHeaderType { CodeModele, Cat1, Cat2, Cat3, Cat4, Marque, Collection, RFS, CodeRef, Pv }

    public static class AutoFormat
    {
        /// <summary>Gives a standard column its title and, for the cells holding several values, how they read (Suffixe after the title).</summary>
        public static void ForceFormat(BColumnHeader Colonne, FormatHeaderType Type, string Suffixe = "")
        {
            switch (Type)
            {
                case FormatHeaderType.CodeModele:
                    Colonne.Text = LoadPack.Translate("Modèle");
                    Colonne.procStyle = (p, t, r) => string.Join(" ", r.Where(v => v != null && Convert.ToString(v).Trim() != "").Select(v => Convert.ToString(v).Trim()));
                    break;
                case FormatHeaderType.RFS:
                    Colonne.Text = LoadPack.Translate("Sous-famille");
                    Colonne.procStyle = (p, t, r) => string.Join(" - ", r.Take(2).Where(v => v != null && Convert.ToString(v) != "").Select(Convert.ToString));
                    break;
                case FormatHeaderType.CodeRef:
                    Colonne.Text = LoadPack.Translate("Code référence");
                    Colonne.procStyle = (p, t, r) => Convert.ToString(r.Length > 1 && r[1] != null ? r[1] : r[0]);
                    break;
                case FormatHeaderType.Pv:
                    Colonne.Text = LoadPack.Translate("Prix de vente") + Suffixe;
                    break;
                case FormatHeaderType.Marque: Colonne.Text = LoadPack.Translate("Marque"); break;
                case FormatHeaderType.Collection: Colonne.Text = LoadPack.Translate("Collection"); break;
                default: Colonne.Text = LoadPack.StringFormat("Catégorie {0}", (int)Type); break;
            }
        }
    }
}
