using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using NetworkLayer.Utilitaires;

namespace Replicateur
{
	/// <summary>
	/// API HTTP du service (http://Adresse:Port+10/) : fichiers (/core/api/Files.*), journaux (/core/api/Logs.*) et
	/// photos (/api/Files/Media/Photo), dans son dossier de fichiers, pour les sessions connectées (X-API-Token).
	/// </summary>
	public class ApiHttp : IDisposable
	{
		private readonly Service _Service;
		private readonly HttpListener _Ecoute = new HttpListener();

		public ApiHttp(Service Service)
		{
			_Service = Service;
			string hote = Service.Reglages.Adresse.Contains(":") ? "[" + Service.Reglages.Adresse + "]" : Service.Reglages.Adresse;
			_Ecoute.Prefixes.Add("http://" + hote + ":" + (Service.Reglages.Port + WebAPI.WebPortOffset) + "/");
			_Ecoute.Start();
			new Thread(Ecouter) { IsBackground = true, Name = "api http" }.Start();
		}

		public void Dispose()
		{
			_Ecoute.Close();
		}

		private void Ecouter()
		{
			try
			{
				while (true)
				{
					var ctx = _Ecoute.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Traiter(ctx));
				}
			}
			catch (HttpListenerException) { }
			catch (ObjectDisposedException) { }
		}

		private string Fichier(HttpListenerRequest Requete, string Nom)
		{
			string chemin = Path.GetFullPath(Path.Combine(_Service.DossierFichiers, Requete.QueryString[Nom] ?? ""));
			if (!chemin.StartsWith(_Service.DossierFichiers + Path.DirectorySeparatorChar)) throw new UnauthorizedAccessException("Fichier hors du dossier du service");
			return chemin;
		}

		private void Traiter(HttpListenerContext Ctx)
		{
			var rq = Ctx.Request;
			var rp = Ctx.Response;
			try
			{
				if (!_Service.SessionWebConnue(rq.Headers["X-API-Token"])) { Texte(rp, 403, "{\"Message\":\"Session inconnue\"}"); return; }
				string chemin;
				switch (rq.Url.AbsolutePath)
				{
					case "/core/api/Files.GetTmpFilename":
						Texte(rp, 200, "tmp/" + Guid.NewGuid().ToString("N") + ".tmp");
						return;
					case "/core/api/Files.FileSize":
						chemin = Fichier(rq, "file");
						if (File.Exists(chemin)) Texte(rp, 200, new FileInfo(chemin).Length.ToString());
						else if (rq.QueryString["zeroIfNotFound"] == "true") Texte(rp, 200, "0");
						else Texte(rp, 404, "Fichier non trouvé");
						return;
					case "/core/api/Files.Upload":
						chemin = Fichier(rq, "file");
						Directory.CreateDirectory(Path.GetDirectoryName(chemin));
						long debut = long.Parse(rq.QueryString["startAt"] ?? "0");
						using (var f = new FileStream(chemin, FileMode.OpenOrCreate, FileAccess.Write))
						{
							if (debut > f.Length) { Texte(rp, 416, "Reprise au-delà de la fin du fichier"); return; }
							f.SetLength(debut);
							f.Seek(debut, SeekOrigin.Begin);
							rq.InputStream.CopyTo(f);
						}
						_Service.Logs.Info("Fichier reçu : {0} (à partir de l'octet {1})", rq.QueryString["file"], debut);
						Texte(rp, 200, rq.QueryString["file"]);
						return;
					case "/core/api/Files.Download":
						Envoyer(rq, rp, Fichier(rq, "file"));
						return;
					case "/core/api/Files.Delete":
						chemin = Fichier(rq, "file");
						if (!File.Exists(chemin)) { Texte(rp, 404, "Fichier non trouvé"); return; }
						File.Delete(chemin);
						Texte(rp, 200, "true");
						return;
					case "/core/api/Logs.Propagate":
						Directory.CreateDirectory(Path.Combine(_Service.DossierFichiers, "journaux"));
						using (var rd = new StreamReader(rq.InputStream, Encoding.UTF8))
						{
							string lignes = rd.ReadToEnd();
							lock (this) File.AppendAllText(JournauxRecus(rq.QueryString["NUR"]), lignes);
						}
						Texte(rp, 200, "true");
						return;
					case "/core/api/Logs.RetrievePosition":
						string derniere = "";
						lock (this)
							if (File.Exists(JournauxRecus(rq.QueryString["NUR"]))) derniere = File.ReadLines(JournauxRecus(rq.QueryString["NUR"])).LastOrDefault(l => l != "") ?? "";
						Texte(rp, 200, derniere);
						return;
					case "/api/Files/Media/Photo":
						Envoyer(rq, rp, Path.Combine(_Service.DossierFichiers, "photos", long.Parse(rq.QueryString["noPhoto"]) + ".jpg"));
						return;
					case "/api/WebConnect/Vente":
						WebConnectVente.Creer(_Service, rq, rp);
						return;
				}
				Texte(rp, 404, "{\"Message\":\"API inconnue\"}");
			}
			catch (Exception e)
			{
				_Service.Logs.Warning(e, "API {0}", rq.Url.AbsolutePath);
				try { Texte(rp, e is UnauthorizedAccessException ? 403 : 500, e.Message); } catch { }
			}
		}

		/// <summary>Lignes de la piste NUR reçues par Logs.Propagate (recus.NUR.log ; recus.log pour celles du poste, sans piste) ; la dernière est la position de la piste rendue par Logs.RetrievePosition.</summary>
		public string JournauxRecus(string NUR)
		{
			return Path.Combine(_Service.DossierFichiers, "journaux", NUR == null ? "recus.log" : "recus." + int.Parse(NUR) + ".log");
		}

		internal static void Texte(HttpListenerResponse Rp, int Code, string Texte)
		{
			byte[] b = Encoding.UTF8.GetBytes(Texte);
			Rp.StatusCode = Code;
			Rp.ContentType = Texte.StartsWith("{") ? "application/json" : "text/plain; charset=utf-8";
			Rp.ContentLength64 = b.Length;
			Rp.OutputStream.Write(b, 0, b.Length);
			Rp.Close();
		}

		/// <summary>Envoie un fichier, à partir de l'octet demandé par l'en-tête «Range: bytes=N-».</summary>
		private static void Envoyer(HttpListenerRequest Rq, HttpListenerResponse Rp, string Chemin)
		{
			if (!File.Exists(Chemin)) { Texte(Rp, 404, "{\"Message\":\"Fichier non trouvé\"}"); return; }
			using (var f = File.OpenRead(Chemin))
			{
				long debut = 0;
				string plage = Rq.Headers["Range"];
				if (plage != null && plage.StartsWith("bytes=")) debut = long.Parse(plage.Substring(6).Split('-')[0]);
				if (debut >= f.Length && debut > 0) { Rp.AddHeader("Content-Range", "bytes */" + f.Length); Texte(Rp, 416, ""); return; }
				if (debut > 0)
				{
					Rp.StatusCode = 206;
					Rp.AddHeader("Content-Range", "bytes " + debut + "-" + (f.Length - 1) + "/" + f.Length);
				}
				Rp.ContentType = "application/octet-stream";
				Rp.ContentLength64 = f.Length - debut;
				f.Seek(debut, SeekOrigin.Begin);
				f.CopyTo(Rp.OutputStream);
			}
			Rp.Close();
		}
	}
}
