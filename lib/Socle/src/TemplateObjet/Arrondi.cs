using System;
using System.ComponentModel;

namespace TemplateObjet
{
    /// <summary>Règle d'arrondi : au pas donné (0 : au nombre de décimales), vers le bas, le haut ou au plus près.</summary>
    public class Arrondi
    {
        public enum TypeArrondi { [Description("Au plus proche")] Proche, [Description("Inférieur")] Inferieur, [Description("Supérieur")] Superieur, [Description("Aucun")] Aucun /* as the card-type editor (001) writes it: to the decimals */ }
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
