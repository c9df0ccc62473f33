using System.Collections;
using System.Linq;

namespace RepCommon
{
    /// <summary>Kind of a supplier order (entcde.flag_type): the bit isCdeFile marks a restock order, values
    /// from isFileAController on are orders to check, from isInterneFile on internal ones.</summary>
    public enum FlagTypeBonCde { isCdeFile = 1, isFileAController = 2, isInterneFile = 4 }

    /// <summary>State of a record (maj column).</summary>
    public enum OpMaj { MajTerminees = 1, CloturerAuto = 2, MajBrouillons = 3, MajIndisponibles = 4, Supprimer = 5 }

    public static class StringSQL
    {
        /// <summary>The values as the list of an SQL IN (...): numbers as they are, others quoted.</summary>
        public static string GenerationIN(IEnumerable Valeurs)
        {
            return string.Join(",", Valeurs.Cast<object>().Select(v => v is string s ? "'" + s.Replace("'", "''") + "'" : System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>Keys for IN (...): "1, 2, 3", NULL when there are none.</summary>
        public static string GenerationIN(this System.Collections.Generic.IEnumerable<long> Valeurs) => Valeurs.Any() ? string.Join(", ", Valeurs) : "NULL";
        public static string GenerationINCote(System.Collections.Generic.IEnumerable<string> Valeurs) => Valeurs.Any() ? GenerationIN(Valeurs) : "NULL";
        public static string FormatSQLDate(this System.DateTime Date) => Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        public static string FormatSQLDate(this System.DateTime? Date) => Date?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        public static string FormatSQLDateTime(System.DateTime Date) => Date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
    }
}
