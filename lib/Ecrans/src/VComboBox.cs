/*
 * Paints each item of an owner-drawn list: even indices take the first pair of colours, odd ones
 * the second, and the selected item the system highlight colours. The text comes from TexteLigne,
 * which subclasses such as AvComboBoxEnum override. OnDrawItem only runs when DrawMode is
 * owner-drawn.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VegaControl
{
    /// <summary>A drop-down list drawing its items on alternate line colours.</summary>
    public class VComboBox : ComboBox
    {
        /// <summary>
        /// All four colours default to the plain window colours, so lines only alternate once a
        /// pair is set.
        /// </summary>
        public Color BackColor_ligne1 { get; set; } = SystemColors.Window;
        public Color BackColor_ligne2 { get; set; } = SystemColors.Window;
        public Color ForeColor_ligne1 { get; set; } = SystemColors.WindowText;
        public Color ForeColor_ligne2 { get; set; } = SystemColors.WindowText;

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // An index of -1 comes when no item is being drawn, so Items[-1] is never read.
            if (e.Index < 0) return;
            bool sel = (e.State & DrawItemState.Selected) != 0;
            // Example: item 3 is odd and unselected, so it gets BackColor_ligne2.
            Color fond = sel ? SystemColors.Highlight : (e.Index % 2 == 0 ? BackColor_ligne1 : BackColor_ligne2);
            Color texte = sel ? SystemColors.HighlightText : (e.Index % 2 == 0 ? ForeColor_ligne1 : ForeColor_ligne2);
            using (var b = new SolidBrush(fond)) e.Graphics.FillRectangle(b, e.Bounds);
            TextRenderer.DrawText(e.Graphics, TexteLigne(Items[e.Index]), Font, e.Bounds, texte, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }

        /// <summary>Text drawn for an item.</summary>
        protected virtual string TexteLigne(object Item) { return GetItemText(Item); }
    }
}
