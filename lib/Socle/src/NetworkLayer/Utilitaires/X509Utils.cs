using System;
using System.Security.Cryptography.X509Certificates;

namespace NetworkLayer.Utilitaires
{
	public static class X509Utils
	{
		/// <summary>Certificat écrit en PEM («-----BEGIN CERTIFICATE-----», base64 du DER, «-----END CERTIFICATE-----»).</summary>
		public static X509Certificate2 LoadFromPEM(string Pem)
		{
			const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
			int b = Pem.IndexOf(begin, StringComparison.Ordinal), e = Pem.IndexOf(end, StringComparison.Ordinal);
			if (b < 0 || e < b) throw new FormatException("Certificat PEM attendu");
			return new X509Certificate2(Convert.FromBase64String(Pem.Substring(b + begin.Length, e - b - begin.Length).Trim()));
		}

		/// <summary>Nom d'hôte du titulaire du certificat (son CN).</summary>
		public static string GetCertOwnerHost(X509Certificate2 Certificate)
		{
			return Certificate.GetNameInfo(X509NameType.SimpleName, false);
		}
	}
}
