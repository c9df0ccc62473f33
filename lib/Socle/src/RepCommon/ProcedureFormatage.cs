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
        Prix, Date }

    /// <summary>Turns stored values into shown ones (the screens here pass null).</summary>
    public interface IDonneeTransform { }

    public static class ProcedureFormatage
    {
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
    }
}
