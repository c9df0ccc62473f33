// TEMPORARY (until lib/Gestion lands on main): SQL text helpers used by 006.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepGestionSQL
{
    public static class StringSQL
    {
        /// <summary>The values as an SQL IN list of quoted literals ('a', 'b').</summary>
        public static string GenerationIN(IEnumerable<string> Valeurs)
        {
            return string.Join(", ", Valeurs.Select(v => "'" + (v ?? "").Replace("'", "''") + "'"));
        }

        /// <summary>A date as an ISO SQL literal body (yyyy-MM-dd).</summary>
        public static string FormatSQLDate(DateTime Date)
        {
            return Date.ToString("yyyy-MM-dd");
        }
    }
}
