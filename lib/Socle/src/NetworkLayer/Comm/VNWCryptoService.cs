/*
 * Encrypts text as UTF-8 bytes with DESCrypto and decrypts back to a UTF-8 string, using the
 * caller's key and IV.
 */
using System.Text;
using SYTANIACrypto;

namespace NetworkLayer.Comm
{
	public static class VNWCryptoService
	{
		public static byte[] DESEncrypt(byte[] Key, byte[] IV, string Text)
		{
			return DESCrypto.Encrypt(Key, IV, Encoding.UTF8.GetBytes(Text));
		}

		public static string DESDecryptToString(byte[] Key, byte[] IV, byte[] Data)
		{
			return Encoding.UTF8.GetString(DESCrypto.Decrypt(Key, IV, Data));
		}
	}
}
