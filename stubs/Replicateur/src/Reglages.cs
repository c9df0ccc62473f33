using System.Collections.Generic;
using System.Xml.Serialization;
using TemplateObjet;

namespace Replicateur
{
	/// <summary>Un utilisateur du service : son mot de passe et ses droits (noms ou numéros de CSTRights, «*» pour tous).</summary>
	public class Utilisateur
	{
		[XmlAttribute] public string Nom = "";
		[XmlAttribute] public string MotDePasse = "";
		[XmlAttribute] public string Droits = "";
	}

	/// <summary>Un avis envoyé aux utilisateurs après leur connexion.</summary>
	public class Avis
	{
		[XmlAttribute] public string Tete = "";
		[XmlAttribute] public string Message = "";
	}

	/// <summary>Une tâche de module lancée au démarrage : son numéro dans la liste, l'utilisateur et ses arguments JSON.</summary>
	public class TacheAuDemarrage
	{
		[XmlAttribute] public int Numero;
		[XmlAttribute] public string Utilisateur = "";
		[XmlAttribute] public string Args = "";
	}

	/// <summary>Fichier de réglages du service (replicateur.xml).</summary>
	public class Reglages : SerializableXml<Reglages>
	{
		public string Adresse = "127.0.0.1";
		/// <summary>Port du protocole ; l'API HTTP écoute sur Port + 10</summary>
		public int Port = 3000;
		public string NomHote = "localhost";
		/// <summary>Magasin du service, remis aux clients (RepServerInfos.NoMagasin) : celui où ils travaillent</summary>
		public string NoMagasin = "1";
		/// <summary>Version annoncée du service ; vide : celle du programme</summary>
		public string Version = "";
		/// <summary>Licence remise aux clients (sans spécifique)</summary>
		public string Licence = "ID=DEMO-0001;Nom=Licence de démonstration;PosCount=1";
		/// <summary>Adresse PostgreSQL remise aux utilisateurs et où s'exécutent les travaux</summary>
		public string BaseParams = "pgsql://backoffice:backoffice@127.0.0.1:5432/backoffice";
		public bool ReseauSur;
		public int SeuilCompression = 2048;
		public string DossierFichiers = "fichiers";
		public bool Annonces = true;
		public string DiffusionIPv4 = "127.0.0.1";
		public string DiffusionIPv6 = "::1";
		public List<Utilisateur> Utilisateurs = new List<Utilisateur>();
		public List<Avis> AvisALaConnexion = new List<Avis>();
		/// <summary>Assemblages dont les modules (Plugin) sont chargés</summary>
		[XmlArrayItem("PlugIn")] public List<string> PlugIns = new List<string> { "Ventes" };
		/// <summary>Caisse, caissier, magasin et préfixe des ventes reçues par l'API web (/api/WebConnect/Vente)</summary>
		public RepGestionBase.Methodes.WebConnectConfig WebConnect = new RepGestionBase.Methodes.WebConnectConfig();
		/// <summary>Tâches lancées au démarrage du service</summary>
		public List<TacheAuDemarrage> Taches = new List<TacheAuDemarrage>();
	}
}
