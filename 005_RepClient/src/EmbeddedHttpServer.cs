using System.Collections.Generic;
using System.Net;

namespace RepClient
{
	public static class EmbeddedHttpServer
	{
		/// <summary>
		/// Directive d'écoute : entrées «[ssl:]adresse[:port]» séparées par des virgules ou des espaces ; «*» (ou
		/// rien) vaut toutes les adresses IPv4 et IPv6 ; sans port, le port par défaut.
		/// </summary>
		public static class ListenAddressDirective
		{
			public class Bind
			{
				public IPAddress Address;
				public int Port;
				public bool SSL;
			}

			public static IEnumerable<Bind> ResolveBinds(string Directive, int DefaultPort)
			{
				var binds = new List<Bind>();
				string[] entries = (Directive ?? "").Split(new[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (entries.Length == 0) entries = new[] { "*" };
				foreach (string e in entries)
				{
					bool ssl = e.StartsWith("ssl:");
					var url = NetworkLayer.Utilitaires.VNWURL.FromString(ssl ? e.Substring(4) : e);
					int port = url.Port > 0 ? url.Port : DefaultPort;
					if (url.Host == "*")
					{
						binds.Add(new Bind { Address = IPAddress.Any, Port = port, SSL = ssl });
						binds.Add(new Bind { Address = IPAddress.IPv6Any, Port = port, SSL = ssl });
					}
					else binds.Add(new Bind { Address = IPAddress.Parse(url.Host), Port = port, SSL = ssl });
				}
				return binds;
			}
		}
	}
}
