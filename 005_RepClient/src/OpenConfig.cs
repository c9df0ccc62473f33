namespace RepClient
{
	/// <summary>Réglages d'ouverture d'une session sur le service de réplication (RepStream.Open / Connect).</summary>
	public class OpenConfig
	{
		/// <summary>Numéro de caisse à rattacher à ce poste (0 : aucun)</summary>
		public int no_caisse;
		/// <summary>Rattache la caisse même si elle l'est déjà à un autre poste</summary>
		public bool force_register;
		/// <summary>Connexion de maintenance : le mot de passe est envoyé tel quel</summary>
		public bool MaintenanceMode;
		/// <summary>Connexion en mode d'urgence, sans base de données</summary>
		public bool LogInEmergencyMode;
		/// <summary>Installation : un service non installé n'est pas une erreur</summary>
		public bool bInstallMode;
		/// <summary>Ne pas faire approuver le certificat du service</summary>
		public bool ignore_certificate;
		/// <summary>Rendus par un service non installé</summary>
		public string MagicNumber = "";
		public int KnownNUR;
	}
}
