using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using RepCommon.Constantes;
using RepGestionBase.Replication;
using RepGestionSQL;
using TemplateObjet.ParamsControl;

namespace RepGestionBase
{
    /// <summary>
    /// Working context of the business objects: the PostgreSQL connection, its transaction, the
    /// user's parameters, the logs and the way to the replication service.
    /// </summary>
    public class ContexteMetier : IDisposable
    {
        NpgsqlConnection _Connexion;
        NpgsqlTransaction _Transaction;
        int _NiveauTransaction;

        /// <summary>
        /// Hands instructions to the replication service. When no service is attached, the
        /// instructions are run here on the database, as the service would run them.
        /// </summary>
        public Action<Instructions, RepPriorities, JobTypes> Replicateur;

        public ContexteMetier(string ConnectionString, IParamsValues UserParams = null)
        {
            _Connexion = new NpgsqlConnection(ConnectionString);
            _Connexion.Open();
            // Without params, the settings saved in table parametre.
            this.UserParams = UserParams ?? ralrifen_Systeme.MetierParametre.LoadFromParametre(this, 1);
            Logs = logger.ULog.ThreadLog;
            Parametre.CurrentUser.Params = this.UserParams;
        }

        public IParamsValues UserParams { get; set; }
        public logger.ULog Logs { get; set; }
        /// <summary>Numéro unique de replicateur (site) qui fait la saisie.</summary>
        public long NUR { get; set; } = 1;
        /// <summary>Journal nommé pour un travail ; le journal d'avant revient à la fin.</summary>
        public IDisposable UseLog(string Nom, params bool[] Options)
        {
            var avant = Logs;
            Logs = avant.CreateLogOperation(Nom);
            return new Restaure(() => Logs = avant);
        }

        class Restaure : IDisposable
        {
            readonly Action _Action;
            public Restaure(Action Action) { _Action = Action; }
            public void Dispose() => _Action();
        }
        public bool IsolatedMode { get; set; }
        public bool ModeEcoleCaisse { get; set; }
        /// <summary>The work this context serves, and the connections it reads from (none here; a window's context has them).</summary>
        public virtual TemplateObjet.Traitment ProgressTraitment { get { return null; } }
        public virtual ListeConnexions Pool { get { return null; } }

        NpgsqlCommand Commande(string sql, IDictionary<string, object> Parametres = null)
        {
            var cmd = new NpgsqlCommand(sql, _Connexion, _Transaction);
            if (Parametres != null)
                foreach (var p in Parametres)
                    if (p.Value is string) cmd.Parameters.Add(new NpgsqlParameter(p.Key, NpgsqlTypes.NpgsqlDbType.Unknown) { Value = p.Value }); // typed by the server (a date, a number...)
                    else cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            return cmd;
        }

        /// <summary>First column of the first row, null when there is none.</summary>
        public object SQLReader(string sql)
        {
            using (var cmd = Commande(sql))
            {
                var r = cmd.ExecuteScalar();
                return r == DBNull.Value ? null : r;
            }
        }

        /// <summary>Calls the delegate for each row read.</summary>
        public void SQLReader(string sql, Action<SQLReaderResult> Lecture, IDictionary<string, object> Parametres = null)
        {
            using (var cmd = Commande(sql, Parametres))
            using (var rd = cmd.ExecuteReader())
            {
                var res = new SQLReaderResult(new LecteurDonnees(rd));
                while (rd.Read())
                    Lecture(res);
            }
        }

        public List<long> SqlQueryListInt64(string sql, IDictionary<string, object> Parametres = null)
        {
            var l = new List<long>();
            SQLReader(sql, d => { if (!d.DataReader.IsDBNull(0)) l.Add(Convert.ToInt64(d.DataReader.GetValue(0))); }, Parametres);
            return l;
        }

        public T SqlQueryScalar<T>(string sql)
        {
            var r = SQLReader(sql);
            return r == null ? default(T) : (T)Convert.ChangeType(r, typeof(T));
        }

        /// <summary>Reads rows as column/value dictionaries (DBNull as null).</summary>
        public List<Dictionary<string, object>> SqlQueryRows(string sql, IDictionary<string, object> Parametres = null)
        {
            var l = new List<Dictionary<string, object>>();
            using (var cmd = Commande(sql, Parametres))
            using (var rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    var d = new Dictionary<string, object>();
                    for (int i = 0; i < rd.FieldCount; i++)
                        d[rd.GetName(i)] = rd.IsDBNull(i) ? null : rd.GetValue(i);
                    l.Add(d);
                }
            return l;
        }

        public object Execute(string sql, IDictionary<string, object> Parametres = null)
        {
            using (var cmd = Commande(sql, Parametres))
            {
                var r = cmd.ExecuteScalar();
                return r == DBNull.Value ? null : r;
            }
        }

        Dictionary<string, HashSet<string>> _Colonnes = new Dictionary<string, HashSet<string>>();

        /// <summary>Columns of a table, read once from the catalogue.</summary>
        public HashSet<string> Colonnes(string Table)
        {
            if (!_Colonnes.TryGetValue(Table, out var c))
            {
                c = new HashSet<string>();
                foreach (var r in SqlQueryRows("SELECT column_name FROM information_schema.columns WHERE table_name = @t AND table_schema = current_schema()", new Dictionary<string, object> { { "t", Table } }))
                    c.Add((string)r["column_name"]);
                _Colonnes[Table] = c;
            }
            return c;
        }

        /// <summary>Opens a transaction; nested calls join the one already open.</summary>
        public void Transaction(bool Ouvrir = true)
        {
            if (!Ouvrir) return;
            if (_NiveauTransaction++ == 0)
                _Transaction = _Connexion.BeginTransaction();
        }

        public void Commit()
        {
            if (_NiveauTransaction == 0) return;
            if (--_NiveauTransaction == 0)
            {
                _Transaction.Commit();
                _Transaction = null;
            }
        }

        public void RollBack()
        {
            if (_NiveauTransaction == 0) return;
            _NiveauTransaction = 0;
            _Transaction.Rollback();
            _Transaction = null;
        }

        public bool EnTransaction => _NiveauTransaction > 0;

        public Filters.UserFilterComponent CreateFilter()
        {
            return new Filters.UserFilterComponent();
        }

        public void SendToReplicateur(Instructions Instructions, RepPriorities Priorite = RepPriorities.Normal, JobTypes TypeJob = JobTypes.SQL, object Cles = null, bool Attendre = false)
        {
            SendToReplicateur(0, Instructions, Priorite, TypeJob, Cles, Attendre);
        }

        public void SendToReplicateur(Instruction Instruction, RepPriorities Priorite = RepPriorities.Normal, JobTypes TypeJob = JobTypes.SQL, object Cles = null)
        {
            SendToReplicateur(new Instructions { Instruction }, Priorite, TypeJob, Cles);
        }

        public void SendToReplicateur(int Delai, Instructions Instructions, RepPriorities Priorite, JobTypes TypeJob, object Cles, bool Attendre)
        {
            if (Instructions == null || Instructions.Count == 0) return;
            if (Replicateur != null)
            {
                Replicateur(Instructions, Priorite, TypeJob);
                return;
            }
            Executer(Instructions);
        }

        /// <summary>Runs instructions on the database in one transaction.</summary>
        public void Executer(Instructions Instructions)
        {
            Transaction(true);
            try
            {
                foreach (var i in Instructions)
                    i.Executer(this);
                Commit();
            }
            catch
            {
                RollBack();
                throw;
            }
        }

        public void Dispose()
        {
            _Connexion?.Dispose();
        }
    }

    /// <summary>Context of the replication service's own jobs (scheduled tasks).</summary>
    public class ContexteReplicateur : ContexteMetier
    {
        public ContexteReplicateur(string ConnectionString, IParamsValues UserParams = null) : base(ConnectionString, UserParams) { }
    }
}

namespace RepGestionSQL
{
    public class SQLReaderResult
    {
        public SQLReaderResult(IDataReader DataReader) { this.DataReader = DataReader; }
        public IDataReader DataReader { get; }
    }
}
