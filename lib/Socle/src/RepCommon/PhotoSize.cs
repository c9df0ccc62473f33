namespace RepCommon
{
	/// <summary>Taille d'une photo de catalogue.</summary>
	public enum PhotoSize
	{
		Originale = 0,
		Miniature = 1,
	}
}
