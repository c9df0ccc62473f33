namespace RepCommon
{
	/// <summary>État de quarantaine d'une ligne (0 : en service).</summary>
	public enum TypeQuarantaine { Aucune = 0, DemandeValidation = 0, QUARANTAINE_PURE = 1, Activer = 1, Inf1Semaine = 2, SupprimeSortie = 3 }
}
