using TemplateObjet;

namespace IOLicence
{
	public enum TokenKind
	{
		Free,
		Standard,
		ProfilTable,
	}

	/// <summary>Jeton de connexion pris par un utilisateur sur la licence.</summary>
	public class Token : SerializableXml<Token>
	{
		public TokenKind Kind = TokenKind.Free;

		/// <summary>Le jeton écrit en XML ; null si le texte est vide ou illisible.</summary>
		public static Token LoadFromXml(string Xml)
		{
			return LoadFromXML(Xml);
		}
	}
}
