using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Filters.Extractor;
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

    /// <summary>Conditions of a filter, one a line: field, operator, value.</summary>
    public class FiltreEdition : Form
    {
        public DataGridView Grille { get; } = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true };

        public FiltreEdition(FilterComponent Filtre)
        {
            Text = LoadPack.Translate("Filtre des articles");
            ClientSize = new Size(520, 260);
            var champ = new DataGridViewComboBoxColumn { HeaderText = LoadPack.Translate("Champ"), Width = 180 };
            champ.Items.AddRange(Filtre.Champs.ToArray());
            var op = new DataGridViewComboBoxColumn { HeaderText = LoadPack.Translate("Opérateur"), Width = 110 };
            op.Items.AddRange(FilterComponent.Operateurs);
            Grille.Columns.Add(champ);
            Grille.Columns.Add(op);
            Grille.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = LoadPack.Translate("Valeur"), Width = 170 });
            foreach (var c in FilterComponent.Conditions(Filtre.XMLFilter))
            {
                if (!champ.Items.Contains(c[0])) champ.Items.Add(c[0]);
                Grille.Rows.Add(c[0], c[1], c[2]);
            }
            var bas = new Panel { Dock = DockStyle.Bottom, Height = 34 };
            var ok = new Button { Text = LoadPack.Translate("Valider"), DialogResult = DialogResult.OK, Bounds = new Rectangle(350, 5, 80, 24) };
            var annuler = new Button { Text = LoadPack.Translate("Annuler"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(435, 5, 80, 24) };
            bas.Controls.Add(ok);
            bas.Controls.Add(annuler);
            Controls.Add(Grille);
            Controls.Add(bas);
            AcceptButton = ok;
            CancelButton = annuler;
        }

        /// <summary>The complete lines, as the filter's XML.</summary>
        public string XML
        {
            get
            {
                Grille.EndEdit();
                return FilterComponent.VersXML(Grille.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && r.Cells[0].Value != null && r.Cells[1].Value != null)
                    .Select(r => new[] { (string)r.Cells[0].Value, (string)r.Cells[1].Value, Convert.ToString(r.Cells[2].Value) }));
            }
        }
    }
}
