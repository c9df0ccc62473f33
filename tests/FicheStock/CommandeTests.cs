using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FicheStock;
using LienSGBDM;
using Npgsql;
using Xunit;

// The screens' tests set the program's database and rights (static SGBDM): they must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.FicheStock
{
    /// <summary>
    /// A database of its own (fichestock_test) with the whole sql/, two stores, a product of 4 sizes in two
    /// variants and one of 2 sizes; orders: 101 season (Paris), 102 restock (Lyon), 103 to check (Paris).
    /// </summary>
    public class BaseFicheStock
    {
        public BaseFicheStock()
        {
            Tests.Ventes.BaseVentes.NouvelleBase("fichestock_test");
            Base();
            using (var c = SGBDM.ListeConnexions.Ouvrir())
                new NpgsqlCommand(@"
INSERT INTO magasin (no_magasin, libelle) VALUES (1, 'Paris'), (2, 'Lyon');
INSERT INTO modele (code, libelle) VALUES ('TSHIRT', 'Tee-shirt'), ('CEINT', 'Ceinture');
INSERT INTO libtaille (no_grille_taille, ordre, libelle) VALUES (1,1,'S'),(1,2,'M'),(1,3,'L'),(1,4,'XL'),(2,1,'85'),(2,2,'95');
INSERT INTO critmod (no_modele, code, libelle, no_grille_taille) VALUES (1,'BL','Blanc',1),(1,'NO','Noir',1),(2,'MA','Marron',2);
INSERT INTO entcde (code_ent, no_magasin, flag_type, date_ent, maj) VALUES (101,1,0,'2027-01-10',0),(102,2,1,'2027-01-12',1),(103,1,2,'2027-01-15',2),(104,2,0,'2027-01-20',0);
INSERT INTO ligcde (no_entcde, code_ligne, no_critmod) VALUES (1,1,1),(1,2,2),(2,1,2),(3,1,1),(4,1,3);
INSERT INTO detcde (no_ligcde, no_libtaille, qt_cde, qt_liv, qt_ann, pa) VALUES
 (1,1,10,0,0,8),(1,2,20,5,0,8),(1,3,10,0,2,8),(2,4,4,0,0,8),(3,2,5,0,0,9),(3,4,3,0,0,9),(4,1,4,0,0,8),(5,5,6,0,0,12),(5,6,4,1,0,12);", c).ExecuteNonQuery();
        }

        /// <summary>The program's database, and the user's rights (with or without ViewPrix_Articles).</summary>
        public static void Base(bool Prix = true)
        {
            SGBDM.ListeConnexions = new RepGestionSQL.ListeConnexions(Tests.Ventes.BaseVentes.Serveur + ";Database=fichestock_test");
            var droits = new IOLicence.Rights(false);
            droits[IOLicence.CSTRights.ViewPrix_Articles] = Prix;
            SGBDM.Replicateur = new RepClient.RepStream();
            typeof(RepClient.RepStream).GetField("_CurrentRights", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(SGBDM.Replicateur, droits);
        }
    }

    /// <summary>The "Commandes" tab as the stock card opens it (S1).</summary>
    public class CommandeTests : IClassFixture<BaseFicheStock>, IDisposable
    {
        /// <summary>The windows of the test, closed after it (other tests look at the open windows).</summary>
        readonly System.Collections.Generic.List<Form> _Fenetres = new System.Collections.Generic.List<Form>();

        public void Dispose()
        {
            foreach (var f in _Fenetres) f.Dispose();
        }

        static T C<T>(object o, string nom)
        {
            return (T)o.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>The stock card, shown in a window, on a product; its Commandes tab.</summary>
        Commande Fiche(string Code, out TabFicheStock Fiche, bool Prix = true)
        {
            BaseFicheStock.Base(Prix);
            Fiche = new TabFicheStock { Dock = DockStyle.Fill };
            var f = new Form { Size = new System.Drawing.Size(900, 550) };
            f.Controls.Add(Fiche);
            _Fenetres.Add(f);
            f.Show();
            Assert.True(Fiche.ChargeProduit(Code));
            return Fiche.Controls.OfType<TabControl>().Single().TabPages[0].Controls.OfType<Commande>().Single();
        }

        /// <summary>The texts of a list's rows, cells separated by '|' (but column Sauf).</summary>
        static string[] Lignes(Browse.Browse b, int Sauf = -1)
        {
            return b.Items.Select(it => string.Join("|", Enumerable.Range(0, b.Columns.Count).Where(k => k != Sauf).Select(k => b.TexteCellule(it, k)))).ToArray();
        }

        [Fact]
        public void S1_OrdersOfTheProductWithSizesAndDoubleClickOpensTheOrder()
        {
            var cde = Fiche("TSHIRT", out var fiche);
            var detail = C<Browse.Browse>(cde, "browse2");
            Assert.Equal(new[] { "S", "M", "L", "XL" }, detail.TableColAdd.Select(c => c.Text));
            Assert.Equal(new[] { "101", "101", "102", "103" }, detail.Items.Select(it => detail.TexteCellule(it, 1)));
            Assert.EndsWith("|38|33|2|10|15|8|", Lignes(detail)[0]);
            Assert.Equal(2, detail.Items[2].data[0].Apparence); // MajTerminees: the style of finished orders

            string titre = null;
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Modal);
                if (f == null) return;
                t.Stop();
                titre = f.Text + " / " + string.Join(" ", f.Controls.OfType<Label>().Select(l => l.Text));
                f.Close();
            };
            t.Start();
            detail.Selected = 2;
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(detail, new object[] { EventArgs.Empty });
            t.Dispose();
            Assert.StartsWith("Commande 102 / Commande 102 du ", titre);
            Assert.Contains("magasin 2 - Lyon", titre);
        }

        [Fact]
        public void TotalsGridBySizeFollowsTheProductShown()
        {
            var cde = Fiche("TSHIRT", out var fiche);
            var totaux = C<Browse.Browse>(cde, "Browse1");
            Assert.Equal(new[] { "Total|54|49|2|14|20|8|7", "Total saison|46|41|2|14|15|8|4", "Total réassort|8|8|0|0|5|0|3" }, Lignes(totaux, 1));
            Assert.Equal(new[] { 400m, 328m, 72m }, totaux.Items.Select(it => (decimal)((object[])it.data[1].donnee)[0]));
            Assert.Equal("EUR", ((object[])totaux.Items[0].data[1].donnee)[1]);

            // A product with fewer sizes: the grid has its 2 size columns only.
            Assert.True(fiche.ChargeProduit("CEINT"));
            Assert.Equal(new[] { "Total|10|9|0|6|3", "Total saison|10|9|0|6|3", "Total réassort|||||" }, Lignes(totaux, 1));
            Assert.Equal("95", totaux.Columns.Last().Text);

            // An unknown code empties the card: neither the variants nor the orders of the last product stay.
            Assert.False(fiche.ChargeProduit("INCONNU"));
            Assert.Empty(fiche.BrowseCritmod.Items);
            Assert.False(cde.Visible);
        }

        [Fact]
        public void StoreAndOrderKindNarrowTheList()
        {
            var cde = Fiche("TSHIRT", out var fiche);
            var detail = C<Browse.Browse>(cde, "browse2");
            fiche.CurrentMagasin.Checked = false;
            fiche.CurrentMagasin.Choix = "2";
            Assert.Equal(new[] { "102" }, detail.Items.Select(it => detail.TexteCellule(it, 1)));

            fiche.CurrentMagasin.Choix = "1";
            cde.vComboBox1.SelectedIndex = 2; // season
            Assert.Equal(new[] { "101", "101" }, detail.Items.Select(it => detail.TexteCellule(it, 1)));
            Assert.Equal("Total saison", detail.LigneTotal.data[3].Text);
            cde.vComboBox1.SelectedIndex = 3; // to check
            Assert.Equal(new[] { "103" }, detail.Items.Select(it => detail.TexteCellule(it, 1)));
            cde.vComboBox1.SelectedIndex = 1; // restock, none in Paris
            Assert.Empty(detail.Items);

            fiche.CurrentMagasin.Checked = true;
            Assert.Equal(new[] { "102" }, detail.Items.Select(it => detail.TexteCellule(it, 1)));
        }

        [Fact]
        public void AmountsOnlyWithViewPrixArticles()
        {
            Assert.False(C<Browse.BrowseColumnHeader>(Fiche("TSHIRT", out var f1), "bMontant").NonVisible);
            var cde = Fiche("TSHIRT", out var f2, Prix: false);
            Assert.True(C<Browse.BrowseColumnHeader>(cde, "bMontant").NonVisible);
            Assert.True(C<Browse.BrowseColumnHeader>(cde, "bMontantTotal").NonVisible);
        }
    }
}
