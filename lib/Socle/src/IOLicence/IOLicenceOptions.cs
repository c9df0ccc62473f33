namespace IOLicence
{
	/// <summary>Valeurs chiffrées d'une licence, lues dans le champ du même nom.</summary>
	public enum IOLicenceOptions
	{
		/// <summary>Nombre de postes de vente</summary>
		PosCount,
	}
}
