/*
 * Draws a grid by hand. BListView paints the column headers and the rows of BListViewItem cells,
 * keeps one selected row, scrolls vertically, and lays an entry box over an editable cell to type
 * in it. Each change to Items refreshes the scroll bar and repaints, and each column added is tied
 * to the view. A cell's text comes from its column's Formate, fed either the cell's own array of
 * values or the values from that column to the row's end. AvBrowse adds create, modify and delete
 * buttons that open an entry window by type name, then rebuild the rows after OK or a deletion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using LoadResources;
using RepCommon;
using TemplateObjet.ParamsControl;

namespace Listes
{
    /// <summary>Text of a cell worked out from the row's values (Reader: the values from the column's own on).</summary>
    public delegate string ProcStyle(IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] Reader);

    /// <summary>
    /// Raised by AvBrowse before the entry window opens, so handlers can fill BrowseContext.
    /// </summary>
    public delegate void EventData(object sender, BrowseEventDataArgs e);

    public class BrowseEventDataArgs : EventArgs
    {
        /// <summary>What the entry window receives (SetBrowseContext).</summary>
        public object BrowseContext;
        /// <summary>The object of the selected row (modification, deletion).</summary>
        public object ChampDeSelection;
    }

    /// <summary>A window that a browse opens to create, modify or delete one of its rows.</summary>
    public interface IFormSaisie
    {
        void SetBrowseContext(object Data);
        void Supprimer();
    }

    /// <summary>
    /// A cell of a row: its value (several values of a formatted browse column as object[]); a browse
    /// also gives it a text shown in place of the value, a look (Apparence: 0 the list's own, n the
    /// n-th style of StyleCase) and a tag.
    /// </summary>
    public struct BListViewModule
    {
        /// <summary>
        /// The one stored value; Donnee, Donnees, Decimal and Int64 all read or write it.
        /// </summary>
        public object donnee;
        public BListViewModule(object donnee) : this() { this.donnee = donnee; }
        public object Donnee { get { return donnee; } set { donnee = value; } }
        public object Donnees { get { return donnee; } }
        /// <summary>
        /// Null reads as 0. Other values go through Convert, so a value Convert cannot turn into a
        /// number throws.
        /// </summary>
        public decimal Decimal { get { return donnee == null ? 0 : Convert.ToDecimal(donnee); } set { donnee = value; } }
        public long Int64 { get { return donnee == null ? 0 : Convert.ToInt64(donnee); } set { donnee = value; } }
        public string Text;
        public int Apparence;
        public object Tag;
    }

    public class BListViewItem
    {
        public BListViewModule[] data;
        /// <summary>The object the row shows.</summary>
        public object Tag;

        public BListViewItem(object[] Valeurs)
        {
            // One cell per value, in order, with no text, look or tag yet.
            data = Valeurs.Select(v => new BListViewModule(v)).ToArray();
        }

        /// <summary>
        /// A row of a single cell holding the text.
        /// </summary>
        public BListViewItem(string Texte) : this(new object[] { Texte }) { }
        public BListViewItem() { data = new BListViewModule[0]; }
    }

    public class BColumnHeader : Component
    {
        public enum TypeSaisieX { Ttexte, Tentier, Tdecimal, ComBobox }

        private string _Text = "";

        /// <summary>
        /// Setting the title repaints the view the column belongs to, if any.
        /// </summary>
        public string Text { get { return _Text; } set { _Text = value; ListView?.Invalidate(); } }
        public int Width { get; set; } = 60;
        public ContentAlignment ColAlign { get; set; } = ContentAlignment.MiddleLeft;
        public Font ColFont { get; set; }
        public Color ColForeColor { get; set; } = Color.Black;
        public Font Font { get; set; }
        public Color ForeColor { get; set; } = SystemColors.ControlText;
        /// <summary>Cells of this column can be edited (EditCase).</summary>
        public bool ColonneEdit { get; set; }
        public ColumnCasing FormatChamp { get; set; }
        public string IconPackImg { get; set; }
        public BListView ListView { get; set; }
        public Rectangle MargeColumn { get; set; }
        public Font SFont { get; set; }
        public TypeSaisieX TypeSaisie { get; set; }
        public bool AutoTrie { get; set; }
        public ProcStyle procStyle;

        /// <summary>
        /// A procStyle receives the whole Reader and decides the text; otherwise only Reader[0]
        /// counts, and null gives "". E.g. Entier shows 12.6 as "13", and Decimal uses as many
        /// decimals as the user's TailleDecimal, in the current culture.
        /// </summary>
        public string Formate(object[] Reader)
        {
            if (procStyle != null) return procStyle(Parametre.CurrentUser.Params, null, Reader);
            object v = Reader.Length > 0 ? Reader[0] : null;
            if (v == null) return "";
            switch (FormatChamp)
            {
                // A value that is not a DateTime is shown as plain text.
                case ColumnCasing.TypeDate: return v is DateTime dt ? dt.ToShortDateString() : Convert.ToString(v);
                case ColumnCasing.Entier:
                case ColumnCasing.IntPositive: return Convert.ToDecimal(v).ToString("N0");
                case ColumnCasing.Decimal:
                case ColumnCasing.NumPositive: return Convert.ToDecimal(v).ToString("N" + Parametre.CurrentUser.Params.LocalComportement.TailleDecimal);
                case ColumnCasing.LowerHumanized: return Convert.ToString(v).ToLower();
                default: return Convert.ToString(v);
            }
        }

        /// <summary>The column is summed in the list's total row.</summary>
        public bool AutoTotal { get; set; }
        /// <summary>
        /// Position in the owning view's Columns, or -1 while the column belongs to none.
        /// BrowseMem's totals use it to reach each row's cell.
        /// </summary>
        public int Index { get { return ListView == null ? -1 : ListView.Columns.IndexOf(this); } }
        /// <summary>Tip of the column's title.</summary>
        public string InfoToolTip { get; set; }
    }

    public class BColumnHeaderCollection : Collection<BColumnHeader>
    {
        private readonly BListView _Liste;
        public BColumnHeaderCollection(BListView Liste) { _Liste = Liste; }
        public void AddRange(BColumnHeader[] Colonnes) { foreach (var c in Colonnes) Add(c); }
        /// <summary>
        /// Every insertion (Add, AddRange, Insert) ties the column to the view and repaints it.
        /// </summary>
        protected override void InsertItem(int index, BColumnHeader item) { item.ListView = _Liste; base.InsertItem(index, item); _Liste.Invalidate(); }
    }

    public class BListViewItemCollection : Collection<BListViewItem>
    {
        private readonly BListView _Liste;
        public BListViewItemCollection(BListView Liste) { _Liste = Liste; }
        /// <summary>
        /// Every insertion, removal, clear or replacement refreshes the scroll bar and repaints.
        /// </summary>
        protected override void InsertItem(int index, BListViewItem item) { base.InsertItem(index, item); _Liste.Rafraichir(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _Liste.Rafraichir(); }
        protected override void ClearItems() { base.ClearItems(); _Liste.Rafraichir(); }
        protected override void SetItem(int index, BListViewItem item) { base.SetItem(index, item); _Liste.Rafraichir(); }
    }

    /// <summary>
    /// A grid of rows drawn in columns, one row selected; the cells of editable columns are typed in
    /// (double-click, Enter, EditCase) through the entry controls of ControlSaisies: a column uses the
    /// last one that serves its TypeSaisie (else the first).
    /// </summary>
    public class BListView : Control
    {
        /// <summary>
        /// Docked on the right and shown only when the rows outgrow the visible space; its Value is
        /// the first row drawn.
        /// </summary>
        private readonly VScrollBar _Scroll = new VScrollBar();
        private Control _Editeur;
        /// <summary>
        /// The cell being typed in, or -1 and -1 when no entry box is open.
        /// </summary>
        private int _EditLigne = -1, _EditColonne = -1;
        /// <summary>
        /// May be -1 or past the last row; SelectValide tells whether it names a row.
        /// </summary>
        private int _Selected = -1;

        public BListView()
        {
            DoubleBuffered = true;
            // Selectable lets the list take focus on a click; ResizeRedraw repaints it whole when
            // resized.
            SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            Columns = new BColumnHeaderCollection(this);
            // Both collections call back into this view, so they are built with it.
            Items = new BListViewItemCollection(this);
            _Scroll.Dock = DockStyle.Right;
            _Scroll.Visible = false;
            _Scroll.ValueChanged += (s, e) => Invalidate();
            Controls.Add(_Scroll);
            BackColor = SystemColors.Window;
        }

        public BColumnHeaderCollection Columns { get; }
        public BListViewItemCollection Items { get; }
        /// <summary>
        /// Order matters: Saisie takes the last control that serves a column's TypeSaisie and falls
        /// back on the first.
        /// </summary>
        public List<AvTextBox.AvRControl> ControlSaisies { get; } = new List<AvTextBox.AvRControl>();

        public Color BackColor_ligne1 { get; set; } = SystemColors.Window;
        public Color BackColor_ligne2 { get; set; } = SystemColors.Window;
        public Color ForeColor_ligne1 { get; set; } = SystemColors.WindowText;
        public Color ForeColor_ligne2 { get; set; } = SystemColors.WindowText;
        public Color ColorDisable { get; set; } = SystemColors.GrayText;
        public Color ColorFondTotal { get; set; } = SystemColors.Window;
        public Color ColorGrille { get; set; } = Color.LightGray;
        public Color ColorPreSelectFond { get; set; } = SystemColors.Window;
        public Color ColorSelectContour { get; set; } = SystemColors.Highlight;
        public Color ColorSelectFond { get; set; } = SystemColors.Highlight;
        public Color ColorTotal { get; set; } = SystemColors.WindowText;
        public bool Metro { get; set; }
        /// <summary>Cells are typed in a box laid over them.</summary>
        public bool SaisieBox { get; set; } = true;
        public int TailleHeader { get; set; } = 20;
        public int TailleSupHeader { get; set; } = 20;
        public int Tailleligne { get; set; } = 18;
        public BColumnHeader TreeColumn { get; set; }

        public int Selected
        {
            get { return _Selected; }
            // Not checked against the rows. Each set repaints and raises SelectedIndexChanged,
            // even for the same row.
            set { _Selected = value; Invalidate(); SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }
        }

        public bool SelectValide() { return _Selected >= 0 && _Selected < Items.Count; }

        internal void Rafraichir()
        {
            // An entry box on a row that no longer exists is closed without writing.
            if (_EditLigne >= Items.Count) AnnuleSaisie();
            // E.g. Height 200, TailleHeader 20 and Tailleligne 18: (200-20)/18 gives 10 rows that
            // fit. With 25 rows the bar shows, with Maximum 24 and LargeChange 10.
            int visibles = Math.Max(1, (Height - TailleHeader) / Tailleligne);
            _Scroll.Visible = Items.Count > visibles;
            _Scroll.Maximum = Math.Max(0, Items.Count - 1);
            _Scroll.LargeChange = visibles;
            Invalidate();
        }

        /// <summary>The text a cell shows.</summary>
        public string TexteCase(int Ligne, int Colonne)
        {
            // Three cases. A cell past the row's end with no procStyle shows "". A cell holding
            // object[] is formatted from that array. Otherwise the column formats the values from
            // its own cell to the row's end: e.g. row {"A", 3, x} at column 1 gives Formate({3,
            // x}), which without a procStyle shows 3.
            var d = Items[Ligne].data;
            if (Colonne >= d.Length && Columns[Colonne].procStyle == null) return "";
            if (Colonne < d.Length && d[Colonne].donnee is object[] valeurs) return Columns[Colonne].Formate(valeurs);
            return Columns[Colonne].Formate(d.Skip(Colonne).Select(s => s.donnee).ToArray());
        }

        private Rectangle Case(int Ligne, int Colonne)
        {
            // The left edge is the sum of the widths of the columns before it; rows above the
            // first one shown get a negative top.
            int x = 0;
            for (int i = 0; i < Colonne; i++) x += Columns[i].Width;
            return new Rectangle(x, TailleHeader + (Ligne - _Scroll.Value) * Tailleligne, Columns[Colonne].Width, Tailleligne);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            // The whole control is cleared, then the headers are drawn across the top.
            g.Clear(BackColor);
            using (var grille = new Pen(ColorGrille))
            {
                int x = 0;
                foreach (var c in Columns)
                {
                    var r = new Rectangle(x, 0, c.Width, TailleHeader);
                    g.FillRectangle(SystemBrushes.Control, r);
                    g.DrawRectangle(grille, r);
                    TextRenderer.DrawText(g, c.Text, c.Font ?? Font, r, c.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                    x += c.Width;
                }
                // Rows are drawn from the first one shown; cells lying below the control are
                // skipped.
                for (int l = _Scroll.Value; l < Items.Count; l++)
                {
                    bool sel = l == _Selected;
                    for (int c = 0; c < Columns.Count; c++)
                    {
                        var r = Case(l, c);
                        if (r.Top > Height) break;
                        // The selected row uses ColorSelectFond. Other rows alternate by their
                        // index in Items (even ligne1, odd ligne2), so a row keeps its colour
                        // while scrolling.
                        using (var b = new SolidBrush(sel ? ColorSelectFond : (l % 2 == 0 ? BackColor_ligne1 : BackColor_ligne2))) g.FillRectangle(b, r);
                        g.DrawRectangle(grille, r);
                        var col = Columns[c];
                        var align = col.ColAlign == ContentAlignment.MiddleRight ? TextFormatFlags.Right : TextFormatFlags.Left;
                        // A disabled list draws all its text in ColorDisable, the selected row
                        // included.
                        Color texte = !Enabled ? ColorDisable : (l % 2 == 0 ? ForeColor_ligne1 : ForeColor_ligne2);
                        TextRenderer.DrawText(g, TexteCase(l, c), col.ColFont ?? Font, r, texte, TextFormatFlags.VerticalCenter | align);
                        DessineStyle(g, l, c, r);
                    }
                    // An outline around the full width of all columns of the selected row.
                    if (sel && Columns.Count > 0)
                        using (var p = new Pen(ColorSelectContour)) g.DrawRectangle(p, new Rectangle(0, Case(l, 0).Top, Columns.Sum(c => c.Width) - 1, Tailleligne - 1));
                }
            }
        }

        private void Position(Point p, out int Ligne, out int Colonne)
        {
            // E.g. y 60, TailleHeader 20 and Tailleligne 18 give (60-20)/18 = 2, plus the first
            // row shown. The header or the space below the last row give -1, and a point right of
            // the last column gives -1 for the column.
            Ligne = p.Y < TailleHeader ? -1 : (p.Y - TailleHeader) / Tailleligne + _Scroll.Value;
            if (Ligne >= Items.Count) Ligne = -1;
            Colonne = -1;
            for (int x = 0, c = 0; c < Columns.Count; x += Columns[c].Width, c++)
                if (p.X >= x && p.X < x + Columns[c].Width) Colonne = c;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus comes first, so the arrow keys then reach OnKeyDown. A click on the header or
            // below the rows leaves the selection as it was.
            Focus();
            Position(e.Location, out int l, out int c);
            if (l >= 0) Selected = l;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Position(e.Location, out int l, out int c);
            // Needs both a row and a column under the pointer.
            if (l >= 0 && c >= 0) DoubleClicLigne(l, c);
        }

        protected virtual void DoubleClicLigne(int Ligne, int Colonne)
        {
            // By default a double-click types in the cell; AvBrowse and BrowseMem change this.
            EditCase(Ligne, Colonne);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Moves one row per wheel event, whatever its Delta, upwards when Delta is positive,
            // and stays between 0 and Maximum.
            if (_Scroll.Visible) _Scroll.Value = Math.Max(0, Math.Min(_Scroll.Maximum, _Scroll.Value - Math.Sign(e.Delta)));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Up and Down are taken as input keys, so they move the selection instead of the
            // focus.
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Down from -1 selects the first row, and Up stops at row 0. Enter on a valid row acts
            // as a double-click on its first column.
            if (e.KeyCode == Keys.Down && _Selected < Items.Count - 1) Selected = _Selected + 1;
            else if (e.KeyCode == Keys.Up && _Selected > 0) Selected = _Selected - 1;
            else if (e.KeyCode == Keys.Enter && SelectValide()) DoubleClicLigne(_Selected, 0);
        }

        /// <summary>Opens the entry box on a cell (or the next editable cell of the row).</summary>
        public void EditCase(int Ligne, int Colonne)
        {
            // Any open box is closed without writing before another opens.
            AnnuleSaisie();
            while (Colonne < Columns.Count && !Columns[Colonne].ColonneEdit) Colonne++;
            // The column has moved on to the next editable one on the right. No box opens if none
            // is left, the list is disabled, the row is out of range or there is no entry control.
            if (!Enabled || Ligne < 0 || Ligne >= Items.Count || Colonne >= Columns.Count || ControlSaisies.Count == 0) return;
            var saisie = Saisie(Colonne);
            var d = Items[Ligne].data;
            // The entry control builds the box from the cell's value, or from null for a cell past
            // the row's end.
            _Editeur = saisie.CreerEditeur(Colonne < d.Length ? d[Colonne].donnee : null);
            _EditLigne = Ligne;
            _EditColonne = Colonne;
            _Editeur.Bounds = Case(Ligne, Colonne);
            // Tab, Enter and Escape become input keys, so the box's KeyDown gets them rather than
            // the form's dialog keys.
            _Editeur.PreviewKeyDown += (s, e) => { if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape) e.IsInputKey = true; };
            // Escape drops the value; Enter and Tab write it, and Tab then opens the next editable
            // cell of the row. Row and column are saved beforehand because ValideSaisie resets
            // them to -1.
            _Editeur.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) { AnnuleSaisie(); e.Handled = true; }
                else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab) { int l = _EditLigne, c = _EditColonne; ValideSaisie(); e.Handled = true; if (e.KeyCode == Keys.Tab) EditCase(l, c + 1); }
            };
            // Leaving the box, for instance by clicking elsewhere, writes its value.
            _Editeur.Leave += (s, e) => ValideSaisie();
            Controls.Add(_Editeur);
            _Editeur.Focus();
            // The selection follows the row being typed in.
            Selected = Ligne;
        }

        private AvTextBox.AvRControl Saisie(int Colonne)
        {
            // ControlSaisies is not empty here, since EditCase opens no box without an entry
            // control.
            return ControlSaisies.LastOrDefault(c => c.Sert(Columns[Colonne].TypeSaisie)) ?? ControlSaisies[0];
        }

        /// <summary>Writes the value typed into the cell; a value the entry control refuses is dropped.</summary>
        public void ValideSaisie()
        {
            if (_Editeur == null) return;
            var saisie = Saisie(_EditColonne);
            // When Lire returns false, the cell is left as it was and the box closes all the same.
            if (saisie.Lire(_Editeur, out object v))
            {
                var d = Items[_EditLigne].data;
                if (_EditColonne >= d.Length)
                {
                    // A row shorter than the column is lengthened; the added cells are empty.
                    Array.Resize(ref d, _EditColonne + 1);
                    Items[_EditLigne].data = d;
                }
                object avant = d[_EditColonne].donnee;
                // The new value is in place before ValideChampSaisie, so handlers read it in the
                // row; Valide = false puts the previous value back.
                d[_EditColonne].donnee = v;
                var ev = new EventArgsEdit { Column = Columns[_EditColonne], ControlSaisie = saisie };
                ValideChampSaisie?.Invoke(this, ev);
                if (!ev.Valide) d[_EditColonne].donnee = avant;
            }
            AnnuleSaisie();
        }

        /// <summary>Closes the entry box without writing its value.</summary>
        public void AnnuleSaisie()
        {
            if (_Editeur == null) return;
            var ed = _Editeur;
            // Cleared before the box is removed, so the Leave handler's ValideSaisie finds no box
            // and writes nothing.
            _Editeur = null;
            _EditLigne = _EditColonne = -1;
            Controls.Remove(ed);
            ed.Dispose();
            Invalidate();
        }

        public bool EnSaisie { get { return _Editeur != null; } }

        /// <summary>The first row shown (vertical scroll).</summary>
        protected int PremiereLigne { get { return _Scroll.Value; } }

        /// <summary>The scroll bar follows the height the list is given.</summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Rafraichir();
        }

        /// <summary>A whole number from a cell value (null or DBNull: 0).</summary>
        public static int ConvertEntier(object Valeur)
        {
            // Convert.ToInt32 rounds to the nearest whole number, ties to even: 3.7 gives 4 and
            // 2.5 gives 2. Text must hold a whole number.
            return Valeur == null || Valeur is DBNull ? 0 : Convert.ToInt32(Valeur);
        }

        public delegate void PEdit(object sender, EventArgsEdit e);

        public event EventHandler SelectedIndexChanged;
        /// <summary>A cell was typed in (its new value is in place; Valide = false puts the old one back).</summary>
        public event PEdit ValideChampSaisie;

        public bool FenetrePop { get; set; }
        /// <summary>
        /// Index 0 is the list's own look and is never drawn by DessineStyle.
        /// </summary>
        public List<Browse.BStyle> StyleCase { get; } = new List<Browse.BStyle>();

        /// <summary>Draws the IconPack image of the cell's style at the left of the cell.</summary>
        private void DessineStyle(Graphics g, int Ligne, int Colonne, Rectangle r)
        {
            var d = Items[Ligne].data;
            // No image is drawn for a cell past the row's end, or for an Apparence of 0 or less or
            // outside StyleCase.
            if (Colonne >= d.Length || d[Colonne].Apparence <= 0 || d[Colonne].Apparence >= StyleCase.Count) return;
            var img = string.IsNullOrEmpty(StyleCase[d[Colonne].Apparence].IconPackImg) ? null : LoadPack.GetImage(StyleCase[d[Colonne].Apparence].IconPackImg);
            // The image is a square of the row's height less 2, set against the cell's right edge,
            // one pixel below its top.
            if (img != null) g.DrawImage(img, new Rectangle(r.Right - r.Height, r.Top + 1, r.Height - 2, r.Height - 2));
        }
    }

    /// <summary>
    /// A list of records with its buttons: create, modify and delete open the window named by
    /// TypeFormSaisie ("Namespace.Type, Assembly"), which receives the BrowseContext that the
    /// EventCreation / EventModification / EventSuppression handlers give; after it, the rows are
    /// generated again.
    /// </summary>
    public abstract class AvBrowse : BListView
    {
        private Button _BCreer, _BModifier, _BSupprimer;

        public event EventData EventCreation;
        public event EventData EventModification;
        public event EventData EventSuppression;
        public event EventHandler EventApresValidation;

        public string TypeFormSaisie { get; set; }
        public bool ActiveLecture { get; set; }
        /// <summary>
        /// Hides BListView.FenetrePop, so the two values are kept separately.
        /// </summary>
        public new bool FenetrePop { get; set; }
        public byte SelectNiveauTree { get; set; }
        public Button BSelect { get; set; }
        public Button BClone { get; set; }

        /// <summary>
        /// Assigning a button hooks its Click to the matching action.
        /// </summary>
        public Button BCreer { get { return _BCreer; } set { Lie(ref _BCreer, value, (s, e) => Creer()); } }
        public Button BModifier { get { return _BModifier; } set { Lie(ref _BModifier, value, (s, e) => Modifier()); } }
        public Button BSupprimer { get { return _BSupprimer; } set { Lie(ref _BSupprimer, value, (s, e) => Supprimer()); } }

        private static void Lie(ref Button b, Button valeur, EventHandler h)
        {
            b = valeur;
            if (b != null) b.Click += h;
        }

        /// <summary>Builds the rows again from the source.</summary>
        public abstract void GeneListeNonThread();

        protected override void DoubleClicLigne(int Ligne, int Colonne)
        {
            // Any double-click, whatever the cell, asks for a modification.
            Modifier();
        }

        private IFormSaisie Fenetre(BrowseEventDataArgs e)
        {
            // TypeFormSaisie must name a type that loads, has a constructor without arguments and
            // implements IFormSaisie; otherwise this throws.
            var f = (IFormSaisie)Activator.CreateInstance(Type.GetType(TypeFormSaisie, true));
            f.SetBrowseContext(e.BrowseContext);
            return f;
        }

        private void Ouvre(BrowseEventDataArgs e)
        {
            // Shown modal over the list's form; the rows are rebuilt only when it ends with OK.
            using (var f = (Form)Fenetre(e))
                if (f.ShowDialog(FindForm()) == DialogResult.OK) Apres();
        }

        private void Apres()
        {
            // EventApresValidation runs before the rows are rebuilt.
            EventApresValidation?.Invoke(this, EventArgs.Empty);
            GeneListeNonThread();
        }

        public void Creer()
        {
            if (!Enabled) return;
            var e = new BrowseEventDataArgs();
            // No row is given on creation, so ChampDeSelection stays null.
            EventCreation?.Invoke(this, e);
            Ouvre(e);
        }

        public void Modifier()
        {
            if (!Enabled || !SelectValide()) return;
            // The selected row's Tag is what handlers receive as the record to modify.
            var e = new BrowseEventDataArgs { ChampDeSelection = Items[Selected].Tag };
            EventModification?.Invoke(this, e);
            Ouvre(e);
        }

        public void Supprimer()
        {
            if (!Enabled || !SelectValide()) return;
            // Any answer but Yes leaves the row alone.
            if (MessageBox.Show(FindForm(), LoadPack.Translate("Supprimer la ligne sélectionnée ?"), LoadPack.Translate("Suppression"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            var e = new BrowseEventDataArgs { ChampDeSelection = Items[Selected].Tag };
            EventSuppression?.Invoke(this, e);
            // The window is created and told to delete without being shown, then disposed; the
            // rows are rebuilt afterwards.
            using (var f = (Form)Fenetre(e)) ((IFormSaisie)f).Supprimer();
            Apres();
        }
    }
}
