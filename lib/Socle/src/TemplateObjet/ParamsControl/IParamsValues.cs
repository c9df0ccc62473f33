namespace TemplateObjet.ParamsControl
{
	/// <summary>Valeurs de paramètres lues par clé.</summary>
	public interface IParamsValues
	{
		bool GetBool(string Key);
		LocalComportement LocalComportement { get; }
		string Username { get; }
		/// <summary>Magasin de l'utilisateur.</summary>
		string No_Magasin { get; }
		long No_Profil { get; }
		/// <summary>Aucune vente ne peut être saisie avant cette date.</summary>
		System.DateTime LimitDate { get; }
		System.DateTime GetDateTime(string Key);
	}
}
