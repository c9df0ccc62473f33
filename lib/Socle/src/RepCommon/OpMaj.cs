namespace RepCommon
{
	/// <summary>État de mise à jour d'un enregistrement (colonne maj) : en attente sur une ligne, ou état d'une commande.</summary>
	public enum OpMaj { Aucune = 0, MajTerminees = 1, CloturerAuto = 2, MajBrouillons = 3, MajIndisponibles = 4, Ajouter, Modifier, Supprimer }
}
