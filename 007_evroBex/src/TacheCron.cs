using RepCommon;
using System;
using RepGestionBase;
using ralrifen_Systeme.Utilitaire.CronTache;

namespace Ventes
{
    /// <summary>Arguments de la tâche Grand Total Période (aucun : la clôture signe toujours).</summary>
    public class ArgsGrandTotalPeriode
    {
    }

    /// <summary>Arguments de la correction automatique des ventes : la période à reprendre.</summary>
    public class ArgsMajVente
    {
        public DateTime? DateDebut;
        public DateTime? DateFin;
    }
}

namespace evroBex
{
    /// <summary>Clôtures NF525 (mensuelle et annuelle) et archives qui en découlent.</summary>
    public class TacheCronArgsGrandTotalPeriode : CronTache
    {
        public override void Run(ContexteReplicateur ContexteReplicateur, object Args, CronTacheRunOutArgs OutArgs)
        {
            MetierGrandTotalPeriode.ArchivageAuto(ContexteReplicateur, OutArgs);
        }
    }

    /// <summary>Contrôle des ventes : numérote les lignes de vente qui n'ont pas encore de clé.</summary>
    public class TacheCronControleVentes : CronTache
    {
        public override void Run(ContexteReplicateur ContexteReplicateur, object Args, CronTacheRunOutArgs OutArgs)
        {
            while (MetierDebit.CalculTLRKey(ContexteReplicateur) > 0) { }
        }
    }

    /// <summary>Correction automatique des ventes de la période : rejoue leurs contrôles et signale celles en erreur.</summary>
    public class TacheCronMajVentes : CronTache
    {
        public override void Run(ContexteReplicateur ContexteReplicateur, object Args, CronTacheRunOutArgs OutArgs)
        {
            var a = Args as Ventes.ArgsMajVente ?? new Ventes.ArgsMajVente();
            var debut = a.DateDebut ?? DateTime.Today.AddDays(-1);
            var fin = a.DateFin ?? DateTime.Today;
            foreach (long no in ContexteReplicateur.SqlQueryListInt64("SELECT l.no_ligvte FROM ligvte AS l JOIN entvte AS e USING(no_entvte) WHERE e.date_vte BETWEEN @debut AND @fin", new System.Collections.Generic.Dictionary<string, object> { { "debut", debut.Date }, { "fin", fin.Date } }))
            {
                var dv = MetierDebit.LoadLigVte(ContexteReplicateur, no);
                if (!dv.IsEquilibrer())
                {
                    OutArgs.IsError = true;
                    ContexteReplicateur.Logs.Warning("Erreur de débit déséquilibre : \n" + dv.InfoVente());
                }
            }
        }
    }
}
