using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using IOLicence;
using logger;
using NetworkLayer.Comm;
using NetworkLayer.Utilitaires;
using Npgsql;
using RepClient;
using RepClient.RepMessaging;
using TemplateObjet;

namespace Replicateur
{
	/// <summary>
	/// Le service : accepte les postes sur Adresse:Port, leur répond dans le protocole de RepStream, exécute leurs
	/// travaux sur PostgreSQL, sert l'API HTTP et répond aux demandes d'annonces.
	/// </summary>
	public class Service : IDisposable
	{
		private class Session
		{
			public VNWSlot Slot;
			public bool Bonjour;
			public string NomUtilisateur = "";
			public string Poste = "";
			public string Defi = "";
			public Utilisateur Utilisateur;
			public string SessionWeb = "";
		}

		private class Travail
		{
			public volatile bool Annule;
			public NpgsqlCommand Commande;
		}

		public readonly Reglages Reglages;
		public readonly string DossierFichiers;
		public readonly ULog Logs;
		/// <summary>Tâches des modules chargés (PlugInfos...)</summary>
		public Taches Taches;
		private readonly Certificat _Certificat;
		private readonly ConcurrentDictionary<int, Session> _Sessions = new ConcurrentDictionary<int, Session>();
		private readonly ConcurrentDictionary<string, Travail> _Travaux = new ConcurrentDictionary<string, Travail>();
		private readonly ConcurrentDictionary<int, string> _Caisses = new ConcurrentDictionary<int, string>();
		private TcpListener _Ecoute;
		private ApiHttp _Api;
		private NewAnnouncer _Annonceur;
		private int _DernierId;

		public Service(Reglages Reglages, string DossierBase)
		{
			this.Reglages = Reglages;
			DossierFichiers = Path.GetFullPath(Path.Combine(DossierBase, Reglages.DossierFichiers));
			Directory.CreateDirectory(DossierFichiers);
			Logs = ULog.AppLog.CreateLogOperation("replicateur");
			_Certificat = new Certificat(Reglages.NomHote);
		}

		public string Version
		{
			get { return Reglages.Version != "" ? Reglages.Version : LoadResources.LoadPack.ProductVersion.ToString(); }
		}

		public void Demarrer()
		{
			_Ecoute = new TcpListener(IPAddress.Parse(Reglages.Adresse), Reglages.Port);
			_Ecoute.Start();
			new Thread(Accepter) { IsBackground = true, Name = "accepte" }.Start();
			_Api = new ApiHttp(this);
			if (Reglages.Annonces)
			{
				NewAnnouncer.BroadcastIPv4 = IPAddress.Parse(Reglages.DiffusionIPv4);
				NewAnnouncer.BroadcastIPv6 = IPAddress.Parse(Reglages.DiffusionIPv6);
				_Annonceur = new NewAnnouncer(Logs);
				_Annonceur.AddService(IOLicence.IOLicence.CreateLicenceFromString(Reglages.Licence),
					new RepConfig { HostName = Reglages.NomHote, ListenAddress = Reglages.Adresse, ListenPort = (ushort)Reglages.Port });
				_Annonceur.Start();
			}
			Logs.Info("Service de réplication (remplaçant) à l'écoute sur {0}:{1}, API HTTP sur le port {2}", Reglages.Adresse, Reglages.Port, Reglages.Port + WebAPI.WebPortOffset);
			Taches = new Taches(this);
			foreach (string l in Taches.Lignes()) Logs.Info("Tâche {0}", l);
			foreach (var t in Reglages.Taches)
				try { Taches.Lancer(t.Utilisateur, t.Numero, t.Args); }
				catch (Exception e) { Logs.Warning(e, "Tâche {0} au démarrage", t.Numero); }
		}

		public void Dispose()
		{
			if (_Annonceur != null) _Annonceur.Stop();
			if (_Api != null) _Api.Dispose();
			if (_Ecoute != null) _Ecoute.Stop();
			foreach (var s in _Sessions.Values) s.Slot.Close();
		}

		/// <summary>Envoie un avis à chaque utilisateur connecté.</summary>
		public void Avis(string Tete, string Message)
		{
			foreach (var s in _Sessions.Values.Where(x => x.Utilisateur != null))
				try { s.Slot.SendNotice(Tete, Message); } catch (IOException) { }
		}

		/// <summary>Déconnecte chaque utilisateur, en lui donnant la raison (RepBrokeReason).</summary>
		public void Expulser(string Raison)
		{
			Avis("KICKED", Raison);
			foreach (var s in _Sessions.Values.Where(x => x.Utilisateur != null)) s.Slot.Close();
		}

		internal bool SessionWebConnue(string Jeton)
		{
			return !string.IsNullOrEmpty(Jeton) && _Sessions.Values.Any(s => s.Utilisateur != null && s.SessionWeb == Jeton);
		}

		public string ChaineConnexion()
		{
			var url = VNWURL.FromString(Reglages.BaseParams);
			return new NpgsqlConnectionStringBuilder
			{
				Host = url.Host, Port = url.Port > 0 ? url.Port : 5432, Username = url.User, Password = url.Password,
				Database = url.Path.TrimStart('/'), Pooling = false
			}.ToString();
		}

		private void Accepter()
		{
			try
			{
				while (true)
				{
					var s = new Session { Slot = new VNWSlot(Interlocked.Increment(ref _DernierId), _Ecoute.AcceptTcpClient()) };
					s.Slot.EndPointCaps.SupportZipping = Reglages.SeuilCompression;
					_Sessions[s.Slot.Id] = s;
					new Thread(() => Servir(s)) { IsBackground = true, Name = "poste " + s.Slot.Id }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void Servir(Session s)
		{
			try
			{
				VNWPacket q;
				while ((q = s.Slot.Receive()) != null)
				{
					if (q.Type != VNWTypePacket.Query) continue;
					string args;
					string cmd = q.Command(out args);
					if (cmd == "bye") break;
					try { Traiter(s, q, cmd, args); }
					catch (IOException) { break; }
					catch (Exception e)
					{
						Logs.Warning(e, "Commande {0} en échec", cmd);
						Repondre(s, q, RepProtocol.Failed, e.Message);
					}
				}
			}
			finally
			{
				Session x;
				_Sessions.TryRemove(s.Slot.Id, out x);
				s.Slot.Close();
			}
		}

		private void Repondre(Session s, VNWPacket Q, RepProtocol Code, string Texte, params string[] Donnees)
		{
			foreach (string d in Donnees) s.Slot.SendAnswer((int)RepProtocol.AnswerData, d, Q.Encryption);
			s.Slot.SendAnswer((int)Code, Texte ?? Code.ToString(), Q.Encryption);
		}

		private void Traiter(Session s, VNWPacket Q, string Cmd, string Args)
		{
			if (Cmd != "hello" && !s.Bonjour) { Repondre(s, Q, RepProtocol.NeedHelloFirst, null); return; }
			switch (Cmd)
			{
				case "hello":
					s.Bonjour = true;
					if (Args.Contains("zipping=\"disable\"")) s.Slot.EndPointCaps.SupportZipping = 0;
					Repondre(s, Q, RepProtocol.OK, null, "allowed protocol: " + RepStream.ClientSupportedProtocolVersion);
					return;
				case "options":
					foreach (string o in Args.Split(','))
						if (o.Trim() == "IndependantMessage=1") s.Slot.EndPointCaps.ProtocolFlags |= VNWCapabilities.PacketOptions.IndependantMessage;
					Repondre(s, Q, RepProtocol.OK, null);
					return;
				case "serverinfos":
					var infos = new RepServerInfos
					{
						HostName = Reglages.NomHote, NoMagasin = Reglages.NoMagasin, ListenPort = Reglages.Port, IsSureNetwork = Reglages.ReseauSur, ProductRevision = Version,
						NUR = 1, CompressionLayer = "gzip", ZipPoint = Reglages.SeuilCompression, LicenceString = Reglages.Licence,
						PEMCertificate = _Certificat.PEM, CertificateFingerPrint = _Certificat.X509.Thumbprint
					};
					Repondre(s, Q, RepProtocol.OK, null, infos.ToXml());
					return;
				case "checkkey":
					Repondre(s, Q, RepProtocol.OK, null, VNWAuthChallengeResponse.AnswerChallenge(_Certificat.Cle, Args));
					return;
				case "deskey":
					// «#(DESSession) clé chiffrée par notre clé publique, en base64»
					string[] p = Args.Split(' ');
					s.Slot.EndPointCaps.SetKey(VNWCryptingMethod.DESSession, _Certificat.Cle.Decrypt(Convert.FromBase64String(p[p.Length - 1]), false));
					Repondre(s, Q, RepProtocol.OK, null);
					return;
				case "user":
					// «nom *identifiant du poste*»
					int i = Args.IndexOf(" *");
					s.NomUtilisateur = i < 0 ? Args : Args.Substring(0, i);
					s.Poste = i < 0 ? "" : Args.Substring(i + 2).TrimEnd('*');
					s.Defi = Guid.NewGuid().ToString("N");
					s.Utilisateur = null;
					Repondre(s, Q, RepProtocol.OK, null, "<" + s.Defi + ">");
					return;
				case "register":
					string[] r = Args.Split(' ');
					int caisse = int.Parse(r[0]);
					string poste = _Caisses.GetOrAdd(caisse, s.Poste);
					if (poste != s.Poste && !(r.Length > 1 && r[1] == "force")) { Repondre(s, Q, RepProtocol.CaisseAlreadyAffected, null); return; }
					_Caisses[caisse] = s.Poste;
					Repondre(s, Q, RepProtocol.OK, null);
					return;
				case "pass":
					Pass(s, Q, Args);
					return;
				case "abort":
					Travail t;
					if (!_Travaux.TryGetValue(Args.Trim(), out t)) { Repondre(s, Q, RepProtocol.Failed, "Aucune commande en cours sous ce numéro"); return; }
					t.Annule = true;
					var c = t.Commande;
					if (c != null) c.Cancel();
					Repondre(s, Q, RepProtocol.OK, null);
					return;
			}
			if (s.Utilisateur == null) { Repondre(s, Q, RepProtocol.NeedRights, null); return; }
			switch (Cmd)
			{
				case "userinfos":
					var u = new RepConnectedUser(s.Slot)
					{
						Name = s.Utilisateur.Nom, Rights = s.Utilisateur.Droits, BaseParams = Reglages.BaseParams, WebSessionId = s.SessionWeb,
						ProfilToken = TokenKind.Standard, SecurizedLink = s.Slot.EndPointCaps.CryptingMethod != VNWCryptingMethod.None, SureLink = Reglages.ReseauSur
					};
					Repondre(s, Q, RepProtocol.OK, null, u.ToXml());
					return;
				case "enqueue":
					Executer(s, Q, Args);
					return;
			}
			Repondre(s, Q, RepProtocol.UnknowedCmd, null);
		}

		private void Pass(Session s, VNWPacket Q, string Args)
		{
			var u = Reglages.Utilisateurs.FirstOrDefault(x => x.Nom == s.NomUtilisateur);
			string[] a = Args.Split(' ');
			bool ok;
			if (a[0] == "maintenance-access") ok = u != null && Args.Substring(a[0].Length + 1) == u.MotDePasse;
			else ok = u != null && s.Defi != "" && a[a.Length - 1] == VNWAuthChallengeResponse.GetResponse("_" + Md5Hash.HexaHash(Encoding.UTF8.GetBytes(u.MotDePasse)), s.Defi);
			s.Defi = "";
			if (!ok)
			{
				Logs.Warning("Mot de passe refusé pour «{0}»", s.NomUtilisateur);
				Repondre(s, Q, RepProtocol.AccessDenied, EnumDescription.ReturnDescription(RepProtocol.AccessDenied));
				return;
			}
			s.Utilisateur = u;
			s.SessionWeb = Guid.NewGuid().ToString("N");
			Logs.Info("«{0}» connecté depuis {1}", u.Nom, s.Slot.RemoteHostIP);
			Repondre(s, Q, RepProtocol.OK, null);
			foreach (var avis in Reglages.AvisALaConnexion) s.Slot.SendNotice(avis.Tete, avis.Message);
		}

		/// <summary>ENQUEUE : range le travail dans rep_file_travaux puis exécute ses requêtes dans l'ordre, en une transaction.</summary>
		private void Executer(Session s, VNWPacket Q, string Args)
		{
			var travail = RepQueuedWork.LoadFromXML(Args);
			if (travail == null) { Repondre(s, Q, RepProtocol.BadParams, null); return; }
			string id = Guid.NewGuid().ToString("N");
			var t = new Travail();
			_Travaux[id] = t;
			s.Slot.SendAnswer((int)RepProtocol.Ack, "", Q.Encryption);
			s.Slot.SendAnswer((int)RepProtocol.CancelString, id, Q.Encryption);
			NpgsqlConnection cn = null;
			int noTravail = 0;
			try
			{
				try
				{
					cn = new NpgsqlConnection(ChaineConnexion());
					cn.Open();
				}
				catch (Exception e)
				{
					Logs.Warning(e, "Base injoignable");
					Repondre(s, Q, RepProtocol.NoSqlLink, e.Message);
					return;
				}
				using (var depot = new NpgsqlCommand("insert into rep_file_travaux (libelle, utilisateur, travail) values (@libelle, @utilisateur, @travail) returning id", cn))
				{
					depot.Parameters.AddWithValue("libelle", travail.Libelle);
					depot.Parameters.AddWithValue("utilisateur", s.Utilisateur.Nom);
					depot.Parameters.AddWithValue("travail", Args);
					noTravail = (int)depot.ExecuteScalar();
				}
				string etat = "fait", erreur = null;
				RepProtocol code = RepProtocol.OK;
				try
				{
					using (var tx = cn.BeginTransaction())
					{
						foreach (string requete in travail.Requetes)
						{
							if (t.Annule) throw new CancelException();
							using (t.Commande = new NpgsqlCommand(requete, cn, tx))
								t.Commande.ExecuteNonQuery();
							t.Commande = null;
						}
						if (t.Annule) throw new CancelException();
						tx.Commit();
					}
				}
				catch (Exception e) when (e is CancelException || (e is PostgresException && ((PostgresException)e).SqlState == "57014"))
				{
					etat = "annulé"; code = RepProtocol.OperationCanceled; erreur = e.Message;
				}
				catch (Exception e) when (e is NpgsqlException || e is PostgresException)
				{
					etat = "erreur"; code = RepProtocol.Failed; erreur = e.Message;
				}
				using (var fin = new NpgsqlCommand("update rep_file_travaux set etat = @etat, erreur = @erreur, date_fin = now() where id = @id", cn))
				{
					fin.Parameters.AddWithValue("etat", etat);
					fin.Parameters.AddWithValue("erreur", (object)erreur ?? DBNull.Value);
					fin.Parameters.AddWithValue("id", noTravail);
					fin.ExecuteNonQuery();
				}
				Logs.Info("Travail {0} «{1}» : {2}", noTravail, travail.Libelle, etat);
				Repondre(s, Q, code, erreur);
			}
			finally
			{
				_Travaux.TryRemove(id, out t);
				if (cn != null) cn.Dispose();
			}
		}
	}
}
