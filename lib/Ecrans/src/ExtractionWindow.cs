using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Filters;
using LoadResources;

namespace ExtractionWindow
{
    /// <summary>The article filter of a window (see FilterComponent), with its owned-filter names.</summary>
    public class FrontEndFilterComponent : FilterComponent
    {
        public string Name_OwnedFilter { get; set; } = "";
        public string No_OwnedFilter { get; set; } = "";

        public FrontEndFilterComponent(IContainer Container)
        {
            Container?.Add(this);
        }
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
            if (FilterComponent == null) return;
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
        public ListBox Conditions { get; } = new ListBox { Bounds = new Rectangle(8, 38, 505, 150), IntegralHeight = false };

        public FiltreEdition(FilterComponent Filtre)
        {
            Text = LoadPack.Translate("Filtre des articles");
            ClientSize = new Size(520, 230);
            Champ.Items.AddRange(Filtre.Champs.ToArray());
            Operateur.Items.AddRange(FilterComponent.Operateurs);
            if (Champ.Items.Count > 0) Champ.SelectedIndex = 0;
            Operateur.SelectedIndex = 0;
            foreach (var c in FilterComponent.Conditions(Filtre.XMLFilter)) Conditions.Items.Add(new Condition(c));
            var ajouter = new Button { Text = LoadPack.Translate("Ajouter"), Bounds = new Rectangle(433, 7, 80, 24) };
            ajouter.Click += (s, e) => { if (Champ.SelectedItem != null) Conditions.Items.Add(new Condition(new[] { (string)Champ.SelectedItem, (string)Operateur.SelectedItem, Valeur.Text })); };
            var supprimer = new Button { Text = LoadPack.Translate("Supprimer"), Bounds = new Rectangle(8, 198, 80, 24) };
            supprimer.Click += (s, e) => { if (Conditions.SelectedIndex >= 0) Conditions.Items.RemoveAt(Conditions.SelectedIndex); };
            var ok = new Button { Text = LoadPack.Translate("Valider"), DialogResult = DialogResult.OK, Bounds = new Rectangle(348, 198, 80, 24) };
            var annuler = new Button { Text = LoadPack.Translate("Annuler"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(433, 198, 80, 24) };
            Controls.AddRange(new Control[] { Champ, Operateur, Valeur, ajouter, Conditions, supprimer, ok, annuler });
            CancelButton = annuler;
        }

        private class Condition
        {
            public string[] Valeurs;
            public Condition(string[] Valeurs) { this.Valeurs = Valeurs; }
            public override string ToString() { return string.Join(" ", Valeurs); }
        }

        /// <summary>The conditions listed, as the filter's XML.</summary>
        public string XML
        {
            get { return FilterComponent.VersXML(Conditions.Items.Cast<Condition>().Select(c => c.Valeurs)); }
        }
    }
}
