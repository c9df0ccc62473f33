namespace RepCommon.Constantes
{
	/// <summary>Rôle du site d'un service de réplication.</summary>
	public enum JobTypes
	{
		Magasin = 0,
		Siege = 1,
	}
}
