namespace RepCommon
{
	/// <summary>Mise à jour en attente d'une ligne.</summary>
	public enum OpMaj { Aucune, Ajouter, Modifier, Supprimer }
}
