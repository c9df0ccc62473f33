/*
 * Gives HTTP access to a service's web API, which is served on the service port plus
 * WebPortOffset. The session id, set in the constructor or later by UpdateSessionId, is handed to
 * each new HttpClient. With a null host no URI or client is produced, and GetString then throws
 * IOException.
 */
using System;
using System.IO;
using TemplateObjet;

namespace NetworkLayer.Utilitaires
{
	/// <summary>
	/// Accès aux API web d'un service : http://hôte:(port du service + 10)/. Sans hôte, aucun client n'est rendu.
	/// </summary>
	public class WebAPI
	{
		public const int WebPortOffset = 10;

		private readonly string _Host;
		private readonly int _Port;
		private string _SessionId;

		public WebAPI(string Host, int Port, string SessionId)
		{
			_Host = Host;
			_Port = Port;
			_SessionId = SessionId;
		}

		public Uri WebServiceURI
		{
			get
			{
				if (_Host == null) return null;
				return new Uri("http://" + (_Host.Contains(":") ? "[" + _Host + "]" : _Host) + ":" + (_Port + WebPortOffset) + "/");
			}
		}

		public void UpdateSessionId(string SessionId)
		{
			_SessionId = SessionId;
		}

		public HttpClient GetHttpClient()
		{
			return _Host == null ? null : new HttpClient(WebServiceURI, _SessionId);
		}

		/// <summary>Réponse de l'API «/core/api/» + ApiPath.</summary>
		public string GetString(ProgressTraitment Traitment, string ApiPath)
		{
			// Cancellation is checked before any client is built, so a cancelled task throws
			// CancelException without making a request.
			Traitment.CancelCheck();
			var client = GetHttpClient();
			if (client == null) throw new IOException("Non connecté !");
			return client.DownloadString("/core/api/" + ApiPath);
		}
	}
}
