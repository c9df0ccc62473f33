/*
 * Edits a window's article filter as XML. A FiltreBouton on the form opens FiltreEdition on its
 * FrontEndFilterComponent. The dialog lists the conditions read from the component's XMLFilter,
 * and on OK the listed conditions are written back as a new XML string. The fields offered are
 * built from the FROM clause of the component's Requete. Conditions and VersXML turn the XML into
 * arrays of field, operator and value and back, and Description puts the conditions in words.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Windows.Forms;
using Filters;
using LoadResources;

namespace ExtractionWindow
{
    /// <summary>The article filter of a window (see FilterComponent), a component of its form.</summary>
    public class FrontEndFilterComponent : FilterComponent, IComponent
    {
        public string Name_OwnedFilter { get; set; } = "";
        public string No_OwnedFilter { get; set; } = "";
        public Filters.Extractor.Filters.QuarantineState IncludeQuarantineDatas { get; set; }

        public FrontEndFilterComponent(IContainer Container)
        {
            // A null container leaves the component outside any container; otherwise the container
            // holds it with the form's other components.
            Container?.Add(this);
        }

        public ISite Site { get; set; }
        public event EventHandler Disposed;
        /// <summary>
        /// Disposing only raises Disposed; nothing else is released.
        /// </summary>
        public void Dispose() { Disposed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Button opening the editor of its filter component's conditions.</summary>
    public class FiltreBouton : Button
    {
        public enum FilterButtonType { Classic }

        public FilterButtonType ButtonType { get; set; }
        public FrontEndFilterComponent FilterComponent { get; set; }

        public FiltreBouton()
        {
            Text = LoadPack.Translate("Filtre...");
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Without a component the click does nothing beyond the base click.
            if (FilterComponent == null) return;
            // XMLFilter is replaced only when the dialog ends with OK. Cancel or Escape leave it
            // as it was, and the dialog is disposed either way.
            using (var f = new FiltreEdition(FilterComponent))
                if (f.ShowDialog(FindForm()) == DialogResult.OK) FilterComponent.XMLFilter = f.XML;
        }
    }

    /// <summary>Conditions of a filter, one a line (field, operator, value): added from the boxes above, removed from the list.</summary>
    public class FiltreEdition : Form
    {
        public ComboBox Champ { get; } = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(8, 8, 170, 21) };
        public ComboBox Operateur { get; } = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(183, 8, 110, 21) };
        public TextBox Valeur { get; } = new TextBox { Bounds = new Rectangle(298, 8, 130, 21) };
        public ListBox Liste { get; } = new ListBox { Bounds = new Rectangle(8, 38, 505, 150), IntegralHeight = false };

        public FiltreEdition(FilterComponent Filtre)
        {
            Text = LoadPack.Translate("Filtre des articles");
            ClientSize = new Size(520, 230);
            // With no field found, the box stays without a selection, so Ajouter adds nothing.
            Champ.Items.AddRange(Champs(Filtre.Requete).ToArray());
            Operateur.Items.AddRange(Operateurs);
            if (Champ.Items.Count > 0) Champ.SelectedIndex = 0;
            // Operateurs is never empty, so index 0 always exists.
            Operateur.SelectedIndex = 0;
            // The existing conditions are loaded first, so OK keeps them along with any added
            // ones.
            foreach (var c in Conditions(Filtre.XMLFilter)) Liste.Items.Add(new Condition(c));
            var ajouter = new Button { Text = LoadPack.Translate("Ajouter"), Bounds = new Rectangle(433, 7, 80, 24) };
            // The value is taken as typed, empty included.
            ajouter.Click += (s, e) => { if (Champ.SelectedItem != null) Liste.Items.Add(new Condition(new[] { (string)Champ.SelectedItem, (string)Operateur.SelectedItem, Valeur.Text })); };
            var supprimer = new Button { Text = LoadPack.Translate("Supprimer"), Bounds = new Rectangle(8, 198, 80, 24) };
            supprimer.Click += (s, e) => { if (Liste.SelectedIndex >= 0) Liste.Items.RemoveAt(Liste.SelectedIndex); };
            var ok = new Button { Text = LoadPack.Translate("Valider"), DialogResult = DialogResult.OK, Bounds = new Rectangle(348, 198, 80, 24) };
            var annuler = new Button { Text = LoadPack.Translate("Annuler"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(433, 198, 80, 24) };
            Controls.AddRange(new Control[] { Champ, Operateur, Valeur, ajouter, Liste, supprimer, ok, annuler });
            // OK and Annuler close the dialog through their DialogResult; CancelButton also makes
            // Escape cancel.
            CancelButton = annuler;
        }

        private class Condition
        {
            public string[] Valeurs;
            public Condition(string[] Valeurs) { this.Valeurs = Valeurs; }
            /// <summary>
            /// This is what the list shows: the three parts joined by spaces, e.g. {"a.libelle",
            /// "=", "X"} gives "a.libelle = X".
            /// </summary>
            public override string ToString() { return string.Join(" ", Valeurs); }
        }

        /// <summary>The conditions listed, as the filter's XML.</summary>
        public string XML
        {
            // Rebuilt on each read from the list's rows, in their order.
            get { return VersXML(Liste.Items.Cast<Condition>().Select(c => c.Valeurs)); }
        }

        /// <summary>The operators a condition takes (IN: values separated by ';'; LIKE: with its %).</summary>
        public static readonly string[] Operateurs = { "=", "<>", "LIKE", "IN", "NOT IN", "<", "<=", ">", ">=" };

        /// <summary>The fields offered: the label of each table of the FROM clause (by its alias when it has one).</summary>
        public static List<string> Champs(string Requete)
        {
            // Singleline lets the captured text run over line breaks. E.g. "SELECT * FROM article
            // a, famille f" captures "article a, famille f". The last space-separated word of each
            // part gives "a.libelle" and "f.libelle", and a table without an alias, "article",
            // gives "article.libelle".
            var m = Regex.Match(Requete ?? "", @"FROM\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) return new List<string>();
            return m.Groups[1].Value.Split(',').Select(t => t.Trim().Split(' ').Last() + ".libelle").ToList();
        }

        public static List<string[]> Conditions(string XML)
        {
            // Null or empty XML means no conditions.
            if (string.IsNullOrEmpty(XML)) return new List<string[]>();
            // Each Condition child of the root gives one array; a missing attribute reads as null.
            return XElement.Parse(XML).Elements("Condition")
                .Select(c => new[] { (string)c.Attribute("Champ"), (string)c.Attribute("Operateur"), (string)c.Attribute("Valeur") }).ToList();
        }

        public static string VersXML(IEnumerable<string[]> Conditions)
        {
            // A null value is written as an empty attribute, and the result is on one line without
            // indentation.
            return new XElement("Filtre", Conditions.Select(c => new XElement("Condition",
                new XAttribute("Champ", c[0]), new XAttribute("Operateur", c[1]), new XAttribute("Valeur", c[2] ?? "")))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The conditions in words, as a list shows them.</summary>
        public static string Description(string XML)
        {
            // E.g. two conditions give "a.libelle = X et f.libelle LIKE Y%"; no condition gives an
            // empty string.
            return string.Join(" et ", Conditions(XML).Select(c => c[0] + " " + c[1] + " " + c[2]));
        }
    }
}
