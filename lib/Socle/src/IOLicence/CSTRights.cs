/*
 * Lists the rights a user can hold; Rights keeps sets of these values and reads them from text by
 * name or by number.
 */
namespace IOLicence
{
	/// <summary>Droits d'un utilisateur.</summary>
	public enum CSTRights
	{
		/// <summary>
		/// Only None and ConnectedRepRight have fixed numbers; every later member takes the next
		/// number in declaration order, so inserting, removing or reordering one renumbers all
		/// those after it, changing what numeric Rights text refers to.
		/// </summary>
		None = 0,
		/// <summary>Connecté au service de réplication</summary>
		ConnectedRepRight = 1,
		/// <summary>Voir les prix des articles</summary>
		ViewPrix_Articles,
		/// <summary>Droits des ventes (evroBex) : saisies, règlements, tâches planifiées.</summary>
		VENTE_RFS, VENTE_RFS_EDIT, PRESTATION, PRESTATION_EDIT, VENTE_QUARANTAINE, VENTE_QUARANTAINE_EDIT,
		NEGATIF_AUTORISE, NEGATIF_AUTORISE_EDIT, PVU_MODIF, PVU_MODIF_EDIT, RECLAME, RECLAME_EDIT, REGLEMENT_BYON, REGLEMENT_BYON_EDIT,
		REM_SIGNER, SANS_LIBELLE, TaskControleVentes, TaskGrandTotalPeriode, TaskMajVentes, VenteAutorise,
		Vente1, Vente2, Vente7, Vente8, Vente9, Vente10, Vente11, Vente12, Vente13, Vente14, Vente15, Vente16, Vente17, Vente18, Vente19,
		Vente20, Vente21, Vente22, Vente23, Vente24, Vente27, Vente28, Vente29, Vente30, Vente31, Vente32, Vente33, Vente34, Vente35,
		Vente36, Vente37, Vente38, Vente39, Vente40, Vente41, Vente42, Vente43, Vente44, Vente45, Vente46, Vente47, Vente48, Vente49,
		Vente50, Vente51, Vente52, Vente53, Vente54, VenteAvoir1, VenteAvoir2, VenteAvoir3, VenteAvoir4,
		VenteCode1, VenteCode2, VenteCode3, VenteCode4, VenteCode5, VenteCode6, VenteCode7, VenteCode8,
	}
}
