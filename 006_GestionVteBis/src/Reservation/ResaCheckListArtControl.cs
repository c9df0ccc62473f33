/*
 * A user control that walks an operator through checking one reserved article: it loads the
 * article's description, store stock and accepted barcodes, asks for the product to be scanned,
 * then asks whether it is complete and conforming, and reports the outcome through the Action
 * event. WorkOn starts the flow. It runs two SQL reads in a background Traitment, filling local
 * variables and _Codes, and its OnEnd step fills the labels and shows either the scan and search
 * panels or the no-stock panel. A scan that matches _Codes reveals the two questions and the
 * "Traiter plus tard" button. Answering Oui to both raises Choix.OK; every other button raises its
 * own Choix through OnAction, which then disables the control.
 */
using DesignProgress;
using LoadResources;
using LienSGBDM;
using Parametre;
using piu_iCatalog.GestionCdes;
using piu_iCatalog.GestionCdes.Reservation;
using RepGestionSQL;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

namespace GestionVteBis.Reservation
{
    public partial class ResaCheckListArtControl : VegaControl.VUserControl
    {
        /// <summary>
        /// Outcome reported to Action handlers. TraiterPlusTard comes from vButtonAnnul,
        /// AttendreStock from either "Attendre du stock" button, PlusDeStock from the no-stock
        /// panel, PlusDeStockReel from the search panel after a Yes confirmation, Defaut and
        /// Incomplet from the Non buttons, and OK once both Oui answers are given.
        /// </summary>
        public enum Choix
        {
            TraiterPlusTard,
            AttendreStock, PlusDeStock, PlusDeStockReel,
            Defaut, Incomplet,
            OK
        }
        /// <summary>
        /// Carries the control that raised the event, so one handler can serve several controls and
        /// tell them apart.
        /// </summary>
        public class ActionEventArgs
        {
            public readonly ResaCheckListArtControl Source;
            public readonly Choix Choix;
            public ActionEventArgs(ResaCheckListArtControl source, Choix choix)
            {
                Source = source;
                Choix = choix;
            }
        }
        public delegate void ActionEventHandler(ActionEventArgs args);
        public event ActionEventHandler Action;

        /// <summary>
        /// The reservation detail set by WorkOn and cleared by Reset.
        /// </summary>
        DetailLigneCommandeClient _Detail = null;
        /// <summary>
        /// Stock figure shown in the confirmation message: the loaded store stock plus one, set
        /// when loading ends.
        /// </summary>
        int _Stock = 0;
        /// <summary>
        /// Barcodes accepted for the reserved critmod and size, normalised the same way as the scan
        /// text; duplicates collapse into one entry.
        /// </summary>
        readonly HashSet<string> _Codes = new HashSet<string>();

        public ResaCheckListArtControl()
        {
            InitializeComponent();
            // Starts cleared and disabled until WorkOn is called.
            Reset();
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'NEIL
        /// becomes O''NEIL; null gives an empty literal.
        /// </summary>
        static string SqlValue(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Puts the control back in its waiting state: disabled, no detail, no codes, loading text,
        /// and every action panel hidden.
        /// </summary>
        public void Reset()
        {
            Enabled = false;

            _Detail = null;
            _Codes.Clear();

            vLabelCats.Text = "";
            vLabelMarque.Text = "";
            vLabelRFS.Text = "";
            vLabelModele.Text = LoadPack.Translate("CHARGEMENT DU PRODUIT EN COURS ...");
            vPanelNoStock.Visible = false;
            vPanelScanProduct.Visible = false;
            vPanelStockSearch.Visible = false;
            vTextBoxScanProduit.Text = "";

            ResetCheckList();

            // With Dock set to Top, the control at the back of the z-order is docked first, so
            // this keeps the info panel at the very top.
            vPanelInfos.SendToBack();
        }
        /// <summary>
        /// Clears any previous answers: hides the three ticks, re-enables the scan box and the
        /// Oui/Non buttons, and hides the question panels and the "Traiter plus tard" panel.
        /// </summary>
        void ResetCheckList()
        {
            //Permet d'annuler la validation de la check list
            vPictureBoxComplet.Visible = false;
            vPictureBoxQualite.Visible = false;
            vPictureBoxScanOK.Visible = false;

            vTextBoxScanProduit.Enabled = true;
            vButtonCompletNon.Enabled = true;
            vButtonCompletOui.Enabled = true;
            vButtonQualiteNon.Enabled = true;
            vButtonQualiteOui.Enabled = true;

            vPanelComplet.Visible = false;
            vPanelQualite.Visible = false;
            vPanelControls.Visible = false;
        }

        /// <summary>
        /// Reset runs before the null check, so even a null argument leaves the control cleared and
        /// disabled before the exception. The load runs asynchronously through BeginExecute, so
        /// this method returns before the labels and panels are filled.
        /// </summary>
        public void WorkOn(DetailLigneCommandeClient detailCdeClient)
        {
            Reset();

            if (detailCdeClient == null) throw new Exception(LoadPack.Translate("Référence non renseignée"));

            _Detail = detailCdeClient;
            int stock = 0;
            string modele = null, marque = null, rfs = null, cats = null;

            // Both queries run inside one Traitment, so the OnEnd step sees the stock, labels and
            // codes they produced.
            new Traitment().OnDo((prg, stats) =>
            {
                // Reads the article for this critmod and size in the current user's store. Stock
                // is computed as stock minus qrev. If no row matches, stock stays 0 and the labels
                // keep their reset values.
                new SQLDirectReader(SGBDM.ListeConnexions,
                    string.Format(
                        @"SELECT a.no_article, a.stock - a.qrev as stock , 
                    ma.nom, rfs.libelle, t.libelle, m.code_modele, m.libelle, c.libelle, c1.libelle, c2.libelle, c3.libelle, c4.libelle, 
                    n1.libelle, n2.libelle, n3.libelle, n4.libelle 
                    FROM article AS a 
                    LEFT JOIN critmod AS c ON (c.no_critmod = a.no_critmod) LEFT JOIN modele AS m ON (m.no_modele = c.no_modele) LEFT JOIN marque AS ma ON (ma.no_marque = m.no_marque) LEFT JOIN sous_famille AS rfs ON (rfs.no_sous_famille = m.no_sous_famille) LEFT JOIN libtaille AS t ON (t.no_libtaille = a.no_libtaille) 
                    LEFT JOIN categorie1 AS c1 ON (c1.no_categorie1 = m.no_categorie1) LEFT JOIN categorie2 AS c2 ON (c2.no_categorie2 = m.no_categorie2) LEFT JOIN categorie3 AS c3 ON (c3.no_categorie3 = m.no_categorie3) LEFT JOIN categorie4 AS c4 ON (c4.no_categorie4 = m.no_categorie4) 
                    LEFT JOIN niveau1 AS n1 ON (n1.no_niveau1 = c.no_niveau1) LEFT JOIN niveau2 AS n2 ON (n2.no_niveau2 = c.no_niveau2) LEFT JOIN niveau3 AS n3 ON (n3.no_niveau3 = c.no_niveau3) LEFT JOIN niveau4 AS n4 ON (n4.no_niveau4 = c.no_niveau4) 
                    WHERE a.no_critmod = '{0}' AND a.no_libtaille = '{1}' AND a.no_magasin = '{2}'", SqlValue(detailCdeClient.LigneCdeClient.Produit.NoCritmod), SqlValue(detailCdeClient.Taille.NoLibTaille), SqlValue(Parametre.CurrentUser.Params.No_Magasin)))
                    .OnData((reader, result) =>
                    {
                        // If several rows match, each one overwrites the values, so the last row
                        // wins.
                        while (result.DataReader.Read())
                        {
                            stock = result.DataReader.GetInt32(1);
                            marque = result.DataReader.GetString(2);
                            rfs = result.DataReader.GetString(3);

                            // Builds the niveau text, each non-blank level prefixed with a space,
                            // e.g. "ROUGE" and "" give " ROUGE".
                            StringBuilder cetteCats = new StringBuilder();
                            string c = result.DataReader.GetString(12).Trim();
                            if (c != "")
                            {
                                cetteCats.Append(" ");
                                cetteCats.Append(c);
                            }
                            c = result.DataReader.GetString(13).Trim();
                            if (c != "")
                            {
                                cetteCats.Append(" ");
                                cetteCats.Append(c);
                            }
                            c = result.DataReader.GetString(14).Trim();
                            if (c != "")
                            {
                                cetteCats.Append(" ");
                                cetteCats.Append(c);
                            }
                            c = result.DataReader.GetString(15).Trim();
                            if (c != "")
                            {
                                cetteCats.Append(" ");
                                cetteCats.Append(c);
                            }

                            // Model line is code_modele, then " -" plus the niveau text if any,
                            // then " // " and the size label, e.g. "AB12 - ROUGE // M".
                            StringBuilder cetModele = new StringBuilder();
                            cetModele.Append(result.DataReader.GetString(5).ToUpper());
                            if (cetteCats.Length > 0)
                            {
                                cetModele.Append(" -");
                                cetModele.Append(cetteCats.ToString());
                            }
                            cetModele.Append(" // ");
                            cetModele.Append(result.DataReader.GetString(4).ToUpper());
                            modele = cetModele.ToString();

                            // Joins the four categorie labels with " - ". The leading separator is
                            // removed at the end, so "HOMME", "", "PANTALON" give "HOMME -
                            // PANTALON".
                            StringBuilder classification = new StringBuilder();
                            c = result.DataReader.GetString(8).Trim();
                            if (c != "")
                            {
                                classification.Append(" - ");
                                classification.Append(c);
                            }
                            c = result.DataReader.GetString(9).Trim();
                            if (c != "")
                            {
                                classification.Append(" - ");
                                classification.Append(c);
                            }
                            c = result.DataReader.GetString(10).Trim();
                            if (c != "")
                            {
                                classification.Append(" - ");
                                classification.Append(c);
                            }
                            c = result.DataReader.GetString(11).Trim();
                            if (c != "")
                            {
                                classification.Append(" - ");
                                classification.Append(c);
                            }
                            if (classification.Length > 0) classification.Remove(0, 3);
                            cats = classification.ToString();
                        }
                    }).Execute(prg);

                 // Loads every barcode linked to this critmod and size. This lookup does not
                 // filter by store.
                 new SQLDirectReader(SGBDM.ListeConnexions,
                    string.Format(@"SELECT c.code FROM critcode AS cc LEFT JOIN code AS c ON (c.no_code = cc.no_code) WHERE cc.no_critmod = '{0}' AND cc.no_libtaille = '{1}'", SqlValue(detailCdeClient.LigneCdeClient.Produit.NoCritmod), SqlValue(detailCdeClient.Taille.NoLibTaille)))
                     .OnData((reader, result) =>
                     {
                         while (result.DataReader.Read())
                         {
                             string code = result.DataReader.GetString(0);
                             // Codes are stored trimmed, upper-cased and without leading zeros so they compare with the
                             // normalised scan text.
                             if (code != null) _Codes.Add(code.ToUpper().Trim().TrimStart('0'));
                         }
                     }).Execute(prg);

            }).OnEnd((Traitment prg, Exception e, ref bool cancel) =>
            {
                SuspendLayout();
                try
                {
                    // Re-enables the control that Reset disabled, whether or not any row was
                    // found.
                    Enabled = true;

                    if (marque != null) vLabelMarque.Text = marque.ToUpper();
                    if (modele != null) vLabelModele.Text = modele.ToUpper();
                    if (rfs != null) vLabelRFS.Text = rfs.ToUpper();
                    if (cats != null) vLabelCats.Text = cats;

                    // Zero or more available pieces lead to the scan and search panels, with focus
                    // on the scan box so scanner input lands there. A negative figure shows only
                    // the no-stock panel.
                    if (stock >= 0)
                    {
                        vPanelStockSearch.Visible = true;
                        vPanelScanProduct.Visible = true;
                        vTextBoxScanProduit.Focus();
                    }
                    else vPanelNoStock.Visible = true;

                    // E.g. stock minus qrev of 2 gives 3 in the confirmation message; no row found
                    // gives 1.
                    _Stock = stock + 1;
                }
                finally
                {
                    ResumeLayout();
                }
            }).BeginExecute(FindForm());
        }

        /// <summary>
        /// Raises OK only when both ticks are shown, so the two questions can be answered in either
        /// order. Unlike OnAction, it leaves the control enabled.
        /// </summary>
        void CheckTheList()
        {
            if (vPictureBoxQualite.Visible && vPictureBoxComplet.Visible && Action != null) Action.Invoke(new ActionEventArgs(this, Choix.OK));
        }

        /// <summary>
        /// Handlers run before the control is disabled.
        /// </summary>
        void OnAction(Choix choix)
        {
            if (Action != null) Action.Invoke(new ActionEventArgs(this, choix));
            Enabled = false;
        }

        private void vButtonCompletOui_Click(object sender, EventArgs e)
        {
            vPictureBoxComplet.Visible = true;
            CheckTheList();
        }

        private void vButtonQualiteOui_Click(object sender, EventArgs e)
        {
            vPictureBoxQualite.Visible = true;
            CheckTheList();
        }

        private void vButtonAnnulResa_Click(object sender, EventArgs e)
        {
            OnAction(Choix.PlusDeStock);
        }

        private void vButtonAnnulResa2_Click(object sender, EventArgs e)
        {
            // Only a Yes answer raises PlusDeStockReel. No leaves the control as it was.
            if (MessageBox.Show(LoadPack.StringFormat("Le système indique qu'il devrait y avoir {0} pièces en stock. Confirmez-vous que vous n'en avez trouvé aucune ?", _Stock), LoadPack.Translate("Attention"), MessageBoxButtons.YesNo) == DialogResult.Yes) OnAction(Choix.PlusDeStockReel);
        }

        private void vButtonAttendreStock_Click(object sender, EventArgs e)
        {
            OnAction(Choix.AttendreStock);
        }

        private void vButtonAttendreStock2_Click(object sender, EventArgs e)
        {
            OnAction(Choix.AttendreStock);
        }

        private void vButtonAnnul_Click(object sender, EventArgs e)
        {
            OnAction(Choix.TraiterPlusTard);
        }

        private void vButtonCompletNon_Click(object sender, EventArgs e)
        {
            OnAction(Choix.Incomplet);
        }

        private void vButtonQualiteNon_Click(object sender, EventArgs e)
        {
            OnAction(Choix.Defaut);
        }

        private void vTextBoxScanProduit_Validated(object sender, EventArgs e)
        {
            // Leading zeros are dropped, so "00123" becomes "123". A scan made only of zeros or
            // blanks becomes empty and is ignored. Codes in _Codes are stripped the same way.
            string val = vTextBoxScanProduit.Text.Trim().TrimStart('0').ToUpper();
            if (val == "") return;
            // Writes the normalised text back so the box shows what was compared.
            if (val != vTextBoxScanProduit.Text) vTextBoxScanProduit.Text = val;

            SuspendLayout();
            try
            {
                // On a match, the box is disabled so the validated scan can't be changed, and the
                // search panel gives way to the two questions and the "Traiter plus tard" button.
                // The two SendToBack calls keep the info panel first and the scan panel second in
                // the Top docking order.
                if (_Codes.Contains(val))
                {
                    vPictureBoxScanOK.Visible = true;
                    vTextBoxScanProduit.Enabled = false;

                    vPanelStockSearch.Visible = false;
                    vPanelControls.Visible = true;
                    vPanelQualite.Visible = true;
                    vPanelComplet.Visible = true;

                    vPanelScanProduct.SendToBack();
                    vPanelInfos.SendToBack();
                }
                else
                {
                    // On a mismatch, any earlier answers are cleared and the box shows the message
                    // selected and focused, so the next scan replaces it.
                    ResetCheckList();

                    //Notifier l'utilisateur que ce n'est pas le bon produit
                    vTextBoxScanProduit.Text = LoadPack.Translate("L'article ne correspond pas !").ToUpper();
                    vTextBoxScanProduit.SelectAll();
                    vTextBoxScanProduit.Focus();
                }
            }
            finally
            {
                ResumeLayout();
            }
        }
    }
}
