using System;

namespace NetworkLayer.Comm
{
	/// <summary>Sorte de paquet : requête (client vers service, ou avis du service si elle commence par «!»), ou réponse.</summary>
	public enum VNWTypePacket : byte
	{
		Query = (byte)'Q',
		ANSWER = (byte)'A',
	}

	[Flags]
	public enum VNWProperties : byte
	{
		None = 0,
		/// <summary>Corps chiffré (vecteur d'initialisation de 8 octets puis DES-CBC)</summary>
		Crypted = 1,
		/// <summary>Corps compressé (gzip), avant chiffrement</summary>
		Zipped = 2,
		/// <summary>Contenu sensible (mot de passe, clé...) : à ne pas journaliser</summary>
		Sensible = 4,
	}

	/// <summary>
	/// Chiffrement demandé pour un paquet : None en clair, Weak chiffré sauf sur un réseau sûr, Strong toujours
	/// chiffré. Sans clé de session échangée, tout part en clair.
	/// </summary>
	public enum VNWCrypting
	{
		None,
		Weak,
		Strong,
	}

	public enum VNWCryptingMethod
	{
		None,
		/// <summary>Clé DES de session tirée par le client, transmise chiffrée par la clé publique du service</summary>
		DESSession,
	}

	/// <summary>Appelé à la réception d'un avis ; vrai arrête sa distribution aux suivants.</summary>
	public delegate bool NetworkNoticeHandler(VNWClient Source, string Notice, string NoticeMsg);
}
