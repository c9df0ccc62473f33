using System;
using System.Globalization;
using System.Windows.Forms;

namespace AvTextBox
{
    /// <summary>Entry control of a list cell: the box it opens and how it reads the value typed.</summary>
    public abstract class AvRControl
    {
        /// <summary>The last value read.</summary>
        public object Donnee;

        /// <summary>True for the kinds of column this control types in.</summary>
        public abstract bool Sert(Listes.BColumnHeader.TypeSaisieX Type);
        public abstract Control CreerEditeur(object Valeur);
        public abstract bool Lire(Control Editeur, out object Valeur);
    }

    /// <summary>A number, in the user's culture.</summary>
    public class AvRControlNumerique : AvRControl
    {
        public override bool Sert(Listes.BColumnHeader.TypeSaisieX Type) { return Type != Listes.BColumnHeader.TypeSaisieX.ComBobox; }

        public override Control CreerEditeur(object Valeur)
        {
            var t = new TextBox { Text = Convert.ToString(Valeur), TextAlign = HorizontalAlignment.Right };
            t.SelectAll();
            return t;
        }

        public override bool Lire(Control Editeur, out object Valeur)
        {
            bool ok = decimal.TryParse(Editeur.Text.Replace('.', ',').Replace(',', CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]), NumberStyles.Number, CultureInfo.CurrentCulture, out decimal d) && Accepte(d);
            Valeur = ok ? (object)d : null;
            if (ok) Donnee = Valeur;
            return ok;
        }

        protected virtual bool Accepte(decimal Valeur) { return true; }
    }

    /// <summary>A percentage from 0 to 100, typed or chosen in a drop-down of steps of 5.</summary>
    public class AvRControlP100 : AvRControlNumerique
    {
        public override bool Sert(Listes.BColumnHeader.TypeSaisieX Type) { return Type == Listes.BColumnHeader.TypeSaisieX.ComBobox; }

        public override Control CreerEditeur(object Valeur)
        {
            var c = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Text = Convert.ToString(Valeur) };
            for (int p = 5; p <= 100; p += 5) c.Items.Add(p.ToString());
            return c;
        }

        protected override bool Accepte(decimal Valeur) { return Valeur >= 0 && Valeur <= 100; }
    }
}
