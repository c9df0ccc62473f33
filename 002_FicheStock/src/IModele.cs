using System.Windows.Forms;
using LoadResources;

namespace FicheStock
{
    /// <summary>The product a stock card shows, as its tabs are told of it (EvEventInfo).</summary>
    public class InfoModele
    {
        public long NoModele;
        public string Code = "", Libelle = "";
    }

    public class EventInfoArgs : System.EventArgs
    {
        public InfoModele InfoCurrentModele;
    }

    /// <summary>A line naming the card's product and its variants (BrowseRef), for a tab shown in its own window.</summary>
    public class IModele : UserControl
    {
        private readonly Label _Texte = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private InfoModele _Info = new InfoModele();

        public Browse.Browse BrowseRef { get; set; }

        public IModele()
        {
            Height = 22;
            Controls.Add(_Texte);
        }

        public void ModifInfo(InfoModele Info)
        {
            _Info = Info ?? new InfoModele();
            _Texte.Text = NomDuModele() + (BrowseRef == null ? "" : " (" + string.Format(LoadPack.Translate("{0} variantes"), BrowseRef.Items.Count) + ")");
        }

        public string NomDuModele()
        {
            return _Info.Code == "" ? "" : _Info.Code + " - " + _Info.Libelle;
        }
    }
}
