using System;

namespace NetworkLayer.Utilitaires
{
	/// <summary>
	/// Adresse «protocole://utilisateur:motdepasse@hôte:port/chemin», chaque partie sauf l'hôte étant facultative ;
	/// un hôte IPv6 s'écrit entre crochets.
	/// </summary>
	public class VNWURL
	{
		public string Protocol = "";
		public string User = "";
		public string Password = "";
		public string Host = "";
		/// <summary>
		/// 0 means no port was given, and ToString then leaves the port out.
		/// </summary>
		public ushort Port;
		public string Path = "";

		public static VNWURL FromString(string Url)
		{
			if (Url == null) throw new ArgumentNullException("Url");
			var u = new VNWURL();
			string rest = Url.Trim();
			int i = rest.IndexOf("://", StringComparison.Ordinal);
			if (i >= 0) { u.Protocol = rest.Substring(0, i); rest = rest.Substring(i + 3); }
			i = rest.IndexOf('/');
			// The path is cut off before the "@" search, so an "@" inside the path is not taken as
			// credentials.
			if (i >= 0) { u.Path = rest.Substring(i); rest = rest.Substring(0, i); }
			// LastIndexOf keeps an unescaped "@" in the password as part of the credentials.
			i = rest.LastIndexOf('@');
			if (i >= 0)
			{
				string cred = rest.Substring(0, i);
				rest = rest.Substring(i + 1);
				int c = cred.IndexOf(':');
				u.User = Uri.UnescapeDataString(c < 0 ? cred : cred.Substring(0, c));
				if (c >= 0) u.Password = Uri.UnescapeDataString(cred.Substring(c + 1));
			}
			string port = "";
			if (rest.StartsWith("["))
			{
				i = rest.IndexOf(']');
				if (i < 0) throw new FormatException("Adresse IPv6 mal fermée : " + Url);
				u.Host = rest.Substring(1, i - 1);
				// Any text after "]" other than ":port" is ignored.
				if (rest.Length > i + 1 && rest[i + 1] == ':') port = rest.Substring(i + 2);
			}
			else if (rest.IndexOf(':') >= 0 && rest.IndexOf(':') == rest.LastIndexOf(':'))
			{
				// Reached only with exactly one colon. A bare IPv6 address with several colons
				// falls through to the else branch and becomes the whole host.
				i = rest.IndexOf(':');
				u.Host = rest.Substring(0, i);
				port = rest.Substring(i + 1);
			}
			else u.Host = rest;
			if (u.Host == "") throw new FormatException("Aucun hôte dans l'adresse : " + Url);
			// ushort.Parse throws on a non-numeric port or on one above 65535.
			if (port != "") u.Port = ushort.Parse(port);
			return u;
		}

		public override string ToString()
		{
			return ToString(true);
		}

		/// <summary>L'adresse, avec ou sans son protocole ; le port n'est écrit que s'il est donné.</summary>
		public string ToString(bool WithProtocol)
		{
			string s = WithProtocol && Protocol != "" ? Protocol + "://" : "";
			if (User != "") s += Uri.EscapeDataString(User) + (Password != "" ? ":" + Uri.EscapeDataString(Password) : "") + "@";
			// Any host holding a colon is written in brackets, so the result parses again through
			// FromString.
			s += Host.Contains(":") ? "[" + Host + "]" : Host;
			if (Port > 0) s += ":" + Port;
			return s + Path;
		}
	}
}
