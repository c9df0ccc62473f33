using System;
using System.Collections.Generic;
using RepCommon.Constantes;
using RepGestionBase;
using RepGestionBase.Replication;

namespace RepMetier
{
    public class ContexteMetierEventArgs : EventArgs
    {
        public ContexteMetierEventArgs(ContexteMetier ContexteMetier) { this.ContexteMetier = ContexteMetier; }
        public ContexteMetier ContexteMetier { get; }
    }
    public class ContexteMetierForLoadEventArgs : ContexteMetierEventArgs { public ContexteMetierForLoadEventArgs(ContexteMetier c) : base(c) { } }
    public class ContexteMetierNoReturnsEventArgs : ContexteMetierEventArgs { public ContexteMetierNoReturnsEventArgs(ContexteMetier c) : base(c) { } }
    public class ContexteMetierNoReturnsEnTransactionEventArgs : ContexteMetierEventArgs
    {
        public ContexteMetierNoReturnsEnTransactionEventArgs(ContexteMetier c, ContexteDeSauvegarde s) : base(c) { ContexteDeSauvegarde = s; }
        public ContexteDeSauvegarde ContexteDeSauvegarde { get; }
    }

    /// <summary>What a save is limited to (the stores whose rows it writes).</summary>
    public class ContexteDeSauvegarde
    {
        public long[] Magasins { get; private set; }
        public void SetMagasin(long[] Magasins) { this.Magasins = Magasins; }
    }

    /// <summary>
    /// Business object made of rows (TClassTable) built by NewClass: it loads them with their
    /// joined rows, and saves them in one transaction, raising its events around the save.
    /// </summary>
    public abstract partial class CMetier
    {
        public class ContexteCMetier
        {
            public ContexteCMetier(CMetier Metier) { this.Metier = Metier; }
            public CMetier Metier { get; }
        }

        internal protected ContexteCMetier _ContexteCMetier;
        TClassTable[] _Racines;
        readonly Dictionary<int, string> _Erreurs = new Dictionary<int, string>();

        protected CMetier()
        {
            _ContexteCMetier = new ContexteCMetier(this);
            _Racines = NewClass(null, _ContexteCMetier);
        }

        protected abstract TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier);

        public event EventHandler<ContexteMetierForLoadEventArgs> EvApresLoad;
        public event EventHandler<ContexteMetierEventArgs> EvAvantSauvegarde;
        public event EventHandler<ContexteMetierNoReturnsEnTransactionEventArgs> EvAvantSauvegardeBlock;
        public event EventHandler<ContexteMetierNoReturnsEnTransactionEventArgs> EvApresSauvegardeAvantCommit;
        public event EventHandler<ContexteMetierNoReturnsEventArgs> EvApresSauvegarde;

        /// <summary>The save runs in the client's transaction.</summary>
        public bool TransactionClient { get; set; }
        /// <summary>The save is limited to the store of the object.</summary>
        public bool SegmentationMagasin { get; set; }
        public RepPriorities RepPriorities { get; set; } = RepPriorities.Normal;

        public bool IsCreation() => _Racines[0].IsCreation;

        /// <summary>Reads the root row meeting the condition, and its joined rows.</summary>
        public virtual void Load(ContexteMetier ContexteMetier, ChampWhere Where)
        {
            if (_Racines[0].Read(ContexteMetier, Where))
                EvApresLoad?.Invoke(this, new ContexteMetierForLoadEventArgs(ContexteMetier));
        }

        public virtual void Sauvegarde(ContexteMetier ContexteMetier, bool Reload = false)
        {
            EvAvantSauvegarde?.Invoke(this, new ContexteMetierEventArgs(ContexteMetier));
            var cs = new ContexteDeSauvegarde();
            ContexteMetier.Transaction(true);
            try
            {
                EvAvantSauvegardeBlock?.Invoke(this, new ContexteMetierNoReturnsEnTransactionEventArgs(ContexteMetier, cs));
                foreach (var t in _Racines)
                    t.Sauvegarder(ContexteMetier);
                EvApresSauvegardeAvantCommit?.Invoke(this, new ContexteMetierNoReturnsEnTransactionEventArgs(ContexteMetier, cs));
                ContexteMetier.Commit();
            }
            catch
            {
                ContexteMetier.RollBack();
                throw;
            }
            EvApresSauvegarde?.Invoke(this, new ContexteMetierNoReturnsEventArgs(ContexteMetier));
        }

        /// <summary>Checks before a save; the codes returned are those described by DescriptionError.</summary>
        public virtual List<int> ListCheckData(ContexteMetier ContexteMetier) => new List<int>();

        /// <summary>Records the text of the error codes (taken from the ErreurAttribut of ListCheckData).</summary>
        protected void DescriptionError(int Premier)
        {
            if (_Erreurs.Count > 0) return;
            var m = GetType().GetMethod("ListCheckData");
            var a = m == null ? null : (RepGestionBase.RepParamString.ErreurAttributAttribute)Attribute.GetCustomAttribute(m, typeof(RepGestionBase.RepParamString.ErreurAttributAttribute));
            if (a == null) return;
            foreach (var l in a.Description.Split('\n'))
            {
                var p = l.Split(new[] { ':' }, 2);
                if (p.Length == 2 && int.TryParse(p[0].Trim(), out int n)) _Erreurs[n] = p[1].Trim();
            }
        }

        /// <summary>Runs the checks; true when none fails.</summary>
        public bool CheckData(ContexteMetier ContexteMetier, out List<int> Erreurs)
        {
            Erreurs = ListCheckData(ContexteMetier) ?? new List<int>();
            return Erreurs.Count == 0;
        }

        /// <summary>Runs the checks and hands each error code to Erreur; true when none fails.</summary>
        public bool CheckData(ContexteMetier ContexteMetier, EventHandler<ErreurEventArgs> Erreur)
        {
            var Erreurs = ListCheckData(ContexteMetier) ?? new List<int>();
            foreach (int e in Erreurs) Erreur?.Invoke(this, new ErreurEventArgs(e));
            return Erreurs.Count == 0;
        }

        /// <summary>The key of the record once saved (null when the object has none).</summary>
        public virtual object GetReference() => null;

        public string GetErreur(int Code) => _Erreurs.TryGetValue(Code, out var s) ? s : Code.ToString();

        /// <summary>Makes the object a new one: its rows lose their keys and will be inserted.</summary>
        public virtual void CloneNew()
        {
            foreach (var t in _Racines) Nouveau(t);
        }

        static void Nouveau(TClassTable t)
        {
            if (t is TClassTables l) { foreach (var r in l._Lignes) Nouveau(r); return; }
            if (t.Ref.TypeRW == RepCommon.TypeRW.Read) return;
            t._Lu = false;
            t[t.Ref.ClePrimaire] = null;
            foreach (var ls in t._Listes.Values) Nouveau(ls);
        }

        /// <summary>Key of the root row.</summary>
        public MagicField GetPrincipalMagicField(string Champ) => _Racines[0].GetMagicField(Champ);

        internal protected TClassTable Principal => _Racines[0];
    }

    /// <summary>Business view of one row.</summary>
    public abstract class MetierData
    {
        protected MetierData(TClassTable Table) { ParentClassTable = Table; }
        public TClassTable ParentClassTable { get; }
    }
}
