using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// A unit of work for the replication service: it becomes one SQL statement with its
    /// parameters, run on the database by the service (or by ContexteMetier.Executer).
    /// </summary>
    public abstract class Instruction
    {
        public abstract void Executer(ContexteMetier ContexteMetier);

        /// <summary>Value as sent to PostgreSQL: "%nil%" and null are NULL, strings are left to the server to type.</summary>
        internal static object Valeur(object v)
        {
            if (v == null || (v is string s && s == "%nil%")) return null;
            if (v is Enum) return Convert.ToInt32(v);
            if (v is MagicNumber m) return m.Value;
            return v;
        }

        internal static string Colonne(string Nom) => "\"" + Nom.Replace("\"", "\"\"") + "\"";

        /// <summary>Key column and value of the row aimed at: a MagicField names both, a bare value is the table's no_ key.</summary>
        internal static KeyValuePair<string, object> Cle(string Table, object Cle)
        {
            if (Cle is MagicField mf) return new KeyValuePair<string, object>(mf.Nom, mf.Valeur);
            if (Cle is string s) return new KeyValuePair<string, object>("no_" + Table, Convert.ToInt64(s));
            return new KeyValuePair<string, object>("no_" + Table, Cle);
        }
    }

    public class Instructions : List<Instruction>
    {
        public void Add(Instructions Instructions) { if (Instructions != null) AddRange(Instructions); }
    }

    /// <summary>Column and value to write.</summary>
    public class Field
    {
        public Field(string Nom, object Valeur) { this.Nom = Nom; this.Valeur = Valeur; }
        public string Nom;
        public object Valeur;

        internal virtual string Affectation(string Param) => Instruction.Colonne(Nom) + " = @" + Param;
    }

    /// <summary>Field updated relative to its value: Nom = Nom Operateur Valeur.</summary>
    public class UField : Field
    {
        string _Operateur;
        public UField(string Nom, object Valeur, string Operateur, string Suffixe) : base(Nom, Valeur) { _Operateur = Operateur; }
        internal override string Affectation(string Param) => Instruction.Colonne(Nom) + " = COALESCE(" + Instruction.Colonne(Nom) + ", 0) " + _Operateur + " @" + Param;
    }

    /// <summary>Identity of a row across sites: its key column and its key value.</summary>
    public class MagicNumber
    {
        static long _Dernier;
        public MagicNumber(long Value) { this.Value = Value; }
        public long Value;

        /// <summary>A new key, unique in this process and rising with time.</summary>
        public static MagicNumber CreateMagic()
        {
            long n = DateTime.UtcNow.Ticks / 10000, d;
            do { d = Interlocked.Read(ref _Dernier); if (n <= d) n = d + 1; }
            while (Interlocked.CompareExchange(ref _Dernier, n, d) != d);
            return new MagicNumber(n);
        }
        public override string ToString() => Value.ToString();
    }

    public class MagicField : Field
    {
        public MagicField(string Nom) : base(Nom, null) { }
        public MagicField(string Nom, object Valeur) : base(Nom, Valeur) { }
        public MagicField(string Nom, object Location, MagicNumber Magic) : base(Nom, Magic?.Value) { this.Location = Location; }
        public object Location;
        public long? MagicID => Valeur == null ? (long?)null : Convert.ToInt64(Valeur);
    }

    /// <summary>Runs a SQL text as given.</summary>
    public class InstSQL : Instruction
    {
        public string SQL;
        public InstSQL(string SQL) { this.SQL = SQL; }
        public override void Executer(ContexteMetier ContexteMetier) => ContexteMetier.Execute(SQL);
    }

    /// <summary>UPDATE of one row found by its key.</summary>
    public class InsUpdateMagic : Instruction
    {
        public string Table;
        public Field[] Fields;
        public object Key;
        public InsUpdateMagic(string Table, Field[] Fields, object Key) { this.Table = Table; this.Fields = Fields; this.Key = Key; }
        public InsUpdateMagic(string Table, Field Field, object Key) : this(Table, new[] { Field }, Key) { }
        public InsUpdateMagic(string Table, Field Field1, Field Field2, object Key) : this(Table, new[] { Field1, Field2 }, Key) { }

        public override void Executer(ContexteMetier ContexteMetier)
        {
            var p = new Dictionary<string, object>();
            var sets = new List<string>();
            for (int i = 0; i < Fields.Length; i++)
            {
                sets.Add(Fields[i].Affectation("p" + i));
                p["p" + i] = Valeur(Fields[i].Valeur);
            }
            var k = Cle(Table, Key);
            p["cle"] = Valeur(k.Value);
            ContexteMetier.Execute("UPDATE " + Table + " SET " + string.Join(", ", sets) + " WHERE " + Colonne(k.Key) + " = @cle", p);
        }
    }

    /// <summary>UPDATE of the rows meeting a SQL condition.</summary>
    public class InsUpdateConditionMagic : Instruction
    {
        string _Table, _Condition;
        Field[] _Fields;
        public InsUpdateConditionMagic(string Table, Field[] Fields, string Condition) { _Table = Table; _Fields = Fields; _Condition = Condition; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            var p = new Dictionary<string, object>();
            var sets = new List<string>();
            for (int i = 0; i < _Fields.Length; i++) { sets.Add(_Fields[i].Affectation("p" + i)); p["p" + i] = Valeur(_Fields[i].Valeur); }
            ContexteMetier.Execute("UPDATE " + _Table + " SET " + string.Join(", ", sets) + " WHERE " + _Condition, p);
        }
    }

    /// <summary>INSERT of a row; the fields that are MagicFields make the key, and an existing row with that key is updated instead.</summary>
    public class InstInsertToUpdateMagic : Instruction
    {
        protected string _Table;
        protected Field[] _Fields;
        public InstInsertToUpdateMagic(string Table, params Field[] Fields) { _Table = Table; _Fields = Fields.GroupBy(f => f.Nom).Select(g => g.Last()).ToArray(); } // a field given twice keeps its last value
        public override void Executer(ContexteMetier ContexteMetier)
        {
            var p = new Dictionary<string, object>();
            for (int i = 0; i < _Fields.Length; i++) p["p" + i] = Valeur(_Fields[i].Valeur);
            var cles = _Fields.Select((f, i) => new { f, i }).Where(x => x.f is MagicField).ToList();
            if (cles.Count > 0)
            {
                var where = string.Join(" AND ", cles.Select(x => Colonne(x.f.Nom) + " = @p" + x.i));
                if (Convert.ToInt64(ContexteMetier.Execute("SELECT count(*) FROM " + _Table + " WHERE " + where, p)) > 0)
                {
                    var sets = _Fields.Select((f, i) => f.Affectation("p" + i));
                    ContexteMetier.Execute("UPDATE " + _Table + " SET " + string.Join(", ", sets) + " WHERE " + where, p);
                    return;
                }
            }
            ContexteMetier.Execute("INSERT INTO " + _Table + " (" + string.Join(", ", _Fields.Select(f => Colonne(f.Nom))) + ") VALUES (" + string.Join(", ", _Fields.Select((f, i) => "@p" + i)) + ")", p);
        }
    }

    /// <summary>INSERT of a row (a link row, for instance, made of the keys of the rows it joins).</summary>
    public class InsInsertMagic : InstInsertToUpdateMagic
    {
        public InsInsertMagic(string Table, params Field[] Fields) : base(Table, Fields) { }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            var p = new Dictionary<string, object>();
            for (int i = 0; i < _Fields.Length; i++) p["p" + i] = Valeur(_Fields[i].Valeur);
            ContexteMetier.Execute("INSERT INTO " + _Table + " (" + string.Join(", ", _Fields.Select(f => Colonne(f.Nom))) + ") VALUES (" + string.Join(", ", _Fields.Select((f, i) => "@p" + i)) + ")", p);
        }
    }

    /// <summary>UPDATE of one field of a row given by its key text.</summary>
    public class InstructionUpdate : InsUpdateMagic
    {
        public InstructionUpdate(string Table, Field Field, string Key) : base(Table, Field, Key) { }
    }

    /// <summary>Sets the quarantine state of a row.</summary>
    public class InstructionQuarantaine : InsUpdateMagic
    {
        public InstructionQuarantaine(string Table, string Key, RepCommon.TypeQuarantaine Quarantaine) : base(Table, new Field("quarantaine", (int)Quarantaine), Key) { }
    }
}
