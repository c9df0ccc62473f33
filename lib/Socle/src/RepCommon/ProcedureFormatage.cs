using System;
using System.ComponentModel;
using TemplateObjet.ParamsControl;

namespace RepCommon
{
    /// <summary>Kind of a card type's gift selector (CelluleEditable: the entry mode its window is opened in).</summary>
    public enum TypeSelecteur
    {
        [Description("Article offert")] Ok,
        [Description("Bon de remise")] Remise,
        [Description("Montant")] MontantMonnaie,
        [Description("Pourcentage")] Pourcentage,
        [Description("Cellule éditable")] CelluleEditable
    }

    /// <summary>How a list column writes its values.</summary>
    public enum ColumnCasing { Normal, Humanized, LowerHumanized, Disable, Entier, Decimal, NumPositive, IntPositive,
        Prix, Date, Metrique, PvTtc, TypeDate }

    /// <summary>Turns stored values into shown ones (the screens here pass null).</summary>
    public interface IDonneeTransform { }

    public static class ProcedureFormatage
    {
        /// <summary>Colonnes d'un magasin lues pour PMagasin, et leur nombre.</summary>
        public static string ChampSqlMagasin(string Alias) => Alias + ".code_magasin, " + Alias + ".libelle";
        public const int NbSqlField_Magasin = 2;
        /// <summary>"code libellé" d'un magasin lu par ChampSqlMagasin.</summary>
        public static string PMagasin(IParamsValues Params, IDonneeTransform Format, object[] Valeurs) => string.Join(" ", System.Linq.Enumerable.Where(Valeurs, v => v != null && v != DBNull.Value));
        public static string PSousFamille(IParamsValues Params, IDonneeTransform Format, string Code, string Libelle) => ((Code ?? "") + " " + (Libelle ?? "")).Trim();
        /// <summary>Numéro d'un code de ticket mis en forme (ses chiffres).</summary>
        public static long PCodeRevert(string Code) => Convert.ToInt64(new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Code, char.IsDigit))));

        /// <summary>Formatting of an enum column: the value's Description, else its name.</summary>
        public static class CEnum<T> where T : struct
        {
            public static string PEnum(IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] Reader)
            {
                if (Reader[0] == null) return "";
                string nom = Enum.GetName(typeof(T), Reader[0]) ?? Reader[0].ToString();
                var f = typeof(T).GetField(nom);
                var d = f == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
                return d != null ? d.Description : nom;
            }
        }

        /// <summary>A quantity cell {quantity, quantity as shown}: the text shown.</summary>
        public static string PSaisieMetrique(IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] Reader)
        {
            if (Reader.Length == 0 || Reader[0] == null) return "";
            return Reader.Length > 1 && Reader[1] != null ? Convert.ToString(Reader[1]) : Convert.ToString(Reader[0]);
        }
    }
}
