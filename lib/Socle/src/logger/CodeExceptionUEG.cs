/*
 * Error codes for UEG_Exception. Its FormatMessage looks up the integer code here and, when it is
 * defined, passes the member's Description to string.Format with the exception's arguments. Codes
 * not defined here give "Erreur 0x" followed by the code in hexadecimal. When the arguments do not
 * fill the placeholders, string.Format fails and the unformatted Description becomes the message.
 */
using System.ComponentModel;

namespace logger
{
	/// <summary>
	/// Codes des erreurs applicatives ; la description est le message (format string.Format) de l'erreur.
	/// </summary>
	public enum CodeExceptionUEG : int
	{
		/// <summary>
		/// Libre passes its message through: the first argument is the whole text, so new
		/// UEG_Exception(CodeExceptionUEG.Libre, "Stock vide") gives "Stock vide".
		/// </summary>
		[Description("{0}")]
		Libre = 0,

		[Description("Ce ticket est déjà annulé")]
		EG_5083_annulation = 5083,

		[Description("Le service de réplication n'est pas installé !")]
		ServiceNonInstalle = 0x200003B,
		[Description("Le service de réplication a répondu {0} : {1}")]
		ReponseServiceInattendue = 0x200003E,
		/// <summary>
		/// This and the other state codes with "{0}%" take the progress percentage as their only
		/// argument, so 42 gives "(42%)". Without an argument, the message keeps "{0}" as written.
		/// </summary>
		[Description("Le service de réplication envoie sa base de données au service supérieur ({0}%), réessayez plus tard !")]
		ServiceEnvoiBase = 0x200009E,
		[Description("Le service de réplication restaure sa base de données ({0}%), réessayez plus tard !")]
		ServiceRestaurationBase = 0x200009F,
		[Description("La base de données du service de réplication est en maintenance ({0}%), réessayez plus tard !")]
		ServiceMaintenanceBase = 0x20000A0,
		[Description("La base de données du service de réplication est en cours de mise à jour ({0}%), réessayez plus tard !")]
		ServiceMiseAJourBase = 0x20000A4,
		[Description("La dernière mise à jour de la base du service a échoué, l'accès est désactivé par précaution.")]
		ServiceErreurConversionBase = 0x20000AF,
		[Description("Le service de réplication télécharge sa base de données ({0}%), réessayez plus tard !")]
		ServiceTelechargementBase = 0x20000B0,
		[Description("Le service de réplication décompresse sa base de données ({0}%), réessayez plus tard !")]
		ServiceDecompressionBase = 0x20000B1,
		[Description("La base de données du service présente des erreurs fatales !")]
		ServiceErreurFataleBase = 0x20000B6,

		/// <summary>
		/// The members after this one have no explicit value and take the next integers: 0x2000101
		/// for CantParseSGBDUrl up to 0x2000111 for LicenceNonInstallee. Inserting or reordering
		/// members here changes the codes of all those below.
		/// </summary>
		[Description("Impossible d'obtenir du service de réplication les informations de l'utilisateur connecté !")]
		CantGetLocalUserServiceInfos = 0x2000100,
		[Description("L'adresse du serveur de bases de données transmise par le service est illisible !")]
		CantParseSGBDUrl,
		[Description("Le calcul de la réponse au défi d'authentification a échoué !")]
		ChallengeRespFailed,
		[Description("Le service de réplication n'a plus de jeton disponible pour vous authentifier !")]
		UnableToAuthentificateService,
		[Description("Utilisateur ou mot de passe incorrect !")]
		BadServicePassword,
		/// <summary>
		/// {1} comes before {0}: the first argument is this program's version and the second is the
		/// service's.
		/// </summary>
		[Description("Le service de réplication ({1}) est plus ancien que ce programme ({0}) : mettez le service à jour !")]
		ServiceMajorVer,
		[Description("Le service de réplication n'arrive pas à joindre son serveur de bases de données !")]
		UnableContactSGBDReplicateurService,
		[Description("La clé publique du service de réplication est invalide !")]
		InvalidReplicateurPublicKey,
		[Description("Le certificat du service ne correspond pas à l'hôte : «{0}» contre «{1}» !")]
		CantPairCertificateAndHost,
		[Description("Le certificat du service de réplication est invalide !")]
		InvalidReplicateurCertificate,
		[Description("Le certificat du service de réplication a été refusé !")]
		InvalidReplicateurCertificateByUser,
		[Description("Le service de réplication n'a pas prouvé qu'il détient la clé privée de son certificat !")]
		ServicePublicKeyChallengeResponseFail,
		[Description("Le service de réplication a mal répondu au défi sur sa clé privée !")]
		ServicePublicKeyChallengeResponseFail_FalseReplicateurResponse,
		[Description("Un envoi au service ne peut être fait depuis le fil de réception du lien !")]
		ErrSendCalledFromSocketThread,
		[Description("Serveur de bases de données indisponible. Réessayez plus tard !")]
		CSTRepClientSendExceptionNoSQLLinK,
		/// <summary>
		/// Expects the present and the required amounts in megabytes, in that order.
		/// </summary>
		[Description("Mémoire insuffisante : {0} Mo présents, {1} Mo requis !")]
		TPUnEnoughMemoryCpuError,
		[Description("Cette version du système d'exploitation n'est pas supportée !")]
		RequerimentWindowsVersionError,
		[Description("Licence non installée !")]
		LicenceNonInstallee,
	}
}
