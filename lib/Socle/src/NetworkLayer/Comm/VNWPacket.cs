using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using SYTANIACrypto;

namespace NetworkLayer.Comm
{
	/// <summary>
	/// Paquet du protocole. Trame : type (1 octet, 'Q' ou 'A'), propriétés (1 octet, VNWProperties), longueur du
	/// corps (4 octets, gros-boutiste), corps. Le corps en clair est en UTF-8 : «tête\ndonnées», la tête étant la
	/// requête (commande et arguments) ou le code de réponse en décimal. Un avis du service est une requête dont
	/// la tête commence par «!».
	/// </summary>
	public class VNWPacket
	{
		public const int MaxBodyLength = 64 * 1024 * 1024;
		public const char NoticePrefix = '!';

		public VNWTypePacket Type;
		public string Query = "";
		public int iResponse;
		public string Data = "";
		public VNWProperties Properties;
		/// <summary>Chiffrement demandé à l'envoi ; à la réception, Strong si le paquet est arrivé chiffré.</summary>
		public VNWCrypting Encryption = VNWCrypting.None;

		public static VNWPacket BuildQuery(string Query)
		{
			return BuildQuery(Query, "");
		}

		public static VNWPacket BuildQuery(string Query, StringBuilder Data)
		{
			return BuildQuery(Query, Data.ToString());
		}

		public static VNWPacket BuildQuery(string Query, string Data)
		{
			return new VNWPacket { Type = VNWTypePacket.Query, Query = Query, Data = Data ?? "" };
		}

		public static VNWPacket BuildAnswer(int Response, string Data)
		{
			return new VNWPacket { Type = VNWTypePacket.ANSWER, iResponse = Response, Data = Data ?? "" };
		}

		public static VNWPacket BuildNotice(string Notice, string NoticeMsg)
		{
			return BuildQuery(NoticePrefix + Notice, NoticeMsg);
		}

		public void SetEncryption(VNWCrypting Crypting)
		{
			Encryption = Crypting;
			if (Crypting == VNWCrypting.Strong) Properties |= VNWProperties.Sensible;
		}

		/// <summary>Un avis : une requête dont la tête commence par «!».</summary>
		public bool IsNotice
		{
			get { return Type == VNWTypePacket.Query && Query.Length > 0 && Query[0] == NoticePrefix; }
		}

		/// <summary>La commande d'une requête (premier mot, en minuscules) et ses arguments (le reste, ou les données).</summary>
		public string Command(out string Args)
		{
			string line = Data == "" ? Query : Query + " " + Data;
			int i = line.IndexOf(' ');
			Args = i < 0 ? "" : line.Substring(i + 1);
			return (i < 0 ? line : line.Substring(0, i)).ToLowerInvariant();
		}

		internal void WriteTo(Stream Output, VNWCapabilities Caps)
		{
			byte[] body = Encoding.UTF8.GetBytes((Type == VNWTypePacket.Query ? Query : iResponse.ToString()) + "\n" + Data);
			VNWProperties props = Properties & VNWProperties.Sensible;
			if (Caps.SupportZipping > 0 && body.Length > Caps.SupportZipping)
			{
				var ms = new MemoryStream();
				using (var gz = new GZipStream(ms, CompressionMode.Compress, true)) gz.Write(body, 0, body.Length);
				body = ms.ToArray();
				props |= VNWProperties.Zipped;
			}
			if (Caps.MustCrypt(Encryption))
			{
				byte[] iv = new byte[8];
				using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(iv);
				byte[] crypted = DESCrypto.Encrypt(Caps.CryptProvider.Key, iv, body);
				body = new byte[8 + crypted.Length];
				Buffer.BlockCopy(iv, 0, body, 0, 8);
				Buffer.BlockCopy(crypted, 0, body, 8, crypted.Length);
				props |= VNWProperties.Crypted;
			}
			byte[] frame = new byte[6 + body.Length];
			frame[0] = (byte)Type;
			frame[1] = (byte)props;
			frame[2] = (byte)(body.Length >> 24); frame[3] = (byte)(body.Length >> 16); frame[4] = (byte)(body.Length >> 8); frame[5] = (byte)body.Length;
			Buffer.BlockCopy(body, 0, frame, 6, body.Length);
			Output.Write(frame, 0, frame.Length);
			Output.Flush();
		}

		/// <summary>Lit un paquet ; null à la fin du flux.</summary>
		internal static VNWPacket ReadFrom(Stream Input, VNWCapabilities Caps)
		{
			byte[] head = new byte[6];
			if (!ReadFull(Input, head, true)) return null;
			int len = (head[2] << 24) | (head[3] << 16) | (head[4] << 8) | head[5];
			if (len < 0 || len > MaxBodyLength || (head[0] != 'Q' && head[0] != 'A')) throw new IOException("Paquet mal formaté !");
			byte[] body = new byte[len];
			ReadFull(Input, body, false);
			var props = (VNWProperties)head[1];
			var p = new VNWPacket { Type = (VNWTypePacket)head[0], Properties = props & VNWProperties.Sensible };
			if ((props & VNWProperties.Crypted) != 0)
			{
				if (Caps.CryptProvider == null) throw new IOException("Paquet chiffré reçu sans clé de session !");
				byte[] iv = new byte[8];
				Buffer.BlockCopy(body, 0, iv, 0, 8);
				byte[] crypted = new byte[len - 8];
				Buffer.BlockCopy(body, 8, crypted, 0, crypted.Length);
				body = DESCrypto.Decrypt(Caps.CryptProvider.Key, iv, crypted);
				p.Encryption = VNWCrypting.Strong;
			}
			if ((props & VNWProperties.Zipped) != 0)
			{
				var ms = new MemoryStream();
				using (var gz = new GZipStream(new MemoryStream(body), CompressionMode.Decompress)) gz.CopyTo(ms);
				body = ms.ToArray();
			}
			string text = Encoding.UTF8.GetString(body);
			int nl = text.IndexOf('\n');
			string first = nl < 0 ? text : text.Substring(0, nl);
			p.Data = nl < 0 ? "" : text.Substring(nl + 1);
			if (p.Type == VNWTypePacket.Query) p.Query = first;
			else if (!int.TryParse(first, out p.iResponse)) throw new IOException("Code de réponse illisible !");
			return p;
		}

		private static bool ReadFull(Stream Input, byte[] Buffer, bool EndAllowed)
		{
			int read = 0;
			while (read < Buffer.Length)
			{
				int n = Input.Read(Buffer, read, Buffer.Length - read);
				if (n <= 0)
				{
					if (read == 0 && EndAllowed) return false;
					throw new EndOfStreamException();
				}
				read += n;
			}
			return true;
		}
	}
}
