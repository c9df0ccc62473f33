/*
 * Windows Forms controls that take their images by name from LoadPack. The button scales its icon,
 * and the picture box zooms its image. On VButton, setting either the icon name or the icon size
 * rebuilds the shown image, so the two may be set in any order.
 */
using System.Drawing;
using System.Windows.Forms;
using LoadResources;

namespace VegaControl
{
    /// <summary>A button showing an IconPack image of IconSize pixels beside its text.</summary>
    public class VButton : Button
    {
        /// <summary>The sizes of the icons.</summary>
        public static class EIconSize
        {
            public const int Petit_16 = 16;
            public const int Moyen_32 = 32;
        }

        private string _Image;
        /// <summary>
        /// The size starts at 16, and Charge caps it further by the button's height.
        /// </summary>
        private int _IconSize = EIconSize.Petit_16;

        public bool MultiLineLabel { get; set; }

        public int IconSize
        {
            get { return _IconSize; }
            set { _IconSize = value; Charge(); }
        }

        public string ImageFromIconPack
        {
            get { return _Image; }
            set { _Image = value; Charge(); }
        }

        private void Charge()
        {
            // A null or empty name clears the image without calling LoadPack; a null result from
            // GetImage clears it too.
            Image i = string.IsNullOrEmpty(_Image) ? null : LoadPack.GetImage(_Image);
            // The icon side is the requested size capped to the height less 6, but never below 8.
            // A 24-pixel-high button asking for 32 gets 18; a 10-pixel one asking for 16 gets 8.
            int taille = System.Math.Min(_IconSize, System.Math.Max(8, Height - 6));
            Image = i == null ? null : new Bitmap(i, taille, taille);
            // Without an image the text keeps the overlay layout; with one, the icon goes before
            // the text.
            TextImageRelation = Image == null ? TextImageRelation.Overlay : TextImageRelation.ImageBeforeText;
        }
    }

    public class VPictureBox : PictureBox
    {
        private string _Image;

        public VPictureBox() { SizeMode = PictureBoxSizeMode.Zoom; }

        public string ImageFromIconPack
        {
            get { return _Image; }
            // The image is shown as LoadPack returns it and is scaled by the Zoom mode set in the
            // constructor, whereas VButton copies it to a fixed square size.
            set { _Image = value; Image = string.IsNullOrEmpty(value) ? null : LoadPack.GetImage(value); }
        }
    }

    public class VGroupBox : GroupBox { }

    /// <summary>A control made of controls, with the tooltips of its children.</summary>
    public class VUserControl : UserControl
    {
        protected ToolTip vToolTip = new ToolTip();
    }

    public class VMenuItem : MenuItem
    {
        public VMenuItem(string Text) : base(Text) { }
    }

    public class VContextMenu : ContextMenu { }
}
