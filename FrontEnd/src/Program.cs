using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;
using logger;
using NetworkLayer.Utilitaires;
using Npgsql;
using RepClient;
using RepClient.Utilitaires;
using RepGestionSQL;
using TemplateObjet;

namespace FrontEnd
{
	/// <summary>
	/// FrontEnd.exe "host=H" port=P "user=U" "pass=W" [--lang xx-XX] (the command line update.exe restarts the
	/// program with): logs in to the replication service, opens the database it names, shows the main window.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, LoadPack.Translate("Erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = LoadPack.CurrentCulture;
			RepStream Replicateur;
			try
			{
				Replicateur = Connexion(Arguments(args));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				MessageBox.Show(e.Message, LoadPack.Translate("Connexion impossible"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}
			Application.Run(new FenetrePrincipale(Replicateur));
			Replicateur.Close();
			return 0;
		}

		/// <summary>The key=value arguments (host, port, user, pass); --lang is read by LoadPack itself.</summary>
		public static Dictionary<string, string> Arguments(string[] args)
		{
			var a = new Dictionary<string, string> { { "host", "localhost" }, { "port", RepStream.DefaultPort.ToString() }, { "user", "" }, { "pass", "" } };
			foreach (string s in args)
			{
				int i = s.IndexOf('=');
				if (i > 0) a[s.Substring(0, i).ToLower()] = s.Substring(i + 1);
			}
			return a;
		}

		/// <summary>
		/// Logs in to the service, opens the PostgreSQL database of the user's BaseParams and sets the session the
		/// screens read (LienSGBDM.SGBDM, Parametre.CurrentUser). A refusal of the service comes out as its exception.
		/// </summary>
		public static RepStream Connexion(Dictionary<string, string> a)
		{
			Directory.CreateDirectory(Reglages);
			RepStream.InstallCertificatesValidation(Path.Combine(Reglages, "server-keys.xml"));
			var Replicateur = new RepStream();
			Replicateur.CertificateApprove += ApprouverCertificat;
			Replicateur.UpdateNeeded += MiseAJour;
			Replicateur.Open(new ProgressTraitment((object)null), a["host"], a["user"], a["pass"], new OpenConfig(), Convert.ToInt32(a["port"]));
			try
			{
				if (Replicateur.CurrentUser == null) throw new UEG_Exception(CodeExceptionUEG.BadServicePassword);
				var url = VNWURL.FromString(Replicateur.CurrentUser.BaseParams);
				var Connexions = new ListeConnexions(new NpgsqlConnectionStringBuilder
				{
					Host = url.Host, Port = url.Port > 0 ? url.Port : 5432, Username = url.User, Password = url.Password, Database = url.Path.TrimStart('/')
				}.ToString());
				Connexions.Ouvrir().Dispose();
				SGBDM.ListeConnexions = Connexions;
				SGBDM.Replicateur = Replicateur;
				using (var ctx = new RepGestionBase.ContexteMetier(Connexions.ConnectionString))
				{
					var p = (ralrifen_Systeme.MetierParametre)ctx.UserParams;
					p.Username = Replicateur.CurrentUser.Name;
					p.No_Magasin = Replicateur.CurrentService.NoMagasin;
					Parametre.CurrentUser.Params = p;
				}
				return Replicateur;
			}
			catch
			{
				Replicateur.Close();
				throw;
			}
		}

		/// <summary>The program's settings folder: trusted certificates, column widths, patches waiting (maj/).</summary>
		public static readonly string Reglages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BackOffice");

		/// <summary>The service is newer than the program (set at login when no patch waits): the main window says so.</summary>
		public static bool ServicePlusRecent;

		/// <summary>The service is newer: with patches waiting in the settings' maj/, update.exe applies them and restarts the program logged in; this program ends.</summary>
		static void MiseAJour(RepStream Source, RepStream.UpdateNeededEventArgs Args)
		{
			var si = LanceurMiseAJour(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Reglages, "maj"), Source.Host, Source.Port, Args.User, Args.Password);
			if (si == null)
			{
				ServicePlusRecent = true;
				return;
			}
			Process.Start(si);
			Environment.Exit(0);
		}

		/// <summary>
		/// The start of update.exe (beside the program, in Dossier) for the patch folders of Maj, in name order, with its
		/// parameters in an arguments file (FrontEnd mode: it waits for this process and restarts it logged in); null when no patch waits.
		/// Maj lies outside Dossier: update.exe deletes the DLLs under Dossier that its patch does not hold, the later patches' too.
		/// </summary>
		public static ProcessStartInfo LanceurMiseAJour(string Dossier, string Maj, string Host, int Port, string User, string Password)
		{
			var patches = Directory.Exists(Maj) ? Directory.GetDirectories(Maj).OrderBy(d => d, StringComparer.Ordinal).ToList() : new List<string>();
			if (patches.Count == 0) return null;
			var p = new UpdateParams
			{
				ExeMode = UpdateParams.ExecutingMethod.FrontEnd, ExeFullFile = typeof(Program).Assembly.Location, Host = Host, Port = Port, User = User, Password = Password,
				ProcessId = Process.GetCurrentProcess().Id, WorkingDir = Dossier, Patches = patches
			};
			var si = new ProcessStartInfo(Path.Combine(Dossier, "update.exe"), "argfile \"" + p.SaveIntoArgsFile() + "\"");
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				si.Arguments = "\"" + si.FileName + "\" " + si.Arguments;
				si.FileName = "mono";
			}
			return si;
		}

		/// <summary>A service away from this machine: its certificate is approved once it is in the trusted file, or when the user accepts it (it is then added).</summary>
		static void ApprouverCertificat(RepStream Source, X509Certificate2 Certificate, OpenConfig Config, ref bool Approved)
		{
			Approved = RepStream.LookValidatedCertificate(Certificate);
			if (!Approved && MessageBox.Show(LoadPack.StringFormat("Le service {0} présente un certificat inconnu :\n{1}\n\nLui faire confiance ?", Source.Host, Certificate.Subject),
				LoadPack.Translate("Certificat du service"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				RepStream.ValidateCertificate(Certificate);
				Approved = true;
			}
		}
	}
}
