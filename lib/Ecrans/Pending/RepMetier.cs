// TEMPORARY (until lib/Gestion lands on main): the business-object base the screens use.
using System;
using System.Collections.Generic;
using RepGestionBase;

namespace RepMetier
{
    public class ErreurEventArgs : EventArgs
    {
        public int Erreur;
        public ErreurEventArgs(int Erreur) { this.Erreur = Erreur; }
    }

    public abstract class CMetier
    {
        public virtual List<int> ListCheckData(ContexteMetier ContexteMetier) { return new List<int>(); }

        /// <summary>Runs the checks, hands each error code to Erreur; true when there is none.</summary>
        public bool CheckData(ContexteMetier ContexteMetier, EventHandler<ErreurEventArgs> Erreur)
        {
            List<int> Erreurs = ListCheckData(ContexteMetier);
            foreach (int e in Erreurs) Erreur?.Invoke(this, new ErreurEventArgs(e));
            return Erreurs.Count == 0;
        }

        /// <summary>Writes the object in one transaction.</summary>
        public abstract void Sauvegarde(ContexteMetier ContexteMetier, bool Reload = false);

        /// <summary>The key of the record, once saved.</summary>
        public virtual object GetReference() { return null; }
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
