/*
 * Tests reservations, quotes and customer orders against gestvte_test by driving ListeReservation
 * and ModifReservation through their private controls, then checking the saved rows with SQL. The
 * helpers wrap reflection access to the grid, wait with Attendre for lines that load after a
 * barcode search or on opening, and save through vOk. V2 works through a reservation, a quote that
 * is turned into orders, and a deletion. V3 builds a reservation in code and answers the
 * check-list window from a timer through Pendant. The last test calls the order methods directly,
 * to check that cancelling is capped and reserved stock is released.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AvTextBox;
using GestionVteBis;
using GestionVteBis.Reservation;
using InfosReaders;
using LectureCodeBarres;
using Listes;
using piu_iCatalog.GestionCdes;
using RepCommon;
using RepGestionBase;
using Xunit;
using static Tests.GestionVteBis.Ecran;

namespace Tests.GestionVteBis
{
    /// <summary>Reservations, quotes and orders through the list that opens them (V2), their check-list (V3), and the order rules.</summary>
    public class ReservationTests : IClassFixture<BaseGestVte>, IDisposable
    {
        public ReservationTests() { BaseGestVte.Connecte(); }

        public void Dispose() { Fermer(); }

        /// <summary>
        /// Takes the last saved order to be the one with the highest number. Convert.ToString turns
        /// a null maximum from an empty table into "".
        /// </summary>
        static string Derniere() { return Convert.ToString(BaseGestVte.Sql("SELECT max(no_si_entcdecli) FROM si_entcdecli")); }

        static BListView Grille(ModifReservation m) { return F<BListView>(m, "browseReservation1"); }

        /// <summary>
        /// Opens the in-place editor at the given row and at the column found by its header field.
        /// It hands the editor, which is the grid's first child that is not its scrollbar, to
        /// saisie, then commits with ValideSaisie.
        /// </summary>
        static void Cellule(ModifReservation m, int ligne, string colonne, Action<Control> saisie)
        {
            var b = Grille(m);
            b.EditCase(ligne, F<BColumnHeader>(m, colonne).Index);
            saisie(b.Controls.Cast<Control>().First(c => !(c is VScrollBar)));
            b.ValideSaisie();
        }

        /// <summary>
        /// Waits for the grid's total line count, not for one more line, so callers pass the count
        /// expected after this code.
        /// </summary>
        static void Code(ModifReservation m, string code, int lignes)
        {
            F<ControlCode>(m, "controlCode1").RechercheParCode(code);
            Attendre(() => Grille(m).Items.Count == lignes);
        }

        /// <summary>
        /// A null number opens a new entry, which only needs its title set; an existing one also
        /// waits for its lines to load.
        /// </summary>
        static ModifReservation Ouvre(ListeReservation liste, string no)
        {
            var m = liste.Ouvre(no);
            Attendre(() => m.Text != "" && (no == null || Grille(m).Items.Count > 0));
            return m;
        }

        /// <summary>
        /// Saving may either hide or dispose the window, so either one ends the wait.
        /// </summary>
        static void Valide(ModifReservation m)
        {
            F<Button>(m, "vOk").PerformClick();
            Attendre(() => m.IsDisposed || !m.Visible);
        }

        [Fact]
        public void V2_ReservationThenQuoteTurnedIntoOrder()
        {
            var liste = new ListeReservation();
            liste.Show();
            var m = Ouvre(liste, null);
            F<AvRechFile>(m, "avClient").Choix = "1";
            Code(m, "3012345678902", 1);
            Code(m, "3012345678926", 2);
            // The article search window opens without blocking, so Single can find it right away;
            // the third result of "ts100" is chosen.
            Clic(m, "vAdd");
            var aide = Application.OpenForms.OfType<AideArticle>().Single();
            F<VegaControl.VTextBox>(aide, "vRecherche").Text = "ts100";
            aide.Cherche();
            F<BListView>(aide, "vListe").Selected = 2;
            Clic(aide, "vOk");
            Attendre(() => Grille(m).Items.Count == 3);
            Cellule(m, 0, "bQte", ed => ed.Text = "2");
            Cellule(m, 2, "bPv", ed => ed.Text = "45");
            // Checked must be set for the picker to carry a date; without it the line is saved
            // with no date, like the second line.
            Cellule(m, 0, "bDate", ed => { ((DateTimePicker)ed).Value = new DateTime(2027, 3, 15); ((DateTimePicker)ed).Checked = true; });
            // The total row is a private property read by reflection. It holds the first line at 2
            // × 19.90 = 39.80, 14.90 for the second and 45 for the edited third, which makes
            // 99.70.
            Assert.Equal(2 * 19.90m + 14.90m + 45m, (decimal)((object[])((BListViewItem)Grille(m).GetType().GetProperty("donneeTotal").GetValue(Grille(m))).data[F<BColumnHeader>(m, "bPvt").Index].donnee)[0]);
            F<VegaControl.VTextBox>(m, "vInfo").Text = "Livrer samedi";
            Assert.Equal("Catégorie 1", F<BColumnHeader>(m, "bCat1").Text);
            // The second line is removed by answering Yes to the confirmation. The query below
            // keeps only lines not fully cancelled, so two lines remain, ordered by critmod.
            Grille(m).Selected = 1;
            Repondre(DialogResult.Yes);
            Clic(m, "vSupprimer");
            Valide(m);
            string resa = Derniere();
            Assert.Equal("10/1 2 19.9000 2027-03-15; 20/2 1 45.0000 -", BaseGestVte.Sql("SELECT string_agg(l.no_critmod || '/' || d.no_libtaille || ' ' || d.qte_cde || ' ' || d.pvuttc || ' ' || COALESCE(d.date_pre::text, '-'), '; ' ORDER BY l.no_critmod) FROM si_ligcdecli l JOIN si_detcdecli d USING (no_si_ligcdecli) WHERE d.qte_annul < d.qte_cde AND l.no_si_entcdecli = " + resa));
            Assert.Equal("Livrer samedi", BaseGestVte.Sql("SELECT texte FROM si_entcdecli WHERE no_si_entcdecli = " + resa));

            m = Ouvre(liste, resa);
            // A saved reservation reopens with barcode entry and vAction disabled; vAnnuler leaves
            // without saving.
            Assert.False(F<ControlCode>(m, "controlCode1").Enabled);
            Assert.False(F<Button>(m, "vAction").Enabled);
            Clic(m, "vAnnuler");

            m = Ouvre(liste, null);
            // Proposition makes this entry a quote.
            F<VegaControl.AvComboBoxEnum>(m, "avTypeCde").SelectedItem = TypeCdeClient.Proposition;
            F<AvRechFile>(m, "avClient").Choix = "1";
            Code(m, "3012345678919", 1);
            Valide(m);
            string devis = Derniere();
            m = Ouvre(liste, devis);
            // Each menu item followed by a save creates a new order, which Derniere then finds.
            // The check expects three rows from the quote onward, with types 1, 1 and 2 in number
            // order.
            F<VegaControl.VMenuItem>(m, "_DevisBase").PerformClick();
            Valide(m);
            m = Ouvre(liste, Derniere());
            F<VegaControl.VMenuItem>(m, "_CdeClient").PerformClick();
            Valide(m);
            Assert.Equal("1 1 2", BaseGestVte.Sql($"SELECT string_agg(type::text, ' ' ORDER BY no_si_entcdecli) FROM si_entcdecli WHERE no_si_entcdecli >= {devis}"));

            var vl = F<BListView>(liste, "vListe");
            // The list row whose first cell holds the quote's number is selected, then deleted
            // once Yes is answered.
            vl.Selected = vl.Items.IndexOf(vl.Items.First(i => Convert.ToString(i.data[0].donnee) == devis));
            Repondre(DialogResult.Yes);
            Clic(liste, "vSupprimer");
            Assert.Equal(0L, BaseGestVte.Sql("SELECT count(*) FROM si_entcdecli WHERE no_si_entcdecli = " + devis));
            liste.Close();
        }

        /// <summary>A reservation of Qte units of each (critmod, size) given, saved at store 1 for client 1.</summary>
        static string Reservation(params (string critmod, string taille, int qte)[] Lignes)
        {
            // Every line is priced at 19.90 and the order is saved with the Reservation type for
            // store "1" and client "1". The result is the internal number of the saved
            // si_entcdecli row.
            var c = CommandeClient.CreateCommande(DateTime.Now, null);
            using (var ctx = new ContexteMetier(LienSGBDM.SGBDM.ListeConnexions.ConnectionString))
            {
                foreach (var l in Lignes)
                    c.AddQte(InfosProduit.CreateFromNo(null, LienSGBDM.SGBDM.ListeConnexions, "null", l.critmod), InfosTaille.CreateFromNo(null, LienSGBDM.SGBDM.ListeConnexions, l.taille), l.qte,
                        new DetailLigneCommandeClient.DetailCommandeClientArgs(19.90m, 19.90m, 1.2m, 1, DateTime.MinValue, StatutVte.Normal));
                c.SetCommandeClient(TypeCdeClient.Reservation, "1", "1", "", DateTime.Now, "", DateTime.MinValue, "%nil%");
                return c.Sauvegarde(ctx).ReturnNo_Interne("si_entcdecli");
            }
        }

        static void Scan(Control ctl, string code)
        {
            var t = F<VegaControl.VTextBox>(ctl, "vTextBoxScanProduit");
            t.Text = code;
            // The private Validated handler is called directly, because the Validated event only
            // fires when focus leaves the text box.
            ctl.GetType().GetMethod("vTextBoxScanProduit_Validated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ctl, new object[] { t, EventArgs.Empty });
        }

        [Fact]
        public void V3_CheckListScansAnswersStockAndSlip()
        {
            // Sets fixed stock for critmod 10 size 2 and for all sizes of critmod 20, with nothing
            // reserved, so the final stock values can be predicted.
            BaseGestVte.Sql("UPDATE article SET stock = 5, qrev = 0 WHERE no_critmod = 10 AND no_libtaille = 2 AND no_magasin = 1; UPDATE article SET stock = 1, qrev = 0 WHERE no_critmod = 20 AND no_magasin = 1");
            string no = Reservation(("10", "2", 2), ("20", "2", 1));
            var liste = new ListeReservation();
            liste.Show();
            // Both answers are queued before the check-list opens; the second message's title is
            // checked after the window closes.
            var fin = Repondre(DialogResult.Yes, DialogResult.OK);
            // Verifie blocks while the check-list is open, so Pendant drives the window from timer
            // ticks, and a failed assertion inside closes it and is rethrown.
            Pendant(() => liste.Verifie(), w =>
            {
                if (!(w is ResaCheckList r)) return false;
                var ctl = F<Control>(r, "resaCheckListArtControl1");
                Attendre(() => ctl.Enabled);
                Clic(r, "vButtonBonResa");
                // Printing the slip finishes once VReporter records the file it wrote.
                Attendre(() => LienSGBDM.Impressions.VReporter.DernierFichier != null);
                // The first barcode leaves the OK picture hidden; the second shows it.
                Scan(ctl, "3012345678902");
                Assert.False(F<Control>(ctl, "vPictureBoxScanOK").Visible);
                Scan(ctl, "0012345678905");
                Assert.True(F<Control>(ctl, "vPictureBoxScanOK").Visible);
                Clic(ctl, "vButtonCompletOui");
                Clic(ctl, "vButtonQualiteOui");
                Attendre(() => ctl.Enabled && !F<Control>(ctl, "vPictureBoxScanOK").Visible);
                // This article is answered incomplete the first time, then scanned again and
                // accepted.
                Scan(ctl, "12345678905");
                Clic(ctl, "vButtonCompletNon");
                Attendre(() => ctl.Enabled);
                Scan(ctl, "12345678905");
                Clic(ctl, "vButtonCompletOui");
                Clic(ctl, "vButtonQualiteOui");
                Attendre(() => ctl.Enabled && F<Control>(ctl, "vLabelModele").Text.StartsWith("PA200"));
                Clic(ctl, "vButtonAttendreStock2");
                Attendre(() => ctl.Enabled);
                Clic(ctl, "vButtonAnnulResa2");
                return true;
            });
            Assert.Equal(2, fin.Count);
            Assert.Equal("Fin de la gestion de la réservation", fin[1]);
            Assert.Equal("4 2; 0 0", BaseGestVte.Sql("SELECT string_agg(stock || ' ' || qrev, '; ' ORDER BY no_critmod) FROM article WHERE no_magasin = 1 AND no_libtaille = 2"));
            // Movements are found by the reservation number padded to six digits in their label;
            // for example, number 42 is matched as "#000042".
            Assert.Equal("incomplet -1; manquant -1", BaseGestVte.Sql($"SELECT string_agg(split_part(e.libelle, '/', 1) || ' ' || d.qte, '; ' ORDER BY e.no_mvt_ent) FROM mvt_ent e JOIN mvt_det d USING (no_mvt_ent) WHERE e.cloture AND e.libelle LIKE '%#{Convert.ToInt32(no):D6}%'"));
            // The reservation stays valid, with 3 units ordered and 1 cancelled.
            Assert.Equal("true 3 1", BaseGestVte.Sql($"SELECT bool_and(e.valide) || ' ' || sum(d.qte_cde) || ' ' || sum(d.qte_annul) FROM si_entcdecli e JOIN si_ligcdecli USING (no_si_entcdecli) JOIN si_detcdecli d USING (no_si_ligcdecli) WHERE e.no_si_entcdecli = {no}"));
            Assert.Contains("2 x 19.90 = 39.80", File.ReadAllText(LienSGBDM.Impressions.VReporter.DernierFichier));
            liste.Close();
        }

        [Fact]
        public void OrderCancelsNoMoreThanLeftAndMovesReservedStock()
        {
            // Clears the reserved quantity first, so saving a reservation of 3 shows exactly 3.
            BaseGestVte.Sql("UPDATE article SET qrev = 0 WHERE no_critmod = 10 AND no_libtaille = 3");
            string no = Reservation(("10", "3", 3));
            Assert.Equal(3, BaseGestVte.Sql("SELECT qrev FROM article WHERE no_critmod = 10 AND no_libtaille = 3 AND no_magasin = 1"));
            using (var ctx = new ContexteMetier(LienSGBDM.SGBDM.ListeConnexions.ConnectionString))
            {
                var c = CommandeClient.CreateFromNoCdeClient(ctx, no);
                // Asking to cancel 5 when only 3 remain leaves 0 remaining, and saving releases
                // the reserved quantity.
                c.Annulation("10", "3", 5);
                Assert.Equal(0, c.QteRestante);
                c.Sauvegarde(ctx);
                Assert.Equal(0, BaseGestVte.Sql("SELECT qrev FROM article WHERE no_critmod = 10 AND no_libtaille = 3 AND no_magasin = 1"));
            }
            no = Reservation(("10", "3", 2));
            using (var ctx = new ContexteMetier(LienSGBDM.SGBDM.ListeConnexions.ConnectionString))
                piu_iCatalog.GestionBase.Delete.Si_EntCdeCli(no, "").Executer(ctx);
            Assert.Equal(0, BaseGestVte.Sql("SELECT qrev FROM article WHERE no_critmod = 10 AND no_libtaille = 3 AND no_magasin = 1"));
        }
    }
}
