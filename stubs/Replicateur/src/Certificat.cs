using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Replicateur
{
	/// <summary>Certificat autosigné du service (X.509 v3, RSA 2048, SHA-256), tiré à chaque démarrage.</summary>
	public class Certificat
	{
		public readonly RSACryptoServiceProvider Cle = new RSACryptoServiceProvider(2048);
		public readonly X509Certificate2 X509;

		public Certificat(string NomHote)
		{
			var p = Cle.ExportParameters(false);
			byte[] algo = Der(0x30, new byte[] { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B }, new byte[] { 0x05, 0x00 });
			byte[] nom = Der(0x30, Der(0x31, Der(0x30, new byte[] { 0x06, 0x03, 0x55, 0x04, 0x03 }, Der(0x0C, Encoding.UTF8.GetBytes(NomHote)))));
			byte[] validite = Der(0x30, Der(0x17, Encoding.ASCII.GetBytes(DateTime.UtcNow.AddDays(-1).ToString("yyMMddHHmmss") + "Z")),
				Der(0x17, Encoding.ASCII.GetBytes(DateTime.UtcNow.AddYears(1).ToString("yyMMddHHmmss") + "Z")));
			byte[] clePublique = Der(0x30, Der(0x30, new byte[] { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 }, new byte[] { 0x05, 0x00 }),
				Der(0x03, new byte[] { 0 }, Der(0x30, Entier(p.Modulus), Entier(p.Exponent))));
			byte[] tbs = Der(0x30, Der(0xA0, Entier(new byte[] { 2 })), Entier(Enumerable.Reverse(BitConverter.GetBytes(DateTime.UtcNow.Ticks)).ToArray()),
				algo, nom, validite, nom, clePublique);
			byte[] signature = Cle.SignData(tbs, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			X509 = new X509Certificate2(Der(0x30, tbs, algo, Der(0x03, new byte[] { 0 }, signature)));
		}

		public string PEM
		{
			get { return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(X509.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----"; }
		}

		private static byte[] Entier(byte[] GrosBoutiste)
		{
			byte[] v = GrosBoutiste.SkipWhile((b, i) => b == 0 && i < GrosBoutiste.Length - 1).ToArray();
			return Der(0x02, (v[0] & 0x80) != 0 ? new byte[] { 0 } : new byte[0], v);
		}

		private static byte[] Der(byte Tag, params byte[][] Parties)
		{
			byte[] contenu = Parties.SelectMany(x => x).ToArray();
			var r = new List<byte> { Tag };
			if (contenu.Length < 0x80) r.Add((byte)contenu.Length);
			else
			{
				byte[] l = Enumerable.Reverse(BitConverter.GetBytes(contenu.Length)).SkipWhile(b => b == 0).ToArray();
				r.Add((byte)(0x80 | l.Length));
				r.AddRange(l);
			}
			r.AddRange(contenu);
			return r.ToArray();
		}
	}
}
