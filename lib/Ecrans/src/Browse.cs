/*
 * Fills and draws a list from PostgreSQL queries built from the Browse control's SQL properties
 * and from the fields of its columns. GeneListeNonThread reads the size grid first, because
 * GenereTailles sets the TableColAdd columns and their _PosGT positions, which GenereLignes needs.
 * GenereLignes then merges consecutive records of one reference into a row, and GenereTotal sums
 * the total line. Painting is held back between BeginUpdate and EndUpdate. AutoFormat sets which
 * fields a column reads and how BrowseColumnHeader.Texte writes them. The control draws its own
 * headers, rows and total line, lets the mouse resize columns, and keeps the widths by column
 * title in a file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;
using Listes;
using RepCommon;

namespace Browse
{
    /// <summary>
    /// Raised by GenereTotal once the total line is summed, so a handler can change its cells
    /// before they are drawn.
    /// </summary>
    public delegate void PEventDataTotal(object sender, EventDataTotalArgs e);
    public class EventDataTotalArgs : EventArgs
    {
        /// <summary>The total line, under the rows: each AutoTotal and size column summed.</summary>
        public BListViewItem LigneTotal;
    }

    /// <summary>
    /// Raised by GenereTailles for each size column before it joins the columns, so a handler can
    /// change its title, width or tooltip.
    /// </summary>
    public delegate void PEventAddColonneTaille(object sender, BrowseEventColonnneTaille e);
    public class BrowseEventColonnneTaille : EventArgs
    {
        public BrowseColumnHeader ColonneTaille;
    }

    /// <summary>
    /// Raised at the end of GeneListeNonThread with all the rows built, before painting resumes.
    /// </summary>
    public delegate void EventBrowse(object sender, EventBrowseArgs e);
    public class EventBrowseArgs : EventArgs
    {
        public BListViewItemCollection Items;
    }

    /// <summary>Called for each record read, once its values are in Item (l: index of its size column, -1 if none).</summary>
    public delegate void ProcGT(IDataReader Reader, int l, BrowseColumnHeader[] TmpTableColAdd, BListViewItemCollection items, BListViewItem Item);

    /// <summary>A look of a cell: an image of the browse's SmallImageList, and (EcritureStyleDefaut false) its own font and colours.</summary>
    public class BStyle : Component
    {
        /// <summary>
        /// Used only when EcritureStyleDefaut is false, as for ForeColor and Font.
        /// </summary>
        public Color BackColor { get; set; } = Color.White;
        public Color CadreColor { get; set; } = Color.Black;
        public Font Font { get; set; }
        public Color ForeColor { get; set; } = SystemColors.ControlText;
        public string IconPackImg { get; set; }
        public int IconSize { get; set; } = 32;
        /// <summary>
        /// An index in the browse's SmallImageList; -1, or an index outside the list, draws no
        /// image.
        /// </summary>
        public int ImageIndex { get; set; } = -1;
        public Color SelectBackColor { get; set; } = SystemColors.Highlight;
        public Font SelectFont { get; set; }
        public Color SelectForeColor { get; set; } = SystemColors.ControlText;
        /// <summary>The cell keeps the list's font and colours (only the image comes from the style).</summary>
        public bool EcritureStyleDefaut { get; set; } = true;
        /// <summary>The cell keeps the style's font when it is selected.</summary>
        public bool FixFont { get; set; }
    }

    /// <summary>A column of a browse: the SQL expression it shows (ChampSQL, or the fields of a format forced by AutoFormat).</summary>
    public class BrowseColumnHeader : BColumnHeader
    {
        public bool AutoGt { get; set; }
        /// <summary>Summed over the records of a row and in the total line.</summary>
        public new bool AutoTotal { get; set; }
        /// <summary>
        /// Read as one SELECT field unless AutoFormat has set ChampsFormat; an empty value with no
        /// format means the column reads nothing and its cells are left to the owner.
        /// </summary>
        public string ChampSQL { get; set; } = "";
        public int ImageIndex { get; set; } = -1;
        /// <summary>
        /// Shown as the header's tooltip after translation, with each ?IMG&lt;...&gt; marker turned
        /// into a bullet.
        /// </summary>
        public new string InfoToolTip { get; set; } = "";
        /// <summary>A cell equal to the one above it is left blank.</summary>
        public bool VideSiDouble { get; set; }
        /// <summary>
        /// Skipped when painting, when finding a column edge and when choosing a header tooltip;
        /// columns that are not BrowseColumnHeader are always shown.
        /// </summary>
        public bool NonVisible { get; set; }

        /// <summary>
        /// Set by AutoFormat.ForceFormat; when set, the column's value is always an array of its
        /// fields, even a single one.
        /// </summary>
        internal FormatHeaderType? Format;
        /// <summary>
        /// The prefixed fields chosen by the format; null keeps ChampSQL.
        /// </summary>
        internal string[] ChampsFormat;

        /// <summary>
        /// The position in the owning list's Columns, which is also the index of the cell in each
        /// item's data.
        /// </summary>
        public new int Index { get { return ListView == null ? -1 : ListView.Columns.IndexOf(this); } }

        /// <summary>The SQL expressions read for the column.</summary>
        internal string[] Champs
        {
            // The order of these expressions is the order of the values handed to Texte, so for
            // hPrix the amount comes first and the currency second.
            get { return ChampsFormat ?? (string.IsNullOrEmpty(ChampSQL) ? new string[0] : new[] { ChampSQL }); }
        }

        internal string Texte(object Valeur)
        {
            // Forced formats get the raw array of their fields; a null or empty array writes "".
            if (Format != null) return AutoFormat.Texte(Format.Value, Valeur as object[]);
            if (Valeur == null) return "";
            switch (FormatChamp)
            {
                // Entier writes grouped with no decimals and Prix with two, so 1234.5 becomes
                // "1,235" or "1,234.50" in an English culture.
                case ColumnCasing.Entier: return Convert.ToDecimal(Valeur).ToString("N0");
                case ColumnCasing.Prix: return Convert.ToDecimal(Valeur).ToString("N2");
                case ColumnCasing.Date: return Valeur is DateTime d ? d.ToShortDateString() : Convert.ToString(Valeur);
                default: return Formate(new[] { Valeur });
            }
        }
    }

    /// <summary>
    /// Cat1 to Cat4 must stay consecutive, because the standard-column ForceFormat numbers the
    /// category as Type - Cat1 + 1.
    /// </summary>
    public enum FormatHeaderType { HCodeLibNbOrRaisonSocial, hTypeCde_Interne, HNoCollection_Libelle, HLigne, HTypes, hPrix, CodeModele, Cat1, Cat2, Cat3, Cat4, Marque, Collection, RFS, CodeRef, Pv }

    /// <summary>Formats shared by the browses: the fields a column reads from a table alias, and how it writes them.</summary>
    public static class AutoFormat
    {
        public static void ForceFormat(BrowseColumnHeader Colonne, FormatHeaderType Format, string Alias)
        {
            // Each field is prefixed by the alias, so alias "m" makes HLigne read "m.code_ligne".
            string a = Alias + ".";
            // Formats with no case below keep their current ChampsFormat, so with none set they
            // read ChampSQL but still pass it as an array.
            Colonne.Format = Format;
            switch (Format)
            {
                case FormatHeaderType.HCodeLibNbOrRaisonSocial: Colonne.ChampsFormat = new[] { a + "no_magasin", a + "libelle" }; break;
                case FormatHeaderType.hTypeCde_Interne: Colonne.ChampsFormat = new[] { a + "flag_type" }; break;
                case FormatHeaderType.HNoCollection_Libelle: Colonne.ChampsFormat = new[] { a + "no_collection", a + "libelle" }; break;
                case FormatHeaderType.HLigne: Colonne.ChampsFormat = new[] { a + "code_ligne" }; break;
                case FormatHeaderType.HTypes: Colonne.ChampsFormat = new[] { a + "code_ent" }; break;
                // An amount with the currency of the store of alias; without alias, the values are given by the owner.
                case FormatHeaderType.hPrix: Colonne.ChampsFormat = Alias == "" ? new string[0] : new[] { Colonne.ChampSQL, a + "devise" }; break;
            }
        }

        internal static string Texte(FormatHeaderType Format, object[] v)
        {
            // Empty input, or a null first value, writes nothing whatever the format.
            if (v == null || v.Length == 0 || v[0] == null) return "";
            switch (Format)
            {
                case FormatHeaderType.HCodeLibNbOrRaisonSocial:
                // Both formats read two fields, so v[1] exists: "12" and "Paris" give "12 -
                // Paris".
                case FormatHeaderType.HNoCollection_Libelle: return v[0] + " - " + v[1];
                case FormatHeaderType.hTypeCde_Interne:
                    // The thresholds are tested in order, so a flag that passes the Interne test
                    // is never shown as Contrôle, and the isCdeFile bit is looked at only below
                    // both thresholds.
                    int f = Convert.ToInt32(v[0]);
                    return LoadPack.Translate(f >= (int)FlagTypeBonCde.isInterneFile ? "Interne" : f >= (int)FlagTypeBonCde.isFileAController ? "Contrôle"
                        : (f & (int)FlagTypeBonCde.isCdeFile) != 0 ? "Réassort" : "Saison");
                // The currency is added only when it was read, so with no alias only the amount is
                // written.
                case FormatHeaderType.hPrix: return Convert.ToDecimal(v[0]).ToString("N2") + (v.Length > 1 ? " " + v[1] : "");
                default: return Convert.ToString(v[0]);
            }
        }

        /// <summary>Gives a standard column its title and, for the cells holding several values, how they read (Suffixe after the title).</summary>
        public static void ForceFormat(BColumnHeader Colonne, FormatHeaderType Type, string Suffixe = "")
        {
            // Only the title and the procStyle that joins a cell's several values are set; widths
            // and fields stay as they were.
            switch (Type)
            {
                case FormatHeaderType.CodeModele:
                    Colonne.Text = LoadPack.Translate("Modèle");
                    // Trims the values and keeps the non-empty ones: "AB ", null and " 12" give
                    // "AB 12".
                    Colonne.procStyle = (p, t, r) => string.Join(" ", r.Where(v => v != null && Convert.ToString(v).Trim() != "").Select(v => Convert.ToString(v).Trim()));
                    break;
                case FormatHeaderType.RFS:
                    Colonne.Text = LoadPack.Translate("Sous-famille");
                    // Looks only at the first two values and drops null or empty ones, so "F1", ""
                    // gives "F1" and "F1", "Robes" gives "F1 - Robes".
                    Colonne.procStyle = (p, t, r) => string.Join(" - ", r.Take(2).Where(v => v != null && Convert.ToString(v) != "").Select(Convert.ToString));
                    break;
                case FormatHeaderType.CodeRef:
                    Colonne.Text = LoadPack.Translate("Code référence");
                    // Prefers the second value when there is one that is not null, else falls back
                    // to the first.
                    Colonne.procStyle = (p, t, r) => Convert.ToString(r.Length > 1 && r[1] != null ? r[1] : r[0]);
                    break;
                case FormatHeaderType.Pv:
                    Colonne.Text = LoadPack.Translate("Prix de vente") + Suffixe;
                    break;
                case FormatHeaderType.Marque: Colonne.Text = LoadPack.Translate("Marque"); break;
                case FormatHeaderType.Collection: Colonne.Text = LoadPack.Translate("Collection"); break;
                // Cat1 gives "Catégorie 1" and Cat4 gives "Catégorie 4".
                default: Colonne.Text = LoadPack.StringFormat("Catégorie {0}", Type - FormatHeaderType.Cat1 + 1); break;
            }
        }
    }

    /// <summary>
    /// A list filled by SQL: SELECT the fields of its columns FROM SqlAddTable WHERE SqlAddWhere ORDER BY
    /// SqlAddOrder. The records of one SqlChampDeReference make one row: AutoTotal columns are summed and,
    /// with CreeGT, the quantity SqlChampDonneeGT goes into the column of its size (SqlPosGT). The size
    /// columns (TableColAdd) are those of the size grid read from SqlTableGT WHERE SqlWhereGT ORDER BY
    /// SqlOrderGT, made again at each GeneListe. A total line is drawn under the rows.
    /// </summary>
    public class Browse : AvBrowse
    {
        /// <summary>
        /// Hidden until the visible columns are wider than the control; OnPaint shows or hides it
        /// and offsets every column by its value.
        /// </summary>
        private readonly HScrollBar _HScroll = new HScrollBar { Dock = DockStyle.Bottom, Visible = false };
        private readonly ToolTip _ToolTip = new ToolTip();
        /// <summary>
        /// Nesting depth of BeginUpdate; OnPaint draws nothing while it is above zero.
        /// </summary>
        private int _Update;
        /// <summary>
        /// The SqlPosGT value of each size column, in the same order as TableColAdd, so a record's
        /// position finds its column by index.
        /// </summary>
        private object[] _PosGT = new object[0];

        public event PEventDataTotal EventDataTotal;
        public event PEventAddColonneTaille AvantAddColonneTaille;
        public event EventBrowse ApresConstructionListe;
        public event EventHandler ApresRestaureColonnes;
        public event EventHandler ChangeVisibleHScrollbar;

        /// <summary>
        /// Called for every record read, including those merged into an existing row, after the row
        /// is in Items.
        /// </summary>
        public ProcGT procGT;

        public Browse()
        {
            _HScroll.ValueChanged += (s, e) => Invalidate();
            Controls.Add(_HScroll);
        }

        public bool AutoGT { get; set; }
        public bool CreeGT { get; set; }
        public Button BLien { get; set; }
        public ColumnCasing FormatChamp { get; set; }
        public string GuidBrowse { get; set; } = "";
        public List<AvForm.FormFlottante.TabForm> LinkedTabForms { get; set; }
        public string NomDeSauveGarde { get; set; } = "";
        public bool SelectParClickDroit { get; set; }
        public bool SupportLocalization { get; set; }
        public bool UneLigneSur_2 { get; set; }
        public ImageList SmallImageList { get; set; }
        /// <summary>
        /// A cell's Apparence picks a style by 1-based position: 1 is StyleCase[0], and 0 means no
        /// style.
        /// </summary>
        public new List<BStyle> StyleCase { get; } = new List<BStyle>();
        public int DistanceAvecleBord { get; set; } = 1;
        public int HauteurScrollBarH { get { return SystemInformation.HorizontalScrollBarHeight; } }

        public string SqlAddColSelect { get; set; } = "";
        public string SqlAddTable { get; set; } = "";
        public string SqlAddWhere { get; set; } = "";
        /// <summary>The values of the @names of the SQL texts.</summary>
        public Dictionary<string, object> SqlParametres { get; } = new Dictionary<string, object>();
        public string SqlAddOrder { get; set; } = "";
        public string SqlChampDeReference { get; set; } = "";
        public string SQLLien { get; set; } = "";
        public string SqlTableGT { get; set; } = "";
        public string SqlWhereGT { get; set; } = "";
        public string SqlNoGT { get; set; } = "";
        public string SqlChampGT { get; set; } = "";
        public string SqlOrderGT { get; set; } = "";
        public string SqlPosGT { get; set; } = "";
        public string SqlChampDonneeGT { get; set; } = "";
        public string SqlDispoGT { get; set; } = "";
        public string SqlADispoGT { get; set; } = "";

        /// <summary>
        /// Replaced on each GeneListe with CreeGT; the previous size columns are first removed from
        /// Columns.
        /// </summary>
        public BrowseColumnHeader[] TableColAdd { get; private set; } = new BrowseColumnHeader[0];
        /// <summary>
        /// Null until a list has at least one AutoTotal column.
        /// </summary>
        public BListViewItem LigneTotal { get; private set; }

        public void BeginUpdate() { _Update++; }
        /// <summary>
        /// Only the outermost EndUpdate refreshes; an extra call is clamped to zero rather than
        /// going negative.
        /// </summary>
        public void EndUpdate() { if (--_Update <= 0) { _Update = 0; Rafraichir(); } }

        /// <summary>A size column as the browse makes them.</summary>
        public BrowseColumnHeader CreateColTaille()
        {
            // AutoTotal makes the quantities of each size appear in the total line; AutoTrie is
            // off.
            return new BrowseColumnHeader { Width = 32, FormatChamp = ColumnCasing.Entier, AutoTotal = true, AutoTrie = false };
        }

        public void GeneListe() { GeneListeNonThread(); }

        public override void GeneListeNonThread()
        {
            // Holds painting while rows and columns change, and the finally block below makes sure
            // it is released even if a query throws.
            BeginUpdate();
            try
            {
                Items.Clear();
                LigneTotal = null;
                using (var cn = SGBDM.ListeConnexions.Ouvrir())
                {
                    // The size columns must exist before the rows are read, since GenereLignes
                    // finds each quantity's column through TableColAdd and _PosGT.
                    if (CreeGT) GenereTailles(cn);
                    GenereLignes(cn);
                }
                // The total is summed after the connection is closed, from the items already
                // built.
                GenereTotal();
                ApresConstructionListe?.Invoke(this, new EventBrowseArgs { Items = Items });
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// The caller owns the reader and disposes it, which is why each use is wrapped in using.
        /// </summary>
        private IDataReader Lire(Npgsql.NpgsqlConnection cn, string SQL)
        {
            var cmd = new Npgsql.NpgsqlCommand(SQL, cn);
            foreach (var p in SqlParametres) cmd.Parameters.AddWithValue(p.Key, p.Value);
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// DBNull is turned into null so that Somme and the formats see one empty value.
        /// </summary>
        private static object Valeur(IDataReader r, int i) { return r.IsDBNull(i) ? null : r.GetValue(i); }

        private void GenereTailles(Npgsql.NpgsqlConnection cn)
        {
            foreach (var c in TableColAdd) Columns.Remove(c);
            var cols = new List<BrowseColumnHeader>();
            var pos = new List<object>();
            // The availability fields are selected only when both are set, and then sit at indexes
            // 3 and 4 after the number, the title and the position.
            bool dispo = SqlADispoGT != "" && SqlDispoGT != "";
            // The fields are read by position: 0 the number, 1 the column title, 2 the position
            // matched against the records' SqlPosGT.
            string sql = "SELECT " + SqlNoGT + ", " + SqlChampGT + ", " + SqlPosGT + (dispo ? ", " + SqlADispoGT + ", " + SqlDispoGT : "") + " FROM " + SqlTableGT
                + (SqlWhereGT != "" ? " WHERE " + SqlWhereGT : "") + (SqlOrderGT != "" ? " ORDER BY " + SqlOrderGT : "");
            using (var r = Lire(cn, sql))
                while (r.Read())
                {
                    var c = CreateColTaille();
                    // Each record of the grid becomes one column in query order, titled by its
                    // second field.
                    c.Text = Convert.ToString(Valeur(r, 1));
                    // Availability of the size, when the product follows it: quantity and date.
                    if (dispo && Valeur(r, 3) is bool suivi && suivi && Valeur(r, 4) != null)
                        c.InfoToolTip = LoadPack.Translate("Disponible") + " : " + Valeur(r, 4) + (Valeur(r, 6) is DateTime d ? " (" + d.ToShortDateString() + ")" : "");
                    AvantAddColonneTaille?.Invoke(this, new BrowseEventColonnneTaille { ColonneTaille = c });
                    cols.Add(c);
                    pos.Add(Valeur(r, 2));
                }
            // Columns and positions are built in the same loop, so index i of TableColAdd and of
            // _PosGT describe one size.
            TableColAdd = cols.ToArray();
            _PosGT = pos.ToArray();
            Columns.AddRange(TableColAdd);
            // New columns get their saved widths, matched by title.
            RestaureColonnes();
        }

        private void GenereLignes(Npgsql.NpgsqlConnection cn)
        {
            // Size columns are left out because they read no field of their own; they are filled
            // from SqlPosGT and SqlChampDonneeGT.
            var colonnes = Columns.OfType<BrowseColumnHeader>().Where(c => !TableColAdd.Contains(c)).ToList();
            var champs = new List<string>();
            var debut = new Dictionary<BrowseColumnHeader, int>();
            foreach (var c in colonnes)
            {
                // Remembers where the column's fields start in the SELECT, so a column with two
                // fields reads indexes debut and debut + 1.
                debut[c] = champs.Count;
                champs.AddRange(c.Champs);
            }
            int iRef = champs.Count;
            // With no reference field the query reads NULL, so every record makes its own row.
            champs.Add(SqlChampDeReference != "" ? SqlChampDeReference : "NULL");
            int iGT = champs.Count;
            // The position and quantity are read right after the reference, at iGT and iGT + 1.
            if (CreeGT) { champs.Add(SqlPosGT); champs.Add(SqlChampDonneeGT); }
            var sql = new StringBuilder("SELECT " + string.Join(", ", champs));
            // Extra fields come after all the indexed ones, so they do not shift the positions
            // used below; procGT can read them from the reader.
            if (SqlAddColSelect != "") sql.Append(", " + SqlAddColSelect);
            sql.Append(" FROM " + SqlAddTable);
            if (SqlAddWhere != "") sql.Append(" WHERE " + SqlAddWhere);
            if (SqlAddOrder != "") sql.Append(" ORDER BY " + SqlAddOrder);

            BListViewItem item = null;
            object reference = null;
            using (var r = Lire(cn, sql.ToString()))
                while (r.Read())
                {
                    object re = Valeur(r, iRef);
                    // Only consecutive records with an equal, non-null reference merge, so
                    // SqlAddOrder must keep the records of one reference together.
                    bool nouvelle = item == null || re == null || !re.Equals(reference);
                    if (nouvelle)
                    {
                        // Each row gets one cell per column, size columns included, and keeps its
                        // reference in Tag.
                        item = new BListViewItem { data = new BListViewModule[Columns.Count], Tag = re };
                        reference = re;
                    }
                    foreach (var c in colonnes)
                    {
                        int n = c.Champs.Length;
                        if (n == 0) continue;
                        // A single unformatted field is stored as a plain value; several fields,
                        // or any forced format, are stored as an array.
                        object v = n == 1 && c.Format == null ? Valeur(r, debut[c]) : Enumerable.Range(debut[c], n).Select(i => Valeur(r, i)).ToArray();
                        // In a merged record, columns that are not AutoTotal keep the first
                        // record's value.
                        if (nouvelle) item.data[c.Index].donnee = v;
                        else if (c.AutoTotal) item.data[c.Index].donnee = Somme(item.data[c.Index].donnee, v);
                    }
                    int l = -1;
                    if (CreeGT)
                    {
                        // Finds the size column whose position equals the record's: with _PosGT
                        // holding 1, 2, 3 and a record at position 2 with quantity 4, l is 1 and
                        // TableColAdd[1] gets 4 more.
                        l = Array.FindIndex(_PosGT, p => p != null && p.Equals(Valeur(r, iGT)));
                        // A position not in the grid leaves l at -1 and its quantity is dropped.
                        if (l >= 0) item.data[TableColAdd[l].Index].donnee = Somme(item.data[TableColAdd[l].Index].donnee, Valeur(r, iGT + 1));
                    }
                    if (nouvelle) Items.Add(item);
                    procGT?.Invoke(r, l, TableColAdd, Items, item);
                }
        }

        /// <summary>Sum of two values of a cell (an amount with its currency: the amounts).</summary>
        private static object Somme(object a, object b)
        {
            // A null on either side returns the other, so an empty cell takes the first value as
            // it is.
            if (a == null) return b;
            if (b == null) return a;
            // For an amount with its currency only the first element is added and the rest of the
            // first array is kept: {10, "EUR"} and {5, "EUR"} give {15, "EUR"}.
            if (a is object[] ta && b is object[] tb)
            {
                // The array is cloned so the cell the sum started from is not changed.
                var s = (object[])ta.Clone();
                s[0] = Somme(ta[0], tb[0]);
                return s;
            }
            // Anything else is added as decimal, so a value that does not convert throws here.
            return Convert.ToDecimal(a) + Convert.ToDecimal(b);
        }

        private void GenereTotal()
        {
            var totaux = Columns.OfType<BrowseColumnHeader>().Where(c => c.AutoTotal).ToList();
            // No total line is made when no column is summed.
            if (totaux.Count == 0) return;
            LigneTotal = new BListViewItem { data = new BListViewModule[Columns.Count] };
            foreach (var c in totaux)
                foreach (var it in Items)
                    LigneTotal.data[c.Index].donnee = Somme(LigneTotal.data[c.Index].donnee, it.data[c.Index].donnee);
            EventDataTotal?.Invoke(this, new EventDataTotalArgs { LigneTotal = LigneTotal });
        }

        protected override void DoubleClicLigne(int Ligne, int Colonne)
        {
            // Without a form to open, a double click does nothing.
            if (!string.IsNullOrEmpty(TypeFormSaisie)) base.DoubleClicLigne(Ligne, Colonne);
        }

        /// <summary>
        /// Only BrowseColumnHeader can be hidden.
        /// </summary>
        private static bool Montree(BColumnHeader c) { return !(c is BrowseColumnHeader b && b.NonVisible); }

        public bool IsHScrollVisible() { return _HScroll.Visible; }

        /// <summary>Height of the band above the column headers (title; with a size grid only).</summary>
        private int Bandeau { get { return CreeGT ? TailleSupHeader : 0; } }

        /// <summary>The file keeping the column widths the user set (by column title), under NomDeSauveGarde.</summary>
        private string FichierColonnes
        {
            get
            {
                // Every character that is not a letter or digit becomes '_', so "Stock/Mag 1"
                // gives "Stock_Mag_1".
                string nom = string.Concat((NomDeSauveGarde ?? "").Select(ch => char.IsLetterOrDigit(ch) ? ch : '_'));
                // With no name there is no file, and widths are neither saved nor restored.
                return nom == "" ? null : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BackOffice", "Colonnes", nom + ".txt");
            }
        }

        /// <summary>Gives the columns the widths saved for them, then raises ApresRestaureColonnes.</summary>
        public void RestaureColonnes()
        {
            string f = FichierColonnes;
            // A missing file leaves the widths as they are and raises no event.
            if (f == null || !System.IO.File.Exists(f)) return;
            // Only lines with exactly one tab are kept, and a title found twice keeps its first
            // width.
            var largeurs = System.IO.File.ReadAllLines(f).Select(l => l.Split('\t')).Where(l => l.Length == 2).GroupBy(l => l[0]).ToDictionary(g => g.Key, g => int.Parse(g.First()[1]));
            foreach (var c in Columns)
                if (largeurs.TryGetValue(c.Text, out int w)) c.Width = w;
            Invalidate();
            ApresRestaureColonnes?.Invoke(this, EventArgs.Empty);
        }

        private void SauveColonnes()
        {
            string f = FichierColonnes;
            if (f == null) return;
            // Starts from the lines already saved so the widths of titles absent from this list,
            // such as other size grids, are kept.
            var largeurs = System.IO.File.Exists(f) ? System.IO.File.ReadAllLines(f).Where(l => l.Contains('\t')).ToDictionary(l => l.Split('\t')[0], l => l) : new Dictionary<string, string>();
            // The columns of this list replace their own lines.
            foreach (var c in Columns) largeurs[c.Text] = c.Text + "\t" + c.Width;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(f));
            System.IO.File.WriteAllLines(f, largeurs.Values);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Restores when the control first gets its handle, before any size grid exists;
            // GenereTailles restores again for its new columns.
            RestaureColonnes();
        }

        /// <summary>
        /// _Redim is the column being resized (-1 when none); _RedimX and _RedimLargeur hold the
        /// mouse X and the width at the start of the drag.
        /// </summary>
        private int _Redim = -1, _RedimX, _RedimLargeur;

        /// <summary>The column whose right edge of title is at X (-1 if none).</summary>
        private int BordColonne(int X, int Y)
        {
            // Only the column title band counts, below the band of the list title.
            if (Y < Bandeau || Y >= Bandeau + TailleHeader) return -1;
            // Edges are found from the left, offset by the scroll: with widths 100 and 80 and no
            // scroll the edges are at 100 and 180, and X = 98 gives column 0.
            for (int i = 0, x = _HScroll.Visible ? -_HScroll.Value : 0; i < Columns.Count; i++)
            {
                if (!Montree(Columns[i])) continue;
                x += Columns[i].Width;
                // The 3-pixel tolerance is the grab area of an edge.
                if (Math.Abs(X - x) <= 3) return i;
            }
            return -1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Only a mouse up that ends a resize saves the widths.
            if (_Redim < 0) return;
            _Redim = -1;
            SauveColonnes();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _Redim = BordColonne(e.X, e.Y);
            // A press on an edge starts a resize and is not passed to the base class, so it
            // selects nothing.
            if (_Redim >= 0) { _RedimX = e.X; _RedimLargeur = Columns[_Redim].Width; return; }
            base.OnMouseDown(e);
            // Turns Y into a row: with no band, a header of 20, rows of 18, PremiereLigne 5 and Y
            // = 60, (60 - 20) / 18 is 2, so row 7.
            int l = e.Y < Bandeau + TailleHeader ? -1 : (e.Y - Bandeau - TailleHeader) / Tailleligne + PremiereLigne;
            if (l >= 0 && l < Items.Count) Selected = l;
        }

        /// <summary>The text a cell shows (its Text, else its value as the column formats it).</summary>
        public string TexteCellule(BListViewItem Item, int Colonne)
        {
            // An item with fewer cells than columns shows an empty cell instead of throwing.
            var m = Colonne < Item.data.Length ? Item.data[Colonne] : default(BListViewModule);
            // A cell's own Text wins over its formatted value.
            if (m.Text != null) return m.Text;
            var c = Columns[Colonne];
            return c is BrowseColumnHeader b ? b.Texte(m.donnee) : (m.donnee == null ? "" : c.Formate(new[] { m.donnee }));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_Redim >= 0)
            {
                // Width follows the drag and never goes under 8 pixels: from 100, moving 30 pixels
                // left gives 70.
                Columns[_Redim].Width = Math.Max(8, _RedimLargeur + e.X - _RedimX);
                Invalidate();
                return;
            }
            // The split cursor shows over a column edge.
            Cursor = BordColonne(e.X, e.Y) >= 0 ? Cursors.VSplit : Cursors.Default;
            string texte = "";
            if (e.Y >= Bandeau && e.Y < Bandeau + TailleHeader)
                for (int i = 0, x = -_HScroll.Value; i < Columns.Count; i++)
                {
                    if (!Montree(Columns[i])) continue;
                    // The tooltip is that of the last visible column under the mouse, or empty
                    // when none.
                    if (e.X >= x && e.X < x + Columns[i].Width && Columns[i] is BrowseColumnHeader b) texte = System.Text.RegularExpressions.Regex.Replace(LoadPack.Translate(b.InfoToolTip ?? ""), @"\?IMG<[^>]*>\s*", "• ");
                    x += Columns[i].Width;
                }
            // Set only when it changes so hovering does not restart the tooltip.
            if (_ToolTip.GetToolTip(this) != texte) _ToolTip.SetToolTip(this, texte);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn while an update is under way.
            if (_Update > 0) return;
            var g = e.Graphics;
            g.Clear(BackColor);
            var cols = Enumerable.Range(0, Columns.Count).Where(i => Montree(Columns[i])).ToList();
            int largeur = cols.Sum(i => Columns[i].Width);
            // The horizontal scroll bar shows only when the visible columns are wider than the
            // client area.
            bool hscroll = largeur > ClientSize.Width;
            if (hscroll != _HScroll.Visible)
            {
                _HScroll.Visible = hscroll;
                // The event is posted after this paint rather than raised while painting.
                if (IsHandleCreated) BeginInvoke((Action)(() => ChangeVisibleHScrollbar?.Invoke(this, EventArgs.Empty)));
            }
            _HScroll.Maximum = Math.Max(0, largeur);
            // LargeChange is the client width, so one page of scroll moves by a visible width.
            _HScroll.LargeChange = Math.Max(1, ClientSize.Width);
            int x0 = hscroll ? -_HScroll.Value : 0;
            using (var grille = new Pen(ColorGrille))
            {
                // The list's Text is drawn as a bold title in the band, which exists only with a
                // size grid.
                if (Bandeau > 0)
                    TextRenderer.DrawText(g, Text, new Font(Font, FontStyle.Bold), new Rectangle(2, 0, ClientSize.Width, Bandeau), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                int x = x0;
                foreach (int i in cols)
                {
                    var c = Columns[i];
                    var r = new Rectangle(x, Bandeau, c.Width, TailleHeader);
                    g.FillRectangle(SystemBrushes.Control, r);
                    g.DrawRectangle(grille, r);
                    TextRenderer.DrawText(g, c.Text, c.Font ?? Font, r, c.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                    x += c.Width;
                }
                int y = Bandeau + TailleHeader;
                // Rows are drawn from PremiereLigne until the bottom of the control.
                for (int l = PremiereLigne; l < Items.Count && y < Height; l++, y += Tailleligne)
                    Ligne(g, grille, cols, Items[l], l, x0, y, l == Selected, false);
                // The total line follows the last row drawn, and only if there is room left.
                if (LigneTotal != null && y < Height)
                    Ligne(g, grille, cols, LigneTotal, -1, x0, y, false, true);
            }
        }

        /// <summary>
        /// Draws one row at x, y; l is the row index (-1 for the total line), used for alternating
        /// colours and for VideSiDouble.
        /// </summary>
        private void Ligne(Graphics g, Pen grille, List<int> cols, BListViewItem it, int l, int x, int y, bool sel, bool total)
        {
            foreach (int i in cols)
            {
                var c = Columns[i];
                var r = new Rectangle(x, y, c.Width, Tailleligne);
                x += c.Width;
                var m = i < it.data.Length ? it.data[i] : default(BListViewModule);
                // Apparence 0, or above the number of styles, gives no style.
                BStyle st = m.Apparence > 0 && m.Apparence <= StyleCase.Count ? StyleCase[m.Apparence - 1] : null;
                bool propre = st != null && !st.EcritureStyleDefaut;
                // Selection wins over the total, which wins over a style's own colours, which win
                // over the alternating colours of even and odd rows.
                Color fond = sel ? ColorSelectFond : total ? ColorFondTotal : propre ? st.BackColor : (l % 2 == 0 ? BackColor_ligne1 : BackColor_ligne2);
                // A disabled list greys all text; the total line has its colour unless the cell
                // has its own style.
                Color texte = !Enabled ? ColorDisable : total && !propre ? ColorTotal : propre ? st.ForeColor : (l % 2 == 0 ? ForeColor_ligne1 : ForeColor_ligne2);
                using (var b = new SolidBrush(fond)) g.FillRectangle(b, r);
                g.DrawRectangle(grille, r);
                var rt = r;
                // The 16-pixel image is centred vertically and the text moves 18 pixels right.
                if (st != null && SmallImageList != null && st.ImageIndex >= 0 && st.ImageIndex < SmallImageList.Images.Count)
                {
                    g.DrawImage(SmallImageList.Images[st.ImageIndex], new Rectangle(r.X + 1, r.Y + (r.Height - 16) / 2, 16, 16));
                    rt = new Rectangle(r.X + 18, r.Y, Math.Max(0, r.Width - 18), r.Height);
                }
                string s = TexteCellule(it, i);
                // Blanking compares with the row above, so the first row and the total line are
                // never blanked.
                if (l > 0 && c is BrowseColumnHeader bc && bc.VideSiDouble && s == TexteCellule(Items[l - 1], i)) s = "";
                var align = c.ColAlign == ContentAlignment.MiddleRight ? TextFormatFlags.Right : TextFormatFlags.Left;
                // A style's own font wins; the total line is bold in the column font.
                TextRenderer.DrawText(g, s, propre && st.Font != null ? st.Font : total ? new Font(c.ColFont ?? Font, FontStyle.Bold) : c.ColFont ?? Font, rt, texte, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | align);
            }
        }
    }
}
