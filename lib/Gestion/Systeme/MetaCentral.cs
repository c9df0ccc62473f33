using System;
using RepCommon;
using System.Collections.Generic;
using RepGestionBase;

namespace ralrifen_Systeme
{
    /// <summary>
    /// Échange de tickets avec le site central : une vente y porte un tag fait de la licence du
    /// site et de sa clé de ligne (keytlr), "licence-keytlr".
    /// </summary>
    public partial class MetaCentral
    {
        /// <summary>Comportement du site central envers les tickets qu'il reçoit.</summary>
        public class MetaComportement
        {
            public bool GestionClient;
            public string PrefixClient = "";
            public int? NoCaisse;
            public long? NoClassification;
            public List<long> Magasins = new List<long>();
        }

        /// <summary>État d'un échange : jusqu'où les ventes ont été envoyées.</summary>
        public class EtatServeur
        {
            public string TagVente;
            public string AppelLicenceID;
            public MetaComportement MetaComportement = new MetaComportement();
        }

        /// <summary>Licence du site (son numéro de réplicateur).</summary>
        public static string GetLicenceID(ContexteMetier ContexteMetier) => ContexteMetier.NUR.ToString();

        /// <summary>Dernière clé envoyée, tirée du tag d'état quand il est de cette licence.</summary>
        public static long GetKeytlr(string TagVente, string LicenceID)
        {
            if (string.IsNullOrEmpty(TagVente)) return 0;
            var p = TagVente.Split('-');
            return p.Length == 2 && p[0] == LicenceID && long.TryParse(p[1], out long k) ? k : 0;
        }

        public static string GetTagKeyTlr(long Keytlr, string LicenceID) => LicenceID + "-" + Keytlr;

        /// <summary>Une valeur (tag, code, type de règlement) est donnée quand elle n'est pas vide.</summary>
        public static bool TagExiste(string Tag) => !string.IsNullOrWhiteSpace(Tag);
    }
}

namespace ralrifen_Systeme.Utilitaire.CronTache
{
    /// <summary>Résultat d'une tâche planifiée.</summary>
    public class CronTacheRunOutArgs
    {
        public bool IsError;
        public string Message;
    }

    /// <summary>Tâche planifiée lancée par le service, avec ses arguments.</summary>
    public abstract class CronTache
    {
        public abstract void Run(ContexteReplicateur ContexteReplicateur, object Args, CronTacheRunOutArgs OutArgs);
    }
}

namespace PlugIns
{
    /// <summary>Module chargé par le service : son nom et ses entrées.</summary>
    public abstract class Plugin
    {
        protected abstract string GetName();
        protected abstract PluginEntry[] GetEntries();
        public string Name => GetName();
        public PluginEntry[] Entries => GetEntries();
    }

    public abstract class PluginEntry
    {
        protected PluginEntry(string Libelle, string Groupe, IOLicence.CSTRights[] Droits) { this.Libelle = Libelle; this.Groupe = Groupe; this.Droits = Droits; }
        public string Libelle { get; }
        public string Groupe { get; }
        public IOLicence.CSTRights[] Droits { get; }
    }

    /// <summary>Tâche planifiée d'un module : sa classe et le type de ses arguments ("" : aucun).</summary>
    public class PluginCronTache : PluginEntry
    {
        public PluginCronTache(string Libelle, Type Tache, string TypeArgs, string Groupe, IOLicence.CSTRights[] Droits) : base(Libelle, Groupe, Droits)
        {
            this.Tache = Tache;
            this.TypeArgs = TypeArgs;
        }
        public Type Tache { get; }
        public string TypeArgs { get; }
        /// <summary>Type des arguments, résolu depuis son nom ; null sans arguments.</summary>
        public Type GetTypeArgs() => string.IsNullOrEmpty(TypeArgs) ? null : Type.GetType(TypeArgs, true);
    }
}

namespace RepGestionBase.Methodes
{
    /// <summary>Réglages des ventes reçues du web : caisse, caissier, magasins, préfixe des références.</summary>
    public class WebConnectConfig
    {
        public string Prefix = "WEB";
        public int CodeCaisse;
        public int CodeCaissier;
        public long NoMagasin;
        public List<long> NoMagasins;
    }
}

namespace WebServiceCore.RestApi
{
    /// <summary>Documentation d'un type ou d'un champ de l'API REST.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RestApiDocAttribute : Attribute
    {
        public RestApiDocAttribute(string Description) { this.Description = Description; }
        public string Description { get; }
        public string Readme { get; set; }
    }
}

namespace RepGestionBase.RepParamString
{
    /// <summary>Description des codes d'erreur d'une méthode de contrôle ("n : texte" par ligne).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ErreurAttributAttribute : Attribute
    {
        public ErreurAttributAttribute(string Description) { this.Description = Description; }
        public string Description { get; }
    }
}

namespace RepGestionBase
{
    /// <summary>Utilisateur connecté.</summary>
    public static class Parametre
    {
        public class Utilisateur { public TemplateObjet.ParamsControl.IParamsValues Params; }
        public static Utilisateur CurrentUser { get; } = new Utilisateur();
    }
}
