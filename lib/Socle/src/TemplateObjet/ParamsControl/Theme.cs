using System.Drawing;

namespace TemplateObjet.ParamsControl
{
	/// <summary>Couleurs du thème de l'utilisateur.</summary>
	public class Theme
	{
		public Color ParamsCouleurEcriture = SystemColors.WindowText;
		public Color ParamsCouleurImportant3 = Color.DarkBlue;
	}
}
