using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IOLicence;
using Newtonsoft.Json;
using PlugIns;
using ralrifen_Systeme.Utilitaire.CronTache;
using RepGestionBase;
using RepGestionBase.Replication;

namespace Replicateur
{
	/// <summary>
	/// Part hôte des modules (plug-ins) : charge les Plugin des assemblages nommés dans les réglages, liste leurs
	/// entrées et lance une tâche planifiée pour un utilisateur qui en a les droits, sur un ContexteReplicateur
	/// dont les instructions (signature, archive...) s'exécutent ici. Les archives vont dans le dossier du service.
	/// </summary>
	public class Taches
	{
		private readonly Service _Service;
		public readonly List<Plugin> Modules = new List<Plugin>();

		public Taches(Service Service)
		{
			_Service = Service;
			InsArchive.Dossier = Path.Combine(Service.DossierFichiers, "archives");
			foreach (string nom in Service.Reglages.PlugIns)
				try
				{
					foreach (var t in Assembly.Load(nom).GetTypes().Where(x => typeof(Plugin).IsAssignableFrom(x) && !x.IsAbstract))
						Modules.Add((Plugin)Activator.CreateInstance(t));
				}
				catch (Exception e) { Service.Logs.Warning(e, "Module {0} non chargé", nom); }
		}

		/// <summary>Tâches des modules, numérotées à partir de 1 dans l'ordre de la liste.</summary>
		public List<PluginCronTache> Liste
		{
			get { return Modules.SelectMany(m => m.Entries).OfType<PluginCronTache>().ToList(); }
		}

		/// <summary>Une ligne par tâche : «n. [groupe] libellé (droits)».</summary>
		public IEnumerable<string> Lignes()
		{
			return Liste.Select((t, i) => string.Format("{0}. [{1}] {2} ({3})", i + 1, t.Groupe, t.Libelle, string.Join(", ", t.Droits)));
		}

		public static bool ADroit(Utilisateur Utilisateur, CSTRights Droit)
		{
			return Utilisateur.Droits.Split(',', ' ', ';').Select(d => d.Trim()).Any(d => d == "*" || d == Droit.ToString() || d == ((int)Droit).ToString());
		}

		/// <summary>Lance la tâche n° Numero (1..) avec ses arguments JSON ; refusée sans tous ses droits.</summary>
		public CronTacheRunOutArgs Lancer(string NomUtilisateur, int Numero, string ArgsJson)
		{
			var u = _Service.Reglages.Utilisateurs.FirstOrDefault(x => x.Nom == NomUtilisateur);
			var liste = Liste;
			if (Numero < 1 || Numero > liste.Count) throw new ArgumentException("Tâche inconnue : " + Numero);
			var tache = liste[Numero - 1];
			var manque = tache.Droits.Where(d => u == null || !ADroit(u, d)).ToList();
			if (manque.Count > 0)
			{
				_Service.Logs.Warning("Tâche «{0}» refusée à «{1}» : droit {2} manquant", tache.Libelle, NomUtilisateur, string.Join(", ", manque));
				throw new UnauthorizedAccessException("Droit manquant : " + string.Join(", ", manque));
			}
			var type = tache.GetTypeArgs();
			object args = type == null ? null : string.IsNullOrWhiteSpace(ArgsJson) ? Activator.CreateInstance(type) : JsonConvert.DeserializeObject(ArgsJson, type);
			var sortie = new CronTacheRunOutArgs();
			_Service.Logs.Info("Tâche «{0}» lancée par «{1}»", tache.Libelle, NomUtilisateur);
			using (var ctx = new ContexteReplicateur(_Service.ChaineConnexion()) { Logs = _Service.Logs })
				((CronTache)Activator.CreateInstance(tache.Tache)).Run(ctx, args, sortie);
			_Service.Logs.Info("Tâche «{0}» terminée{1}", tache.Libelle, sortie.IsError ? " en erreur" : "");
			return sortie;
		}
	}
}
