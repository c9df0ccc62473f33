using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Listes
{
    /// <summary>A cell typed in: its column, the entry control holding the value read (Donnee); Valide = false refuses it.</summary>
    public class EventArgsEdit : EventArgs
    {
        public BColumnHeader Column;
        public AvTextBox.AvRControl ControlSaisie;
        public bool Valide = true;
    }

    /// <summary>A list of records with its buttons, whose rows the owner builds.</summary>
    public abstract class ListeAvecBouton : AvBrowse
    {
    }

    /// <summary>
    /// A list of the objects of Liste, kept in memory: GeneListeNonThread makes a row per object
    /// that ControleLigneParLigne lets through, filled by AppelLigneParLigne (one cell per column,
    /// plus one past the last holding the object itself); the columns marked AutoTotal are summed
    /// in the total row (donneeTotal) drawn at the foot when LigneTotal is set.
    /// </summary>
    public class BrowseMem<T> : ListeAvecBouton
    {
        public delegate void PControleLigne(List<T> Liste, T DonneeDansListe, ref bool AfficherLigne);
        public delegate void PAppelLigne(List<T> Liste, T DonneeDansListe, BListViewItem Ligne);

        public event PControleLigne ControleLigneParLigne;
        public event PAppelLigne AppelLigneParLigne;
        public event Browse.EventBrowse ApresConstructionListe;

        /// <summary>Row to select once the rows are built (set by AppelLigneParLigne), -1 for none.</summary>
        protected int _Selected = -1;

        public List<T> Liste { get; set; } = new List<T>();
        public bool LigneTotal { get; set; }
        public bool ActiveFocus { get; set; } = true;
        public BListViewItem donneeTotal { get; private set; } = new BListViewItem(new object[0]);

        public override void GeneListeNonThread()
        {
            AnnuleSaisie();
            _Selected = -1;
            var lignes = new List<BListViewItem>();
            foreach (T d in Liste)
            {
                bool afficher = true;
                ControleLigneParLigne?.Invoke(Liste, d, ref afficher);
                if (!afficher) continue;
                var ligne = new BListViewItem(new object[Columns.Count + 1]) { Tag = d };
                AppelLigneParLigne?.Invoke(Liste, d, ligne);
                lignes.Add(ligne);
            }
            Items.Clear();
            foreach (var l in lignes) Items.Add(l);
            Selected = _Selected >= 0 && _Selected < Items.Count ? _Selected : (Items.Count > 0 ? 0 : -1);
            Totaux();
            ApresConstructionListe?.Invoke(this, new Browse.EventBrowseArgs { Items = Items });
            if (ActiveFocus) Focus();
        }

        /// <summary>The object a row shows.</summary>
        public object GetChampDeReference(int Ligne)
        {
            return Items[Ligne].data[Columns.Count].donnee;
        }

        /// <summary>Sums the AutoTotal columns: a cell holding several values sums the first ({total, ""} when the rows carry "" beside it, else {total, its text}).</summary>
        private void Totaux()
        {
            var t = new object[Columns.Count];
            foreach (var c in Columns.Where(c => c.AutoTotal))
            {
                var cellules = Items.Select(i => i.data[c.Index].donnee).Where(v => v != null).ToList();
                decimal somme = cellules.Sum(v => Convert.ToDecimal(v is object[] a ? a[0] : v));
                t[c.Index] = cellules.All(v => !(v is object[] a) || Convert.ToString(a.Length > 1 ? a[1] : "") == "") && cellules.Any(v => v is object[])
                    ? new object[] { somme, "" } : (object)new object[] { somme, somme.ToString() };
            }
            donneeTotal = new BListViewItem(t);
        }

        protected override void DoubleClicLigne(int Ligne, int Colonne)
        {
            if (!string.IsNullOrEmpty(TypeFormSaisie)) base.DoubleClicLigne(Ligne, Colonne);
            else if (SaisieBox) EditCase(Ligne, Colonne);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!LigneTotal || Columns.Count == 0) return;
            var r = new Rectangle(0, Height - Tailleligne - 1, 0, Tailleligne);
            using (var fond = new SolidBrush(ColorFondTotal))
            using (var grille = new Pen(ColorGrille))
                for (int c = 0; c < Columns.Count; c++)
                {
                    r.Width = Columns[c].Width;
                    e.Graphics.FillRectangle(fond, r);
                    e.Graphics.DrawRectangle(grille, r);
                    object v = c < donneeTotal.data.Length ? donneeTotal.data[c].donnee : null;
                    if (v != null)
                        TextRenderer.DrawText(e.Graphics, Columns[c].Formate(v as object[] ?? new[] { v }), Columns[c].ColFont ?? Font, r, ColorTotal,
                            TextFormatFlags.VerticalCenter | (Columns[c].ColAlign == ContentAlignment.MiddleRight ? TextFormatFlags.Right : TextFormatFlags.Left));
                    r.X += r.Width;
                }
        }
    }
}
