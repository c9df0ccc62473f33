/*
 * Keeps one client session with a replication service over a VNWClient link. Open connects and
 * runs a handshake: hello, service info, certificate approval and a key-ownership challenge. It
 * can then call Connect, which exchanges a DES session key and logs a user in through a challenge
 * response. Every request goes through Send, which holds _LinkAccessSyncObj while it sends a
 * packet and WaitMessage collects the answer, so only one request/answer exchange runs at a time.
 * Server notices hooked in the constructor update link status, rights and service state and raise
 * events outside any request. Static helpers keep a file of accepted certificates for HTTPS
 * validation and check platform prerequisites, and file transfers use the WebAPI HTTP client built
 * at the end of Open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Data;
using TemplateObjet;
using RepClient.RepMessaging;
using System.Globalization;
using LoadResources;
using RepClient.Constantes;
using IOLicence;
using logger;
using System.IO;
using System.Data.Common;
using RepCommon;
using System.Collections.Concurrent;
using System.Xml.Linq;
using RepClient.Api;
using RepClient.Exceptions;
using Newtonsoft.Json.Linq;
using NetworkLayer.Comm;
using NetworkLayer.Utilitaires;

namespace RepClient
{
	/// <summary>
	/// Session state lives in private fields such as _linkStatus, _CurrentUser, _CurrentService,
	/// the rights and the token. Open and Connect fill these fields, Disconnect resets them, and
	/// callers read them through properties.
	/// </summary>
	public sealed class RepStream
	{
		public delegate void MessageNotificationEventHandler(RepStream Source, MessageNotificationEventArgs Args);

		/// <summary>
		/// Built by OnMessageNotification from a server notice. TypeMessage decides whether Message
		/// returns FreeMessage or the Description text of the enum member.
		/// </summary>
		public class MessageNotificationEventArgs : EventArgs
		{
			/// <summary>
			/// Every member except FreeMsg carries its user-facing text in a Description attribute,
			/// read through EnumDescription.ReturnDescription. The Resync and PlanifedClose texts
			/// hold a {0} placeholder that receives the scheduled date.
			/// </summary>
			public enum TypedMessages
			{
				FreeMsg,
				[Description("Le service de réplication auquel vous êtes connecté va s'éteindre d'ici quelques secondes. Vous serez déconnecté!")]
				Close,
				[Description("Votre service de réplication va installer une mise à jour. Vous allez être déconnecté !")]
				UpdateFound,
				[Description("Sauvegarde de la base de données en cours : de légères perturbations peuvent apparaître !")]
				BuildSave,
				[Description("Sauvegarde de la base de données terminée : le service est de nouveau pleinement opérationnel !")]
				SaveBuilt,
				[Description("Attention ! Restauration de la base de données imminente !")]
				BddGrab,
				[Description("Attention ! La restauration de la base de données s'est mal terminée, risque d'erreur fatale !")]
				BddRestoreError,
				[Description("La base de données est prête à être restaurée, vous allez être déconnecté !")]
				BddUnpack,
				[Description("Une resynchronisation générale a planifiée pour le {0}, vous allez être déconnecté !")]
				Resync,
				[Description("L'arrêt du service a été planifié pour le {0}, vous serez déconnecté à cette date.")]
				PlanifedClose
			}

			/// <summary>
			/// Delay announced by a PLANIFIED_CLOSE or PLANIFIED_RESYNC notice; it stays zero for
			/// the other message kinds.
			/// </summary>
			public int Seconds;
			public TypedMessages TypeMessage;

			/// <summary>
			/// Example: a PLANIFIED_CLOSE notice carrying 600 builds args whose _ScheduledDate lies
			/// ten minutes after construction, and Message formats that date into the {0} of the
			/// PlanifedClose description.
			/// </summary>
			public string Message
			{
				get
				{
					switch (TypeMessage)
					{
						case TypedMessages.FreeMsg:
							return FreeMessage;
						case TypedMessages.PlanifedClose:
						case TypedMessages.Resync:
							return string.Format(EnumDescription.ReturnDescription(TypeMessage), _ScheduledDate);
						default:
							return EnumDescription.ReturnDescription(TypeMessage);
					}
				}
			}

			public string FreeMessage = "";
			/// <summary>
			/// Defaults to the construction time; only the constructor taking Seconds moves it
			/// forward.
			/// </summary>
			private DateTime _ScheduledDate = DateTime.Now;

			internal MessageNotificationEventArgs(String FreeMsg)
			{
				FreeMessage = FreeMsg;
				TypeMessage = TypedMessages.FreeMsg;
			}
			internal MessageNotificationEventArgs(TypedMessages TypeMessage)
			{
				this.TypeMessage = TypeMessage;
			}
			internal MessageNotificationEventArgs(TypedMessages TypeMessage, int Seconds)
			{
				this.TypeMessage = TypeMessage;
				this.Seconds = Seconds;
				_ScheduledDate = DateTime.Now.AddSeconds(Seconds);
			}
		}

		public delegate void ProgressMessageNotificationEventHandler(RepStream Source, ProgressMessageNotificationEventArgs Args);

		/// <summary>
		/// Filled by OnProgressMessageNotification from an IN_PROGRESS notice.
		/// </summary>
		public class ProgressMessageNotificationEventArgs : EventArgs
		{
			public int Progression;
			public string Message = "";
		}
		/// <summary>
		/// In this class Connect only raises ReplicateurGenerationPlusRecente, when the service
		/// reports a newer product version than the client.
		/// </summary>
		public enum UpdateReason: Int32
		{
			ReplicateurPatchPlusRecent,
			ReplicateurGenerationPlusRecente
		}
		public delegate void UpdateNeededEventHandler(RepStream Replicateur, UpdateNeededEventArgs Args);

		/// <summary>
		/// Carries the Traitment, user name and clear password that Connect received, so a handler
		/// can run an update with the same progress object and credentials.
		/// </summary>
		public class UpdateNeededEventArgs
		{
			public TemplateObjet.ProgressTraitment Traitment;
			public UpdateReason Reason;
			public String User = "";
			public String Password = "";
			
			internal UpdateNeededEventArgs(TemplateObjet.ProgressTraitment Traitment, UpdateReason Reason,String User,String Password)
			{
				this.Traitment = Traitment;
				this.Reason = Reason;
				this.User = User;
				this.Password = Password;
			}
		}

		public delegate void ReplicateurStatusInfoChangeEventHandler(RepStream Source, RepState NewInformationPacket);

		/// <summary>
		/// When a handler is attached, Open relies only on the Approved flag the handler sets, and
		/// skips its default Verify and host-name match.
		/// </summary>
		public delegate void CertificateApproveEventHandler(RepStream Source, X509Certificate2 Certificate, OpenConfig Config, ref bool Approved);
		public event CertificateApproveEventHandler CertificateApprove = null;
		public event RepClientEventHandler LinkStatusChange = null;
		public event RepClientEventHandler ServiceStateChange = null;
		public event RepClientLoginEventHandler AfterLogin = null;
		public event RepClientConnectEventHandler AfterConnect = null;
		public event RepClientEventHandler BeforeDisconnect = null;
		public event RepClientEventHandler RightsChanged = null;
		public event RepClientEventHandler IsolationModeChanged = null;
		public event RepClientEventHandler ModeEcoleCaisseChanged = null;
		/// <summary>
		/// Version sent in hello. Open lowers the link's protocol version when the service's
		/// "allowed protocol" is smaller, and never raises it above this value.
		/// </summary>
		public const Int32 ClientSupportedProtocolVersion = 3;
		/// <summary>
		/// Poll interval in milliseconds for WaitMessage: each wait for a packet times out after
		/// this long, so cancellation, the stall limit and the response timeout are checked between
		/// waits.
		/// </summary>
		private const int _CancelCheckThreesold = 3000;
		public const string BackupExtention = ".polaris.sav";
		public const string URL_SERVICE_SERVER = "service.example";
		public const string URL_FILE_SERVER = "files.example";
		public const string URL_RELEASES = "http://files.example/releases.php";
		public const string URL_RELEASES_DDOWNLOAD = "http://files.example/download.php";
		public const string URL_NEXT_RELEASES = "https://files.example/next.php";
		public const string URL_CHECK_RELEASES = "https://files.example/check.php";
		public const string URL_SGBDM = "http://files.example/sgbdm.php";
		public const string URL_LICENCE_VALIDATION = "https://service.example/licence-validation/";
		public const string URL_CHANGELOG = "https://service.example/licence-validation/changelog.php";
		/// <summary>
		/// Subscriptions attach straight to the link's own event, so handlers receive the VNWClient
		/// as source and not this RepStream.
		/// </summary>
		public event NetworkLayer.Comm.NetworkNoticeHandler BroadCastNoticeReceived
		{
			add { if (_RepLink!=null) _RepLink.BroadCastNoticeReceived += value; }
			remove { if (_RepLink != null) _RepLink.BroadCastNoticeReceived -= value; }
		}
		public event UpdateNeededEventHandler UpdateNeeded = null;
		public event ProgressMessageNotificationEventHandler ProgressMessageNotification = null;
		/// <summary>
		/// Parses an IN_PROGRESS notice of the form "text,percent" by splitting at the last comma,
		/// so the text itself may contain commas: "copy a,b,40" gives Message "copy a,b" and
		/// Progression 40. A notice without a comma is dropped, and a non-numeric percent makes
		/// Convert.ToInt32 throw.
		/// </summary>
		private bool OnProgressMessageNotification(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			if (ProgressMessageNotification != null)
			{
				ProgressMessageNotificationEventArgs Args = new ProgressMessageNotificationEventArgs();
				int i = NoticeMsg.LastIndexOf(',');
				if (i < 0) return false;
				Args.Message = NoticeMsg.Substring(0, i);
				i++;
				Args.Progression = Convert.ToInt32(NoticeMsg.Substring(i, NoticeMsg.Length - i));
				if (ProgressMessageNotification != null) ProgressMessageNotification(this, Args);
			}
			return false;
		}
		public event MessageNotificationEventHandler MessageNotification = null;
        public delegate void TableChangedEventHandler(RepStream src, IEnumerable<string> tables);
        public event TableChangedEventHandler TableChanged = null;

        /// <summary>
        /// Shared handler for several notice heads. The head is upper-cased, so matching ignores
        /// case, and MessageNotification is raised only for the heads that build Args. TBL_CHANGED
        /// raises its own events and leaves Args null.
        /// </summary>
        private bool OnMessageNotification(NetworkLayer.Comm.VNWClient Source, String NoticeHead, string NoticeMsg)
		{
			RepStream.MessageNotificationEventArgs Args = null;
			switch (NoticeHead.ToUpper())
			{
                case "TBL_CHANGED":
                    // The payload is a comma list of table names, and the names are compared
                    // case-sensitively. Example: "pays,stock" raises BaseChanged because of
                    // "pays", skips DefinitionsChanged and UserParamsChanged, and then passes both
                    // names to TableChanged.
                    HashSet<String> tables = new HashSet<string>(NoticeMsg.Split(','));
                    if (BaseChanged != null)
                    {
                        if (tables.Contains("magasin") || tables.Contains("pays") || tables.Contains("monnaie") || tables.Contains("societe"))
                            BaseChanged(this, EventArgs.Empty);
                    }
                    if (DefinitionsChanged != null && tables.Contains("definitions"))
                        DefinitionsChanged.Invoke(this, EventArgs.Empty);

                    if (UserParamsChanged != null && (tables.Contains("params_base") || tables.Contains("params_magasin") || tables.Contains("params_profil") || tables.Contains("params_magasin_profil")))
                        UserParamsChanged.Invoke(this, EventArgs.Empty);

                    if (TableChanged != null)
                        TableChanged.Invoke(this, tables);
                    break;
                case "FREEMSG":
					Args = new MessageNotificationEventArgs(NoticeMsg);
					break;
				case "MSG":
					// An unrecognised MSG payload leaves Args null, so no event is raised for it.
					switch (NoticeMsg.ToUpper())
					{
						case "CLOSE":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.Close);
							break;
						case "UPDATEFOUND":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.UpdateFound);
							break;
						case "BUILDSAVE":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.BuildSave);
							break;
						case "SAVEBUILT":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.SaveBuilt);
							break;
						case "BDDGRAB":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.BddGrab);
							break;
						case "BDDRESTORE_ERROR":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.BddRestoreError);
							break;
						case "BDDUNPACK":
							Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.BddUnpack);
							break;
					}
					break;
				case "MSGCRON":
					Args = new MessageNotificationEventArgs(LoadPack.StringFormat("La tâche «{0}» vient de démarrer sur le service !", NoticeMsg));
					break;
				case "MSGCRONEND":
					Args = new MessageNotificationEventArgs(LoadPack.StringFormat("La tâche «{0}» vient de se terminer sur le service !", NoticeMsg));
					break;
				case "PLANIFIED_CLOSE":
					// The payload is a delay in seconds. The constructor turns it into a scheduled
					// date relative to now, and a non-numeric payload makes Convert.ToInt32 throw.
					Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.PlanifedClose, Convert.ToInt32(NoticeMsg));
					break;
				case "PLANIFIED_RESYNC":
					Args = new MessageNotificationEventArgs(MessageNotificationEventArgs.TypedMessages.Resync, Convert.ToInt32(NoticeMsg));
					break;
			}
			if (MessageNotification != null && Args != null) MessageNotification(this,Args);
			return false;
		}

        public event EventHandler UserParamsChanged;
        public event EventHandler BaseChanged;
        public event EventHandler DefinitionsChanged;

		/// <summary>
		/// Bit flags. Open sets Changing and then Connected, Connect adds Authentificated,
		/// SECURE_MODE notices toggle Securized, and Disconnect or a closed link set the value back
		/// to DisConnected.
		/// </summary>
		private RepClient.Constantes.RepLinkStatus _linkStatus;
		public RepClient.Constantes.RepLinkStatus LinkState
		{
			get { return _linkStatus; }
		}

		private RepClient.Constantes.RepLinkChange _linkChanges;
		public RepClient.Constantes.RepLinkChange LinkChanges
		{
			get { return _linkChanges; }
		}

		/// <summary>
		/// Set to NotBroken when Open or Connect starts, to Disconnect after a successful login, to
		/// the caller's reason by Close(Reason), and to the server's reason by a KICKED notice.
		/// WaitMessage reads it to choose the wording of its error.
		/// </summary>
		private RepClient.Constantes.RepBrokeReason _BrokeReason;
		public string Host
		{
			get { return _rep_host; }
		}
		public int Port
		{
			get { return _rep_port; }
		}

		/// <summary>
		/// True for any reason other than NotBroken, including the Disconnect value that Connect
		/// stores after a successful login.
		/// </summary>
		public bool IsLinkHaveBeenBroken
		{
			get
			{
				if (RepClient.Constantes.RepBrokeReason.NotBroken == _BrokeReason) return false;
				else return true;
			}
		}

		public RepClient.Constantes.RepBrokeReason BrokeReason
		{
			get { return _BrokeReason; }
		}


		/// <summary>
		/// Read by Connect at the end of a login: when set, the password is kept DES-encrypted in
		/// _Password and can be read back through LastPassword.
		/// </summary>
		private bool _StorePassword;

		public Boolean StorePassword
		{
			get { return _StorePassword; }
			set { _StorePassword = value; }
		}

		/// <summary>
		/// Read by Open, which then adds zipping="disable" to the hello arguments; changing it
		/// later has no effect on a link that is already open.
		/// </summary>
		private bool _DisableZipping = false;

		public Boolean DisableZipping
		{
			get { return _DisableZipping; }
			set { _DisableZipping = value; }
		}

		public NetworkLayer.Stats.VNWLinkDuplexStats StatsCollector
		{
			get { return _RepLink.Stats; }
			set { _RepLink.Stats = value; }
		}

		public NetworkLayer.Comm.VNWCapabilities ServerCaps
		{
			get { return _RepLink.EndPointCaps; }
		}

		private static byte[] PasswordKey = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
		private static byte[] PasswordIV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
		private byte[] _Password;
		/// <summary>
		/// Returns an empty string when no password was stored; otherwise it decrypts the bytes
		/// Connect saved, using the same static key and IV.
		/// </summary>
		public string LastPassword
		{
			get
			{
				if (_Password == null) return "";
				else return VNWCryptoService.DESDecryptToString(RepStream.PasswordKey, RepStream.PasswordIV, _Password);
			}
		}

        public RepConnectedUser LastAuthentificatedUser
        {
            get { return _LastAuthentificatedUser; }
        }

		private RSACryptoServiceProvider _serverKeyCache;
		public RSACryptoServiceProvider ServicePublicKey
		{
			get
			{
				// The RSA key is extracted once and cached, and Open clears the cache whenever it
				// loads a new certificate. The "as" cast yields null when the certificate's key is
				// not an RSACryptoServiceProvider.
				if (_serverKeyCache == null && _ServiceCertificate != null) _serverKeyCache = _ServiceCertificate.PublicKey.Key as RSACryptoServiceProvider;
				return _serverKeyCache;
			}
		}

		private X509Certificate2 _ServiceCertificate;
		public X509Certificate2 ServiceCertificate
		{
			get { return _ServiceCertificate; }
		}

		/// <summary>
		/// Uses the service alias when one is set. Otherwise it joins the host name reported by the
		/// service with the port this client connected to, giving "H:3000" for example. It is empty
		/// when no service info is loaded.
		/// </summary>
		public string ServiceName
		{
			get
			{
				if (CurrentService != null)
				{
					if (CurrentService.AliasName != "") return CurrentService.AliasName;
					else return CurrentService.HostName + ":" + Port.ToString();
				}
				else return "";
			}
		}

		private RepState.IDReplicateur _id_Replicateur;

		public RepState.IDReplicateur ReplicateurID
		{
			get
			{
				return _id_Replicateur;
			}
		}

		/// <summary>
		/// Milliseconds WaitMessage allows for an answer. Any value of zero or less is stored as
		/// -1, which WaitMessage treats as no limit.
		/// </summary>
		public int WaitResponseTimeOut
		{
			get { return _DefaultWaitResponseTimeOut; }
			set
			{
				if (value > 0) _DefaultWaitResponseTimeOut = value;
				else _DefaultWaitResponseTimeOut = -1;
			}
		}

		/// <summary>
		/// WaitMessage aborts once this exceeds five minutes, whatever the response timeout.
		/// </summary>
		public TimeSpan StalledTime
		{
			get
			{
				if (_RepLink != null) return _RepLink.StalledTime;
				else return new TimeSpan(0);
			}
		}

		public RepState ServiceState
		{
			get { return _ServiceState; }
		}

        public Int32 ShouldSuspendIdleCheckCounter = 0; // For Atomic
        public readonly object ShouldSuspendIdleCheckMutex = new object();

        /// <summary>
        /// When true, Connect skips the comparison between the service's ProductRevision and the
        /// client product version.
        /// </summary>
        public bool IgnoreVersions;

        /// <summary>
        /// When it is non-empty and the file exists, Connect replaces the computer ID sent with the
        /// user name by "DSK:" followed by the whole file content.
        /// </summary>
        public String OverrideIdFilename = "";


		public System.Net.IPEndPoint RemoteEndPoint
		{
			get { if (_RepLink != null) return _RepLink.RemoteEndPoint; else return null; }
		}

		public DateTime ConnectionDate
		{
			get { return _ConnectionDate; }
		}
		/// <summary>
		/// Reset by Open and filled from the reconnect_last_err and reconnect_date lines of the
		/// hello answer. The error text arrives as base64-encoded UTF-8, and the date is parsed
		/// with the invariant culture.
		/// </summary>
		public String RepSupLastConnectError = "";
		public DateTime RepSupLastDateReconnect = new DateTime(2000,01,01);


		/// <summary>
		/// Set when Open completes the handshake; before that it holds the time the object was
		/// created.
		/// </summary>
		private DateTime _ConnectionDate = DateTime.Now;

		public RepConnectedUser CurrentUser
		{
			get { return _CurrentUser; }
		}

		public RepServerInfos CurrentService
		{
			get { return _CurrentService; }
		}

		public IOLicence.IOLicence CurrentLicence
		{
			get { return _CurrentLicence; }
		}
		public IOLicence.Rights CurrentRights
		{
			get { return _CurrentRights; }
		}
		public IOLicence.Token CurrentToken
		{
			get { return _CurrentToken; }
		}
		/// <summary>
		/// With the 20000 ms default and the 3000 ms poll interval, WaitMessage gives up on the
		/// seventh consecutive timeout, when the accumulated wait reaches 21000 ms.
		/// </summary>
		private Int32 _DefaultWaitResponseTimeOut = 20000;
		/// <summary>
		/// Used by Open when the given port is zero or negative, and when a multi-host URL yields
		/// no port.
		/// </summary>
		public static short DefaultPort = 3000;

		private String _rep_host = "localhost";
		private Int32 _rep_port = RepStream.DefaultPort;
		/// <summary>
		/// A single transport object is reused across every Open/Disconnect cycle. The constructor
		/// attaches the notice interceptors and the Closed handler to it once, and they stay
		/// attached.
		/// </summary>
		private NetworkLayer.Comm.VNWClient _RepLink = new NetworkLayer.Comm.VNWClient();
		private RepConnectedUser _CurrentUser = null;
		private RepServerInfos _CurrentService = null;
        private RepConnectedUser _LastAuthentificatedUser = new RepConnectedUser();
		/// <summary>
		/// Serialises Open, Connect and each Send. Open keeps it while calling Send and Connect,
		/// which enter it again on the same thread, as Monitor allows.
		/// </summary>
		private readonly Object _LinkAccessSyncObj = new Object();
		private RepState _ServiceState = new RepState();
		private IOLicence.IOLicence _CurrentLicence = null;
		private IOLicence.Rights _CurrentRights = null;
		private IOLicence.Token _CurrentToken = null;
		private LogsPipeline _LogsPipeline;
		private WebAPI _WebAPI;
		/// <summary>
		/// Starts without a URI. LoadUserInfoThread replaces it with a manager bound to the web
		/// service URI and to the session credentials.
		/// </summary>
		private ApiClientsManager _APIs = new ApiClientsManager((Uri)null);
		/// <summary>
		/// Registers the notice handlers and starts with a rights set that denies
		/// ConnectedRepRight.
		/// </summary>
		public RepStream()
		{
			// intercept server notices
			_RepLink.InterceptNotice("SECURE_MODE", new NetworkLayer.Comm.NetworkNoticeHandler(SecureLineNotice));
			_RepLink.InterceptNotice("RELOAD", new NetworkLayer.Comm.NetworkNoticeHandler(ReloadCmd));
			_RepLink.InterceptNotice("REPSTAT", new NetworkLayer.Comm.NetworkNoticeHandler(OnRepStat));
			_RepLink.InterceptNotice("KICKED", new NetworkLayer.Comm.NetworkNoticeHandler(KickNotice));
			_RepLink.InterceptNotice("ISOLATION_MODE", new NetworkLayer.Comm.NetworkNoticeHandler(ChangedIsolationMode));
			_RepLink.InterceptNotice("MODEECOLE_MODE", new NetworkLayer.Comm.NetworkNoticeHandler(ChangedModeEcole));
			_RepLink.InterceptNotice("IN_PROGRESS", new NetworkLayer.Comm.NetworkNoticeHandler(OnProgressMessageNotification));
			_RepLink.InterceptNotice("MSG", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
			_RepLink.InterceptNotice("FREEMSG", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
			_RepLink.InterceptNotice("MSGCRON", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
			_RepLink.InterceptNotice("MSGCRONEND", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
			_RepLink.InterceptNotice("PLANIFIED_CLOSE", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
			_RepLink.InterceptNotice("PLANIFIED_RESYNC", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
            _RepLink.InterceptNotice("TBL_CHANGED", new NetworkLayer.Comm.NetworkNoticeHandler(OnMessageNotification));
			_RepLink.InterceptNotice("RIGHTS_CHANGED", new NetworkLayer.Comm.NetworkNoticeHandler(ChangedRightsNotice));

			// intercept link breaking
			_RepLink.Closed += new EventHandler(RepLink_Closed);
			_CurrentRights = new Rights(false);
			_CurrentRights[CSTRights.ConnectedRepRight] = false;
			// DownloadFile, UploadFile and DeleteFile call WebAPI.GetHttpClient without a null
			// check, so a placeholder without a host exists from the start; Open replaces it after
			// a full handshake.
			_WebAPI = new WebAPI(null, 0, null); // Mandatory !
        }
        /// <summary>
        /// Per-origin sets of extra certificate validators. The key is new Uri(uri, "/") as a
        /// string, so every path on the same scheme, host and port shares one entry.
        /// </summary>
        private static ConcurrentDictionary<string, CustomValidationList> _CertsStore = new ConcurrentDictionary<string, CustomValidationList>();

        public static void X509AddCustomValidation(Uri uri, RemoteCertificateValidationCallback validationFunc)
        {
            // GetOrAdd makes creating the set atomic, but the set itself is a plain HashSet, hence
            // the lock around Add. Adding the same delegate twice keeps a single entry.
            var certs = _CertsStore.GetOrAdd(new Uri(uri,"/").ToString(), key => new CustomValidationList());
            lock (certs)
            {
                certs.Add(validationFunc);
            }
        }

        /// <summary>
        /// Removing from an unknown origin, or removing a callback that is not in the set, does
        /// nothing.
        /// </summary>
        public static void X509RemoveCustomValidation(Uri uri, RemoteCertificateValidationCallback validationFunc)
        {
            CustomValidationList certs = null;
            if (_CertsStore.TryGetValue(new Uri(uri, "/").ToString(), out certs))
            {
                lock (certs)
                {
                    certs.Remove(validationFunc);
                }
            }
        }

        /// <summary>
        /// When true, LookValidatedCertificate accepts every certificate without reading the keys
        /// file.
        /// </summary>
        public static bool IgnoreClientCertificates = false;
        /// <summary>
        /// Guards reading and rewriting of the accepted-certificates file.
        /// </summary>
        private static readonly Object _CertificateLookMutex = new Object();

        /// <summary>
        /// LastCertificate records the latest certificate the validation callback saw for that
        /// origin, whatever the callbacks decided.
        /// </summary>
        class CustomValidationList : HashSet<RemoteCertificateValidationCallback>
        {
            public System.Security.Cryptography.X509Certificates.X509Certificate LastCertificate;
        }

        /// <summary>
        /// Installed on ServicePointManager by InstallCertificatesValidation. For an HttpWebRequest
        /// whose origin has registered callbacks, the certificate is accepted as soon as any
        /// callback returns true. Otherwise it is accepted when the platform found no policy error.
        /// As a last resort it is accepted when LookValidatedCertificate finds it in the keys file,
        /// and in every other case it is rejected.
        /// </summary>
        internal static bool PolarisCertificateValidationCallback(Object Sender, X509Certificate Cert, X509Chain Chain, System.Net.Security.SslPolicyErrors ErrorsPolicy)
        {
            var ret = true;
            var rq = Sender as System.Net.HttpWebRequest;
            if (rq != null)
            {
                CustomValidationList certs;
                if(_CertsStore.TryGetValue(new Uri(rq.RequestUri,"/").ToString(), out certs))
                {
                    certs.LastCertificate = Cert;
                    bool result = false;
                    lock (certs)
                    {
                        foreach (var fun in certs)
                        {
                            if(fun(Sender, Cert, Chain, ErrorsPolicy))
                            {
                                result |= ret;
                            }
                        }
                    }
                    if (result) return true;
                }
            }
            if (ErrorsPolicy == System.Net.Security.SslPolicyErrors.None) return true;
            var d = DateTime.Parse(Cert.GetExpirationDateString());
            // Only an X509Certificate2 can be looked up in the keys file; any other certificate
            // type that has policy errors is rejected.
            var c2 = Cert as X509Certificate2;
            if(c2 != null)
            {
                if (LookValidatedCertificate(c2)) return true;
            }
            return false;
        }

        private static string _KeysPath = "";
        /// <summary>
        /// Sets the keys file path, using local/server-keys.xml for a null or empty argument, and
        /// adds the callback. Each call adds the callback once more to the ServicePointManager
        /// delegate.
        /// </summary>
        public static void InstallCertificatesValidation(String KeysPath = null)
        {
            _KeysPath = (KeysPath == null || KeysPath == "" ? "local/server-keys.xml" : KeysPath);
            System.Net.ServicePointManager.ServerCertificateValidationCallback += PolarisCertificateValidationCallback;
        }

        /// <summary>
        /// Changes only the path used by later lookups and by ValidateCertificate; the installed
        /// callback stays in place.
        /// </summary>
        public static void ChangeCertificatesValidation(String KeysPath = "")
        {
            _KeysPath = KeysPath;
        }

		/// <summary>
		/// Runs whenever the transport closes and moves the status to DisConnected. User, service
		/// and rights data are left alone; Disconnect is what clears them.
		/// </summary>
		private void RepLink_Closed(object sender, EventArgs e)
		{
			_linkChanges = RepClient.Constantes.RepLinkChange.None;
			_linkStatus = RepClient.Constantes.RepLinkStatus.DisConnected;
			if (LinkStatusChange != null) LinkStatusChange(this);
		}

		/// <summary>
		/// Exceptions are swallowed here, because an exception escaping a finalizer would end the
		/// process.
		/// </summary>
		~RepStream()
		{
			try
			{
				Close();
			}
			catch { }
		}

		/// <summary>
		/// Disposes any existing pipeline before creating a new one bound to this stream. Close
		/// disposes the pipeline and sets it to null, after which FlushLogs and QueueLogs do
		/// nothing until this is called again.
		/// </summary>
		public void StartLogsPipeline()
		{
			if (_LogsPipeline != null) _LogsPipeline.Dispose();
			_LogsPipeline = new LogsPipeline(this);
		}

		public void FlushLogs()
		{
			if (_LogsPipeline != null) _LogsPipeline.FlushQueueNow();
		}
		public void QueueLogs(string log)
		{
			if (_LogsPipeline != null) _LogsPipeline.QueueLog(log);
		}

        public ApiClientsManager APIs
        {
            get { return _APIs; }
        }

		public WebAPI WebAPI
		{
			get { return _WebAPI; }
		}

		/// <summary>
		/// Rereads and parses the whole XML file on every call, under the file lock. A missing
		/// file, a read or parse error (logged as a warning) or an unlisted certificate all give
		/// false.
		/// </summary>
		public static bool LookValidatedCertificate(X509Certificate2 Certificate)
		{
			if (IgnoreClientCertificates) return true;
            lock (_CertificateLookMutex) 
            {
				var CertsFilename = _KeysPath;
                if (File.Exists(CertsFilename))
                {
                    try
                    {
                        using (StreamReader rd = new StreamReader(CertsFilename))
                        {
                            RepServerCerts The_Certificates = RepServerCerts.LoadFromXML(rd);
                            if (The_Certificates.Contains(Certificate)) return true;
                        }
                    }
                    catch (Exception Exp)
                    {
                        String LogMsg = "Erreur à la lecture du fichier de certificats autorisés !";
                        logger.ULog.ThreadLog.Warning(Exp, LogMsg, new object[0]);
                    }
                }
			}
			return false;
		}

		public static void ValidateCertificate(X509Certificate2 Certificate)
		{
			ValidateCertificate(RepServerCerts.GetCertificatTxt(Certificate));
		}

		/// <summary>
		/// Adds a certificate's text form to the keys file, and creates the file when it does not
		/// exist yet.
		/// </summary>
		public static void ValidateCertificate(string Certificate)
		{
			lock (_CertificateLookMutex)
			{
				var CertsFilename = _KeysPath;
				RepServerCerts The_Certificates = null;
				try
				{
					using (StreamReader rd = new StreamReader(CertsFilename))
					{
						The_Certificates = RepServerCerts.LoadFromXML(rd);
					}
				}
				catch (Exception Exp)
				{
					// A file that exists but cannot be read is left as it is: the method logs and
					// returns instead of overwriting it with a list that would hold only the new
					// certificate. A missing file falls through with a null list.
					if (File.Exists(CertsFilename))
					{
						String LogMsg = "Erreur à la lecture du fichier de certificats autorisés !";
						logger.ULog.ThreadLog.Warning(Exp, LogMsg, new object[0]);
						return;
					}
				}
				if (The_Certificates == null) The_Certificates = new RepServerCerts();
				// A certificate already listed is not added again, and the file is not rewritten.
				// Otherwise the whole list is written out and replaces the file.
				if (!The_Certificates.Certificates.Contains(Certificate))
				{
					The_Certificates.Add(Certificate);
					using (StreamWriter wr = new StreamWriter(CertsFilename, false))
					{
						The_Certificates.SaveAsXML(wr);
					}
				}
            }
        }

		/// <summary>
		/// Passes the handler to the link, so callers can handle notice heads beside the ones
		/// registered in the constructor.
		/// </summary>
		public void InterceptNotice(String NoticeHead, NetworkLayer.Comm.NetworkNoticeHandler Callback)
		{
			_RepLink.InterceptNotice(NoticeHead, Callback);
		}

		public void StopInterceptNotice(String NoticeHead, NetworkLayer.Comm.NetworkNoticeHandler Callback)
		{
			_RepLink.StopInterceptNotice(NoticeHead, Callback);
		}

		/// <summary>
		/// Reloads user data outside a login, using a ProgressTraitment built on null. Errors are
		/// only logged, so a failure before the reply is parsed leaves the previous user and rights
		/// in place.
		/// </summary>
		void LoadUserInfos()
		{
			try
			{
				LoadUserInfoThread(new TemplateObjet.ProgressTraitment(null));
				if (LinkStatusChange != null) LinkStatusChange(this);
			}
			catch (Exception Exp)
			{
				ULog.ThreadLog.Error(Exp);
			}
		}

		/// <summary>
		/// Sends "userinfos", parses the XML reply and installs the user, rights, token and web
		/// session. It reads _CurrentService, so Open must have loaded the service info first.
		/// Connect calls it after the password is accepted, and LoadUserInfos calls it after a
		/// RELOAD notice. Request and parse failures are wrapped as CantGetLocalUserServiceInfos.
		/// </summary>
		void LoadUserInfoThread(TemplateObjet.ProgressTraitment LoadingTraitment)
		{
			RepConnectedUser UserInfo = null;
			RepMessage Answer = null;
			// --------------------- chargement des infos utilisateur
			try
			{
				Answer = Send(LoadingTraitment, "userinfos");
				if (Answer.AnswerCode != RepProtocol.OK) throw Answer.GetException();
				UserInfo = RepConnectedUser.LoadFromXML(Answer.GetContentsStringReader());
				if (UserInfo == null) throw new Exception(LoadPack.Translate("Le service de réplication n'a renvoyé aucune information de connexion à la base de données !"));
			}
			catch (Exception e)
			{
				throw new UEG_Exception(e, CodeExceptionUEG.CantGetLocalUserServiceInfos);
			}

			// BaseParams holds the database URL; a malformed one is reported as CantParseSGBDUrl.
			VNWURL SGBDUrl;
			try
			{
				SGBDUrl = VNWURL.FromString(UserInfo.BaseParams);
			}
			catch (Exception Exp)
			{
				throw new UEG_Exception(Exp, CodeExceptionUEG.CantParseSGBDUrl);
			}

			// Si localhost, alors cela parle au machin local... On assume que le serveur de base et le réplicateur est sur la même machine
			if (VNWNetworks.IsLocalHost(SGBDUrl.Host))
			{
				// restam on nous avons l'adresse du serveur de base donné manuellement, si c'est une adresse locale aussi, on ne touche à rien
				if (!VNWNetworks.IsLocalMachine(_rep_host))
				{
					// Example: the service returns a database URL on localhost, while this client
					// reached the service through a remote host name. The URL's host is then
					// replaced by that name and written back into BaseParams, so the database is
					// looked for on the service's machine.
					LoadingTraitment.Logs.Debug("Le serveur de bases indiqué est sur la machine locale alors que le service de réplication n'y est pas, on assume que le réplicateur et le serveur de base sont la même machine...");
					SGBDUrl.Host = _rep_host;
					UserInfo.BaseParams = SGBDUrl.ToString();
				}
			}
			// Si la machine est sur le réseau local, et que le replicateur est en dehors, on suppose qu'on va aussi vers le reseau ouvert en direct
			else if (VNWNetworks.IsLocalNetwork(SGBDUrl.Host))
			{
				// restam on nous avons l'adresse du serveur de base donné manuellement, si c'est une adresse locale aussi, on ne touche à rien
				if (!VNWNetworks.IsLocalNetwork(_rep_host))
				{
					// Same rewrite for a private-network database address when the service host
					// lies outside the local network. When both hosts are local, the URL is kept
					// as it is.
					LoadingTraitment.Logs.Debug("Le serveur de bases indiqué est sur le réseau local alors que le service de réplication n'y est pas, on assume que le réplicateur et le serveur de base sont le même réseau privé...");
					SGBDUrl.Host = _rep_host;
					UserInfo.BaseParams = SGBDUrl.ToString();
				}
			}

            _CurrentUser = UserInfo; 
			// Rights come from the user info string, with ConnectedRepRight forced on. Disconnect
			// later resets them to a set that denies everything.
			_CurrentRights = IOLicence.Rights.FromString(_CurrentUser.Rights);
			_CurrentRights[IOLicence.CSTRights.ConnectedRepRight] = true;
            if (_CurrentUser.UsedToken != null)
                _CurrentToken = IOLicence.Token.LoadFromXml(_CurrentUser.UsedToken);
            else _CurrentToken = null;
            // The session id is pushed to WebAPI, and a new ApiClientsManager is built on its URI
            // with that session id and the fingerprint of the service certificate.
            var webApi = _WebAPI;
            if(webApi != null)
            {
                webApi.UpdateSessionId(_CurrentUser.WebSessionId);
                _APIs = new ApiClientsManager(webApi.WebServiceURI);
                _APIs.SetCredentials(_CurrentUser.WebSessionId, _CurrentService.CertificateFingerPrint);
            }
			// Ok on y est presque... il fusait controler que l'on a pas eu trop chaud avec le cancel !?
			LoadingTraitment.CancelCheck();
            if (AfterLogin != null) AfterLogin(LoadingTraitment, this, UserInfo);
		}

		/// <summary>
		/// Generates a DES session key on the link capabilities. Unless the resulting method is
		/// None, it sends "#(Method) " followed by the key, encrypted with the service's RSA public
		/// key using PKCS#1 v1.5 padding and encoded in base64. It needs ServicePublicKey, so
		/// Open's certificate step must have run first; a non-OK answer is thrown.
		/// </summary>
		public void ExchangeDESKey(TemplateObjet.ProgressTraitment Traitment)
		{
			_RepLink.EndPointCaps.GenerateKey(VNWCryptingMethod.DESSession);
			// sans valeur, on à pas eu de souci avec OpenSSL et je ne fait pas de tests sur la connexion, je continue
			if (_RepLink.EndPointCaps.CryptingMethod != VNWCryptingMethod.None)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("#(");
				builder.Append(_RepLink.EndPointCaps.CryptingMethod.ToString());
				builder.Append(") ");
				builder.Append(Convert.ToBase64String(ServicePublicKey.Encrypt(_RepLink.EndPointCaps.CryptProvider.Key, false)));
				RepMessage Rep = Send(Traitment, VNWPacket.BuildQuery("deskey", builder));
				if (Rep.AnswerCode != RepProtocol.OK) throw Rep.GetException();
			}
		}

		/// <summary>
		/// Logs a user in on a link that Open has connected. The steps are session key, user name
		/// with computer ID, optional register binding, password or challenge response, version
		/// check and user info load. Progress uses steps 2 to 4, and in step 2 each of the four
		/// stages adds 25. Any failure, cancellation included, disconnects the whole link through
		/// the inner finally.
		/// </summary>
		public void Connect(TemplateObjet.ProgressTraitment Traitment, String User, string Password, OpenConfig OpenConf)
		{
			// CancelableEnterMonitor runs before the try, so the Monitor.Exit in the finally only
			// pairs with an enter that returned normally.
			Traitment.CancelableEnterMonitor(_LinkAccessSyncObj);
			try
			{
				_BrokeReason = RepClient.Constantes.RepBrokeReason.NotBroken;

				bool ConnectionResult = false;
				try
				{
					RepMessage Answer = null;


					Traitment.Stats.ChangeToStep(2, 100);
					_linkChanges = RepClient.Constantes.RepLinkChange.Authentificating;
					_linkStatus |= RepClient.Constantes.RepLinkStatus.Changing;
					if (LinkStatusChange != null) LinkStatusChange(this);

					Traitment.CancelCheck();

					Traitment.Stats.CurrentNbMade += 25;
					// ----------------------------------- Send session private cypher

					ExchangeDESKey(Traitment);
					Traitment.Stats.CurrentNbMade += 25;

					// ------------------------  Send the username to check if exists

					string ComputerID = IOLicence.IOLicenceKeeper.GetComputerID();
					if (OverrideIdFilename != "" && File.Exists(OverrideIdFilename))
					{
						StreamReader rd = new StreamReader(OverrideIdFilename);
						try
						{
							ComputerID = "DSK:" + rd.ReadToEnd();
						}
						finally { rd.Close(); }
					}


					// The query reads "user NAME *ID*" and is sent at the Strong encryption level;
					// the service's answer carries the challenge.
					VNWPacket p = VNWPacket.BuildQuery("user", User + " *" + ComputerID + "*");
					p.SetEncryption(VNWCrypting.Strong);
					Answer = Send(Traitment, p);
					if (Answer.AnswerCode != RepProtocol.OK) throw Answer.GetException();

					Traitment.Stats.CurrentNbMade += 25;

					// ----------------------------------- send challenge response
					string ChallengeResponse = "";
					try
					{
						// The secret fed to the challenge is "_" followed by the hex MD5 of the
						// UTF-8 password. The regex is greedy, so on each line of the first answer
						// string it captures from the first "<" to the last ">". When several
						// lines match, the last one wins, and no match leaves the response empty.
						string Hash = "_" + Md5Hash.HexaHash(Encoding.UTF8.GetBytes(Password));
						Regex re = new Regex("<(?<challenge>.*)>");
						foreach (Match m in re.Matches(Answer.StringDatas[0]))
						{
							ChallengeResponse = VNWAuthChallengeResponse.GetResponse(Hash, m.Groups["challenge"].Value);
						}
					}
					catch (Exception e)
					{
						throw new UEG_Exception(e, CodeExceptionUEG.ChallengeRespFailed);
					}

					// ----------------------------------- bind caisse du réplicateur

					if (OpenConf != null && OpenConf.no_caisse > 0)
					{
						// With a register number configured, the service is asked to bind it to
						// this client, with "force" added when force_register is set. This request
						// goes unencrypted, and a CaisseAlreadyAffected answer becomes
						// RepCaisseBindException.
						if (OpenConf.force_register)
						{
							p = VNWPacket.BuildQuery("register", OpenConf.no_caisse.ToString() + " force");
						}
						else
						{
							p = VNWPacket.BuildQuery("register", OpenConf.no_caisse.ToString());
						}
						p.SetEncryption(VNWCrypting.None);
						Answer = Send(Traitment, p);
						if (Answer.AnswerCode != RepProtocol.OK)
						{
							if (Answer.AnswerCode == RepProtocol.CaisseAlreadyAffected) throw new RepCaisseBindException();
							throw Answer.GetException();
						}
					}

					Traitment.CancelCheck();

					// There are three login variants. Maintenance sends the password itself after
					// "maintenance-access". Emergency mode prefixes the challenge response with
					// "with_enable_urgency_mode". The normal case sends "challenge RESPONSE". All
					// three are sent at the Strong level.
					if (OpenConf.MaintenanceMode)
					{
						p = VNWPacket.BuildQuery("pass", String.Format("maintenance-access {0}", Password));
					}
					// Send the response
					else if (OpenConf.LogInEmergencyMode)
					{
						p = VNWPacket.BuildQuery("pass", String.Format("with_enable_urgency_mode challenge {0}", ChallengeResponse));
					}
					else
					{
						p = VNWPacket.BuildQuery("pass", String.Format("challenge {0}", ChallengeResponse));
					}
					p.SetEncryption(VNWCrypting.Strong);
					Answer = Send(Traitment, p);
					if (Answer.AnswerCode != RepProtocol.OK)
					{
						switch (Answer.AnswerCode)
						{
							case RepProtocol.NoTokenFree:
								throw new UEG_Exception(CodeExceptionUEG.UnableToAuthentificateService);
							case RepProtocol.AccessDenied:
								throw new UEG_Exception(CodeExceptionUEG.BadServicePassword);
							case RepProtocol.BindCaisse:
								throw new RepCaisseBindException();
							default:
								throw Answer.GetException();
						}
					}
					// An emergency-mode login ends here as a success. It skips the version check
					// and the user info load, and does not set Authentificated.
					if (OpenConf.LogInEmergencyMode)
					{
						ConnectionResult = true;
						return;
					}


					Traitment.Stats.CurrentNbMade += 25;

					Traitment.CancelCheck();

					Traitment.Stats.ChangeToStep(3, 100);
					// Example with client product version 5.2: a service at 5.1 throws
					// ServiceMajorVer, a service at 5.3 raises UpdateNeeded with the credentials,
					// and an equal version does neither. The login carries on after UpdateNeeded
					// returns.
					if (!IgnoreVersions)
					{
						// First, try if the service need to be update
						Version service = Version.Parse(CurrentService.ProductRevision);
						if (service.CompareTo(LoadPack.ProductVersion) < 0)
							throw new UEG_Exception(CodeExceptionUEG.ServiceMajorVer, LoadPack.ProductVersionToString(), CurrentService.ProductRevision);
						else if (service.CompareTo(LoadPack.ProductVersion) > 0)
						{
							if (UpdateNeeded != null)
								UpdateNeeded(this, new UpdateNeededEventArgs(Traitment, UpdateReason.ReplicateurGenerationPlusRecente, User, Password));
						}
					}

					// restoring connexion state
					Traitment.Stats.ChangeToStep(4, 100);
					Traitment.CancelCheck();

					LoadUserInfoThread(Traitment);

					Traitment.CancelCheck();

					// The flags change before listeners are told, so LinkStatusChange handlers see
					// Authentificated set and Changing cleared.
					_linkChanges = RepClient.Constantes.RepLinkChange.None;
					_linkStatus |= RepClient.Constantes.RepLinkStatus.Authentificated;
					_linkStatus &= ~RepClient.Constantes.RepLinkStatus.Changing;
					if (LinkStatusChange != null) LinkStatusChange(this);
					Traitment.Stats.CurrentNbMade += 100;

                    _LastAuthentificatedUser = _CurrentUser;

					// stores the password is requested
					if (_StorePassword) _Password = VNWCryptoService.DESEncrypt(RepStream.PasswordKey, RepStream.PasswordIV, Password);
					else _Password = null;

					Traitment.CancelCheck();

					ConnectionResult = true;

					// _BrokeReason becomes Disconnect here. WaitMessage treats that value like
					// NotBroken and reports a generic communication error if the link later drops.
					_BrokeReason = RepClient.Constantes.RepBrokeReason.Disconnect;
					if (_LogsReplication != null) _LogsReplication.Dispose();
					return;
				}
				finally
				{
					// Runs on every exit except a successful login, including a CancelException
					// thrown by CancelCheck.
					if (!ConnectionResult) Disconnect();
				}
			}
			finally
			{
				Monitor.Exit(_LinkAccessSyncObj);
			}
		}

		private LogsReplicator _LogsReplication;
		/// <summary>
		/// Creates a replicator on the application's log system. Disconnect disposes it and clears
		/// the field, so it has to be started again after each reconnection.
		/// </summary>
		public void StartReplicateLogs()
		{
			_LogsReplication = new LogsReplicator(logger.ULog.AppLog.LogSystem, this);
		}
		/// <summary>
		/// Sends one "options" command covering every flag set in Options. Enabling
		/// IndependantMessage, for example, sends "options IndependantMessage=1", with the leading
		/// comma stripped. The local ProtocolFlags change only after Send returns without throwing.
		/// Asking for IndependantMessage on a protocol below 3 throws ArgumentException before
		/// anything is sent.
		/// </summary>
		public void ControlProtocolOption(TemplateObjet.ProgressTraitment Traitment, VNWCapabilities.PacketOptions Options, Boolean Enable)
		{
			VNWCapabilities.PacketOptions flags = _RepLink.EndPointCaps.ProtocolFlags;
			String Value = "";
			foreach (VNWCapabilities.PacketOptions Opt in Enum.GetValues(typeof(VNWCapabilities.PacketOptions)))
			{
				if ((Options & Opt) == Opt && Opt != VNWCapabilities.PacketOptions.None)
				{
					if (_RepLink.EndPointCaps.ProtocolVersion < 3 && Opt == VNWCapabilities.PacketOptions.IndependantMessage)
					{
						throw new ArgumentException(LoadPack.StringFormat("L'option «{0}» n'est pas disponible dans la version du protocole utilisé pour ce service de réplication !", Opt));
					}
					Value = Value + "," + Enum.GetName(typeof(VNWCapabilities.PacketOptions), Opt);
					if (Enable)
					{
						Value = Value + "=1";
						flags |= Opt;
					}
					else
					{
						Value = Value + "=0";
						flags &= ~Opt;
					}
				}
			}
			// None, or a mask with no matching flag, sends nothing and leaves the flags unchanged.
			if (Value != "")
			{
				Send(Traitment, "options " + Value.Substring(1));
				_RepLink.EndPointCaps.ProtocolFlags = flags;
			}
		}

		public void Open(TemplateObjet.ProgressTraitment Traitment,
			String pHost,
			String pUser,
			String pPass,
			OpenConfig OpenConf,
			Int32 pPort)
		{
			Open(Traitment, pHost, pUser, pPass, OpenConf, pPort, false);
		}

		/// <summary>
		/// The link picks one server from the hosts string. The returned URL tells which server it
		/// picked, with DefaultPort filled in when no port is given.
		/// </summary>
		public VNWURL OpenMultiHosts(TemplateObjet.ProgressTraitment Traitment,
			String MultiHosts,
			String pUser,
			String pPass,
			OpenConfig OpenConf)
		{
			return Open(Traitment, MultiHosts, pUser, pPass, OpenConf, 0, true);
		}

		/// <summary>
		/// Opens the transport and negotiates the protocol with hello. It then reads the service
		/// info and certificate, approves the certificate and checks that the service holds the
		/// matching key. After that it marks the link Connected, rebuilds WebAPI and, when a user
		/// name is given, logs in through Connect. Progress steps 0 and 1 add 33, 33 and 100. Any
		/// failure before Connected is set disconnects the link and rethrows, with host and port
		/// added to the exception's Data.
		/// </summary>
		VNWURL Open(TemplateObjet.ProgressTraitment Traitment, String pHost, String pUser, string pPass, OpenConfig OpenConf, int pPort, Boolean MultiHosts)
		{
			VNWURL ServerURL = new VNWURL();
			Traitment.CancelableEnterMonitor(_LinkAccessSyncObj);
			try
			{
				_BrokeReason = RepClient.Constantes.RepBrokeReason.NotBroken;
				try
				{
					Traitment.Stats.ChangeToStep(0, 100);

					RepSupLastConnectError = "";
					RepSupLastDateReconnect = new DateTime(2000, 01, 01);
					_rep_host = pHost;
					if (pPort <= 0) pPort = RepStream.DefaultPort;
					_rep_port = pPort;
					// A link that is already connected is disconnected first, which also clears
					// the previous user and service data.
					if ((RepClient.Constantes.RepLinkStatus.Connected & _linkStatus)> 0) Disconnect();
					Traitment.CancelCheck();
					// open the TCPIP connection
					// if already connect Close it
					_linkStatus = 0;
					_linkChanges = RepClient.Constantes.RepLinkChange.Connecting;
					_linkStatus |= RepClient.Constantes.RepLinkStatus.Changing;
					if (LinkStatusChange != null) LinkStatusChange(this);
					if (MultiHosts)
					{
						ServerURL = _RepLink.OpenMultiHosts(pHost);
						_rep_host = ServerURL.Host;
						_rep_port = ServerURL.Port;
						if (_rep_port <= 0) _rep_port = RepStream.DefaultPort;
					}
					else
					{
						_RepLink.Open(_rep_host, _rep_port);
						ServerURL.Host = _rep_host;
						ServerURL.Port = (UInt16)_rep_port;
					}

					Traitment.CancelCheck();
					Traitment.Stats.CurrentNbMade += 33;
					RepMessage Answer = null;
					// send hello
					string HelloArgs;
					// The hello arguments are the protocol version, optionally followed by the
					// zipping switch: "3" or "3,zipping=\"disable\"".
					int version = ClientSupportedProtocolVersion;
					HelloArgs = version.ToString();
					if (_DisableZipping)
						HelloArgs += ",zipping=\"disable\"";
					Answer = Send(Traitment, VNWPacket.BuildQuery("hello", HelloArgs));
					if (Answer.AnswerCode != RepProtocol.OK)
					{
						// On NotInstalled outside install mode, the "magic id" and "previous nur"
						// lines are copied into OpenConf before the error is thrown, so the caller
						// can read them. In install mode the method returns right after hello. The
						// link is then open, but Connected is not set, no service info is loaded
						// and WebAPI is not rebuilt.
						if (Answer.AnswerCode == RepProtocol.NotInstalled)
						{
							// -------- SERVICE NON INITIALISE
							if (!OpenConf.bInstallMode)
							{
								foreach (VNWPacket P in Answer.PacketDatas)
								{
									// This split has no limit, so only the text between the first
									// and second colon is kept as the value.
									string[] KeyVal = P.Data.Split(':');
									if (KeyVal.Length > 1)
									{
										switch (KeyVal[0].ToLower().Trim())
										{
											case "magic id":
												OpenConf.MagicNumber = KeyVal[1];
												break;
											case "previous nur":
												OpenConf.KnownNUR = Convert.ToInt32(KeyVal[1]);
												break;
										}
									}
								}
								throw Answer.GetException();
							}
							// sinon on continue en l'état
							else
							{
								return ServerURL;
							}
						}
						// autre erreur executée on coupe le processus
						else
						{
							throw Answer.GetException();
						}
					}

					// Example: a service allowing protocol 2 lowers the link to 2, while one
					// allowing 4 keeps it at 3. Without an "allowed protocol" line the link stays
					// at 3.
					_RepLink.EndPointCaps.ProtocolVersion = ClientSupportedProtocolVersion;
					foreach (VNWPacket P in Answer.PacketDatas)
					{
						// Splits into at most two parts, so values that contain colons stay whole.
						string[] KeyVal = P.Data.Split(new char[] { ':' }, 2);
						if (KeyVal.Length > 1)
						{
							switch (KeyVal[0].ToLower().Trim())
							{
								case "allowed protocol":
									int proto = Convert.ToInt32(KeyVal[1].Trim());
									if (proto < ClientSupportedProtocolVersion)
										_RepLink.EndPointCaps.ProtocolVersion = proto;
									else
										_RepLink.EndPointCaps.ProtocolVersion = ClientSupportedProtocolVersion;
									break;
								case "reconnect_date":
									RepSupLastDateReconnect = Convert.ToDateTime(KeyVal[1], CultureInfo.InvariantCulture);
									break;
								case "reconnect_last_err":
									RepSupLastConnectError = Encoding.UTF8.GetString(Convert.FromBase64String(KeyVal[1]));
									break;
							}
						}
					}

					Traitment.CancelCheck();

					/**	Version 2 : activation du flag de gestion des messages indépendants pour faire des messages de chat par exemple
					 * tout envoi de message pendant l'attente d'une réponse provoquera le diclenchement de l'exception SourBeeexceptionMsgException
					 * avec en charge le message. Cette option est disponible à partir de la version 2 du protocole, donc on controle l'état de cette variable
					 * juste après avoir appellé hello !
					 **/
					if (_RepLink.EndPointCaps.ProtocolVersion > 2)
					{
						ControlProtocolOption(Traitment, VNWCapabilities.PacketOptions.IndependantMessage, true);
					}
					// In emergency mode serverinfos is requested with "ignorebdd". A
					// ServiceBaseFatalError answer becomes UnableContactSGBDReplicateurService.
					if (OpenConf.LogInEmergencyMode)
						Answer = Send(Traitment, VNWPacket.BuildQuery("serverinfos", "ignorebdd"));
					else
						Answer = Send(Traitment, VNWPacket.BuildQuery("serverinfos"));
					if (Answer.AnswerCode != RepProtocol.OK)
					{
						if (Answer.AnswerCode == RepProtocol.ServiceBaseFatalError) throw new UEG_Exception(CodeExceptionUEG.UnableContactSGBDReplicateurService);
						throw Answer.GetException();
					}
					RepServerInfos Info = RepServerInfos.LoadFromXML(Answer.GetContentsStringReader());
					if (Info == null) throw new Exception(LoadPack.Translate("Impossible de rétribuer les informations du service !"));

					try
					{
						// A missing or unparsable PEM certificate fails the open as
						// InvalidReplicateurPublicKey. The cached RSA key is cleared so that
						// ServicePublicKey reads the new certificate.
						if (Info.PEMCertificate == "" || Info.PEMCertificate == null) throw new Exception(LoadPack.Translate("Le service de réplication n'a fourni aucun certificat valide !"));
						_ServiceCertificate = X509Utils.LoadFromPEM(Info.PEMCertificate);
						_serverKeyCache = null;
					}
					catch (Exception e)
					{
						throw new UEG_Exception(e, CodeExceptionUEG.InvalidReplicateurPublicKey);
					}

					Traitment.CancelCheck();
					// Zipping is set only for a "gzip" compression layer, and ZipPoint is passed
					// to the link as its value.
					if (Info.CompressionLayer.ToLower() == "gzip") _RepLink.EndPointCaps.SupportZipping = Info.ZipPoint;
					// IsSureNetwork clears or sets HazardousNetwork in the status and tells the
					// link whether the network is sure.
					if (Info.IsSureNetwork)
					{
						_linkStatus &= ~RepClient.Constantes.RepLinkStatus.HazardousNetwork;
						_RepLink.EndPointCaps.IsNetworkSure = true;
					}
					else
					{
						_linkStatus |= RepClient.Constantes.RepLinkStatus.HazardousNetwork;
						_RepLink.EndPointCaps.IsNetworkSure = false;
					}
					_CurrentService = Info;
					_CurrentLicence = IOLicence.IOLicence.CreateLicenceFromString(_CurrentService.LicenceString);
					// Identifies the service by the host, listen port and NUR from the info reply.
					_id_Replicateur = new RepState.IDReplicateur(Info.HostName, Info.ListenPort, Info.NUR);
					if (AfterConnect != null) AfterConnect(Traitment, this, Info);
					Traitment.CancelCheck();
					Traitment.Stats.CurrentNbMade += 33;

					// Approval is skipped when ignore_certificate is set or when the connection
					// host is local.
					if (!OpenConf.ignore_certificate)
					{
						if (!VNWNetworks.IsLocalHost(_rep_host))
						{
							Boolean Approved = false;
							try
							{
								if (CertificateApprove != null) CertificateApprove(this, _ServiceCertificate, OpenConf, ref Approved);
								else
								{
									// default approvment control
									Approved = _ServiceCertificate.Verify();
									// control the certificate name match with the service host
									if (Approved)
									{
										// The owner-host check compares names while ignoring case
										// only. Its exception is thrown inside the try, so it
										// reaches the caller wrapped as
										// InvalidReplicateurCertificate.
										if (_rep_host.ToLower() != X509Utils.GetCertOwnerHost(_ServiceCertificate).ToLower()) // Don't allow polaris-1 to Impersonate polaris-1.someDomain.tld at a certificate
											throw new UEG_Exception(CodeExceptionUEG.CantPairCertificateAndHost, Host.ToLower(), X509Utils.GetCertOwnerHost(_ServiceCertificate).ToLower());
									}
								}
							}
							catch (Exception e)
							{
								throw new UEG_Exception(e, CodeExceptionUEG.InvalidReplicateurCertificate);
							}
							// Control the certificate has already been controlled
							if (!Approved) throw new UEG_Exception(CodeExceptionUEG.InvalidReplicateurCertificateByUser);
						}
					}
					// -------------------- challenge response public key ownership ----------- START
					Traitment.Stats.ChangeToStep(1, 100);
					// Key-ownership check: GenerateChallenge uses the service public key to
					// produce a challenge and the answer expected for it. The service's first
					// answer string must equal that answer exactly, and any error on the way is
					// wrapped as ServicePublicKeyChallengeResponseFail.
					string ExpectedAnswer = "";
					try
					{
						string Challengue = "";
						VNWAuthChallengeResponse.GenerateChallenge(ServicePublicKey, ref Challengue, ref ExpectedAnswer);
						Answer = Send(Traitment, VNWPacket.BuildQuery("checkkey", Challengue));
						if (Answer.AnswerCode != RepProtocol.OK) throw Answer.GetException();
					}
					catch (Exception e)
					{
						throw new UEG_Exception(e, CodeExceptionUEG.ServicePublicKeyChallengeResponseFail);
					}
					if (Answer.StringDatas[0] != ExpectedAnswer) throw new UEG_Exception(CodeExceptionUEG.ServicePublicKeyChallengeResponseFail_FalseReplicateurResponse);
					// -------------------- challenge response public key ownership ----------- OK

					if (Info.WebCertificate != null && Info.WebCertificate != "")
					{
						// The web certificate announced by the service is added to the
						// accepted-certificates file. HTTPS checks that fail the platform policy
						// can then still accept it through LookValidatedCertificate.
						ValidateCertificate(Info.WebCertificate);
					}

					Traitment.CancelCheck();
					Traitment.Stats.CurrentNbMade += 100;

					_linkChanges = RepClient.Constantes.RepLinkChange.None;
					_linkStatus |= RepClient.Constantes.RepLinkStatus.Connected;
					_linkStatus &= ~RepClient.Constantes.RepLinkStatus.Changing;
					if (LinkStatusChange != null) LinkStatusChange(this);
					_ConnectionDate = DateTime.Now;
				}
				catch (Exception Exp)
				{
					// Errors from Disconnect are ignored, so the original exception is the one
					// rethrown; "throw;" keeps its stack trace.
					try
					{
						Disconnect();
					}
					catch { }
					Exp.Data.Add("host", this.Host);
					Exp.Data.Add("port", this.Port);
					throw;
				}
				// Reached only after a full handshake. A service at major version 5 or above gets
				// a WebAPI bound to the service host and port; an older one gets a WebAPI without
				// a host.
				System.Version ServiceVersion = new System.Version(CurrentService.ProductRevision);
				if (ServiceVersion.Major >= 5)
					_WebAPI = new WebAPI(_rep_host, _rep_port, null);
				else
					_WebAPI = new WebAPI(null, _rep_port, null);
				// ---------------------------------- User connection implication
				if (pUser != "") Connect(Traitment, pUser, pPass, OpenConf);
			}
			finally { Monitor.Exit(_LinkAccessSyncObj); }
			return ServerURL;
		}

		public void Open(TemplateObjet.ProgressTraitment Traitment, String pHost, Int32 pPort)
		{
			Open(Traitment, pHost, "", "", new OpenConfig(), pPort);
		}

		public VNWURL OpenMultiHosts(TemplateObjet.ProgressTraitment Traitment, String Hosts)
		{
			return OpenMultiHosts(Traitment, Hosts, "", "", new OpenConfig());
		}

		public void Close()
		{
			Close(RepClient.Constantes.RepBrokeReason.NotBroken);
        }

		/// <summary>
		/// Records Reason first, so BrokeReason still returns it afterwards. It then raises
		/// BeforeDisconnect only while Connected, disposes the log pipeline and disconnects.
		/// Failures in the handler or in the pipeline are logged and do not stop the disconnect.
		/// </summary>
		public void Close(RepClient.Constantes.RepBrokeReason Reason)
		{
			_BrokeReason = Reason;
			try
			{
				if ((RepClient.Constantes.RepLinkStatus.Connected & _linkStatus) > 0)
				{
					if (BeforeDisconnect != null) BeforeDisconnect(this);
				}
			}
			catch(Exception Exp)
			{
				ULog.ThreadLog.Error(Exp);
			}
			try
			{
				if (_LogsPipeline != null) _LogsPipeline.Dispose();
				_LogsPipeline = null;
			}
			catch (Exception Exp)
			{
				ULog.ThreadLog.Error(Exp);
			}
			Disconnect();
		}

		/// <summary>
		/// Tears the session down and can be called on a link that is already closed. It stops log
		/// replication and sends an unencrypted "bye" only while the transport is connected,
		/// ignoring any send error. It then closes the link and clears token, user, service,
		/// licence and rights. When the link was open, listeners get LinkStatusChange once with
		/// Disconnecting and once more with DisConnected.
		/// </summary>
		public void Disconnect()
		{
			if (_LogsReplication != null)
			{
				_LogsReplication.Dispose();
				_LogsReplication = null;
			}
			if (_RepLink.IsConnected)
			{
				_linkChanges = RepClient.Constantes.RepLinkChange.Disconnecting;
				_linkStatus |= RepClient.Constantes.RepLinkStatus.Changing;
				if (LinkStatusChange != null) LinkStatusChange(this);
				try
				{
					VNWPacket P=VNWPacket.BuildQuery("bye", "");
					P.SetEncryption(VNWCrypting.None);
					_RepLink.SendMsg(P);
				}
				catch { }
			}
			_RepLink.Close();
			_CurrentToken = null;
			_CurrentUser = null;
			_CurrentService = null;
			_CurrentLicence = null;
			_CurrentRights = new IOLicence.Rights(false);
			_CurrentRights[IOLicence.CSTRights.ConnectedRepRight] = false;
			_linkChanges = RepClient.Constantes.RepLinkChange.None;
			_linkStatus = RepClient.Constantes.RepLinkStatus.DisConnected;
			if (LinkStatusChange != null) LinkStatusChange(this);
		}

		/// <summary>
		/// Sends the work as XML in an ENQUEUE query; a non-OK answer is thrown with the service's
		/// error text.
		/// </summary>
		public void EnqueueWork(TemplateObjet.ProgressTraitment QueueTraitment, RepQueuedWork Work,DateTime executionDate=new DateTime())
		{
			VNWPacket Q = VNWPacket.BuildQuery("ENQUEUE", Work.ToXml());
			RepMessage Ans = Send(QueueTraitment, Q);
			if (Ans.AnswerCode != RepProtocol.OK) throw new Exception(Ans.StrErr);
		}
        /// <summary>
        /// Synchronous request. The link lock is held while the packet is sent and while
        /// WaitMessage returns the complete answer, so two threads never read each other's replies.
        /// A null answer disconnects the link, and NoSqlLink and OperationCanceled become
        /// exceptions. Every other code, errors included, is returned for the caller to check.
        /// </summary>
        public RepMessage Send(TemplateObjet.ProgressTraitment SendTraitment, VNWPacket Query)
        {
            if (Thread.CurrentThread == _RepLink.ListenThread)
                throw new UEG_Exception(CodeExceptionUEG.ErrSendCalledFromSocketThread);
            RepMessage Msg = null;

            SendTraitment.CancelableEnterMonitor(_LinkAccessSyncObj);
            try
            {
                if (!_RepLink.IsConnected)
                    throw new System.IO.IOException();

                _RepLink.SendMsg(Query);
                Msg = WaitMessage(SendTraitment);
                if (Msg == null)
                {
                    Disconnect();
                    throw new System.IO.IOException(LoadPack.Translate("Réponse du service inattendue : message de type «null»"));
                }
                switch (Msg.AnswerCode)
                {
                    case RepProtocol.NoSqlLink:
                        throw new UEG_Exception(CodeExceptionUEG.CSTRepClientSendExceptionNoSQLLinK);
                    case RepProtocol.OperationCanceled:
                        throw new CancelException();
                    default:
                        return Msg;
                }
            }
            finally { Monitor.Exit(_LinkAccessSyncObj); }
        }

        /// <summary>
        /// Builds a plain text command and sends it unencrypted.
        /// </summary>
        public RepMessage Send(TemplateObjet.ProgressTraitment SendTraitment, string Query)
        {
            VNWPacket p = VNWPacket.BuildQuery(Query);
            p.SetEncryption(VNWCrypting.None);
            return Send(SendTraitment, p);
        }

        /// <summary>
        /// Same as Send(string), but the packet goes at the Weak encryption level.
        /// </summary>
        public RepMessage SendSecurized(TemplateObjet.ProgressTraitment SendTraitment, string Query)
        {
            VNWPacket p = VNWPacket.BuildQuery(Query); // encrypted using des
            p.SetEncryption(VNWCrypting.Weak);
            return Send(SendTraitment, p);
        }

		/// <summary>
		/// Collects one answer. Packets with iResponse above 200 end it, while codes up to 200 are
		/// intermediate. Ack removes the response timeout, CancelString stores the id used to
		/// abort, and AnswerData packets are buffered and merged with the final packet into one
		/// RepMessage. A packet that is not an answer throws.
		/// </summary>
		private RepMessage WaitMessage(TemplateObjet.ProgressTraitment SendTraitment)
		{
			Int32 WaitTime = 0;
			Int32 LocalWaitResponseTimeOut = _DefaultWaitResponseTimeOut;
			RepMessage Msg = null;

			String IdCancel = "";
			List<VNWPacket> _receivedPackets = new List<VNWPacket>();
			try
			{
				do
				{
					VNWPacket P = null;
                    do
                    {
                        try
                        {
                            // Each wait lasts _CancelCheckThreesold (3000 ms). A timeout is the
                            // moment to check cancellation, the stall limit and the response
                            // timeout before waiting again.
                            P = _RepLink.WaitNewMsg(_CancelCheckThreesold);
                            if (P == null) throw new System.Exception();
                        }
                        catch (TimeoutException Exp)
                        {
                            // checks the user is not waiting from a cancelation response
                            if (IdCancel != "")
                            {
                                // This runs only when the service has sent a cancel id and the
                                // user has cancelled. A separate connection then sends HELLO,
                                // ABORT with that id, and BYE, and the id is cleared so the abort
                                // goes out once.
                                try { SendTraitment.CancelCheck(); }
                                catch
                                {
                                    try
                                    {
                                        VNWClient client = new VNWClient();
                                        try
                                        {
                                            client.Open(this.Host, this.Port);
                                            client.SendMsg(VNWPacket.BuildQuery("HELLO"));
                                            client.SendMsg(VNWPacket.BuildQuery("ABORT", IdCancel));
                                            client.SendMsg(VNWPacket.BuildQuery("BYE"));
                                            IdCancel = "";
                                            // This loop ends only when WaitNewMsg throws. The
                                            // finally then closes the side link, the outer catch
                                            // swallows the exception, and the main wait goes on.
                                            while (true)
                                            {
                                                // Server will force-kill the link in <5mns
                                                client.WaitNewMsg(2000);
                                            }
                                        }
                                        finally
                                        {
                                            client.Close();
                                        }
                                    }
                                    catch { }
                                }

                            }

                            // Example with the 20000 ms default: WaitTime is 18000 after six
                            // timeouts and 21000 after the seventh, which rethrows the
                            // TimeoutException. That exception is not an IOException, so it leaves
                            // without a disconnect. With -1, set through the property or by an
                            // Ack, only the five-minute stall check can end the wait.
                            WaitTime += _CancelCheckThreesold;
                            if (_RepLink.StalledTime.TotalMinutes > 5)
                                throw new System.TimeoutException(LoadPack.Translate("Le lien TCP/IP semble avoir été brisé par une passerelle intermédiaire : le parti connecté ne s'est pas manifesté dans le délai imparti !!"));
                            if (LocalWaitResponseTimeOut != -1)
                            {
                                if (WaitTime > LocalWaitResponseTimeOut) throw Exp;
                                continue;
                            }
                            else continue;
                        }
                    } while (P == null);

                    if (P.Type == VNWTypePacket.ANSWER)
					{
						// Codes above 200 are final. When data packets were buffered, the final
						// packet is appended after them and the buffer is cleared.
						if (P.iResponse > 200)
						{
							if (_receivedPackets.Count > 0)
							{
								_receivedPackets.Add(P);
								Msg = new RepMessage(_receivedPackets.ToArray());
							}
							else
							{
								Msg = new RepMessage(P);
							}
							_receivedPackets.Clear();
						}
						else
						{
							switch ((RepProtocol)P.iResponse)
							{
								// reinit timeout time on acknoledging
								case RepProtocol.Ack:
									LocalWaitResponseTimeOut = -1;
									break;
								case RepProtocol.CancelString:
									IdCancel = P.Data;
									break;
								case RepProtocol.AnswerData:
									_receivedPackets.Add(P);
									break;
							}
						}
					}
					else
					{
						// houla, post mortem !!??
						P = null;
						throw new Exception("Type de paquet non attendu!!?");
					}
				}
				while (Msg == null);
			}
			catch (IOException Exp)
			{
				// Transport errors disconnect the link and are reported as a generic communication
				// error. When BrokeReason holds another reason, such as one set by a KICKED notice
				// that arrived before the drop, its description is shown instead.
				Disconnect();
				Msg = null;
				if (BrokeReason == RepClient.Constantes.RepBrokeReason.Unknown || RepClient.Constantes.RepBrokeReason.NotBroken == BrokeReason || RepClient.Constantes.RepBrokeReason.Disconnect == BrokeReason)
				{
					throw new Exception(LoadPack.Translate("Erreur de communication avec le service"), Exp);
				}
				else
				{
					throw new Exception(LoadPack.StringFormat("Le service de réplication a mis fin prématurément à la connexion avec le message suivant : «{0}»",EnumDescription.ReturnDescription(BrokeReason)));
				}
			}
			return Msg;
		}



		/// <summary>
		/// "on" or "off", in any case, toggles Securized and notifies listeners; other payloads are
		/// ignored.
		/// </summary>
		bool SecureLineNotice(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			switch (NoticeMsg.ToLower())
			{
				case "on":
					_linkStatus |= RepClient.Constantes.RepLinkStatus.Securized;
					if (LinkStatusChange != null) LinkStatusChange(this);
					break;
				case "off":
					_linkStatus &= ~RepClient.Constantes.RepLinkStatus.Securized;
					if (LinkStatusChange != null) LinkStatusChange(this);
					break;
			}
			return false;
		}

		/// <summary>
		/// The service state is replaced only when the XML parses to a non-null state, but
		/// ServiceStateChange is raised on every REPSTAT notice.
		/// </summary>
		bool OnRepStat(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{

			RepState newStat = RepState.LoadFromXML(NoticeMsg);
			if (newStat != null) _ServiceState = newStat;
				if (ServiceStateChange != null) ServiceStateChange(this);
			return false;
		}

		/// <summary>
		/// Stores the reason named in the notice, parsed as a RepBrokeReason member name with
		/// case-sensitive matching. It only records the reason, which WaitMessage uses if the link
		/// then fails. An unknown name makes Enum.Parse throw.
		/// </summary>
		bool KickNotice(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			_BrokeReason = (RepClient.Constantes.RepBrokeReason)Enum.Parse(typeof(RepClient.Constantes.RepBrokeReason), NoticeMsg);
			return false;
		}

		/// <summary>
		/// Replaces the rights wholesale with the notice content. ConnectedRepRight is not forced
		/// on here, unlike in LoadUserInfoThread.
		/// </summary>
		bool ChangedRightsNotice(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			_CurrentRights = IOLicence.Rights.FromString(NoticeMsg);
			if (RightsChanged != null)
				RightsChanged(this);
			return false;
		}

		/// <summary>
		/// Parses "true" or "false" and raises IsolationModeChanged only when the value differs
		/// from the cached service info. The notice is ignored while no service info is loaded.
		/// </summary>
		bool ChangedIsolationMode(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			RepServerInfos serverInfos = CurrentService;
			if (serverInfos != null)
			{
				Boolean newIsolationMode = Convert.ToBoolean(NoticeMsg, CultureInfo.InvariantCulture);
				if (serverInfos.IsolatedMode != newIsolationMode)
				{
					serverInfos.IsolatedMode = newIsolationMode;
					if (IsolationModeChanged != null)
						IsolationModeChanged(this);
				}
			}
			return false;
		}

		/// <summary>
		/// Same pattern as ChangedIsolationMode, applied to ModeEcoleCaisse and
		/// ModeEcoleCaisseChanged.
		/// </summary>
		bool ChangedModeEcole(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			RepServerInfos serverInfos = CurrentService;
			if (serverInfos != null)
			{
				Boolean newModeEcole = Convert.ToBoolean(NoticeMsg, CultureInfo.InvariantCulture);
				if (serverInfos.ModeEcoleCaisse != newModeEcole)
				{
					serverInfos.ModeEcoleCaisse = newModeEcole;
					if (ModeEcoleCaisseChanged != null)
						ModeEcoleCaisseChanged(this);
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the reload on a new thread, so the handler returns at once and the Send inside
		/// LoadUserInfos does not run on the thread that delivered this notice. Payloads other than
		/// "userinfos", in any case, are ignored.
		/// </summary>
		bool ReloadCmd(NetworkLayer.Comm.VNWClient Source, String Notice, string NoticeMsg)
		{
			if (NoticeMsg.ToLower() == "userinfos")
			{
				new Thread(new ThreadStart(LoadUserInfos)).Start();
			}
			return false;
		}

		public static Version NETPlatformMinimumVersion()
		{
			return new Version(2, 0, 50727, 3600);
		}

		/// <summary>
		/// Returns the highest entry by natural ordering, or "NONE" when the list is empty. The
		/// "#"-coded errors of GetFrameworkVersions give "ERROR" plus the message, such as
		/// "ERROR#1" when the NDP key is missing; other errors give just "ERROR".
		/// </summary>
		public static string GetFrameworkVersion()
		{
			try
			{
				// sets of extracted name of each frameworks
				List<string> frameworks = RepStream.GetFrameworkVersions();
				if (frameworks.Count > 0)
				{
					frameworks.Sort(NaturalComparer.Comp);
					frameworks.Reverse();
					return frameworks[0];
				}
				return "NONE";
			}
			catch (Exception e)
			{
				if (e.Message[0] == '#') return "ERROR" + e.Message;
				else return "ERROR";
			}
		}

		/// <summary>
		/// Returns the Version value only when Install reads as 1; a missing or non-numeric Install
		/// value gives null.
		/// </summary>
		private static string _GetInstallFlag(Microsoft.Win32.RegistryKey key)
		{
			Int32 isInstalled = 0;
			Int32.TryParse(Convert.ToString(key.GetValue("Install")), out isInstalled);
			if (isInstalled == 1) return Convert.ToString(key.GetValue("Version"));
			return null;
		}

		/// <summary>
		/// Walks the .NET Framework setup keys under HKLM. For keys from "v4" up, it reads the Full
		/// entry, falls back to Client, and appends " Full" or " Client". Older keys such as "v3.5"
		/// give their Version value as it is. Keys whose default value is "deprecated", or whose
		/// second character is not a digit, are skipped. The result is sorted in natural order,
		/// newest first.
		/// </summary>
		public static List<string> GetFrameworkVersions()
		{
			List<string> result = new List<string>();
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP"))
			{
				if (key == null) throw new Exception("#1");
				foreach (String subKeyName in key.GetSubKeyNames())
				{
					if (subKeyName.StartsWith("v") && subKeyName.Length > 1)
					{
						Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(subKeyName);
						if (key == null) throw new Exception("#2");
						String install = subKey.GetValue("") as String;
						if (install == null || install != "deprecated")
						{
							int f = 0;
							if (Int32.TryParse(subKeyName.Substring(1, 1), out f))
							{
								if (f >= 4)
								{
									Microsoft.Win32.RegistryKey fullKey = subKey.OpenSubKey("Full");
									if (fullKey != null)
									{
										string v = RepStream._GetInstallFlag(fullKey);
										if (v != null) result.Add(v + " Full");
									}
									else
									{
										Microsoft.Win32.RegistryKey clientKey = subKey.OpenSubKey("Client");
										if (clientKey != null)
										{
											String v = RepStream._GetInstallFlag(clientKey);
											if (v != null) result.Add(v + " Client");
										}
									}
								}
								else
								{
									if ((int)subKey.GetValue("Install") == 1)
									{
										string v = _GetInstallFlag(subKey);
										if (v != null) result.Add(v);
									}
								}
							}
						}
					}
				}
			}
			if (result.Count > 0)
			{
				result.Sort(NaturalComparer.Comp);
				result.Reverse();
			}
			return result;
		}

		/// <summary>
		/// Splits each version on dots and reads the first two parts as numbers. "4.7.03062 Full"
		/// gives 4 and 7 and returns true, while a 4.6 entry does not match. Any parse error, such
		/// as a version without a dot, returns false for the whole check.
		/// </summary>
		public static bool CheckNET4Framework()
		{
			List<string> frameworks = new List<string>();
			try
			{
				foreach (string n in GetFrameworkVersions())
				{
					string[] numbers = n.Split('.');
					Int32 major = Convert.ToInt32(numbers[0]);
					Int32 minor = Convert.ToInt32(numbers[1]);
					if ((major == 4 && minor >= 7) || major > 4) return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Checks physical memory against the minimum for the product type and, for the local
		/// replicator, the Windows version. Failures throw UEG_Exception, and other product types
		/// pass without any check.
		/// </summary>
		public static void CheckPreRequisite(int AppliType)
		{
			int UcbPhysicalMemory = SystemInformations.Collect().PhysicalMemory;

			switch (AppliType)
			{
				case CSTProduct.LocalReplicator:
					if (UcbPhysicalMemory < LoadPack.RepClientMinMemory) throw new UEG_Exception(CodeExceptionUEG.TPUnEnoughMemoryCpuError, UcbPhysicalMemory, LoadPack.RepClientMinMemory);
					switch (Environment.OSVersion.Platform)
					{
						case PlatformID.Win32NT:
							switch (Environment.OSVersion.Version.Major)
							{
								// For major version 5, minor 1 needs build 2600 or later and minor
								// 2 needs build 3790 or later; any other minor fails.
								case 5: // pour windows xp Service Pack 3+
									switch (Environment.OSVersion.Version.Minor)
									{
										case 1:
											if (Environment.OSVersion.Version.Build < 2600)
												throw new UEG_Exception(CodeExceptionUEG.RequerimentWindowsVersionError);
											break;
										case 2:
											if (Environment.OSVersion.Version.Build < 3790)
												throw new UEG_Exception(CodeExceptionUEG.RequerimentWindowsVersionError);
											break;
										default:
											throw new UEG_Exception(CodeExceptionUEG.RequerimentWindowsVersionError);
									}
									break;
								// Major version 6 needs build 6001 or later. Every other major
								// version, higher ones included, fails in the default branch.
								case 6: // pour windows vista et supérieur
									if (Environment.OSVersion.Version.Build < 6001)
										throw new UEG_Exception(CodeExceptionUEG.RequerimentWindowsVersionError);
									break;
								default: // pour quelque chose d'inconnu on sort en erreur hein ??
									throw new UEG_Exception(CodeExceptionUEG.RequerimentWindowsVersionError);
							}
							break;

						// Unix platforms pass with only the memory check; any platform other than
						// Win32NT and Unix fails.
						case PlatformID.Unix:   // genre MACOS ?
							break;
						default: // cas non prévu, on sort
							throw new UEG_Exception(CodeExceptionUEG.RequerimentWindowsVersionError);
					}
					break;
				// The daemon only has its own memory minimum checked.
				case CSTProduct.LocalDaemon:
					if (UcbPhysicalMemory < LoadPack.RepDaemonMinMemory) throw new UEG_Exception(CodeExceptionUEG.TPUnEnoughMemoryCpuError, UcbPhysicalMemory, LoadPack.RepDaemonMinMemory);
					break;
			}
			return;
		}

		/// <summary>
		/// Reads both fields once into locals and returns false when either is missing, as after
		/// Disconnect. PosCount counts as 0 when the licence does not define it.
		/// </summary>
		public Boolean HaveUserNegoceAvailable()
		{
			RepConnectedUser user = _CurrentUser;
			IOLicence.IOLicence licence = _CurrentLicence;
			if (licence == null || user == null) return false;

			// a profile table token is always allowed
			if (user.ProfilToken == TokenKind.ProfilTable) return true;
			else
			{
				// otherwise only a standard token on a licence with point of sale seats is allowed
				return user.ProfilToken == TokenKind.Standard &&
					licence.GetValueInt32(IOLicence.IOLicenceOptions.PosCount, 0) > 0;
			}
		}

		/// <summary>
		/// Strips the "me" host prefix, in its https or http form, so the rest is used as a server
		/// file path. Null is returned unchanged, and other strings pass through as they are.
		/// </summary>
		private string CompatibilityFilename(String url)
		{
			if (url == null) return url;
			var l_url = url;
			if (l_url.StartsWith("https://me/")) l_url = l_url.Substring("https://me/".Length);
			else if (l_url.StartsWith("http://me/")) l_url = l_url.Substring("http://me/".Length); //old scales
			return l_url;
		}

		/// <summary>
		/// Absolute http or https paths are downloaded as given. Anything else is treated as a
		/// server file path and fetched through Files.Download with the path URL-escaped. A null
		/// HTTP client is reported as FileNotFoundException.
		/// </summary>
		public HttpClient.DownloadedFile DownloadFile(TemplateObjet.ProgressTraitment downloadTraitment,String serverFilePath,String outPath=null,Boolean resume=true, Int32 maxRetries=10)
		{
			var httpClient = this.WebAPI.GetHttpClient();
			if (httpClient == null) throw new FileNotFoundException("Non connecté !");
			serverFilePath = CompatibilityFilename( serverFilePath);
			if(serverFilePath.StartsWith("http://") || serverFilePath.StartsWith("https://"))
			{
				return httpClient.Download(downloadTraitment,serverFilePath, outPath,resume,maxRetries);
			}
			return httpClient.Download(downloadTraitment, "/core/api/Files.Download?file=" + Uri.EscapeDataString(serverFilePath), outPath,resume,maxRetries);
		}

		/// <summary>
		/// Opens the file read-only, letting other readers share it, and disposes it after the
		/// stream overload returns.
		/// </summary>
		public String UploadFile(TemplateObjet.ProgressTraitment uploadTraitment, String sourceFilename, String serverFilePath = null, Boolean resume = true,Int32 maxRetries=10)
		{
			using (Stream sourceStream = File.Open(sourceFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return UploadFile(uploadTraitment, sourceStream, serverFilePath,resume,maxRetries);
			}
		}

		/// <summary>
		/// Requires a connected HTTP client and a non-empty path, normalises the path like
		/// DownloadFile does, and asks Files.Delete to remove it.
		/// </summary>
		public void DeleteFile(TemplateObjet.ProgressTraitment traitment, String serverFilePath)
		{
			var httpClient = this.WebAPI.GetHttpClient();
			if (httpClient == null) throw new FileNotFoundException("Non connecté !");
			if (serverFilePath == null || serverFilePath == "") throw new FileNotFoundException("Aucun nom de fichier fourni !");
			serverFilePath = CompatibilityFilename(serverFilePath);
			httpClient.DownloadString(string.Format("/core/api/Files.Delete?file={0}", Uri.EscapeDataString(serverFilePath)));
		}

		/// <summary>
		/// Uploads from the stream's current position to the end. Without a server path, a
		/// temporary name is requested first. A stream that cannot seek sends length -1 and never
		/// resumes.
		/// </summary>
		public String UploadFile(TemplateObjet.ProgressTraitment uploadTraitment, Stream sourceStream, String serverFilePath=null,Boolean resume=true,Int32 maxRetries=10)
		{
			if (!sourceStream.CanSeek) resume = false;
			var httpClient = this.WebAPI.GetHttpClient();
			if (httpClient == null) throw new FileNotFoundException("Non connecté !");
			if (serverFilePath == null || serverFilePath=="")
			{
				serverFilePath = httpClient.DownloadString("/core/api/Files.GetTmpFilename");
			}
			String result = null;
			long baseStreamPosition = sourceStream.Position;
			long streamLength = -1;
			if (sourceStream.CanSeek) streamLength = sourceStream.Length - baseStreamPosition;
			else resume = false;
			// "maxRetries-- >= 0" runs the body up to maxRetries + 1 times, so 11 attempts with
			// the default of 10.
			while (maxRetries-- >= 0) //retry loop
			{
				try
				{
					long resumePos = 0;
					if (resume)
					{
						try
						{
							// The server reports how many bytes of the file it already holds. A
							// 404 counts as nothing stored, and other web errors go to the retry
							// handling below.
							long.TryParse(httpClient.DownloadString(string.Format("/core/api/Files.FileSize?file={0}&zeroIfNotFound=true", Uri.EscapeDataString(serverFilePath))), out resumePos);
						}
						catch (WebException w)
						{
							HttpWebResponse w2 = w.Response as HttpWebResponse;
							if (w2 == null || w2.StatusCode != HttpStatusCode.NotFound)
							{
								throw;
							}
						}
						// Example: starting at position 100 in a 1000-byte stream gives
						// streamLength 900. If the server already holds 400 bytes, the stream
						// seeks to 500, and the request sends the remaining 500 bytes with
						// startAt=400 and expectedSize=900.
						sourceStream.Seek(baseStreamPosition + resumePos, SeekOrigin.Begin);
					}
					else if (sourceStream.CanSeek) sourceStream.Seek(baseStreamPosition, SeekOrigin.Begin);
					result = httpClient.Upload(uploadTraitment, string.Format("/core/api/Files.Upload?file={0}&startAt={1}&expectedSize={2}", Uri.EscapeDataString(serverFilePath), resumePos, streamLength), sourceStream, streamLength - resumePos, true, "application/binary");
					break;
				}
				catch(WebException w){
					// A 404 or 403 response fails at once. Other web errors are retried until the
					// counter drops below zero, and exceptions other than WebException are not
					// caught and end the upload.
					HttpWebResponse w2 = w.Response as HttpWebResponse;
					if (w2 != null)
					{
						if (w2.StatusCode == HttpStatusCode.NotFound || w2.StatusCode == HttpStatusCode.Forbidden)
						{
							throw;
						}
					}
					if (maxRetries < 0) // None webcore specific exception 
					{
						throw;
					}
				}
			}
			return result;

		}
	}
}
