using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier.Controle;

namespace RepMetier
{
    public enum TypeInsWrite { Write_join, Write_alone, Write_local_table_not_join }

    public class ConstructionEventArgs : EventArgs
    {
        public ConstructionEventArgs(TClassTable Parent) { this.Parent = Parent; }
        public TClassTable Parent { get; }
    }

    /// <summary>
    /// Says which table a TClassTable holds rows of (and under which name it is joined), whether
    /// it is read or written, and builds the tables joined to it (EvConstruction).
    /// The key of a table T is no_T; a joined row is found by the parent's no_alias or no_T
    /// column, the rows of a joined list by their own no_parent column.
    /// </summary>
    public class TRefTable
    {
        public const TypeRW ReadOnly = TypeRW.Read;

        public TRefTable(string Table, string Alias = null) { this.Table = Table; this.Alias = Alias ?? Table; }
        public TRefTable(string Table, TypeRW TypeRW) : this(Table) { this.TypeRW = TypeRW; }

        public string Table { get; }
        public string Alias { get; }
        public TypeRW TypeRW { get; set; } = TypeRW.Write;
        public TypeInsWrite TypeInsWrite { get; set; } = TypeInsWrite.Write_join;
        public string ClePrimaire => "no_" + Table;

        public event EventHandler<ConstructionEventArgs> EvConstruction;

        internal void Construire(TClassTable Table) => EvConstruction?.Invoke(this, new ConstructionEventArgs(Table));
    }

    /// <summary>Read/write behaviour of the columns of a row.</summary>
    public class Comportement
    {
        internal Dictionary<string, TypeRW> Champs = new Dictionary<string, TypeRW>();
        internal TypeRW? Tous;
        public void Force(TypeRW TypeRW, params string[] Champs) { foreach (var c in Champs) this.Champs[c] = TypeRW; }
        public void ForceAll(TypeRW TypeRW) { Tous = TypeRW; Champs.Clear(); }
        internal bool Ecrit(string Champ) => (Champs.TryGetValue(Champ, out var t) ? t : Tous ?? TypeRW.Write) != TypeRW.Read && (Champs.TryGetValue(Champ, out t) ? t : Tous ?? TypeRW.Write) != TypeRW.None;
    }

    /// <summary>One row of a table, with the rows joined to it (single rows and lists of rows).</summary>
    public class TClassTable : IEnumerable<TClassTable>
    {
        internal Dictionary<string, object> _Valeurs = new Dictionary<string, object>();
        internal Dictionary<string, TClassTable> _Tables = new Dictionary<string, TClassTable>();
        internal Dictionary<string, TClassTables> _Listes = new Dictionary<string, TClassTables>();
        internal List<AutoCode> _AutoCalculs = new List<AutoCode>();
        internal bool _Supprime;
        internal bool _Lu;

        public TClassTable(TRefTable Ref, CMetier.ContexteCMetier ContexteCMetier = null) : this(null, Ref, ContexteCMetier) { }

        public TClassTable(TClassTable Parent, TRefTable Ref, CMetier.ContexteCMetier ContexteCMetier = null)
        {
            this.Ref = Ref;
            this.Parent = Parent;
            this.ContexteCMetier = ContexteCMetier ?? Parent?.ContexteCMetier;
            if (this is TClassTables) { if (Parent != null) Parent._Listes[Ref.Alias] = (TClassTables)this; return; }
            if (Parent != null) Parent._Tables[Ref.Alias] = this;
            Ref.Construire(this);
        }

        public TRefTable Ref { get; }
        public TClassTable Parent { get; }
        public CMetier.ContexteCMetier ContexteCMetier { get; }
        public Comportement Comportement { get; } = new Comportement();

        public object this[string Champ]
        {
            get { return _Valeurs.TryGetValue(Champ, out var v) ? v : null; }
            set { _Valeurs[Champ] = value; }
        }

        /// <summary>Value a column takes until it is read or set.</summary>
        public void SetLecture(string Champ, object Valeur)
        {
            if (!_Valeurs.ContainsKey(Champ)) _Valeurs[Champ] = Valeur;
        }

        public void AddAutoCalcul(AutoCode AutoCode) => _AutoCalculs.Add(AutoCode);

        public TClassTable GetTable(string Nom) => _Tables[Nom];
        public TClassTables GetTables(string Nom) => _Listes[Nom];

        public bool IsPrimaryKey => this[Ref.ClePrimaire] != null;
        public bool IsCreation => !_Lu;
        public bool IsNonLimite => true;
        public MagicNumber MagicNumber => IsPrimaryKey ? new MagicNumber(Convert.ToInt64(this[Ref.ClePrimaire])) : null;

        public MagicField GetMagicField(string Champ) => new MagicField(Champ, this[Champ]);

        public void Delete() => _Supprime = true;

        /// <summary>Rows shown: a single row is its own only row; a list gives its rows not removed (a copy).</summary>
        public virtual List<TClassTable> A_Afficher => _Supprime ? new List<TClassTable>() : new List<TClassTable> { this };
        public int Count => A_Afficher.Count;
        public IEnumerator<TClassTable> GetEnumerator() => A_Afficher.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Puts a row read apart as the joined row of that name.</summary>
        public void SetTableIndependantRead(string Nom, TClassTable Table) => _Tables[Nom] = Table;

        /// <summary>The business object gets this row's value of the column once the row is saved.</summary>
        public void LienTClassTable(string Champ, CMetier Metier, int Niveau) => _Liens.Add(new KeyValuePair<string, CMetier>(Champ, Metier));
        internal List<KeyValuePair<string, CMetier>> _Liens = new List<KeyValuePair<string, CMetier>>();

        /// <summary>Makes this joined row the given row: same values and key.</summary>
        public void LienTClassTable(CMetier Source, int Niveau = 0, TypeRW TypeRW = TypeRW.Update) => LienTClassTable(Source.Principal, Niveau, TypeRW);

        public void LienTClassTable(TClassTable Source, int Niveau = 0, TypeRW TypeRW = TypeRW.Update)
        {
            _Valeurs = new Dictionary<string, object>(Source?._Valeurs ?? new Dictionary<string, object>());
            _Lu = Source != null && Source._Lu;
        }

        /// <summary>Reads this row with a condition on its alias, then the rows joined to it.</summary>
        public bool Read(ContexteMetier ContexteMetier, ChampWhere Where)
        {
            var l = ContexteMetier.SqlQueryRows("SELECT " + Ref.Alias + ".* FROM " + Ref.Table + " AS " + Ref.Alias + " WHERE " + Where.Condition + " LIMIT 1", Where.Parametres);
            if (l.Count == 0) return false;
            Charger(ContexteMetier, l[0]);
            return true;
        }

        internal void Charger(ContexteMetier ContexteMetier, Dictionary<string, object> Ligne)
        {
            foreach (var c in Ligne) _Valeurs[c.Key] = c.Value;
            _Lu = true;
            foreach (var t in _Tables.Values)
            {
                var cle = this["no_" + t.Ref.Alias] ?? this[t.Ref.ClePrimaire];
                if (cle != null)
                    t.Read(ContexteMetier, new ChampWhere(t.Ref.Alias, t.Ref.Alias + "." + t.Ref.ClePrimaire + " = @k", Parametres: new Dictionary<string, object> { { "k", Convert.ToInt64(cle) } }));
            }
            foreach (var l in _Listes.Values)
                l.Charger(ContexteMetier, this);
        }

        /// <summary>Writes this row (insert or update, or delete when removed), then its lists.</summary>
        internal void Sauvegarder(ContexteMetier ContexteMetier)
        {
            bool ecrit = Ref.TypeRW != TypeRW.Read && Ref.TypeRW != TypeRW.None;
            var colonnes = ContexteMetier.Colonnes(Ref.Table);
            if (_Supprime)
            {
                if (ecrit && _Lu && IsPrimaryKey)
                {
                    foreach (var l in _Listes.Values) foreach (var r in l._Lignes) r._Supprime = true;
                    foreach (var l in _Listes.Values) l.Sauvegarder(ContexteMetier);
                    ContexteMetier.Execute("DELETE FROM " + Ref.Table + " WHERE " + Ref.ClePrimaire + " = @k", new Dictionary<string, object> { { "k", this[Ref.ClePrimaire] } });
                }
                return;
            }
            if (ecrit)
            {
                // The keys of the joined rows and of the parent row are carried into this row.
                foreach (var t in _Tables.Values)
                    if (t.IsPrimaryKey)
                    {
                        if (colonnes.Contains("no_" + t.Ref.Alias)) this["no_" + t.Ref.Alias] = t[t.Ref.ClePrimaire];
                        else if (colonnes.Contains(t.Ref.ClePrimaire)) this[t.Ref.ClePrimaire] = t[t.Ref.ClePrimaire];
                    }
                if (Parent is TClassTables && Parent.Parent != null && Parent.Parent.IsPrimaryKey && colonnes.Contains(Parent.Parent.Ref.ClePrimaire))
                    this[Parent.Parent.Ref.ClePrimaire] = Parent.Parent[Parent.Parent.Ref.ClePrimaire];
                foreach (var a in _AutoCalculs)
                    if (this[a.Champ] == null)
                        this[a.Champ] = ContexteMetier.Execute("SELECT COALESCE(max(" + a.Champ + "), 0) + 1 FROM " + Ref.Table + " WHERE " + a.Groupe + " = @g", new Dictionary<string, object> { { "g", this[a.Groupe] } });
                var p = new Dictionary<string, object>();
                foreach (var v in _Valeurs)
                    if (v.Key != Ref.ClePrimaire && colonnes.Contains(v.Key) && Comportement.Ecrit(v.Key) && Simple(v.Value))
                        p[v.Key] = v.Value is Enum ? Convert.ToInt32(v.Value) : v.Value;
                if (!_Lu || !IsPrimaryKey)
                {
                    var sql = p.Count == 0 ? "INSERT INTO " + Ref.Table + " DEFAULT VALUES" :
                        "INSERT INTO " + Ref.Table + " (" + string.Join(", ", p.Keys.Select(k => "\"" + k + "\"")) + ") VALUES (" + string.Join(", ", p.Keys.Select(k => "@" + k)) + ")";
                    if (IsPrimaryKey && colonnes.Contains(Ref.ClePrimaire)) { sql = sql.Replace(" (\"", " (\"" + Ref.ClePrimaire + "\", \"").Replace("VALUES (@", "VALUES (@" + Ref.ClePrimaire + ", @"); p[Ref.ClePrimaire] = this[Ref.ClePrimaire]; }
                    this[Ref.ClePrimaire] = Convert.ToInt64(ContexteMetier.Execute(sql + " RETURNING " + Ref.ClePrimaire, p));
                    _Lu = true;
                }
                else if (p.Count > 0)
                {
                    p["cle__"] = this[Ref.ClePrimaire];
                    ContexteMetier.Execute("UPDATE " + Ref.Table + " SET " + string.Join(", ", p.Keys.Where(k => k != "cle__").Select(k => "\"" + k + "\" = @" + k)) + " WHERE " + Ref.ClePrimaire + " = @cle__", p);
                }
            }
            foreach (var l in _Listes.Values)
                l.Sauvegarder(ContexteMetier);
            foreach (var l in _Liens)
                l.Value.Principal[l.Key] = this[l.Key];
        }

        static bool Simple(object v) => v == null || v is string || v is bool || v is DateTime || v is decimal || v is int || v is long || v is short || v is byte || v is double || v is float || v is Enum || v is Guid;
    }

    /// <summary>The rows of a table joined as a list to a parent row.</summary>
    public class TClassTables : TClassTable
    {
        internal List<TClassTable> _Lignes = new List<TClassTable>();

        public TClassTables(TClassTable Parent, TRefTable Ref, CMetier.ContexteCMetier ContexteCMetier = null) : base(Parent, Ref, ContexteCMetier) { }

        /// <summary>Rows not removed (a copy: rows may be removed while it is walked).</summary>
        public override List<TClassTable> A_Afficher => _Lignes.Where(l => !l._Supprime).ToList();

        /// <summary>Row of the list with that key.</summary>
        public TClassTable GetNo(long Cle) => _Lignes.Find(l => l[Ref.ClePrimaire] != null && Convert.ToInt64(l[Ref.ClePrimaire]) == Cle);

        /// <summary>Removes a row: a row already saved is deleted at the next save.</summary>
        public void Remove(TClassTable Ligne) => Ligne.Delete();

        public TClassTable AddNewClassTable() 
        {
            var t = new TClassTable(this, Ref, ContexteCMetier);
            _Lignes.Add(t);
            return t;
        }

        public void Sort(Comparison<TClassTable> Comparaison) => _Lignes.Sort(Comparaison);

        internal void Charger(ContexteMetier ContexteMetier, TClassTable Parent)
        {
            _Lignes.Clear();
            if (!Parent.IsPrimaryKey) return;
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT * FROM " + Ref.Table + " WHERE " + Parent.Ref.ClePrimaire + " = @k ORDER BY " + Ref.ClePrimaire, new Dictionary<string, object> { { "k", Parent[Parent.Ref.ClePrimaire] } }))
                AddNewClassTable().Charger(ContexteMetier, r);
        }

        internal new void Sauvegarder(ContexteMetier ContexteMetier)
        {
            foreach (var l in _Lignes.ToList())
                l.Sauvegarder(ContexteMetier);
            _Lignes.RemoveAll(l => l._Supprime);
        }
    }
}

namespace RepMetier.Controle
{
    /// <summary>Number given at insert: the next one among the rows sharing the Groupe column.</summary>
    public class AutoCode
    {
        public AutoCode(string Champ, string Groupe, string Prefixe, string Suffixe) { this.Champ = Champ; this.Groupe = Groupe; }
        public string Champ { get; }
        public string Groupe { get; }
    }
}

namespace RepGestionBase
{
    /// <summary>Condition of a read, on the alias of the table read.</summary>
    public class ChampWhere
    {
        public ChampWhere(string Alias, string Condition, string OrderBy = "", string Limite = "", IDictionary<string, object> Parametres = null) { this.Alias = Alias; this.Condition = Condition; this.Parametres = Parametres; }
        public string Alias { get; }
        public string Condition { get; }
        public IDictionary<string, object> Parametres { get; }
    }
}
