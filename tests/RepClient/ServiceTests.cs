/*
 * Integration tests that drive RepStream against two in-process replacement services.
 * ServicesFixture creates the services once, and xUnit's class fixture shares them with every test
 * in ServiceTests. Each test opens its own RepStream, mostly through the fixture's Ouvrir, and
 * closes it at the end. Work left on the shared services is kept apart with GUID-named tables and
 * distinct file names. The tests cover login and version notices, service notices raised as client
 * events, and commands and queued database work with cancellation. They also cover file transfer
 * with resume, log replication, the log pipeline, and close then reopen of one stream.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IOLicence;
using logger;
using Npgsql;
using RepClient;
using RepClient.Api;
using RepClient.RepMessaging;
using Replicateur;
using TemplateObjet;
using Xunit;

namespace Tests.RepClientTests
{
	/// <summary>Deux services remplaçants en cours de test : l'un de la version du poste, l'autre plus récent (5.0, qui ouvre l'API web).</summary>
	public class ServicesFixture : IDisposable
	{
		public readonly Service Courant, Recent;

		public ServicesFixture()
		{
			Courant = Demarrer("");
			Recent = Demarrer("6.0.0.0");
		}

		/// <summary>
		/// Each call makes a service with its own GUID-named temporary folder and a free port,
		/// announcements off, and two users: admin with "*" rights and caisse with
		/// ConnectedRepRight only, the user R1 and R2 log in as.
		/// </summary>
		private static Service Demarrer(string Version)
		{
			string dossier = Path.Combine(Path.GetTempPath(), "replicateur-" + Guid.NewGuid().ToString("N"));
			var reglages = new Reglages { Port = PortLibre(), Version = Version, Annonces = false, DossierFichiers = "fichiers" };
			reglages.Utilisateurs.Add(new Utilisateur { Nom = "admin", MotDePasse = "admin", Droits = "*" });
			reglages.Utilisateurs.Add(new Utilisateur { Nom = "caisse", MotDePasse = "caisse", Droits = "ConnectedRepRight" });
			var service = new Service(reglages, dossier);
			service.Demarrer();
			return service;
		}

		/// <summary>Un port libre dont le port + 10 (API HTTP) l'est aussi.</summary>
		public static int PortLibre()
		{
			// Binding port 0 lets the system pick a free port, which is released at once; it is
			// kept only if port + 10 can be bound too, so 50123 is returned only when 50133 is
			// free.
			while (true)
			{
				var l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				int port = ((IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
				// Ports above 60000 are drawn again so port + 10 stays under the 65535 limit.
				if (port > 60000) continue;
				// A SocketException means port + 10 is taken, and the loop draws another port.
				try { var w = new TcpListener(IPAddress.Loopback, port + 10); w.Start(); w.Stop(); return port; }
				catch (SocketException) { }
			}
		}

		/// <summary>
		/// Opens and authenticates a RepStream on loopback to the given service's port; the caller
		/// must Close it.
		/// </summary>
		public RepStream Ouvrir(Service Service, string Utilisateur = "admin", string MotDePasse = "admin")
		{
			var rs = new RepStream();
			rs.Open(new ProgressTraitment(null), "127.0.0.1", Utilisateur, MotDePasse, new OpenConfig(), Service.Reglages.Port);
			return rs;
		}

		public void Dispose()
		{
			Courant.Dispose();
			Recent.Dispose();
		}
	}

	/// <summary>Travaux R1-R5 et R10 de RepStream contre le service remplaçant (R3 : base PostgreSQL de scripts/db.sh).</summary>
	public class ServiceTests : IClassFixture<ServicesFixture>
	{
		private readonly ServicesFixture _F;
		public ServiceTests(ServicesFixture F) { _F = F; }

		/// <summary>
		/// A caisse login must fill user, base parameters, licence id and rights with no update
		/// event; a wrong password must fail; a login on the newer service must raise UpdateNeeded
		/// with the newer-generation reason.
		/// </summary>
		[Fact]
		public void R1_OuvertureConnexionEtVersion()
		{
			var rs = new RepStream();
			int misesAJour = 0;
			rs.UpdateNeeded += (r, a) => misesAJour++;
			rs.Open(new ProgressTraitment(null), "127.0.0.1", "caisse", "caisse", new OpenConfig(), _F.Courant.Reglages.Port);
			// Comparing two arrays checks the four values in one assertion, the update-event
			// counter included.
			Assert.Equal(new object[] { "caisse", _F.Courant.Reglages.BaseParams, "DEMO-0001", 0 },
				new object[] { rs.CurrentUser.Name, rs.CurrentUser.BaseParams, rs.CurrentLicence.LicenceID, misesAJour });
			Assert.True(rs.CurrentRights[CSTRights.ConnectedRepRight]);
			// The HazardousNetwork bit is cleared before comparing, so the test holds whether or
			// not it is set; every other bit must be exactly Connected and Authentificated.
			Assert.Equal(RepClient.Constantes.RepLinkStatus.Connected | RepClient.Constantes.RepLinkStatus.Authentificated, rs.LinkState & ~RepClient.Constantes.RepLinkStatus.HazardousNetwork);
			rs.Close();

			// The refusal must come as UEG_Exception carrying BadServicePassword as its code.
			var refus = Assert.Throws<UEG_Exception>(() => _F.Ouvrir(_F.Courant, "caisse", "faux"));
			Assert.Equal((int)CodeExceptionUEG.BadServicePassword, refus.Code);

			rs = new RepStream();
			// Nullable so that a missing event leaves null and fails the assertion.
			RepStream.UpdateReason? raison = null;
			rs.UpdateNeeded += (r, a) => raison = a.Reason;
			rs.Open(new ProgressTraitment(null), "127.0.0.1", "caisse", "caisse", new OpenConfig(), _F.Recent.Reglages.Port);
			Assert.Equal(RepStream.UpdateReason.ReplicateurGenerationPlusRecente, raison);
			rs.Close();
		}

		[Fact]
		public void R2_LesAvisDuServiceLevesCommeEvenements()
		{
			// The fixture's Avis sends TBL_CHANGED, RIGHTS_CHANGED and MSG notices; each must come
			// back as the matching client event, in the order sent.
			var rs = _F.Ouvrir(_F.Courant, "caisse", "caisse");
			var recus = new BlockingCollection<string>();
			rs.TableChanged += (s, tables) => recus.Add("tables " + string.Join(",", tables));
			// The rights handler reads the rights from the stream it is handed, after the change.
			rs.RightsChanged += s => recus.Add("droits " + s.CurrentRights[CSTRights.None]);
			rs.MessageNotification += (s, a) => recus.Add("message " + a.Message);
			_F.Courant.Avis("TBL_CHANGED", "magasin,articles");
			_F.Courant.Avis("RIGHTS_CHANGED", "*");
			_F.Courant.Avis("MSG", "CLOSE");
			// The MSG payload "CLOSE" must arrive as the Close typed message, compared through its
			// enum description.
			var attendus = new[] { "tables magasin,articles", "droits True", "message " + EnumDescription.ReturnDescription(RepStream.MessageNotificationEventArgs.TypedMessages.Close) };
			foreach (string a in attendus)
			{
				string r;
				// Each take waits up to 5 seconds, so a lost event or a different order fails.
				Assert.True(recus.TryTake(out r, 5000));
				Assert.Equal(a, r);
			}
			rs.Close();
		}

		[Fact]
		public void R3_CommandesTravauxEtAbandon()
		{
			var rs = _F.Ouvrir(_F.Courant);
			var t = new ProgressTraitment(null);
			// userinfos, sent securized, answers with the connected user as XML; an unknown
			// command must come back as the UnknowedCmd answer code, not as an exception.
			Assert.Equal("admin", RepConnectedUser.LoadFromXML(rs.SendSecurized(t, "userinfos").GetContentsStringReader()).Name);
			Assert.Equal(RepProtocol.UnknowedCmd, rs.Send(t, "inconnue").AnswerCode);

			// The GUID suffix keeps the table unique on the shared database; it is dropped once
			// checked.
			string table = "essai_travail_" + Guid.NewGuid().ToString("N");
			var travail = new RepQueuedWork { Libelle = "essai" };
			travail.Requetes.Add("create table " + table + " (n integer)");
			travail.Requetes.Add("insert into " + table + " values (41)");
			travail.Requetes.Add("update " + table + " set n = n + 1");
			// The select below reads 42 only if EnqueueWork has run all three queries in order: 41
			// inserted, then one added.
			rs.EnqueueWork(t, travail);
			using (var cn = new NpgsqlConnection(_F.Courant.ChaineConnexion()))
			{
				cn.Open();
				Assert.Equal(42, new NpgsqlCommand("select n from " + table, cn).ExecuteScalar());
				new NpgsqlCommand("drop table " + table, cn).ExecuteNonQuery();

				// A 60-second sleep keeps the work running long enough to be cancelled; the table
				// name in the label lets its queue row be found by label alone.
				var long_ = new RepQueuedWork { Libelle = "long " + table };
				long_.Requetes.Add("select pg_sleep(60)");
				var abandon = new ProgressTraitment(null);
				// Reads the state column of this work's row in rep_file_travaux; null means the
				// service has not queued it yet.
				Func<NpgsqlConnection, object> etat = c => { var q = new NpgsqlCommand("select etat from rep_file_travaux where libelle = @l", c); q.Parameters.AddWithValue("l", long_.Libelle); return q.ExecuteScalar(); };
				// annulé une fois le travail reçu par le service (sa ligne dans la file), non au bout d'un temps fixé
				ThreadPool.QueueUserWorkItem(_ => { using (var c = new NpgsqlConnection(_F.Courant.ChaineConnexion())) { c.Open(); while (etat(c) == null) Thread.Sleep(50); } abandon.SystemCancel(); });
				// EnqueueWork must end in CancelException once SystemCancel is called, and the row
				// must then read "annulé".
				Assert.Throws<CancelException>(() => rs.EnqueueWork(abandon, long_));
				Assert.Equal("annulé", etat(cn));
			}
			rs.Close();
		}

		[Fact]
		public void R4_FichiersEnvoyesReprisTelechargesSupprimesEtPhoto()
		{
			var rs = _F.Ouvrir(_F.Recent);
			var t = new ProgressTraitment(null);
			// 300000 bytes of a repeating pattern, (i * 7) kept to its low byte, so a missing or
			// misplaced chunk shows in the byte comparison.
			byte[] contenu = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
			string source = Path.GetTempFileName();
			File.WriteAllBytes(source, contenu);
			// un premier envoi coupé à mi-chemin, puis la reprise
			Assert.Equal("essai/fichier.bin", rs.UploadFile(t, new MemoryStream(contenu, 0, 100000), "essai/fichier.bin", false));
			// The full file then goes up under the same name; the download checks below need all
			// 300000 bytes on the service.
			rs.UploadFile(t, source, "essai/fichier.bin");
			string copie = Path.GetTempFileName();
			// The local copy already holds the first 1000 bytes, so the download starts from a
			// partial file; the returned length and the full comparison show it ends whole.
			File.WriteAllBytes(copie, contenu.Take(1000).ToArray());
			Assert.Equal(contenu.Length, rs.DownloadFile(t, "essai/fichier.bin", copie).Length);
			Assert.Equal(contenu, File.ReadAllBytes(copie));
			File.WriteAllBytes(copie, new byte[contenu.Length]); // une copie périmée de même taille n'est pas prise pour complète
			// After the all-zero copy of the right length, a second download must still restore
			// the exact bytes.
			rs.DownloadFile(t, "essai/fichier.bin", copie);
			Assert.Equal(contenu, File.ReadAllBytes(copie));
			rs.DeleteFile(t, "essai/fichier.bin");
			// DeleteFile is checked on disk, in the service's files folder.
			Assert.False(File.Exists(Path.Combine(_F.Recent.DossierFichiers, "essai", "fichier.bin")));
			// un nom avec espace, « & » et « # » va entier dans l'adresse
			Assert.Equal("essai/a & b#1.bin", rs.UploadFile(t, new MemoryStream(contenu), "essai/a & b#1.bin", false));
			Assert.Equal(contenu.Length, rs.DownloadFile(t, "essai/a & b#1.bin", copie).Length);
			rs.DeleteFile(t, "essai/a & b#1.bin");
			Assert.False(File.Exists(Path.Combine(_F.Recent.DossierFichiers, "essai", "a & b#1.bin")));

			// The photo is written straight into the service's photos folder as 7.jpg;
			// MediaGetPhoto with id 7 must give back its three bytes through the response stream
			// callback.
			Directory.CreateDirectory(Path.Combine(_F.Recent.DossierFichiers, "photos"));
			File.WriteAllBytes(Path.Combine(_F.Recent.DossierFichiers, "photos", "7.jpg"), new byte[] { 0xFF, 0xD8, 0xFF });
			var photo = new MemoryStream();
			rs.APIs.GetApi<ClientFiles>().MediaGetPhoto(a => a.ResponseStream.CopyTo(photo), 7);
			Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, photo.ToArray());
			rs.Close();
		}

		[Fact]
		public void R5_JournauxEnvoyesEtRejouesDepuisLaPositionDuService()
		{
			// recus.3.log and recus.4.log stand for what the service has received for tracks 3 and
			// 4, the track numbers given to systeme.Write.
			string recus = Path.Combine(_F.Recent.DossierFichiers, "journaux", "recus.3.log");
			Directory.CreateDirectory(Path.GetDirectoryName(recus));
			var systeme = new ULogSystem(Path.Combine(Path.GetTempPath(), "journaux-" + Guid.NewGuid().ToString("N")));
			// Four lines with rising timestamps, each written to both tracks.
			var lignes = Enumerable.Range(1, 4).Select(i => string.Format("2026-01-0{0} 10:00:00.000|INFO|essai|ligne {0}", i)).ToArray();
			foreach (string l in lignes) { systeme.Write(3, l); systeme.Write(4, l); }
			File.WriteAllText(recus, lignes[1] + Environment.NewLine);
			// la dernière ligne de la piste 4 sur le service n'est pas dans le journal local : la suivante part quand même
			string recus4 = recus.Replace(".3.", ".4."), autre = "2026-01-02 12:00:00.000|INFO|essai|autre";
			File.WriteAllText(recus4, autre + Environment.NewLine);
			var appLog = ULog.AppLog;
			// AppLog is swapped so replication reads this test's log system; the finally block
			// restores the old one.
			ULog.AppLog = new ULog(systeme, 0, "app");
			var rs = _F.Ouvrir(_F.Recent);
			try
			{
				rs.StartReplicateLogs();
				// Polls every 200 ms for up to 30 seconds instead of waiting a fixed time.
				for (int i = 0; i < 150 && !File.ReadAllText(recus).Contains("ligne 4"); i++) Thread.Sleep(200);
				Assert.Equal(new[] { lignes[1], lignes[2], lignes[3] }, File.ReadAllLines(recus));
				for (int i = 0; i < 50 && !File.ReadAllText(recus4).Contains("ligne 4"); i++) Thread.Sleep(200);
				Assert.Equal(new[] { autre, lignes[2], lignes[3] }, File.ReadAllLines(recus4));
				systeme.Write(3, "2026-01-05 10:00:00.000|INFO|essai|ligne 5"); // écrite après le premier envoi
				for (int i = 0; i < 150 && !File.ReadAllText(recus).Contains("ligne 5"); i++) Thread.Sleep(200);
				Assert.EndsWith("ligne 5", File.ReadAllLines(recus).Last());

				// The pipeline line lands in recus.log; FlushLogs must return only once the
				// service has written it, as the read right after shows.
				rs.StartLogsPipeline();
				rs.QueueLogs("ligne du poste");
				rs.FlushLogs();
				string recusPoste = Path.Combine(_F.Recent.DossierFichiers, "journaux", "recus.log");
				Assert.Equal("ligne du poste", File.ReadAllLines(recusPoste).Last());
				// le service ne peut pas écrire son journal un moment : la ligne refusée repart à l'envoi suivant
				File.Move(recusPoste, recusPoste + ".bak");
				// A directory under the log file's name makes the service's write fail; the
				// FlushLogs that follows may throw WebException, which is swallowed.
				Directory.CreateDirectory(recusPoste);
				rs.QueueLogs("ligne refusée puis renvoyée");
				try { rs.FlushLogs(); } catch (WebException) { }
				Directory.Delete(recusPoste);
				File.Move(recusPoste + ".bak", recusPoste);
				// Once the file is back, the next flush must send the refused line again, so it
				// ends recus.log.
				rs.FlushLogs();
				Assert.Equal("ligne refusée puis renvoyée", File.ReadAllLines(recusPoste).Last());
			}
			finally
			{
				rs.Close();
				ULog.AppLog = appLog;
			}
		}

		[Fact]
		public void R10_FermetureEtDeconnexion()
		{
			var rs = _F.Ouvrir(_F.Courant);
			// fermée puis rouverte aussitôt, la session tient (l'écoute de l'ancien lien ne ferme pas le nouveau)
			for (int i = 0; i < 5; i++)
			{
				// Each round closes then reopens the same stream and sends a command to show the
				// new link answers.
				rs.Close();
				rs.Open(new ProgressTraitment(null), "127.0.0.1", "admin", "admin", new OpenConfig(), _F.Courant.Reglages.Port);
				Assert.Equal(RepProtocol.UnknowedCmd, rs.Send(new ProgressTraitment(null), "inconnue").AnswerCode);
			}
			var etats = new ConcurrentQueue<RepClient.Constantes.RepLinkStatus>();
			// The handler is added after the loop, so it sees only the final Close.
			rs.LinkStatusChange += r => etats.Enqueue(r.LinkState);
			rs.Close();
			// After Close the state is exactly DisConnected, the user is cleared and any further
			// send throws.
			Assert.Equal(RepClient.Constantes.RepLinkStatus.DisConnected, rs.LinkState);
			Assert.Null(rs.CurrentUser);
			Assert.Contains(RepClient.Constantes.RepLinkStatus.DisConnected, etats);
			Assert.ThrowsAny<Exception>(() => rs.Send(new ProgressTraitment(null), "userinfos"));
		}
	}
}
