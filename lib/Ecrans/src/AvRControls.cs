using System;
using System.Globalization;
using System.Windows.Forms;
using RepCommon;

namespace AvTextBox
{
    // A column's TypeSaisie n (1, 2, 3) is typed in with the n-th entry control of its list:
    // price, quantity, date, in the order a list of order lines adds them.

    /// <summary>A unit price (positive), read as {price, ""}.</summary>
    public class AvRControlMonetaire : AvRControlNumerique
    {
        public SystemeMetrique SystemeMetrique;
        public int Taille = 1;
        public int TailleConvert = 1;

        public override bool Sert(Listes.BColumnHeader.TypeSaisieX Type) { return (int)Type == 1; }

        public override Control CreerEditeur(object Valeur)
        {
            return base.CreerEditeur(Valeur is object[] v ? v[0] : Valeur);
        }

        public override bool Lire(Control Editeur, out object Valeur)
        {
            bool ok = base.Lire(Editeur, out Valeur);
            if (ok) Donnee = Valeur = new object[] { Valeur, "" };
            return ok;
        }

        protected override bool Accepte(decimal Valeur) { return Valeur >= 0; }
    }

    /// <summary>A quantity of sales sizes (whole, positive), read as {quantity, quantity as shown in purchase sizes}.</summary>
    public class AvRControlQte : AvRControl
    {
        public SystemeMetrique SystemeMetrique;
        public int Taille = 1;
        public int TailleConvert = 1;

        public override bool Sert(Listes.BColumnHeader.TypeSaisieX Type) { return (int)Type == 2; }

        public override Control CreerEditeur(object Valeur)
        {
            return new TextBox { Text = Convert.ToString(Valeur is object[] v ? v[0] : Valeur), TextAlign = HorizontalAlignment.Right };
        }

        public override bool Lire(Control Editeur, out object Valeur)
        {
            bool ok = int.TryParse(Editeur.Text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int q) && q > 0;
            Valeur = ok ? new object[] { q, ConvertionMetrique.AfficheQte(SystemeMetrique, ConvertionMetrique.Convert(q, Taille, TailleConvert), TailleConvert) } : null;
            if (ok) Donnee = Valeur;
            return ok;
        }
    }

    /// <summary>A date, or none (DateTime.MinValue) when the box is unticked.</summary>
    public class AvRControlDate : AvRControl
    {
        public override bool Sert(Listes.BColumnHeader.TypeSaisieX Type) { return (int)Type == 3; }

        public override Control CreerEditeur(object Valeur)
        {
            var d = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            d.Value = Valeur is DateTime v && v != DateTime.MinValue ? v : DateTime.Today;
            d.Checked = Valeur is DateTime;
            return d;
        }

        public override bool Lire(Control Editeur, out object Valeur)
        {
            var d = (DateTimePicker)Editeur;
            Valeur = d.Checked ? d.Value.Date : DateTime.MinValue;
            Donnee = Valeur;
            return true;
        }
    }
}
