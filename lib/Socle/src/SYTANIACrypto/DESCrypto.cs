/*
 * Encrypts and decrypts byte arrays with DES using the caller's key and IV. Each call creates its
 * own algorithm and transform and processes the whole buffer in one TransformFinalBlock.
 */
using System.IO;
using System.Security.Cryptography;

namespace SYTANIACrypto
{
	/// <summary>Chiffrement DES-CBC (bourrage PKCS7).</summary>
	public static class DESCrypto
	{
		public static byte[] Encrypt(byte[] Key, byte[] IV, byte[] Data)
		{
			using (var des = DES.Create())
			using (var enc = des.CreateEncryptor(Key, IV))
				return enc.TransformFinalBlock(Data, 0, Data.Length);
		}

		public static byte[] Decrypt(byte[] Key, byte[] IV, byte[] Data)
		{
			using (var des = DES.Create())
			using (var dec = des.CreateDecryptor(Key, IV))
				return dec.TransformFinalBlock(Data, 0, Data.Length);
		}
	}
}
