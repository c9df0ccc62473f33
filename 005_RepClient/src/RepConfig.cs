using RepClient.Utilitaires;

namespace RepClient
{
	/// <summary>Réglages d'un service de réplication : son nom, où il écoute, et sa configuration partagée.</summary>
	public class RepConfig
	{
		public string HostName = "";
		/// <summary>Adresses d'écoute (voir EmbeddedHttpServer.ListenAddressDirective)</summary>
		public string ListenAddress = "";
		public ushort ListenPort = 3000;
		public RepRemoteConfig RemoteConfiguration;
	}
}
