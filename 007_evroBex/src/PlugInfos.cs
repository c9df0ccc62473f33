/*
 * Declares the plugin to its host: GetName supplies the plugin's name, and GetEntries lists three
 * scheduled tasks, each with a translated label, the task type, the type name of its argument
 * class, a translated category and the rights needed to run it.
 */
using PlugIns;
using IOLicence;
using LoadResources;
using TemplateObjet.ParamsControl;

namespace evroBex
{
    public class PlugInfos : Plugin
    {
        protected override string GetName()
        {
            return "evroBex";
        }

        protected override PluginEntry[] GetEntries()
        {
            // All three entries use the same translated category, and each task needs one right of
            // its own.
            return new PluginEntry[] {
                new PluginCronTache(LoadResources.LoadPack.Translate("Grand Total Période"), typeof(TacheCronArgsGrandTotalPeriode), "Ventes.ArgsGrandTotalPeriode, Ventes", LoadResources.LoadPack.Translate("Système"),
                           new CSTRights[] { CSTRights.TaskGrandTotalPeriode, }),
                new PluginCronTache(LoadResources.LoadPack.Translate("Contrôle des ventes"), typeof(TacheCronControleVentes), "", LoadResources.LoadPack.Translate("Système"),
                           new CSTRights[] { CSTRights.TaskControleVentes, }),
                new PluginCronTache(LoadResources.LoadPack.Translate("Correction automatique des ventes"), typeof(TacheCronMajVentes), "Ventes.ArgsMajVente, Ventes", LoadResources.LoadPack.Translate("Système"),
                           new CSTRights[] { CSTRights.TaskMajVentes, })
                };
        }
    }
}
