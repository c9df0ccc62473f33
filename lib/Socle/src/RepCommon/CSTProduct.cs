namespace RepCommon
{
	/// <summary>Sortes de programme du produit.</summary>
	public static class CSTProduct
	{
		/// <summary>Poste client du service de réplication</summary>
		public const int LocalReplicator = 1;
		/// <summary>Service (démon) de réplication</summary>
		public const int LocalDaemon = 2;
	}
}
