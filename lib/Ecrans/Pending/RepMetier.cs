// TEMPORARY (until lib/Gestion lands on main): the business-object base the screens use.
using System;
using System.Collections.Generic;
using Npgsql;

namespace RepMetier
{
    /// <summary>The database session of one piece of work: a connection and its transaction.</summary>
    public class ContexteMetier : IDisposable
    {
        private readonly RepGestionSQL.ListeConnexions _Connexions;
        private NpgsqlConnection _Connexion;
        private NpgsqlTransaction _Transaction;

        public ContexteMetier(RepGestionSQL.ListeConnexions Connexions)
        {
            _Connexions = Connexions;
        }

        public NpgsqlConnection Connexion
        {
            get { return _Connexion ?? (_Connexion = _Connexions.Ouvrir()); }
        }

        /// <summary>A command whose values are the parameters @p0, @p1...</summary>
        public NpgsqlCommand Commande(string SQL, params object[] Valeurs)
        {
            var cmd = new NpgsqlCommand(SQL, Connexion, _Transaction);
            for (int i = 0; i < Valeurs.Length; i++) cmd.Parameters.AddWithValue("p" + i, Valeurs[i] ?? DBNull.Value);
            return cmd;
        }

        public void Transaction() { _Transaction = Connexion.BeginTransaction(); }
        public void Commit() { _Transaction.Commit(); _Transaction = null; }
        public void Rollback() { if (_Transaction != null) { _Transaction.Rollback(); _Transaction = null; } }

        public void Dispose()
        {
            Rollback();
            if (_Connexion != null) _Connexion.Dispose();
            _Connexion = null;
        }
    }

    public class ErreurEventArgs : EventArgs
    {
        public int Erreur;
        public ErreurEventArgs(int Erreur) { this.Erreur = Erreur; }
    }

    public abstract class CMetier
    {
        public abstract List<int> ListCheckData(ContexteMetier ContexteMetier);

        /// <summary>Runs the checks, hands each error code to Erreur; true when there is none.</summary>
        public bool CheckData(ContexteMetier ContexteMetier, EventHandler<ErreurEventArgs> Erreur)
        {
            List<int> Erreurs = ListCheckData(ContexteMetier);
            foreach (int e in Erreurs) Erreur?.Invoke(this, new ErreurEventArgs(e));
            return Erreurs.Count == 0;
        }

        /// <summary>Writes the object in one transaction.</summary>
        public void Sauvegarde(ContexteMetier ContexteMetier)
        {
            ContexteMetier.Transaction();
            try
            {
                Ecrire(ContexteMetier);
                ContexteMetier.Commit();
            }
            catch
            {
                ContexteMetier.Rollback();
                throw;
            }
        }

        protected abstract void Ecrire(ContexteMetier ContexteMetier);

        /// <summary>The key of the record, once saved.</summary>
        public abstract object GetReference();
    }

    public enum TypeArrondi { Aucun, Proche, Inferieur, Superieur }

    /// <summary>Rounding of an amount to a step (0.05, 0.10, 1...), to the nearest, down or up.</summary>
    public class Arrondi
    {
        public TypeArrondi Type = TypeArrondi.Aucun;
        public decimal Pas = 0.01m;

        public decimal Round(decimal Valeur, int Decimales)
        {
            decimal v = Math.Round(Valeur, Decimales, MidpointRounding.AwayFromZero);
            if (Type == TypeArrondi.Aucun || Pas <= 0) return v;
            decimal n = Valeur / Pas;
            n = Type == TypeArrondi.Inferieur ? Math.Floor(n) : Type == TypeArrondi.Superieur ? Math.Ceiling(n) : Math.Round(n, MidpointRounding.AwayFromZero);
            return Math.Round(n * Pas, Decimales, MidpointRounding.AwayFromZero);
        }
    }
}
