/*
 * Tests drive the card-type editor and then check what it writes to the database. A fixture builds
 * a clients_test database, points the static SGBDM connection list and replicator at it, injects a
 * licence through a private field, and adds three stores. Each test opens a ParamTypeCarteModif
 * through ListeTypeCarte.Ouvre and reaches its private controls by name through reflection with C.
 * It fills them and presses the record window's validate button through Valide. It then reads the
 * typecarte tables or reopens the record to check the result. Pendant handles the modal windows
 * that open during validation or button clicks.
 */
extern alias gestion;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Clients.Carte;
using LienSGBDM;
using Listes;
using Npgsql;
using gestion::ralrifen_Clients;
using ListeConnexions = gestion::RepGestionSQL.ListeConnexions;
using FilterComponent = gestion::Filters.FilterComponent;
using ExtractionWindow;
using VegaControl;
using Xunit;

namespace Tests.Clients
{
    /// <summary>A database of its own (clients_test) with the whole sql/ and three stores.</summary>
    public class BaseClients
    {
        public BaseClients()
        {
            // The database is created before SGBDM.ListeConnexions points at it; being static,
            // that connection list is shared by every test using this fixture.
            Tests.Ventes.BaseVentes.NouvelleBase("clients_test");
            SGBDM.ListeConnexions = new ListeConnexions(Tests.Ventes.BaseVentes.Serveur + ";Database=clients_test");
            SGBDM.Replicateur = new RepClient.RepStream();
            // The licence is written straight into the private _CurrentLicence field of the
            // replicator, since the editor reads it from SGBDM.Replicateur; C3 expects the
            // progressive plug-in to be refused with a message containing "Licence".
            typeof(RepClient.RepStream).GetField("_CurrentLicence", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(SGBDM.Replicateur, IOLicence.IOLicence.CreateLicenceFromString("ID=L-0001;Nom=Magasin"));
            // Three stores, so a new card type with its default store choice gets three
            // typecarte_magasin rows in C1.
            Sql("INSERT INTO magasin (no_magasin, libelle) VALUES (1, 'Paris'), (2, 'Lyon'), (3, 'Lille');");
        }

        /// <summary>
        /// Returns only the first column of the first row (ExecuteScalar), opening and closing a
        /// connection per call.
        /// </summary>
        public static object Sql(string SQL)
        {
            using (var c = SGBDM.ListeConnexions.Ouvrir())
                return new NpgsqlCommand(SQL, c).ExecuteScalar();
        }
    }

    /// <summary>The card-type editor as the list of card types opens it (C1-C4).</summary>
    public class TypeCarteTests : IClassFixture<BaseClients>
    {
        /// <summary>
        /// Reads a private instance field by name; a misspelt name makes GetField return null and
        /// GetValue throw, and a wrong T makes the cast throw.
        /// </summary>
        static T C<T>(ParamTypeCarteModif f, string nom)
        {
            return (T)typeof(ParamTypeCarteModif).GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        /// <summary>Opens a card type ("" = a new one) in its record window.</summary>
        static ParamTypeCarteModif Ouvre(object no)
        {
            // Passing "" opens a new card type; any other value is taken as an existing
            // no_typecarte.
            return new ListeTypeCarte().Ouvre(no);
        }

        static bool Valide(ParamTypeCarteModif f)
        {
            // The editor sits inside a VirtualRecordForm, whose validate button saves and closes
            // it.
            var w = (AvForm.VirtualForms.VirtualRecordForm)f.FindForm();
            w.BValider.PerformClick();
            // True when the window was closed or hidden after the click; a refused validation
            // leaves it visible.
            return w.IsDisposed || !w.Visible;
        }

        /// <summary>Runs Action on the first window other than Fenetre that shows while Ouvrir runs (modal windows).</summary>
        static void Pendant(Action Ouvrir, Func<Form, bool> Action)
        {
            // A Windows Forms timer ticks through the message loop, which a modal window keeps
            // running while Ouvrir is blocked inside it.
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                // Action sees every open form, including the editor's own window, so it must
                // return false for windows it does not handle; the copy by ToList lets Action
                // close a form without breaking the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (Action(f)) { t.Stop(); return; }
            };
            t.Start();
            // Runs synchronously; when Action closes the modal window, the call returns and the
            // timer is disposed.
            Ouvrir();
            t.Dispose();
        }

        /// <summary>
        /// Saves a points card with three tiers and returns its number, taken as the highest
        /// no_typecarte in the table.
        /// </summary>
        static int PointsCarte(string libelle)
        {
            var f = Ouvre("");
            C<VTextBox>(f, "vLibelle").Text = libelle;
            C<AvComboBoxEnum>(f, "avTypeCarte").SelectedItem = TypeCarte.Point;
            C<VNumericUpDown>(f, "vPointPaliers").Value = 3;
            var tiers = C<BListView>(f, "ListePointSeuil");
            for (int i = 0; i < 3; i++)
            {
                // Column 1 gets the threshold and column 2 the points: for i = 0 that is 100 and
                // 10, for i = 2 it is 300 and 30.
                tiers.Items[i].data[1].donnee = 100m * (i + 1);
                tiers.Items[i].data[2].donnee = 10m * (i + 1);
            }
            Assert.True(Valide(f));
            return Convert.ToInt32(BaseClients.Sql("SELECT max(no_typecarte) FROM typecarte"));
        }

        [Fact]
        public void C1_PointsAndDiscountCardsAreSaved()
        {
            int no = PointsCarte("Points C1");
            var d = Ouvre("");
            C<VTextBox>(d, "vLibelle").Text = "Remise C1";
            C<VNumericUpDown>(d, "vNumericRemise").Value = 10;
            Assert.True(Valide(d));

            var points = MetierTypeCarteClient.LoadFromTypeCarteClient(new ContexteFrontEnd(null), no.ToString(), null);
            var tp = Assert.IsType<TPoint>(points.GetOptionCarte());
            // The three tiers read back flat in order: {100, 10}, {200, 20}, {300, 30}.
            Assert.Equal(new[] { 100m, 10m, 200m, 20m, 300m, 30m }, tp.Paliers.SelectMany(p => p));
            Assert.Equal(3, tp.NbPalier);
            // 3L because count(*) comes back as a 64-bit integer, and Assert.Equal on object
            // compares the boxed types as well.
            Assert.Equal(3L, BaseClients.Sql($"SELECT count(*) FROM typecarte_magasin WHERE no_typecarte = {no}"));
            // Here the boxed int 0 only matches if action_carte comes back as a 32-bit integer; a
            // discount card is saved with 0.
            Assert.Equal(0, BaseClients.Sql("SELECT action_carte FROM typecarte WHERE libelle = 'Remise C1'"));
            Assert.Contains("<PourcentageDefaut>10</PourcentageDefaut>", (string)BaseClients.Sql("SELECT options FROM typecarte WHERE libelle = 'Remise C1'"));
        }

        [Fact]
        public void C2_ModificationIsThereOnReopening()
        {
            int no = PointsCarte("Points C2");
            var f = Ouvre(no);
            Assert.Equal("Points C2", C<VTextBox>(f, "vLibelle").Text);
            C<VTextBox>(f, "vLibelle").Text = "Points C2 bis";
            C<BListView>(f, "ListePointSeuil").Items[1].data[1].donnee = 250m;
            Assert.True(Valide(f));

            var g = Ouvre(no);
            Assert.Equal("Points C2 bis", C<VTextBox>(g, "vLibelle").Text);
            // Convert.ToDecimal because the reloaded cell may hold another numeric type than the
            // decimal typed in.
            Assert.Equal(250m, Convert.ToDecimal(C<BListView>(g, "ListePointSeuil").Items[1].data[1].donnee));
            Assert.Equal(3, C<BListView>(g, "ListePointSeuil").Items.Count);
        }

        [Fact]
        public void C3_EmptyLabelMarkedAndProgressivePlugInRefused()
        {
            var f = Ouvre("");
            Assert.False(Valide(f));
            // Exactly one open hot spot must target the name box after the refused validation.
            var marque = Assert.Single(f.Controls.OfType<AvForm.VCtrlHotSpot>(), h => h.Cible == C<VTextBox>(f, "vLibelle") && !h.Closed);

            // the name typed after the refusal loses its mark; with no store ticked, the stores' tab comes to the front
            C<VTextBox>(f, "vLibelle").Text = "Progressive";
            Assert.True(marque.Closed);
            var magasins = C<AvControl.AvMultiMag>(f, "avMultiMagasin");
            // An empty list unticks every store, which alone makes validation fail.
            magasins.IncludeListMags(new System.Collections.Generic.List<int>());
            Assert.False(Valide(f));
            Assert.Same(magasins.Parent, ((TabControl)magasins.Parent.Parent).SelectedTab);
            // All stores are ticked again so the next refusal comes only from the plug-in.
            magasins.SelectTousMagasin();

            C<AvComboBoxEnum>(f, "avTypeCarte").SelectedItem = TypeCarte.Point;
            C<AvComboBoxEnum>(f, "avPlugin").SelectedItem = PluginFID.CarteProgressive;
            string message = null;
            bool valide = true;
            Pendant(() => valide = Valide(f), w =>
            {
                // The editor's window and the card-type list are skipped; the first other window
                // is taken as the refusal message.
                if (w is AvForm.VirtualForms.VirtualRecordForm || w is ListeTypeCarte) return false;
                // Joins the texts of its controls and its title so the test can search the message
                // wherever it is shown.
                message = string.Join(" ", w.Controls.Cast<Control>().Select(c => c.Text)) + w.Text;
                w.Close();
                return true;
            });
            Assert.False(valide);
            Assert.Contains("Licence", message);
            // Nothing reached typecarte, so the refused type has no row.
            Assert.Equal(0L, BaseClients.Sql("SELECT count(*) FROM typecarte WHERE libelle = 'Progressive'"));
        }

        [Fact]
        public void C4_ScreenFollowsTheOptions()
        {
            var f = Ouvre("");
            var onglets = C<VTabControl>(f, "vTabTypeCarte");
            C<VTextBox>(f, "vLibelle").Text = "Points C4";
            C<AvComboBoxEnum>(f, "avTypeCarte").SelectedItem = TypeCarte.Point;
            Assert.Contains(C<VTabPage>(f, "vPoint"), onglets.TabPages.Cast<TabPage>());
            Assert.DoesNotContain(C<VTabPage>(f, "vRemise"), onglets.TabPages.Cast<TabPage>());

            C<VNumericUpDown>(f, "vPointPaliers").Value = 4;
            // Four tiers give four threshold rows; the amount list stays empty because it is not
            // enabled.
            Assert.Equal(4, C<BListView>(f, "ListePointSeuil").Items.Count);
            Assert.Empty(C<BListView>(f, "ListPointMontant").Items);
            C<VNumericUpDown>(f, "vPointPaliers").Value = 2;
            Assert.Equal(2, C<BListView>(f, "ListePointSeuil").Items.Count);
            // Both columns are set to 5 so the two tiers hold no zero value, which would be marked
            // and block validation.
            foreach (var l in C<BListView>(f, "ListePointSeuil").Items) l.data[1].donnee = l.data[2].donnee = 5m;

            C<AvComboBoxEnum>(f, "avPlugin").SelectedItem = PluginFID.MyQLOOP;
            // Choosing MyQLOOP forces the card kind to QCODE and locks the combo; Generic is
            // chosen next to free it again.
            Assert.Equal(TypeCarte.QCODE, C<AvComboBoxEnum>(f, "avTypeCarte").SelectedItem);
            Assert.False(C<AvComboBoxEnum>(f, "avTypeCarte").Enabled);
            C<AvComboBoxEnum>(f, "avPlugin").SelectedItem = PluginFID.Generic;
            C<AvComboBoxEnum>(f, "avTypeCarte").SelectedItem = TypeCarte.Point;
            Assert.DoesNotContain(Declancheur.Aucun, C<AvComboBoxEnum>(f, "avPointDeclancheur").Items.Cast<object>());

            C<VCheckBox>(f, "vPointCadeaux").Checked = true;
            Assert.Contains(C<VTabPage>(f, "vPointTabCadeaux"), C<VTabControl>(f, "vPointTabAvantage").TabPages.Cast<TabPage>());
            // These selections bring the gifts tab to the front before its create button is
            // clicked.
            onglets.SelectedTab = C<VTabPage>(f, "vPoint");
            C<VTabControl>(f, "vPointCalcul").SelectedTab = C<VTabPage>(f, "vPointAvantage");
            C<VTabControl>(f, "vPointTabAvantage").SelectedTab = C<VTabPage>(f, "vPointTabCadeaux");
            // The create button opens a ParamFiltre dialog, which is filled as a discount of 150
            // on products whose label contains "bougie" and then validated.
            Pendant(() => C<VegaControl.Templates.VButtonTemplate>(f, "vBPCCreate").PerformClick(), w =>
            {
                if (!(w is ParamFiltre p)) return false;
                p.avType.SelectedItem = RepCommon.TypeSelecteur.Remise;
                p.vValeur.Value = 150;
                p.Filtre.XMLFilter = FiltreEdition.VersXML(new[] { new[] { "m.libelle", "LIKE", "%bougie%" } });
                p.BValider.PerformClick();
                return true;
            });
            Assert.Single(C<BrowseSelecteur>(f, "TWListePointCadeaux").Items);

            C<VCheckBox>(f, "vCheckFiltre").Checked = true;
            Assert.True(C<ExtractionWindow.FiltreBouton>(f, "filtreBouton1").Enabled);
            C<ExtractionWindow.FrontEndFilterComponent>(f, "extractComponent1").XMLFilter = FiltreEdition.VersXML(new[] { new[] { "marque.libelle", "=", "Zorblatt" } });
            C<AvControl.AvMultiMag>(f, "avMultiMagasin").IncludeListMags(new System.Collections.Generic.List<int> { 2 });
            Assert.True(Valide(f));

            int no = Convert.ToInt32(BaseClients.Sql("SELECT no_typecarte FROM typecarte WHERE libelle = 'Points C4'"));
            // Expected as type, value and filter: the selector's type column is 1, its value
            // 150.00, and its stored XML filter turns back into the SQL condition through
            // FilterComponent.
            Assert.Equal("1|150.00|m.libelle LIKE '%bougie%'", BaseClients.Sql($"SELECT type || '|' || donnee FROM typecarte_selecteur WHERE no_typecarte = {no}") + "|" + new FilterComponent { XMLFilter = (string)BaseClients.Sql($"SELECT paramselecteur FROM typecarte_selecteur WHERE no_typecarte = {no}") }.SQLFilter);
            // Only store 2 was ticked, so the single row holds 2 (a 64-bit value, hence 2L).
            Assert.Equal(2L, BaseClients.Sql($"SELECT no_magasin FROM typecarte_magasin WHERE no_typecarte = {no}"));
            var o = MetierTypeCarteClient.LoadFromTypeCarteClient(new ContexteFrontEnd(null), no.ToString(), null).GetOptionCarte();
            Assert.True(o.Filtre);
            Assert.Equal("marque.libelle = 'Zorblatt'", new FilterComponent { XMLFilter = o.DonneeFiltre }.SQLFilter);
        }

        [Fact]
        public void MyQLOOPCardTypeIsKept()
        {
            var f = Ouvre("");
            C<VTextBox>(f, "vLibelle").Text = "QCODE";
            C<AvComboBoxEnum>(f, "avPlugin").SelectedItem = PluginFID.MyQLOOP;
            Assert.True(Valide(f));
            // The object read from the database is passed as is, so Ouvre gets the number in the
            // type the query returns.
            var g = Ouvre(BaseClients.Sql("SELECT no_typecarte FROM typecarte WHERE libelle = 'QCODE'"));
            Assert.Equal(PluginFID.MyQLOOP, C<AvComboBoxEnum>(g, "avPlugin").SelectedItem);
        }

        [Fact]
        public void StampCardRewardAndCheckCodes()
        {
            var f = Ouvre("");
            C<VTextBox>(f, "vLibelle").Text = "Tampons";
            C<AvComboBoxEnum>(f, "avTypeCarte").SelectedItem = TypeCarte.Fidelite;
            C<VNumericUpDown>(f, "vFidelitePaliers").Value = 2;
            // Every row of both lists gets 10, so no tier has a zero threshold or value.
            foreach (var n in new[] { "ListeFideliteSeuil", "ListFidelitePourcentage" })
                foreach (var l in C<BListView>(f, n).Items) l.data[1].donnee = 10m;
            C<AvComboBoxEnum>(f, "avFideliteAvantage").SelectedItem = Avantage.Pourcentage;
            // A percentage reward brings up the rounding tab.
            Assert.Contains(C<VTabPage>(f, "vTArrondi"), C<VTabControl>(f, "vTabTypeCarte").TabPages.Cast<TabPage>());
            C<VCheckBox>(f, "vEnChequeP100").Checked = true;
            Assert.True(Valide(f));

            // the cheque flag saved for a percentage reward comes back on the percentage tab
            int no = Convert.ToInt32(BaseClients.Sql("SELECT no_typecarte FROM typecarte WHERE libelle = 'Tampons'"));
            var g = Ouvre(no);
            Assert.True(C<VCheckBox>(g, "vEnChequeP100").Checked);
            Assert.Equal(2, C<BListView>(g, "ListFidelitePourcentage").Items.Count);

            // a zero threshold and a zero amount reward of a points card are marked on their controls, nothing is saved
            C<AvComboBoxEnum>(g, "avTypeCarte").SelectedItem = TypeCarte.Point;
            C<VNumericUpDown>(g, "vPointPaliers").Value = 1;
            C<VCheckBox>(g, "vPointMontant").Checked = true;
            // One amount row with a zero first value, which validation refuses.
            C<BListView>(g, "ListPointMontant").Items.Add(new BListViewItem(new object[] { 0m, 100m }));
            Assert.False(Valide(g));
            // Hot spots may sit on the form or on the amount tab page, so both are gathered.
            var marques = g.Controls.OfType<AvForm.VCtrlHotSpot>().Concat(C<VTabPage>(g, "vPointTabMontant").Controls.OfType<AvForm.VCtrlHotSpot>()).Select(h => h.Cible).ToList();
            Assert.Contains(C<VTabControl>(g, "vTabTypeCarte"), marques);
            Assert.Contains(C<BListView>(g, "ListPointMontant"), marques);
            // action_carte still holds 1 from the first save, since the refused validation wrote
            // nothing.
            Assert.Equal(1, BaseClients.Sql($"SELECT action_carte FROM typecarte WHERE no_typecarte = {no}"));
        }
    }
}
