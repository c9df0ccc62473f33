// Bar codes, an instruction with its parameters and price rules used by 006.
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace RepGestionBase
{
    /// <summary>EAN-13 bar codes: digits only, the 13th being the check digit of the 12 before.</summary>
    public static class Ean13
    {
        public static bool Numeric(string Code)
        {
            return !string.IsNullOrEmpty(Code) && Code.All(c => c >= '0' && c <= '9');
        }

        /// <summary>Check digit of the digits given: weights 1 and 3 alternating from the left on 12 digits (3 on the rightmost digit).</summary>
        public static string CalCulKey(string Code)
        {
            int somme = 0;
            for (int i = 0; i < Code.Length; i++)
                somme += (Code[Code.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            return ((10 - somme % 10) % 10).ToString();
        }

        /// <summary>True when the last digit is the check digit of the others.</summary>
        public static bool VerificationKey(string Code)
        {
            if (!Numeric(Code) || Code.Length < 2) return false;
            return CalCulKey(Code.Substring(0, Code.Length - 1)) == Code.Substring(Code.Length - 1);
        }
    }
}

namespace RepGestionBase.Replication
{
    /// <summary>An SQL statement with its parameters, run on the database by a business context.</summary>
    public class InstSQLParametres : Instruction
    {
        public readonly string SQL;
        public readonly Dictionary<string, object> Parametres;

        public InstSQLParametres(string SQL, Dictionary<string, object> Parametres)
        {
            this.SQL = SQL;
            this.Parametres = Parametres;
        }

        public override void Executer(ContexteMetier ContexteMetier)
        {
            ContexteMetier.Execute(SQL, Parametres);
        }
    }

    /// <summary>The numbers given to the records a save created, by table.</summary>
    public class NoReturns : Dictionary<string, string>
    {
        public string ReturnNo_Interne(string Table)
        {
            return TryGetValue(Table, out string no) ? no : null;
        }
    }

    public static class InstArticle
    {
        /// <summary>
        /// Price of a product's size for a store that has no article row of its own: the price
        /// most stores give the size; with store prices (pm), only the store's own price counts
        /// (0 when it has none).
        /// </summary>
        public class GuessPrice
        {
            public decimal PVA;

            public void FindPrice(ContexteMetier ContexteMetier, bool PM, string No_CritMod, string No_Magasin, string No_LibTaille, string No_Monnaies, string MonnaieDefaut, int TailleDecimal)
            {
                var p = new Dictionary<string, object> { { "critmod", Convert.ToInt32(No_CritMod) }, { "taille", Convert.ToInt32(No_LibTaille) }, { "mag", Convert.ToInt32(No_Magasin) } };
                string sql = PM
                    ? "SELECT a.pva FROM article AS a WHERE a.no_critmod = @critmod AND a.no_libtaille = @taille AND a.no_magasin = @mag"
                    : "SELECT a.pva FROM article AS a WHERE a.no_critmod = @critmod AND a.no_libtaille = @taille GROUP BY a.pva ORDER BY count(*) DESC, a.pva DESC LIMIT 1";
                var r = ContexteMetier.SqlQueryRows(sql, p).FirstOrDefault();
                decimal pva = r == null ? 0 : (decimal)r["pva"];
                // The price most stores give is in the default currency: converted into the store's (parite: units per reference unit).
                if (!PM && !string.IsNullOrEmpty(No_Monnaies) && No_Monnaies != MonnaieDefaut)
                {
                    var parites = ContexteMetier.SqlQueryRows("SELECT no_monnaies, parite FROM monnaies WHERE no_monnaies IN (@de, @vers)", new Dictionary<string, object> { { "de", Convert.ToInt64(MonnaieDefaut) }, { "vers", Convert.ToInt64(No_Monnaies) } })
                        .ToDictionary(m => Convert.ToInt64(m["no_monnaies"]), m => (decimal)m["parite"]);
                    pva = pva / parites[Convert.ToInt64(MonnaieDefaut)] * parites[Convert.ToInt64(No_Monnaies)];
                }
                PVA = Math.Round(pva, TailleDecimal, MidpointRounding.AwayFromZero);
            }
        }
    }
}
