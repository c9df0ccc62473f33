/*
 * Tests the prepaid-card dialog AddInfoCarteNF525 against gestvte_test, shown as a non-modal
 * window owned by a plain form. V1 walks through the dialog step by step. Wrong entries keep it
 * open with marks on the faulty fields, and a code in use on an active card brings a warning. The
 * client window fills in the client, a code used on an ended card asks a question, and answering
 * Yes closes the dialog with the entered values stored in the card. The second test calls the card
 * rules directly on the cards that Donnees.sql provides.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using AvTextBox;
using GestionVteBis.Cartepaiement;
using RepMetier;
using RepGestionBase;
using Xunit;
using static Tests.GestionVteBis.Ecran;

namespace Tests.GestionVteBis
{
    /// <summary>The prepaid-card dialog as the sale of a card opens it (V1), and the rules it rests on.</summary>
    public class CarteTests : IClassFixture<BaseGestVte>, IDisposable
    {
        /// <summary>
        /// Points the static session back at gestvte_test, since other test classes set it too.
        /// </summary>
        public CarteTests() { BaseGestVte.Connecte(); }

        /// <summary>
        /// Closes windows that a failed assertion left open, so the next test does not find them.
        /// </summary>
        public void Dispose() { Fermer(); }

        [Fact]
        public void V1_CardDetailsCheckedClientCreatedCodeAlreadyUsed()
        {
            // A card built from an empty option dictionary and an empty number array.
            var carte = new MetierCPCarte(new MetierCPParam(new System.Collections.Generic.Dictionary<string, object>(), new long[0]));
            var vente = new Form();
            // The owner form must be shown before ShowOwned; the test carries on right after
            // ShowOwned, so the dialog is not modal here.
            vente.Show();
            var f = new AddInfoCarteNF525(carte, DateTime.Today);
            f.ShowOwned(vente);
            // The two password entries differ ("abc" against "abd") and the start date is
            // yesterday, so several fields fail the check at once.
            F<TextBox>(f, "schemaTextBox1").Text = "abc";
            F<TextBox>(f, "schemaTextBox2").Text = "abd";
            F<AvDate>(f, "avDate1").Date = DateTime.Today.AddDays(-1);
            F<TextBox>(f, "vTextBox1").Text = "3760000000018";
            Clic(f, "vOk");
            Application.DoEvents();
            Assert.True(f.Visible);
            var marques = Marques(f);
            // Four fields are marked, including vValeur, which has not been set yet. The names are
            // sorted so the comparison does not depend on the order in which the marks were made.
            Assert.Equal(new[] { "avDate1", "schemaTextBox2", "vTextBox1", "vValeur" }, marques.Select(h => h.Cible.Name).OrderBy(n => n));
            Assert.Equal("7", marques.Single(h => h.Cible.Name == "vTextBox1").Text);
            // Closing the marks means the next Marques call sees only new ones.
            marques.ForEach(h => h.Close());

            F<TextBox>(f, "schemaTextBox2").Text = "abc";
            F<AvDate>(f, "avDate1").Date = DateTime.Today;
            F<NumericUpDown>(f, "vValeur").Value = 30;
            F<TextBox>(f, "vTextBox1").Text = "3760000000017";
            // Repondre must be started before the click, because the warning opens while the click
            // is being handled. The 017 code belongs to a card that the second test shows is
            // active now.
            var refus = Repondre(DialogResult.OK);
            Clic(f, "vOk");
            Attendre(() => refus.Count == 1);
            Assert.Equal("Attention", refus[0]);
            Application.DoEvents();
            Assert.True(f.Visible);
            // Refused without closing: the dialog stays visible with DialogResult Cancel.
            Assert.Equal(DialogResult.Cancel, f.DialogResult);

            Clic(f, "vCreer");
            // The client window opened by vCreer is the only visible record window holding
            // ClientsModif.
            var fen = Application.OpenForms.OfType<AvForm.VirtualForms.VirtualRecordForm>().Single(x => x.Visible && x.GetContain() is global::Clients.ClientsModif);
            F<TextBox>(fen.GetContain(), "vNom").Text = "Martin";
            fen.BValider.PerformClick();
            // After validation, the new client's number is what avRechClient holds.
            Assert.Equal("Martin", BaseGestVte.Sql("SELECT nom FROM membre WHERE no_membre = " + F<AvRechFile>(f, "avRechClient").Choix));
            Assert.True(F<Button>(f, "vModifier").Enabled);

            F<TextBox>(f, "vTextBox1").Text = "3760000000024";
            // The 024 code is on a card that has ended, so the dialog asks a question; No keeps it
            // open.
            refus = Repondre(DialogResult.No);
            Clic(f, "vOk");
            Attendre(() => refus.Count == 1);
            Application.DoEvents();
            Assert.True(f.Visible);
            Assert.Equal(DialogResult.Cancel, f.DialogResult);
            // The titles are not needed here; this timer disposes itself after its single answer.
            Repondre(DialogResult.Yes);
            Clic(f, "vOk");
            // On acceptance the dialog closes and is disposed, so the test waits for IsDisposed
            // rather than for Visible.
            Attendre(() => f.IsDisposed);
            vente.Close();
            Assert.Equal(DialogResult.OK, f.DialogResult);
            Assert.Equal("3760000000024|abc|30|" + DateTime.Today.ToShortDateString(), string.Join("|", carte.GetCodeCode(), carte.GetCPCartePW(), carte.GetCPCarteValeur(), carte.GetCPCarteDateDepart().Value.ToShortDateString()));
            // This takes the highest member number to be the client created in this test.
            Assert.Equal(Convert.ToInt64(BaseGestVte.Sql("SELECT max(no_membre) FROM membre")), carte.GetCPCarteNoMembre().Value);

            // start date not asked: the card's own earlier start date does not block the sale
            var sansDate = new MetierCPCarte(new MetierCPParam(new System.Collections.Generic.Dictionary<string, object>(), new long[0]));
            // One chained assignment turns off the three options: asking for the start date,
            // asking for the password, and the option named ForceBarre.
            sansDate.MetierCPParam.OptionCP.DemanderDateDeb = sansDate.MetierCPParam.OptionCP.DemanderLePW = sansDate.MetierCPParam.OptionCP.ForceBarre = false;
            sansDate.SetCPCarteDateDepart(DateTime.Today.AddDays(-3));
            vente = new Form();
            vente.Show();
            f = new AddInfoCarteNF525(sansDate, DateTime.Today);
            f.ShowOwned(vente);
            F<NumericUpDown>(f, "vValeur").Value = 20;
            Clic(f, "vOk");
            Attendre(() => f.IsDisposed);
            vente.Close();
            Assert.Equal(DialogResult.OK, f.DialogResult);
        }

        /// <summary>
        /// Runs on the cards that Donnees.sql provides.
        /// </summary>
        [Fact]
        public void CodeAlreadyUsedOnAnotherCardActiveUntilItsEnd()
        {
            using (var ctx = new ContexteMetier(LienSGBDM.SGBDM.ListeConnexions.ConnectionString))
            {
                var active = MetierCPCarte.LoadFromCPCarte(ctx, "3760000000017");
                var finie = MetierCPCarte.LoadFromCPCarte(ctx, "3760000000024");
                // The 017 card is active now but not eleven days ago.
                Assert.True(active.IsActive(DateTime.Now));
                Assert.False(active.IsActive(DateTime.Today.AddDays(-11)));
                Assert.False(finie.IsActive(DateTime.Now));
                // A card's own record does not count as a code in use, but a new card with the
                // same code does.
                Assert.False(active.IsCodeExsite(ctx));
                var nouvelle = new MetierCPCarte(new MetierCPParam(new System.Collections.Generic.Dictionary<string, object>(), new long[0]));
                nouvelle.SetCodeCode("3760000000017");
                Assert.True(nouvelle.IsCodeExsite(ctx));
                // An unknown code loads null rather than throwing.
                Assert.Null(MetierCPCarte.LoadFromCPCarte(ctx, "0000000000000"));
            }
        }
    }
}
