using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;

namespace AvControl
{
    /// <summary>
    /// Choice of several stores among the rows of magasin. The list is read once, when its window opens
    /// (even on a tab not shown), and BrowseGenerated is raised then, for the owner to tick its stores.
    /// </summary>
    public class AvMultiMag : ChoixMagasin
    {
        private readonly CheckedListBox _Liste = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private readonly Button _Tous = new Button { Dock = DockStyle.Bottom, Height = 24 };
        private Form _Fenetre;

        public event EventHandler BrowseGenerated;

        public ExtractionWindow.FrontEndFilterComponent LiaisonFiltre { get; set; }

        public AvMultiMag()
        {
            _Tous.Text = LoadPack.Translate("Tous les magasins");
            _Tous.Click += (s, e) => SelectTousMagasin();
            _Liste.ItemCheck += (s, e) => _Liste.BackColor = SystemColors.Window;
            Controls.Add(_Liste);
            Controls.Add(_Tous);
        }

        /// <summary>Once in a window, the list is read when the window loads.</summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            Form f = FindForm();
            if (f != null && f != _Fenetre) { _Fenetre = f; f.Load += (s, a) => Lire(); }
        }

        protected override void Remplit(object[] Magasins)
        {
            _Liste.Items.AddRange(Magasins);
            BrowseGenerated?.Invoke(this, EventArgs.Empty);
        }

        public void SelectTousMagasin()
        {
            Lire();
            for (int i = 0; i < _Liste.Items.Count; i++) _Liste.SetItemChecked(i, true);
        }

        /// <summary>Ticks the stores given (the others are unticked).</summary>
        public void IncludeListMags(List<int> Magasins)
        {
            Lire();
            for (int i = 0; i < _Liste.Items.Count; i++) _Liste.SetItemChecked(i, Magasins.Contains(((Magasin)_Liste.Items[i]).No));
        }

        public List<int> GetListMags()
        {
            Lire();
            return _Liste.CheckedItems.Cast<Magasin>().Select(m => m.No).ToList();
        }

        /// <summary>Shows (true) or clears the entry error of the choice.</summary>
        public void ControlSaisie(bool Erreur)
        {
            _Liste.BackColor = Erreur ? Color.MistyRose : SystemColors.Window;
            if (Erreur) AvForm.VCtrlHotSpot.MontreOnglets(this);
        }
    }

    /// <summary>Choice of a print layout among the rows of customreport ("" = the default layout, DefaultUID).</summary>
    public class CustomReportDefParam : UserControl
    {
        private readonly ComboBox _Choix = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private string _SelectedUID = "";
        private bool _Charge;

        public string DefaultUID { get; set; } = "";

        public CustomReportDefParam()
        {
            Controls.Add(_Choix);
        }

        private class Format
        {
            public string UID, Libelle;
            public override string ToString() { return Libelle; }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Charge();
        }

        private void Charge()
        {
            if (_Charge) return;
            _Charge = true;
            _Choix.Items.Add(new Format { UID = "", Libelle = LoadPack.Translate("(format par défaut)") });
            using (var ctx = new ContexteFrontEnd(null))
                foreach (var r in ctx.SqlQueryRows("SELECT uid, libelle FROM customreport ORDER BY libelle"))
                    _Choix.Items.Add(new Format { UID = (string)r["uid"], Libelle = (string)r["libelle"] });
            SelectedUID = _SelectedUID;
        }

        public string SelectedUID
        {
            get { return _Charge && _Choix.SelectedItem != null ? ((Format)_Choix.SelectedItem).UID : _SelectedUID; }
            set
            {
                _SelectedUID = value ?? "";
                if (_Charge) _Choix.SelectedItem = _Choix.Items.Cast<Format>().FirstOrDefault(f => f.UID == _SelectedUID) ?? _Choix.Items[0];
            }
        }
    }
}
