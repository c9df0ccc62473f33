// TEMPORARY (until lib/Socle lands on main): the colours of the user's theme.
using System.Drawing;

namespace TemplateObjet.ParamsControl
{
    public class Theme
    {
        public Color ParamsCouleurEcriture = SystemColors.WindowText;
        public Color ParamsCouleurImportant3 = Color.DarkBlue;
    }
}
