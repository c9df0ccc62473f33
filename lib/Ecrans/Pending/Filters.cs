// TEMPORARY (until lib/Gestion lands on main): the article filter the screens edit.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Filters.Extractor
{
    public class Filters
    {
        public enum QuarantineState { None, Include, Only }
    }
}

namespace Filters
{

    /// <summary>
    /// A filter held as XML (&lt;Filtre&gt;&lt;Condition Champ= Operateur= Valeur=/&gt;...&lt;/Filtre&gt;),
    /// over the fields of the tables a FROM clause names, turned into an SQL condition.
    /// </summary>
    public class FilterComponent : Component
    {
        public static readonly string[] Operateurs = { "=", "<>", "contient", "commence par" };

        private string _Query = "";

        public string XMLFilter { get; set; } = "";
        public Extractor.Filters.QuarantineState IncludeQuarantineDatas { get; set; }

        public void FilterQuery(string Query)
        {
            _Query = Query;
        }

        /// <summary>The fields offered: the label of each table of the FROM clause (by its alias when it has one).</summary>
        public List<string> Champs
        {
            get
            {
                var m = Regex.Match(_Query, @"FROM\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!m.Success) return new List<string>();
                return m.Groups[1].Value.Split(',').Select(t => t.Trim().Split(' ').Last() + ".libelle").ToList();
            }
        }

        public static List<string[]> Conditions(string XML)
        {
            if (string.IsNullOrEmpty(XML)) return new List<string[]>();
            return XElement.Parse(XML).Elements("Condition")
                .Select(c => new[] { (string)c.Attribute("Champ"), (string)c.Attribute("Operateur"), (string)c.Attribute("Valeur") }).ToList();
        }

        public static string VersXML(IEnumerable<string[]> Conditions)
        {
            return new XElement("Filtre", Conditions.Select(c => new XElement("Condition",
                new XAttribute("Champ", c[0]), new XAttribute("Operateur", c[1]), new XAttribute("Valeur", c[2] ?? "")))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The conditions joined by AND, values written as escaped SQL literals; "" for no filter.</summary>
        public string SQLFilter
        {
            get
            {
                return string.Join(" AND ", Conditions(XMLFilter).Where(c => Regex.IsMatch(c[0], @"^\w+\.\w+$")).Select(c =>
                {
                    string v = (c[2] ?? "").Replace("'", "''");
                    switch (c[1])
                    {
                        case "<>": return c[0] + " <> '" + v + "'";
                        case "contient": return c[0] + " ILIKE '%" + v.Replace("%", "\\%") + "%'";
                        case "commence par": return c[0] + " ILIKE '" + v.Replace("%", "\\%") + "%'";
                        default: return c[0] + " = '" + v + "'";
                    }
                }));
            }
        }

        public static string Description(string XML)
        {
            return string.Join(" et ", Conditions(XML).Select(c => c[0] + " " + c[1] + " " + c[2]));
        }
    }
}
