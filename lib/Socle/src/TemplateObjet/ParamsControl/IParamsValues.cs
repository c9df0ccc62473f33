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
	}
}
