using System.Security.Cryptography;
using System.Text;

namespace TemplateObjet
{
	public static class Md5Hash
	{
		/// <summary>MD5 des données en hexadécimal minuscule, deux chiffres par octet.</summary>
		public static string HexaHash(byte[] Data)
		{
			using (var md5 = MD5.Create())
			{
				var sb = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Data)) sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
	}
}
