/*
 * Runs a demo chosen by the first argument: "carte" runs Carte, and any other value runs Service.
 * The key=value arguments are read with FrontEnd's Arguments. Carte logs in through FrontEnd's
 * Connexion, loads a card's cp_param and shows the card dialog over a sale window. Service opens
 * its own RepStream and makes each call once: queued work, a cancelled work, file upload, download
 * and deletion, log replication, the log pipeline and a metric, then closes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GestionVteBis.Cartepaiement;
using LienSGBDM;
using LoadResources;
using logger;
using RepClient;
using RepClient.Metrics;
using RepClient.RepMessaging;
using RepGestionBase;
using RepMetier;
using TemplateObjet;

namespace Exemples
{
	/// <summary>
	/// Exemples.exe carte|service "host=H" port=P "user=U" "pass=W" [param=N]: the part of the programs that call
	/// what FrontEnd does not (the till's sale of a prepaid card, RepClient's work, files, logs and metrics).
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = LoadPack.CurrentCulture;
			var a = FrontEnd.Program.Arguments(args);
			// args[0] must be present. The mode word holds no '=', so Arguments ignores it.
			if (args[0] == "carte") Carte(a); else Service(a);
		}

		/// <summary>The sale of a prepaid card: the card of the kind cp_param N, its dialog over the sale's window at the day's date.</summary>
		static void Carte(Dictionary<string, string> a)
		{
			var rs = FrontEnd.Program.Connexion(a);
			var carte = new MetierCPCarte();
			using (var ctx = new ContexteMetier(SGBDM.ListeConnexions.ConnectionString, Parametre.CurrentUser.Params))
				carte.SetMetierCPParam(MetierCPParam.LoadFromCPParam(ctx, a.ContainsKey("param") ? Convert.ToInt64(a["param"]) : 1));
			var vente = new Form { Text = "Vente du " + DateTime.Today.ToShortDateString(), Size = new System.Drawing.Size(800, 600), StartPosition = FormStartPosition.CenterScreen };
			var f = new AddInfoCarteNF525(carte, DateTime.Today);
			// The dialog raises this once closed. The card is printed only when it was validated,
			// and closing the sale window ends Application.Run.
			f.ApresParentReactive += (s, e) =>
			{
				if (f.DialogResult == DialogResult.OK)
					Console.WriteLine("Carte {0}, valeur {1}, départ {2:d}, membre {3}", carte.GetCodeCode(), carte.GetCPCarteValeur(), carte.GetCPCarteDateDepart(), carte.GetCPCarteNoMembre());
				vente.Close();
			};
			// The dialog is shown once the sale window is on screen, so ShowOwned can disable it
			// as its owner.
			vente.Shown += (s, e) => f.ShowOwned(vente);
			Application.Run(vente);
			rs.Close();
		}

		/// <summary>RepClient's calls that FrontEnd does not make, each once, with what comes back.</summary>
		static void Service(Dictionary<string, string> a)
		{
			ULog.AppLog = new ULog(new ULogSystem(Path.Combine(Path.GetTempPath(), "exemples-journaux")), 1, "exemple");
			ULog.AppLog.Info("ligne du journal du poste");
			var rs = new RepStream();
			var t = new ProgressTraitment(null);
			rs.Open(t, a["host"], a["user"], a["pass"], new OpenConfig(), Convert.ToInt32(a["port"]));

			var travail = new RepQueuedWork { Libelle = "exemple" };
			travail.Requetes.Add("select 1");
			// The message below is written once EnqueueWork has returned.
			rs.EnqueueWork(t, travail);
			Console.WriteLine("Travail «exemple» exécuté");
			var abandon = new ProgressTraitment(null);
			travail = new RepQueuedWork { Libelle = "exemple long" };
			travail.Requetes.Add("select pg_sleep(60)");
			// A pool thread cancels the progress object after one second, long before the
			// 60-second query ends. EnqueueWork then throws CancelException, which is caught
			// below.
			ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(1000); abandon.SystemCancel(); });
			try { rs.EnqueueWork(abandon, travail); }
			catch (CancelException) { Console.WriteLine("Travail «exemple long» abandonné"); }

			// One temporary file serves as the upload's source and the download's target. Reading
			// it after the download shows what came back.
			string fichier = Path.GetTempFileName();
			File.WriteAllText(fichier, "Bonjour");
			Console.WriteLine("Envoyé : " + rs.UploadFile(t, fichier, "exemple/bonjour.txt"));
			Console.WriteLine("Reçu : {0} octets, «{1}»", rs.DownloadFile(t, "exemple/bonjour.txt", fichier).Length, File.ReadAllText(fichier));
			rs.DeleteFile(t, "exemple/bonjour.txt");
			Console.WriteLine("Supprimé");

			rs.StartReplicateLogs();
			// The program waits twelve seconds after replication starts before asking the service
			// for its last log position.
			Thread.Sleep(12000);
			Console.WriteLine("Journal répliqué, dernière ligne du service : " + rs.WebAPI.GetString(t, "Logs.RetrievePosition?NUR=1"));
			rs.StartLogsPipeline();
			rs.QueueLogs("ligne envoyée par le pipeline");
			rs.FlushLogs();
			Console.WriteLine("Pipeline, dernière ligne du service : " + rs.WebAPI.GetString(t, "Logs.RetrievePosition"));

			var envoi = new ManualResetEvent(false);
			// The callback prints each datum with its batch tag and releases the main thread. The
			// main thread waits on envoi until that first call.
			new MetricsManager(null, (m, donnees, etag) =>
			{
				donnees.ForEach(d => Console.WriteLine("Métrique {0} = {1} (lot {2})", d.Code, d.Value, etag));
				envoi.Set();
				return 60000;
			}, 0).AddMandatory("exemple", 1);
			envoi.WaitOne();
			rs.Close();
		}
	}
}
