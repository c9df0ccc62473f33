namespace TemplateObjet
{
	/// <summary>Un travail mené pour une fenêtre ou le service (lecture, sauvegarde).</summary>
	public class Traitment
	{
		/// <summary>Stops the work once it has been cancelled (nothing to stop here).</summary>
		public virtual void CancelCheck() { }
	}
}
