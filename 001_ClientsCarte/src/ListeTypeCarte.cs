/*
 * Lists every card type read from the typecarte table and opens one in a ParamTypeCarteModif
 * record window, either a new one or the selected row. Charge fills the list on Load and runs
 * again from the window's ApresParentReactive event. Each row's Tag keeps no_typecarte, so Ouvrir
 * can pass it on as the record reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LienSGBDM;
using Listes;
using LoadResources;
using ralrifen_Clients;

namespace Clients.Carte
{
    /// <summary>The card types (rows of typecarte): Créer opens a new one, Ouvrir (or a double-click) the selected one, each in ParamTypeCarteModif's window.</summary>
    public class ListeTypeCarte : Form
    {
        public BListView Liste { get; } = new BListView { Dock = DockStyle.Fill };

        public ListeTypeCarte()
        {
            Text = LoadPack.Translate("Types de carte");
            ClientSize = new Size(460, 320);
            Liste.Columns.AddRange(new[]
            {
                new BColumnHeader { Text = "N°", Width = 50 },
                new BColumnHeader { Text = LoadPack.Translate("Libellé"), Width = 220 },
                new BColumnHeader { Text = LoadPack.Translate("Type"), Width = 180, procStyle = RepCommon.ProcedureFormatage.CEnum<TypeCarte>.PEnum }
            });
            Liste.MouseDoubleClick += (s, e) => Ouvrir();
            var bas = new Panel { Dock = DockStyle.Bottom, Height = 34 };
            var creer = new Button { Text = LoadPack.Translate("Créer"), Bounds = new Rectangle(5, 5, 80, 24) };
            var ouvrir = new Button { Text = LoadPack.Translate("Ouvrir"), Bounds = new Rectangle(90, 5, 80, 24) };
            creer.Click += (s, e) => Ouvre("");
            ouvrir.Click += (s, e) => Ouvrir();
            bas.Controls.AddRange(new Control[] { creer, ouvrir });
            // Liste is added before the bottom panel, so the docked panel takes its strip first
            // and the Fill list gets the rest.
            Controls.Add(Liste);
            Controls.Add(bas);
            Load += (s, e) => Charge();
        }

        public void Charge()
        {
            // Clearing first means each reload replaces the rows instead of appending duplicates.
            Liste.Items.Clear();
            // action_carte is unboxed straight to int, so the column must come back as a boxed int
            // or the cast throws.
            using (var ctx = new ContexteFrontEnd(null))
                foreach (var r in ctx.SqlQueryRows("SELECT no_typecarte, libelle, action_carte FROM typecarte ORDER BY no_typecarte"))
                    Liste.Items.Add(new BListViewItem(new object[] { r["no_typecarte"], r["libelle"], (TypeCarte)(int)r["action_carte"] }) { Tag = r["no_typecarte"] });
        }

        private void Ouvrir()
        {
            // Nothing happens without a valid selection; the Tag set in Charge supplies the key.
            if (Liste.SelectValide()) Ouvre(Liste.Items[Liste.Selected].Tag);
        }

        /// <summary>Opens a card type in its record window ("" : a new one); the list is read again once it closes.</summary>
        public ParamTypeCarteModif Ouvre(object Reference)
        {
            var fiche = new ParamTypeCarteModif();
            var fenetre = fiche.CreateRecordWindow(this);
            fenetre.ApresParentReactive += (s, e) => Charge();
            fiche.LoadData(Reference, false, string.Empty);
            return fiche;
        }
    }
}
