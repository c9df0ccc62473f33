using System;
using System.Security.Cryptography;

namespace NetworkLayer.Comm
{
	/// <summary>Ce qui a été convenu avec l'autre bout du lien : protocole, options, compression, chiffrement.</summary>
	public class VNWCapabilities
	{
		[Flags]
		public enum PacketOptions
		{
			None = 0,
			/// <summary>Les avis peuvent arriver pendant l'attente d'une réponse (protocole 3)</summary>
			IndependantMessage = 1,
		}

		public int ProtocolVersion = 1;
		public PacketOptions ProtocolFlags = PacketOptions.None;
		public bool IsNetworkSure;
		/// <summary>Taille de corps au-delà de laquelle un paquet est compressé ; 0 : jamais.</summary>
		public int SupportZipping;

		public VNWCryptingMethod CryptingMethod { get; private set; }
		public DESCryptoServiceProvider CryptProvider { get; private set; }

		/// <summary>Tire une nouvelle clé de session.</summary>
		public void GenerateKey(VNWCryptingMethod Method)
		{
			if (Method == VNWCryptingMethod.None) { SetKey(Method, null); return; }
			var des = new DESCryptoServiceProvider();
			des.GenerateKey();
			CryptProvider = des;
			CryptingMethod = Method;
		}

		/// <summary>Prend la clé de session reçue de l'autre bout.</summary>
		public void SetKey(VNWCryptingMethod Method, byte[] Key)
		{
			CryptingMethod = Method;
			CryptProvider = Method == VNWCryptingMethod.None ? null : new DESCryptoServiceProvider { Key = Key };
		}

		internal bool MustCrypt(VNWCrypting Crypting)
		{
			if (CryptingMethod == VNWCryptingMethod.None || CryptProvider == null) return false;
			return Crypting == VNWCrypting.Strong || (Crypting == VNWCrypting.Weak && !IsNetworkSure);
		}
	}
}
