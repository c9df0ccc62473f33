// TEMPORARY (until lib/Gestion lands on main): the business context the screens use.
using System;
using System.Collections.Generic;
using Npgsql;
using TemplateObjet.ParamsControl;

namespace RepGestionBase
{
    /// <summary>Working context of the business objects: a PostgreSQL connection and its transaction.</summary>
    public class ContexteMetier : IDisposable
    {
        NpgsqlConnection _Connexion;
        NpgsqlTransaction _Transaction;

        public ContexteMetier(string ConnectionString, IParamsValues UserParams = null)
        {
            _Connexion = new NpgsqlConnection(ConnectionString);
            _Connexion.Open();
            this.UserParams = UserParams ?? new ParamsValues();
        }

        public IParamsValues UserParams { get; set; }

        NpgsqlCommand Commande(string sql, IDictionary<string, object> Parametres)
        {
            var cmd = new NpgsqlCommand(sql, _Connexion, _Transaction);
            if (Parametres != null)
                foreach (var p in Parametres) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            return cmd;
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
                    for (int i = 0; i < rd.FieldCount; i++) d[rd.GetName(i)] = rd.IsDBNull(i) ? null : rd.GetValue(i);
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

        public void Transaction(bool Ouvrir = true) { if (Ouvrir) _Transaction = _Connexion.BeginTransaction(); }
        public void Commit() { _Transaction.Commit(); _Transaction = null; }
        public void RollBack() { if (_Transaction != null) { _Transaction.Rollback(); _Transaction = null; } }

        public void Dispose()
        {
            _Connexion?.Dispose();
        }
    }
}
