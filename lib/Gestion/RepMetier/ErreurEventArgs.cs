using System;

namespace RepMetier
{
    /// <summary>One error code reported by a business object's check (CMetier.CheckData).</summary>
    public class ErreurEventArgs : EventArgs
    {
        public int Erreur;
        public ErreurEventArgs(int Erreur) { this.Erreur = Erreur; }
    }
}
