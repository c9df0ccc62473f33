namespace RepCommon.Constantes
{
	/// <summary>Rôle du site d'un service de réplication.</summary>
	public enum JobTypes
	{
		Magasin = 0,
		Siege = 1,
		/// <summary>Travaux envoyés au service : SQL, immédiat, réplication, après vente, lignes de vente.</summary>
		SQL, Immediat, Replication, ApresVenteTotale, JOB_LIGVTE,
	}
}
