using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LoadResources;

namespace VegaControl
{
    public class VLabel : Label
    {
        /// <summary>Keeps the colours set here instead of the theme's.</summary>
        public bool ColorFix { get; set; }

        public VLabel() { }
        /// <summary>A label whose text is not a translation key (Reference "NoRef").</summary>
        public VLabel(string Reference) { }
    }

    public class VCheckBox : CheckBox
    {
        /// <summary>Name of an IconPack image shown beside the text.</summary>
        public string ImageFromIconPack
        {
            get { return _Image; }
            set { _Image = value; Image = string.IsNullOrEmpty(value) ? null : LoadPack.GetImage(value); }
        }
        private string _Image;

        public event EventHandler DataChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            DataChanged?.Invoke(this, e);
        }
    }

    public class VTextBox : TextBox
    {
        public bool ForceColor { get; set; }
        public bool SupportTransparency { get; set; }
        /// <summary>Grey hint written in the box while it is empty.</summary>
        public string TextInterieur { get; set; } = "";

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x000F && Text.Length == 0 && !string.IsNullOrEmpty(TextInterieur) && !Focused)
                using (var g = CreateGraphics())
                    TextRenderer.DrawText(g, TextInterieur, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left);
        }
    }

    public class VNumericUpDown : NumericUpDown
    {
        public int ValueInt
        {
            get { return (int)Value; }
            set { Value = value; }
        }

        public event EventHandler DataChanged;

        /// <summary>A number typed in is taken when the box is left.</summary>
        protected override void OnLeave(EventArgs e)
        {
            ValidateEditText();
            base.OnLeave(e);
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            DataChanged?.Invoke(this, e);
        }
    }

    public class VTabControl : TabControl { }

    public class VTabPage : TabPage
    {
        public VTabPage() { UseVisualStyleBackColor = false; }
    }

    public class VPanel : Panel { }

    public class VSplitContainer : SplitContainer { }

    /// <summary>A line between two groups of controls, drawn as a gradient from ColorStart to ColorEnd.</summary>
    public class VSeparator : Control
    {
        public Color ColorStart { get; set; } = SystemColors.ControlDark;
        public Color ColorEnd { get; set; } = SystemColors.ControlLightLight;
        public bool VerticalSeparator { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var r = VerticalSeparator ? new Rectangle(Width / 2, 0, 2, Height) : new Rectangle(0, Height / 2, Width, 2);
            if (r.Width <= 0 || r.Height <= 0) return;
            using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(r, ColorStart == ColorEnd ? SystemColors.ControlDark : ColorStart, ColorEnd, VerticalSeparator ? 90f : 0f))
                e.Graphics.FillRectangle(b, r);
        }
    }

    /// <summary>
    /// Drop-down of the values of an enum named by Enumeration ("Namespace.Type, Assembly") that have a
    /// description, shown by their translated description on alternate line colours. SelectedItem is
    /// the enum value; the first value is selected once the enum is set.
    /// </summary>
    public class AvComboBoxEnum : VComboBox
    {
        private Type _Type;
        private string _Enumeration;

        public event EventHandler DataChanged;

        public AvComboBoxEnum()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public string Enumeration
        {
            get { return _Enumeration; }
            set
            {
                _Enumeration = value;
                _Type = Type.GetType(value, true);
                Filter(Enum.GetValues(_Type));
            }
        }

        /// <summary>Offers only the given values that have a description, keeping the selection when it is among them.</summary>
        public void Filter(System.Collections.IEnumerable Valeurs)
        {
            object sel = SelectedItem;
            Items.Clear();
            foreach (object v in Valeurs) if (Description(v) != null && !Items.Contains(v)) Items.Add(v);
            SelectedItem = sel != null && Items.Contains(sel) ? sel : (Items.Count > 0 ? Items[0] : null);
        }

        public static string Libelle(object Valeur)
        {
            var d = Description(Valeur);
            return LoadPack.Translate(d != null ? d.Description : Valeur.ToString());
        }

        /// <summary>The description of a member of the value (of any, where two members share it).</summary>
        static DescriptionAttribute Description(object Valeur)
        {
            return Valeur.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(f => Equals(f.GetValue(null), Valeur))
                .Select(f => (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute))).FirstOrDefault(d => d != null);
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            e.Value = Libelle(e.ListItem);
        }

        protected override string TexteLigne(object Item) { return Libelle(Item); }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            DataChanged?.Invoke(this, e);
        }

        public void Filter(params object[] Valeurs)
        {
            Filter((System.Collections.IEnumerable)Valeurs);
        }
    }
}

namespace VegaControl.Templates
{
    public enum VButtonTemplateType { Create, Edit, Delete, Add, Annuler, Valider, Ok, Poubelle, Creer, Modifier }

    /// <summary>A button of one of the standard kinds (create, edit, delete, add): its text and size.</summary>
    public class VButtonTemplate : Button
    {
        private VButtonTemplateType _Type;

        public VButtonTemplate() { Size = new Size(75, 23); }

        public VButtonTemplateType ButtonTemplate
        {
            get { return _Type; }
            set
            {
                _Type = value;
                Text = LoadPack.Translate(value == VButtonTemplateType.Create ? "Créer" : value == VButtonTemplateType.Edit ? "Modifier" : value == VButtonTemplateType.Delete ? "Supprimer" : value == VButtonTemplateType.Add ? "Ajouter" : Libelles[value]);
            }
        }

        private static readonly System.Collections.Generic.Dictionary<VButtonTemplateType, string> Libelles = new System.Collections.Generic.Dictionary<VButtonTemplateType, string>
        {
            { VButtonTemplateType.Annuler, "Annuler" }, { VButtonTemplateType.Valider, "Valider" }, { VButtonTemplateType.Ok, "Ok" },
            { VButtonTemplateType.Poubelle, "Supprimer" }, { VButtonTemplateType.Creer, "Créer" }, { VButtonTemplateType.Modifier, "Modifier" }
        };

        public int IconSize { get; set; } = 16;
        public bool MultiLineLabel { get; set; }
        public string ImageFromIconPack
        {
            get { return _Image; }
            set { _Image = value; Image = string.IsNullOrEmpty(value) ? null : new Bitmap(LoadPack.GetImage(value) ?? new Bitmap(1, 1), 16, 16); }
        }
        private string _Image;
    }
}
