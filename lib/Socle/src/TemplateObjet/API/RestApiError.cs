namespace TemplateObjet.API
{
	/// <summary>Corps JSON d'une erreur rendue par une API REST.</summary>
	public class RestApiError
	{
		public string Message;
	}
}
