using SYTANIACrypto;
using RepClient.Constantes;
using RepClient.RepMessaging;
using System;

namespace RepClient.RepMessaging
{
	/// <summary>
	/// Numeric status codes exchanged with the service: 1xx are acknowledgements, 2xx successes,
	/// 3xx and 4xx service states and refusals, 5xx errors, and 7xx replication errors.
	/// </summary>
	public enum RepProtocol : int
	{
		/// <summary>
		/// Retour : Commande reçue
		/// </summary>
		[System.ComponentModel.Description("Commande reçue !")]
		Ack = 100,

		/// <summary>
		/// Commande à annuler
		/// </summary>
		CancelString = 101,

		/// <summary>
		/// AnswerData
		/// </summary>
		AnswerData = 200,
		/// <summary>
		/// Réponse OUI (L'opération à réussie)
		/// </summary>
		[System.ComponentModel.Description("OK !")]
		OK = 250,
		/// <summary>
		/// Réponse OUI (mais l'enregistrement existe déjà)
		/// </summary>
		[System.ComponentModel.Description("Cet enregistrement existe déjà !")]
		AlreadyExists = 251,
		/// <summary>
		/// Réponse OUI (L'opération à réussie)
		/// mais l'opération secondaire demandée (update de base, sauvegarde) a échoué
		/// </summary>
		OkButOperationFailed = 252,

		/// <summary>
		/// No sql link
		/// </summary>
		[System.ComponentModel.Description("Serveur de bases de données indisponible. Rééssayez plus tard !")]
		NoSqlLink = 301,
		

		/// <summary>
		/// Commande annulée par l'utilisateur
		/// </summary>
		[System.ComponentModel.Description("L'opération a été annulée")]
		OperationCanceled = 302,

		/// <summary>
		/// Security Breach
		/// </summary>
		[System.ComponentModel.Description("Brèche de sécurité. Procéder à un nouvel échange de clé !")]
		SecurityBreach = 401,
		[System.ComponentModel.Description("Message trop grand, veuillez le segmenter !")]
		TooBigMessage = 402,
		[System.ComponentModel.Description("Sécurité non optimale, veuillez procéder à l'échange de clé de cryptage !")]
		SecurityNotOptimal = 403,
		[System.ComponentModel.Description("Commande inconnue !")]
		UnknowedCmd = 404,
		[System.ComponentModel.Description("Mauvais format d'appel de la commande. Consultez la documentation !")]
		BadParams = 405,
		[System.ComponentModel.Description("Paquet mal formaté !!")]
		BadFormat = 406,
		[System.ComponentModel.Description("Le service est en cours de maintenance, veuillez tenter de vous reconnecter un peu plus tard !")]
		ServiceUnderMaintenance = 407,
		/// <summary>
		/// These service states carry no Description attribute, so any display text has to come
		/// from elsewhere.
		/// </summary>
		ServiceUploadingBase = 408,
		ServiceDownloadingBase = 409,
		ServiceBaseMaintenance = 410,
		ServiceBaseUpdating = 411,
		/// <summary>
		/// Commande non concordante avec les tokens (achat pour ouvrir) ou conflit
		/// sur les tokens ouvrant exclusifs réservés
		/// </summary>
		[System.ComponentModel.Description("Erreur lors du chargement des jetons !")]
		ErrNoTokensLoad = 412,
		[System.ComponentModel.Description("La dernière mise à jour de votre base a posé des problèmes. L'accès à ce réplicateur est désactivé par mesure de précaution.")]
		ServiceBaseConversionError = 413,
		ServiceRestoringBase = 414,

		/// <summary>
		/// On refuse la connexion, le service est en train de sauvegarder sa base de donnée
		/// </summary>
		[System.ComponentModel.Description("Le service est en train de sauver sa base de données, votre connexion est refusée pour préserver des ressources !")]
		ServiceDumpingBase = 423,

		/// <summary>
		/// Its value lies between the 414 and 416 states even though it is declared after 423.
		/// </summary>
		ServiceUnpackBase = 415,

		/// <summary>
		/// Ce service fonctionne en mode isolé
		/// </summary>
		[System.ComponentModel.Description("Ce service fonctionne en mode isolé : aucun autre service ne peut s'y connecter pour le moment !")]
		ServiceIsolated = 416,

		[System.ComponentModel.Description("La base de données va être rapatriée du service de réplication supérieur. En attendant les connexions sont suspendues, merci de réessayer ultérieurement.")]
		ServiceBaseBadRestored = 417,

		[System.ComponentModel.Description("Opération refusée car toutes les ressources sont actuellement occupées. Réessayez dans quelques instants...")]
		ServiceDownloadFull = 418,

		[System.ComponentModel.Description("Le service est surchargé et n'a pas pu correctement traiter l'opération demandée. Réessayez dans quelques instants...")]
		ServiceOverloaded = 419,
		[System.ComponentModel.Description("L'archive de la base est actuellement en préparation et sera bientôt disponible ! Réessayez dans quelques instants...")]
		ServiceBasePrepareInProgress = 420,
		[System.ComponentModel.Description("Opération refusée, le proxy de téléchargement est actuellement injoignable ! Réessayez dans quelques instants...")]
		ServiceProxyNotAvailable = 421,
		DataSourceNotAvailable = 422,
		[System.ComponentModel.Description("Instabilité de la liaison réseau, le service a mis fin à la connexion !")]
		LinkInstabilityDetected = 450,

		/// <summary>
		/// RedirectConnect carries no Description attribute.
		/// </summary>
		RedirectConnect = 499,

		/// <summary>
		/// Retour : Erreurs
		/// </summary>
		[System.ComponentModel.Description("Erreur générique")]
		Failed = 500,
		/// <summary>
		/// Soit poli, dis moi Bonjour...
		/// </summary>
		[System.ComponentModel.Description("Soit poli, dis moi Bonjour !")]
		NeedHelloFirst = 501,
		/// <summary>
		/// Vous ne disposez pas des droits suffisants
		/// </summary>
		[System.ComponentModel.Description("Vous ne disposez pas des droits suffisants pour effectuer cette opération !")]
		NeedRights = 502,
		/// <summary>
		/// Il n'y a plus de token disponible (plus assez ?)
		/// </summary>
		[System.ComponentModel.Description("Plus de jetons concordant disponible !")]
		NoTokenFree = 503,
		/// <summary>
		/// Accès refusé...
		/// </summary>
		[System.ComponentModel.Description("Accès refusé !")]
		AccessDenied = 504,

		/// <summary>
		/// On est déjà enregistré...
		/// </summary>
		[System.ComponentModel.Description("Déjà enregistré, veuillez vous déconnectez d'abord !")]
		AlreadyLogued = 505,
		/// <summary>
		/// Service non installé
		/// </summary>
		[System.ComponentModel.Description("Service non installé")]
		NotInstalled = 506,
		/// <summary>
		/// Commande non supportée par cette version du service
		/// </summary>
		[System.ComponentModel.Description("Commande non supportée par cette version du service")]
		NotSupported = 507,

		/// <summary>
		/// On demande d'affecter à quelle caisse on est rattaché
		/// </summary>
		[System.ComponentModel.Description("Machine inconnue, veuillez l'enregistrer !")]
		BindCaisse = 508,

		/// <summary>
		/// CaisseAlreadyAffected has no summary; its Description is its only documentation.
		/// </summary>
		[System.ComponentModel.Description("Caisse déjà affectée à une autre machine !")]
		CaisseAlreadyAffected = 509,
		/// <summary>
		/// Fichier non trouvé
		/// </summary>
		[System.ComponentModel.Description("Fichier non trouvé")]
		FileNotFound = 510,
		/// <summary>
		/// Buffer trop grand pour le travail
		/// </summary>
		[System.ComponentModel.Description("Buffer de travail demandé trop important")]
		BufferTooBig = 511,

		/// <summary>
		/// The Description says the transmitted data did not match its MD5 check code.
		/// </summary>
		[System.ComponentModel.Description("Le code de contrôle MD5 ne correspond pas au données transmises, erreur durant la communication !")]
		IncorrectHash = 512,

		/// <summary>
		/// Service déjà en fonctionnement isolé
		/// </summary>
		[System.ComponentModel.Description("Ce service est déjà en fonctionnement isolé !")]
		ServiceAlreadyIsolated = 513,
		/// <summary>
		/// Service n'est pas en fonctionnement isolé
		/// </summary>
		[System.ComponentModel.Description("Ce service n'est pas en fonctionnement isolé !")]
		ServiceIsNonIsolated = 514,
		/// <summary>
		/// ServiceBaseFatalError has no summary; its Description gives the meaning.
		/// </summary>
		[System.ComponentModel.Description("La base de données présente des erreurs fatales. Restaurer une base valide pour pouvoir continuer.")]
		ServiceBaseFatalError = 515,

		/// <summary>
		/// Service déjà en fonctionnement mode école
		/// </summary>
		[System.ComponentModel.Description("Ce service est déjà en fonctionnement Mode école (caisse) !")]
		ServiceAlreadyModeEcole = 516,
		/// <summary>
		/// Service n'est pas en fonctionnement mode école
		/// </summary>
		[System.ComponentModel.Description("Ce service n'est pas en fonctionnement Mode école (caisse) !")]
		ServiceIsNonModeEcole = 518,

		/// <summary>
		/// Le service est fermé
		/// </summary>
		[System.ComponentModel.Description("Ce service est fermé !")]
		ServiceClosed = 517,

		// Erreurs de réplication
		[System.ComponentModel.Description("Erreur générique de réplication !")]
		RepSyncErrorGeneric = 700,
		/// <summary>
		/// Value 701 is not assigned here.
		/// </summary>
		[System.ComponentModel.Description("Erreur d'intégrité des données lors de la réplication !")]
		RepSyncIntegrity = 702,

		/// <summary>
		/// MaintenanceModeNotEnabled is the last code, and the only one defined in the 703 slot.
		/// </summary>
		[System.ComponentModel.Description("Cette opération n'est disponible qu'en mode maintenance !")]
		MaintenanceModeNotEnabled = 703

	}

	/// <summary>
	/// Attribute bits for a profile; the two values can be combined.
	/// </summary>
	[Flags]
	public enum RepProfilAttribute
	{
		LocalProfil = 1,
		IsAGroup = 2,
	}

}

namespace RepClient.Constantes
{
	/// <summary>
	/// Bit flags that combine, for example Connected | Authentificated | Securized = 14.
	/// </summary>
	[Flags]
	public enum RepLinkStatus : int
	{
		// Le link est déconnecté
		DisConnected = 0,
		// Le link est en train de changer (se connecter, se déconnecter)
		Changing = 1,
		// Le link est connecté
		Connected = 2,
		// Lne link est authentifié
		Authentificated = 4,
		// Le link est sécurisé
		Securized = 8,

		/// <summary>
		/// HazardousNetwork is an extra bit that can be added to any of the other states.
		/// </summary>
		HazardousNetwork = 16
	}
	/// <summary>
	/// Names the transition under way while the Changing bit is set.
	/// </summary>
	public enum RepLinkChange : int
	{
		None,
		Disconnecting,
		Connecting,
		Authentificating,
	}
	/// <summary>
	/// The connection steps, listed in the order they run.
	/// </summary>
	public enum RepConnectStep : int
	{
		Connexion,
		Verification,
		Authentification,
		Update,
		RetraitParams,
	}

	/// <summary>
	/// What to back up, as bits. The composites are unions, so Full = 63 covers every bit.
	/// </summary>
	[Flags]
	public enum SauvegardeConfig
	{
		SQL = 1,
		Archives = 2,
		Logs = 4,
		AuditNF525 = 8,
		Photos = 16,
		Attachments = 32,

		Base = SQL,
		/// <summary>
		/// Legal = 1 | 2 | 8 = 11.
		/// </summary>
		Legal = SQL | Archives | AuditNF525,
		Medias = Photos | Attachments,
		Full = SQL | Archives | Logs | Medias | AuditNF525
	}

	public enum RepBrokeReason
	{
		// Déconnexion propre
		[System.ComponentModel.Description("Déconnexion propre.")]
		NotBroken = 0,
		// Connexion perdu (état inconnu)
		[System.ComponentModel.Description("Vous avez été déconnecté du service suite à un problème ou une perturbation réseau.")]
		Unknown = 1,
		/// <summary>
		/// Disconnect shares its message with Unknown, so the two cannot be told apart by their
		/// text.
		/// </summary>
		[System.ComponentModel.Description("Vous avez été déconnecté du service suite à un problème ou une perturbation réseau.")]
		Disconnect = 2,
		// Disconnected ou idletime pour cause d'inactivité
		[System.ComponentModel.Description("Vous avez été deconnecté suite à une trop longue période d'inactivité !")]
		IdleTime = 3,
		// Timeout : la connexion ne répond plus
		[System.ComponentModel.Description("Le service de réplication ne répond plus depuis trop longtemps, la session a été réinitialisée.")]
		TimeOut = 4,
		// L'utilisateur a été forcé
		[System.ComponentModel.Description("Vous avez été déconnecté par un administrateur.")]
		KickByAdmin = 5,
		// Une connexion double a eu lieux (peer originel)
		[System.ComponentModel.Description("Un utilisateur s'est connecté avec ce compte depuis un autre point du réseau. La session actuelle a été fermée.")]
		ConnectedOtherWere = 6,
		/// <summary>
		/// The Kicked* reasons mean the session was closed by the service itself, not because of
		/// the network or the user.
		/// </summary>
		[System.ComponentModel.Description("Vous avez été déconnecté car votre service de réplication procède à une resynchronisation générale.")]
		KickedForResync = 7,
		[System.ComponentModel.Description("Vous avez été déconnecté car votre service de réplication procède à une mise à jour.")]
		KickedForUpdate = 8,
		[System.ComponentModel.Description("Vous avez été déconnecté car votre service de réplication est passé en mode isolation totale.")]
		KickedForIsolation = 9,
	}


}
