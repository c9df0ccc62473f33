/*
 * Exercises client-side parts of RepClient that need no running service. These are announcer
 * discovery over loopback, the file of validated certificates, and the prerequisite and
 * framework-version checks. They also cover the resend of a failed metrics batch and closing a log
 * pipeline that has nowhere to send. Tests that wait on another thread do so with a timeout, so a
 * missing event fails after a few seconds instead of hanging. The announcer broadcast addresses
 * set here are static and stay on loopback for the rest of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using IOLicence;
using logger;
using NetworkLayer.Utilitaires;
using RepClient;
using RepClient.Metrics;
using RepClient.RepMessaging;
using RepClient.Utilitaires;
using Xunit;

namespace Tests.RepClientTests
{
	/// <summary>Travaux de RepClient sans service : R6 découverte, R7 certificats, R8 prérequis, R9 métriques.</summary>
	public class SansServiceTests
	{
		// Certificat autosigné «CN=replicateur-test» fait pour ces tests (openssl req -x509).
		const string CertificatTest = "-----BEGIN CERTIFICATE-----MIICFDCCAX2gAwIBAgIUUt80ytMpRtv9Wx4314FaGa3Ep9swDQYJKoZIhvcNAQELBQAwGzEZMBcGA1UEAwwQcmVwbGljYXRldXItdGVzdDAgFw0yNjEyMTgxMDM0MjhaGA8yMTI2MTEyNDEwMzQyOFowGzEZMBcGA1UEAwwQcmVwbGljYXRldXItdGVzdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA0zOeEJA3wpdaf62jMpIZJ1F8Qw/WUr5J/SecoVxufoAyEG+5wKyohm0SDnZw2b3ubT4j5pFp3pUBO9kG+57ZJlHIPpplqlH4XoWccsEuAanQ8xrYJVt9U7zk5XJco73OQcCfQ9+D5pdWWMvsHn0/0HI+XYXsR2FfSo8TxZbN+eECAwEAAaNTMFEwHQYDVR0OBBYEFGFHXh1ecTaf9DiQWVXu7C43ZpsNMB8GA1UdIwQYMBaAFGFHXh1ecTaf9DiQWVXu7C43ZpsNMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAW2Ph0NK3FlEgsCeL4tDTSkTHKCiFR91+Lm5SJa65bicFdbHJY0nyHPYAsHzWluadavLYTwq54z9w+9heHnFkfAt+jbTF+i/71Z6wcPk/Yv8O7E9CZbzCvGEFNpSJFbp2LCPxIJDIewNU6sEEfLrkDWtWSRbNEF/pceW7ZK7R2Sg=-----END CERTIFICATE-----";

		/// <summary>
		/// One announcer advertises a service and a second one only listens; the second one's Call
		/// must bring back the first's answer, whose ToString gives the RepAlias, LicenceID the
		/// licence's ID field and GetHostsList the ListenAddress and ListenPort joined by a colon.
		/// </summary>
		[Fact]
		public void R6_UnAnnonceurRepondALAutreSurLaBoucleLocale()
		{
			NewAnnouncer.BroadcastIPv4 = IPAddress.Loopback;
			NewAnnouncer.BroadcastIPv6 = IPAddress.IPv6Loopback;
			var service = new NewAnnouncer(ULog.AppLog);
			var config = new RepConfig { HostName = "mag-test", ListenAddress = "127.0.0.1", ListenPort = 3000, RemoteConfiguration = new RepRemoteConfig { RepAlias = "Magasin test" } };
			service.AddService(IOLicence.IOLicence.CreateLicenceFromString("ID=L-42;Nom=Licence essai"), config);
			service.Start();
			var poste = new NewAnnouncer(ULog.AppLog);
			// ServiceDiscovered feeds a blocking collection so the test thread can wait for
			// answers that may arrive on another thread.
			var trouves = new BlockingCollection<Announce>();
			poste.ServiceDiscovered += (s, a) => trouves.Add(a);
			poste.Start();
			try
			{
				poste.Call();
				Announce annonce;
				// Each take waits up to 5 seconds and a timeout fails the assert, so answers for
				// other licences are skipped but no answer at all is not.
				do Assert.True(trouves.TryTake(out annonce, 5000));
				while (annonce.LicenceID != "L-42"); // un autre service peut répondre sur cette machine
				Assert.Equal("Magasin test", annonce.ToString());
				Assert.Equal("L-42", annonce.LicenceID);
				Assert.Equal("127.0.0.1:3000", annonce.GetHostsList());
			}
			finally { poste.Stop(); service.Stop(); }
		}

		[Fact]
		public void R7_UnCertificatValideEstRetrouveDansLeFichier()
		{
			// GetTempFileName creates an empty file; deleting it leaves a unique path with no
			// file, so the certificate store starts empty.
			string fichier = Path.GetTempFileName();
			File.Delete(fichier);
			RepStream.InstallCertificatesValidation(fichier);
			var certificat = X509Utils.LoadFromPEM(CertificatTest);
			Assert.False(RepStream.LookValidatedCertificate(certificat));
			// Validated twice on purpose: the file read back below must still hold a single
			// certificate, so a repeat validation must not add a second entry.
			RepStream.ValidateCertificate(certificat);
			RepStream.ValidateCertificate(certificat);
			Assert.True(RepStream.LookValidatedCertificate(certificat));
			Assert.Single(RepServerCerts.LoadFromXmlFile(fichier).Certificates);
		}

		/// <summary>
		/// Both prerequisite checks must return without throwing, and the framework check must then
		/// agree with the version string read.
		/// </summary>
		[Fact]
		public void R8_PrerequisEtVersionDuFramework()
		{
			RepStream.CheckPreRequisite(RepCommon.CSTProduct.LocalReplicator);
			RepStream.CheckPreRequisite(RepCommon.CSTProduct.LocalDaemon);
			// la version lue (sous Mono, «ERROR#1» : pas de clé «NET Framework Setup\NDP») et la vérification s'accordent
			string version = RepStream.GetFrameworkVersion();
			// Only a string other than "NONE" or "ERROR…" reaches the Version parse, thanks to the
			// short-circuit; for example "4.8" expects true and "4.6.2" expects false.
			bool lue = version != "NONE" && !version.StartsWith("ERROR");
			Assert.Equal(lue && new Version(version) >= new Version(4, 7), RepStream.CheckNET4Framework());
		}

		[Fact]
		public void R9_UnLotEnEchecEstRenvoyeSansNouvelleMetrique()
		{
			var lots = new BlockingCollection<string>();
			int appels = 0;
			// The send callback records each batch, throws IOException on its first call only and
			// returns 60000 afterwards; the test needs a second call carrying the same batch.
			var manager = new MetricsManager(null, (m, data, etag) =>
			{
				// Each call is logged as etag, a colon, then code=value pairs in order, so two
				// equal strings mean the same etag and the same data were sent again.
				lots.Add(etag + ":" + string.Join(",", data.ConvertAll(d => d.Code + "=" + d.Value)));
				// Interlocked keeps the count right if the callback runs on a worker thread.
				if (Interlocked.Increment(ref appels) == 1) throw new IOException("collecteur injoignable");
				return 60000;
			}, 0);
			manager.AddMandatory(new[] { new MetricData { Code = "ventes", Value = "12" }, new MetricData { Code = "caisses", Value = "3" } });
			manager.AddStats("optionnelle", 1);
			string premier, second;
			Assert.True(lots.TryTake(out premier, 5000));
			Assert.True(lots.TryTake(out second, 5000));
			Assert.Equal(premier, second);
			// The optional statistic added after the failure is absent from the resent batch,
			// which holds just the two mandatory values in the order given.
			Assert.EndsWith(":ventes=12,caisses=3", second);
		}

		[Fact]
		public void R5_SansServiceLesJournauxAttendentEtLaFermetureAboutit()
		{
			var rs = new RepStream();
			rs.StartLogsPipeline();
			rs.QueueLogs("ligne sans service");
			// Close runs on a background thread so a hang fails the 5-second Join without keeping
			// the test process alive.
			var fermeture = new Thread(() => rs.Close()) { IsBackground = true };
			fermeture.Start();
			Assert.True(fermeture.Join(5000));
		}
	}
}
