namespace TemplateObjet
{
	/// <summary>Un travail mené pour une fenêtre ou le service (lecture, sauvegarde).</summary>
	public class Traitment
	{
	}
}
