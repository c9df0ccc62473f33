/*
 * A user control that edits an Arrondi through a drop-down of the rounding kinds and a step from 0
 * to 1000 with two decimals. The Arrondi property builds a new value from both controls when read
 * and spreads a given value over them when written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LoadResources;
using TemplateObjet;

namespace Parametrage.Controls
{
    /// <summary>Setting of a rounding: nearest, down or up, to a step (0: to the decimal places).</summary>
    public class ControlArrondi : UserControl
    {
        public VegaControl.AvComboBoxEnum Type { get; } = new VegaControl.AvComboBoxEnum { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(120, 10, 200, 21) };
        public NumericUpDown Pas { get; } = new NumericUpDown { DecimalPlaces = 2, Increment = 0.01m, Minimum = 0, Maximum = 1000, Bounds = new Rectangle(120, 40, 100, 21) };

        public ControlArrondi()
        {
            // Setting Enumeration fills the list with the described kinds and selects the first
            // one.
            Type.Enumeration = typeof(Arrondi.TypeArrondi).AssemblyQualifiedName;
            Controls.Add(new Label { Text = LoadPack.Translate("Arrondi"), Bounds = new Rectangle(10, 13, 105, 18) });
            Controls.Add(new Label { Text = LoadPack.Translate("Pas de l'arrondi"), Bounds = new Rectangle(10, 43, 105, 18) });
            Controls.Add(Type);
            Controls.Add(Pas);
        }

        public Arrondi Arrondi
        {
            // The unboxing needs a kind to be selected.
            get { return new Arrondi { Type = (Arrondi.TypeArrondi)Type.SelectedItem, Pas = Pas.Value }; }
            set
            {
                Type.SelectedItem = value.Type;
                // NumericUpDown throws outside Minimum..Maximum, so the step is clamped first:
                // 2500 shows as 1000 and -1 as 0.
                Pas.Value = Math.Max(Pas.Minimum, Math.Min(Pas.Maximum, value.Pas));
            }
        }
    }
}
