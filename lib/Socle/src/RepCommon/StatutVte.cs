namespace RepCommon
{
	/// <summary>Statut d'une ligne de vente.</summary>
	public enum StatutVte { Normal, Solde, Promotion, Stoppe, enPoint, PvOrigineDifferent, StatutArtOfferte }
}
