namespace RepCommon.Constantes
{
	/// <summary>Priorité d'un travail envoyé au service de réplication.</summary>
	public enum RepPriorities { Low, Normal, PriorityHigh, Always, Last }
}
