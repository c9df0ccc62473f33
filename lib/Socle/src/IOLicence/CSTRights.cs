namespace IOLicence
{
	/// <summary>Droits d'un utilisateur.</summary>
	public enum CSTRights
	{
		None = 0,
		/// <summary>Connecté au service de réplication</summary>
		ConnectedRepRight = 1,
		/// <summary>Voir les prix des articles</summary>
		ViewPrix_Articles,
	}
}
