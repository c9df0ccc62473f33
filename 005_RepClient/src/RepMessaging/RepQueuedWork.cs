using System.Collections.Generic;
using TemplateObjet;

namespace RepClient.RepMessaging
{
	/// <summary>Travail confié au service (ENQUEUE) : des requêtes SQL qu'il exécute dans l'ordre, en une transaction.</summary>
	public class RepQueuedWork : SerializableXml<RepQueuedWork>
	{
		public string Libelle = "";
		public List<string> Requetes = new List<string>();
	}
}
