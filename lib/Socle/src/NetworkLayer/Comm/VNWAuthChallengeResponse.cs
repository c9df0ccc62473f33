using System;
using System.Security.Cryptography;
using System.Text;
using TemplateObjet;

namespace NetworkLayer.Comm
{
	/// <summary>Défis : mot de passe (secret partagé) et possession de la clé privée du service.</summary>
	public static class VNWAuthChallengeResponse
	{
		/// <summary>Réponse au défi Challenge pour le secret Secret : MD5 hexadécimal de «défi:secret».</summary>
		public static string GetResponse(string Secret, string Challenge)
		{
			return Md5Hash.HexaHash(Encoding.UTF8.GetBytes(Challenge + ":" + Secret));
		}

		/// <summary>Défi : un nombre tiré au sort chiffré par la clé publique ; réponse attendue : le MD5 hexadécimal de ce nombre.</summary>
		public static void GenerateChallenge(RSACryptoServiceProvider PublicKey, ref string Challenge, ref string ExpectedAnswer)
		{
			byte[] nonce = new byte[32];
			using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(nonce);
			Challenge = Convert.ToBase64String(PublicKey.Encrypt(nonce, false));
			ExpectedAnswer = Md5Hash.HexaHash(nonce);
		}

		/// <summary>Côté service : répond au défi de GenerateChallenge avec la clé privée.</summary>
		public static string AnswerChallenge(RSA PrivateKey, string Challenge)
		{
			return Md5Hash.HexaHash(PrivateKey.Decrypt(Convert.FromBase64String(Challenge), RSAEncryptionPadding.Pkcs1));
		}
	}
}
