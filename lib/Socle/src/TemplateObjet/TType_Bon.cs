namespace TemplateObjet
{
	/// <summary>Nature d'un bon.</summary>
	public enum TType_Bon { Aucun, Avoir, ChAuto, ChCadeau, DebiteursDivers, RetourChAuto, TBON_ACHAT }
}
