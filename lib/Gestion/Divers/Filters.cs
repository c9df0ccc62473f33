using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RepGestionBase;

namespace Filters
{
    /// <summary>
    /// Filtre utilisateur : un XML de conditions sur les colonnes d'une requête, rendu en SQL.
    /// &lt;Filtre&gt;&lt;Condition Champ="m.no_marque" Operateur="IN" Valeur="1;2"/&gt;...&lt;/Filtre&gt;
    /// Operateur : IN, NOT IN, =, &lt;&gt;, &lt;, &lt;=, &gt;, &gt;=, LIKE. Les valeurs sont des nombres ou
    /// des textes (échappés).
    /// </summary>
    public class FilterComponent
    {
        static readonly string[] _Operateurs = { "IN", "NOT IN", "=", "<>", "<", "<=", ">", ">=", "LIKE" };

        public string XMLFilter { get; set; } = "";
        /// <summary>Requête que le filtre complète (ses alias nomment les colonnes).</summary>
        public string Requete { get; private set; } = "";

        public void FilterQuery(string Requete) { this.Requete = Requete ?? ""; }

        /// <summary>Conditions du filtre, jointes par AND ; vide quand il n'y en a pas.</summary>
        public string SQLFilter
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XMLFilter)) return "";
                var l = new List<string>();
                foreach (var c in XDocument.Parse(XMLFilter).Descendants("Condition"))
                {
                    string champ = (string)c.Attribute("Champ") ?? "";
                    string op = ((string)c.Attribute("Operateur") ?? "=").ToUpperInvariant();
                    if (!_Operateurs.Contains(op) || !champ.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
                        throw new FormatException("Condition de filtre invalide : " + champ + " " + op);
                    var valeurs = ((string)c.Attribute("Valeur") ?? "").Split(';').Select(Litteral).ToList();
                    l.Add(op.EndsWith("IN") ? champ + " " + op + " (" + string.Join(", ", valeurs) + ")" : champ + " " + op + " " + valeurs[0]);
                }
                return string.Join(" AND ", l);
            }
        }

        static string Litteral(string v) => decimal.TryParse(v, NumberStyles.Number, CultureInfo.InvariantCulture, out _) ? v : "'" + v.Replace("'", "''") + "'";
    }

    /// <summary>Filtre d'un utilisateur, avec son XML et la requête qu'il complète.</summary>
    public class UserFilterComponent : FilterComponent
    {
        public UserFilterComponent() { }
        public UserFilterComponent(ContexteMetier ContexteMetier, string XMLFilter, string Requete = null)
        {
            this.XMLFilter = XMLFilter ?? "";
            if (Requete != null) FilterQuery(Requete);
        }
    }
}
