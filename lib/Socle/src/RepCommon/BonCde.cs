using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RepCommon
{
    /// <summary>Kind of a supplier order (entcde.flag_type): the bit isCdeFile marks a restock order, values
    /// from isFileAController on are orders to check, from isInterneFile on internal ones.</summary>
    public enum FlagTypeBonCde { isCdeFile = 1, isFileAController = 2, isInterneFile = 4 }

    public static class StringSQL
    {
        public static string FormatSQLDate(this DateTime Date) => Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        public static string FormatSQLDate(this DateTime? Date) => Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        public static string FormatSQLDateTime(DateTime Date) => Date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        /// <summary>Liste pour IN (...) : "1, 2, 3", "NULL" quand elle est vide.</summary>
        public static string GenerationIN(this IEnumerable<long> Valeurs) => Valeurs.Any() ? string.Join(", ", Valeurs) : "NULL";
        public static string GenerationINCote(IEnumerable<string> Valeurs) => Valeurs.Any() ? string.Join(", ", Valeurs.Select(v => "'" + v.Replace("'", "''") + "'")) : "NULL";

        /// <summary>The values as the list of an SQL IN (...): numbers as they are, others quoted.</summary>
        public static string GenerationIN(IEnumerable Valeurs)
        {
            return string.Join(",", Valeurs.Cast<object>().Select(v => v is string s ? "'" + s.Replace("'", "''") + "'" : System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
