namespace TemplateObjet.ParamsControl
{
	/// <summary>Valeurs de paramètres lues par clé.</summary>
	public interface IParamsValues
	{
		bool GetBool(string Key);
		LocalComportement LocalComportement { get; }
	}
}
