namespace TemplateObjet.API
{
	/// <summary>Réglages d'un appel d'API, qui priment sur ceux du client.</summary>
	public class RestJsonApiArgs
	{
		public int? Timeout;
		public bool? AllowReadStreamBuffering;
		public bool? AllowWriteStreamBuffering;
		/// <summary>Reçoit les en-têtes de la réponse.</summary>
		public RestJsonApiResponseInfo XferInfo;
	}
}
