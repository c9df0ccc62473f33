// Stand-in for the replication service (the separate host program that RepStream talks to, not in the
// checkout). It speaks RepStream's protocol over NetworkLayer, runs the SQL work it is sent on PostgreSQL,
// serves the HTTP API the client calls and answers UDP discovery. It holds no licence key: the licence it
// hands out holds no specific.
using System;
using System.IO;
using System.Threading;
using logger;

namespace Replicateur
{
	public static class Program
	{
		/// <summary>
		/// Replicateur.exe [réglages.xml] : démarre le service. Sur la console : «avis TETE message» envoie un avis
		/// aux connectés (TBL_CHANGED, RIGHTS_CHANGED, MSG, FREEMSG, REPSTAT...), «expulse RAISON» les déconnecte,
		/// «taches» liste les tâches des modules, «tache UTILISATEUR N [arguments JSON]» lance la tâche n° N, «quitte» arrête.
		/// </summary>
		public static int Main(string[] args)
		{
			string fichier = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "replicateur.xml"));
			var reglages = Reglages.LoadFromXmlFile(fichier);
			if (reglages == null) { Console.Error.WriteLine("Réglages illisibles : " + fichier); return 1; }
			// XmlSerializer fait une liste vide d'un <NoMagasins> absent : absent, la vente web admet tout magasin (null)
			if (System.Xml.Linq.XDocument.Load(fichier).Root.Element("WebConnect")?.Element("NoMagasins") == null) reglages.WebConnect.NoMagasins = null;
			string dossier = Path.GetDirectoryName(fichier);
			ULog.AppLog = new ULog(new ULogSystem(Path.Combine(dossier, "journaux")), 0, "app");
			using (var service = new Service(reglages, dossier))
			{
				service.Demarrer();
				Console.WriteLine("Service de réplication (remplaçant) sur {0}:{1} ; journaux dans {2}", reglages.Adresse, reglages.Port, Path.Combine(dossier, "journaux"));
				string ligne;
				while ((ligne = Console.ReadLine()) != null)
				{
					string[] mots = ligne.Trim().Split(new[] { ' ' }, 3);
					switch (mots[0])
					{
						case "avis":
							if (mots.Length > 1) service.Avis(mots[1], mots.Length > 2 ? mots[2] : "");
							break;
						case "expulse":
							service.Expulser(mots.Length > 1 ? mots[1] : "KickByAdmin");
							break;
						case "taches":
							foreach (string l in service.Taches.Lignes()) Console.WriteLine(l);
							break;
						case "tache":
							// «tache UTILISATEUR N [arguments JSON]»
							try
							{
								string[] a = mots.Length > 2 ? mots[2].Split(new[] { ' ' }, 2) : new[] { "0" };
								var r = service.Taches.Lancer(mots[1], int.Parse(a[0]), a.Length > 1 ? a[1] : "");
								Console.WriteLine(r.IsError ? "Terminée en erreur (voir les journaux) " + r.Message : "Terminée");
							}
							catch (Exception e) { Console.WriteLine("Refusée : " + e.Message); }
							break;
						case "quitte":
							return 0;
					}
				}
				Thread.Sleep(Timeout.Infinite); // sans console (lancé en arrière-plan) : tourne jusqu'à être arrêté
			}
			return 0;
		}
	}
}
