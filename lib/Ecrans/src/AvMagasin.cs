using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;
using VegaControl;

namespace AvControl
{
    /// <summary>
    /// Choice of the store a card shows: every store (Checked) or the one chosen among the rows of
    /// magasin (Choix, its number). DataChanged tells each change.
    /// </summary>
    public class AvMagasin : ChoixMagasin
    {
        private readonly VCheckBox _Tous = new VCheckBox { Dock = DockStyle.Left, Width = 130, Checked = true };
        private readonly ComboBox _Liste = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Enabled = false };

        public event EventHandler DataChanged;

        public AvMagasin()
        {
            Height = 24;
            _Tous.Text = LoadPack.Translate("Tous les magasins");
            _Tous.DataChanged += (s, e) => { _Liste.Enabled = !_Tous.Checked; Lire(); DataChanged?.Invoke(this, e); };
            _Liste.SelectedIndexChanged += (s, e) => DataChanged?.Invoke(this, e);
            Controls.Add(_Liste);
            Controls.Add(_Tous);
        }

        protected override void Remplit(object[] Magasins)
        {
            _Liste.Items.AddRange(Magasins);
            if (_Liste.Items.Count > 0) _Liste.SelectedIndex = 0;
        }

        /// <summary>Every store.</summary>
        public bool Checked
        {
            get { return _Tous.Checked; }
            set { _Tous.Checked = value; }
        }

        /// <summary>Number of the chosen store ("" if none).</summary>
        public string Choix
        {
            get { Lire(); return (_Liste.SelectedItem as Magasin)?.No.ToString() ?? ""; }
            set { Lire(); _Liste.SelectedItem = _Liste.Items.Cast<Magasin>().FirstOrDefault(m => m.No.ToString() == value); }
        }
    }

    /// <summary>A chooser among the rows of magasin: they are read once (Lire), when the control is made or first asked.</summary>
    public abstract class ChoixMagasin : UserControl
    {
        private bool _Lu;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Lire();
        }

        protected void Lire()
        {
            if (_Lu) return;
            _Lu = true;
            Remplit(Magasin.Lire());
        }

        /// <summary>Puts the stores read (Magasin) in the list.</summary>
        protected abstract void Remplit(object[] Magasins);
    }

    /// <summary>A row of magasin, as the store choosers list it.</summary>
    internal class Magasin
    {
        public int No;
        public string Libelle;
        public override string ToString() { return No + " - " + Libelle; }

        /// <summary>The stores, by number.</summary>
        public static Magasin[] Lire()
        {
            using (var ctx = new ContexteFrontEnd(null))
                return ctx.SqlQueryRows("SELECT no_magasin, libelle FROM magasin ORDER BY no_magasin")
                    .Select(r => new Magasin { No = Convert.ToInt32(r["no_magasin"]), Libelle = (string)r["libelle"] }).ToArray();
        }
    }
}
