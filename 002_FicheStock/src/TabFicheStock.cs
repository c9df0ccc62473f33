/*
 * Shows a product's stock card. Typing a code and pressing Enter runs ChargeProduit, which looks
 * the product up, fills BrowseCritmod with its variants and keeps their numbers in _NoCritmods;
 * when the load succeeds it also shows the tabs and raises EvEventInfo. Each tab is held twice, as
 * a page of _Onglets and as a TabForm in _Tabs at the same index, so a page index reaches its
 * TabForm directly. ContextChanged sends the card to the tabs when the selected page changes or a
 * product loads, and does nothing while no variant is loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AvControl;
using Browse;
using LienSGBDM;
using LoadResources;
using Parametre;
using VegaControl;
using TabForm = AvForm.FormFlottante.TabForm;

namespace FicheStock
{
    /// <summary>
    /// The stock card of a product: the product is chosen by its code, the store by CurrentMagasin; its
    /// variants are listed (BrowseCritmod) and its tabs (Commandes...) follow it through ContextControlChanged.
    /// A double-click on a tab's title shows it in a window of its own.
    /// </summary>
    public class TabFicheStock : UserControl
    {
        private readonly VTextBox _Code = new VTextBox { Bounds = new Rectangle(70, 6, 120, 20) };
        private readonly Label _Message = new Label { Bounds = new Rectangle(200, 8, 220, 18), ForeColor = Color.Firebrick };
        private readonly VTabControl _Onglets = new VTabControl { Dock = DockStyle.Fill };
        /// <summary>
        /// Kept in the same order as _Onglets.TabPages, because page indexes are used to reach the
        /// matching TabForm.
        /// </summary>
        private readonly List<TabForm> _Tabs = new List<TabForm>();
        /// <summary>
        /// Replaced by a new list at each load; an empty list means no product is shown, which
        /// ContextChanged checks.
        /// </summary>
        private List<int> _NoCritmods = new List<int>();

        public AvMagasin CurrentMagasin { get; } = new AvMagasin { Bounds = new Rectangle(430, 4, 300, 24) };
        public Browse.Browse BrowseCritmod { get; } = new Browse.Browse { Dock = DockStyle.Top, Height = 80 };

        public event EventHandler<EventInfoArgs> EvEventInfo;

        public TabFicheStock()
        {
            Size = new Size(760, 480);
            var haut = new Panel { Dock = DockStyle.Top, Height = 32 };
            haut.Controls.Add(new Label { Text = LoadPack.Translate("Produit"), Bounds = new Rectangle(6, 8, 60, 18) });
            _Code.TextInterieur = LoadPack.Translate("Code");
            // SuppressKeyPress stops the text box from handling the Enter key any further once the
            // load has run.
            _Code.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { ChargeProduit(_Code.Text); e.SuppressKeyPress = true; } };
            haut.Controls.AddRange(new Control[] { _Code, _Message, CurrentMagasin });

            BrowseCritmod.Columns.AddRange(new Listes.BColumnHeader[]
            {
                new BrowseColumnHeader { Text = LoadPack.Translate("Variante"), ChampSQL = "c.code", Width = 90 },
                new BrowseColumnHeader { Text = LoadPack.Translate("Libellé"), ChampSQL = "c.libelle", Width = 220 }
            });
            BrowseCritmod.SqlAddTable = "critmod c";
            // ChargeProduit later reads each item's Tag as a variant number.
            BrowseCritmod.SqlChampDeReference = "c.no_critmod";
            BrowseCritmod.SqlAddOrder = "c.no_critmod";

            _Onglets.SelectedIndexChanged += (s, e) => ContextChanged();
            // An index of -1 (no page) is skipped; any other index is valid in _Tabs because
            // AjouteOnglet adds to both lists together.
            _Onglets.MouseDoubleClick += (s, e) => { if (_Onglets.SelectedIndex >= 0) _Tabs[_Onglets.SelectedIndex].Flotter(); };
            AjouteOnglet(new Commande());

            // Docking lays out the last added control first, so haut takes the top edge,
            // BrowseCritmod goes below it and _Onglets fills the rest.
            Controls.Add(_Onglets);
            Controls.Add(BrowseCritmod);
            Controls.Add(haut);
        }

        private void AjouteOnglet(TabForm Tab)
        {
            // The page and _Tabs get the tab at the same index, which the double-click and
            // ContextChanged rely on.
            var page = new VTabPage { Text = LoadPack.Translate(Tab.Titre) };
            Tab.Dock = DockStyle.Fill;
            page.Controls.Add(Tab);
            _Onglets.TabPages.Add(page);
            _Tabs.Add(Tab);
            Tab.UpdateIU(UserConfort.Standard);
        }

        /// <summary>The numbers of the variants of the product shown.</summary>
        public List<int> GetNoCritmods() { return _NoCritmods; }

        /// <summary>Shows the product of that code; false (and a message, the card emptied) when there is none or it has no variant.</summary>
        public bool ChargeProduit(string Code)
        {
            // The box is rewritten so that a call from code shows the code it tried, even when the
            // load fails.
            _Code.Text = Code;
            List<Dictionary<string, object>> r;
            // A null code becomes an empty string and spaces are trimmed; only the first row found
            // is used.
            using (var ctx = new ContexteFrontEnd(null))
                r = ctx.SqlQueryRows("SELECT no_modele, code, libelle FROM modele WHERE code = @code", new Dictionary<string, object> { { "code", (Code ?? "").Trim() } });
            // The previous product's message, variants and numbers are cleared and the tabs hidden
            // first, so a failed load leaves an empty card.
            _Message.Text = "";
            _NoCritmods = new List<int>();
            BrowseCritmod.Items.Clear();
            foreach (var t in _Tabs) t.Visible = false;
            if (r.Count == 0)
            {
                _Message.Text = LoadPack.Translate("Produit inconnu");
                return false;
            }
            var info = new InfoModele { NoModele = (long)r[0]["no_modele"], Code = (string)r[0]["code"], Libelle = (string)r[0]["libelle"] };
            BrowseCritmod.SqlAddWhere = "c.no_modele = @no_modele";
            BrowseCritmod.SqlParametres["no_modele"] = info.NoModele;
            BrowseCritmod.GeneListe();
            // For example, items tagged 12 and 15 give _NoCritmods [12, 15].
            _NoCritmods = BrowseCritmod.Items.Select(i => Convert.ToInt32(i.Tag)).ToList();
            if (_NoCritmods.Count == 0)
            {
                _Message.Text = LoadPack.Translate("Produit sans variante");
                return false;
            }
            foreach (var t in _Tabs) t.Visible = true;
            // Tabs get the new product before EvEventInfo fires, and EvEventInfo is raised only
            // here, after a successful load.
            ContextChanged();
            EvEventInfo?.Invoke(this, new EventInfoArgs { InfoCurrentModele = info });
            return true;
        }

        /// <summary>Tells each tab the card's product; only the tab shown (or floating) reads it.</summary>
        private void ContextChanged()
        {
            // Skips the tabs while no product with variants is loaded, for example when the page
            // changes on an empty card.
            if (_NoCritmods.Count == 0) return;
            // The flag is true for the selected page and for any floating tab; with tab 0 selected
            // and tab 1 floating, both get true.
            for (int i = 0; i < _Tabs.Count; i++)
                _Tabs[i].ContextControlChanged(this, i == _Onglets.SelectedIndex || _Tabs[i].Flottant);
        }
    }
}
