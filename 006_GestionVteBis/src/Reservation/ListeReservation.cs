/*
 * Lists every customer order header with its client, shop, remaining quantity and remaining
 * amount, and lets the user create, edit, delete or check one. The constructor builds the columns
 * and buttons, wires them to Ouvre, Supprime and Verifie, and then calls Charge. Each row's Tag
 * holds a Ligne, which Selection reads back for these actions. The list is read again after a
 * save, a delete or a check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using LienSGBDM;
using Listes;
using LoadResources;
using RepCommon;
using VegaControl;

namespace GestionVteBis.Reservation
{
    /// <summary>
    /// The reservations, quotes and customer orders: Créer and Modifier open them in
    /// ModifReservation, Supprimer deletes one, Vérifier opens the check-list (ResaCheckList) of a
    /// reservation. A new order saved from here hands back its number, total, client and kind.
    /// </summary>
    public class ListeReservation : VForm
    {
        internal string _No_Si_EntCdeCli = "";
        internal decimal _MontantTotal;
        internal string _No_MembreRet = "";
        internal TypeCdeClient _TypeCommande;

        private readonly BListView vListe = new BListView { Dock = DockStyle.Fill, BackColor_ligne1 = Color.FromArgb(220, 232, 255) };
        private readonly VButton vCreer = new VButton { Text = LoadPack.Translate("&Créer") };
        private readonly VButton vModifier = new VButton { Text = LoadPack.Translate("&Modifier") };
        private readonly VButton vSupprimer = new VButton { Text = LoadPack.Translate("&Supprimer") };
        private readonly VButton vVerifier = new VButton { Text = LoadPack.Translate("&Vérifier"), Width = 90 };
        private readonly VButton vFermer = new VButton { Text = LoadPack.Translate("&Fermer"), DialogResult = DialogResult.Cancel };

        /// <summary>
        /// Kept in each item's Tag, so actions get the order number as text and its kind without
        /// reading the displayed cells.
        /// </summary>
        private class Ligne
        {
            public string No;
            public TypeCdeClient Type;
        }

        public ListeReservation()
        {
            Text = LoadPack.Translate("Réservations, devis et commandes clients");
            ClientSize = new Size(760, 420);
            MinimumSize = new Size(500, 300);
            // Each pair is a header and a width in pixels, and only Qté and Total are
            // right-aligned. The untranslated header is compared, so this check does not depend on
            // the language.
            foreach (var c in new[] { new[] { "N°", "60" }, new[] { "Type", "110" }, new[] { "Date", "80" }, new[] { "Client", "170" }, new[] { "Magasin", "100" }, new[] { "Qté", "50" }, new[] { "Total", "80" }, new[] { "Confirmée", "70" } })
                vListe.Columns.Add(new BColumnHeader { Text = LoadPack.Translate(c[0]), Width = int.Parse(c[1]), ColAlign = c[0] == "Qté" || c[0] == "Total" ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft });
            // Indexes 2 and 6 are Date and Total in the array above, so reordering the columns
            // means moving these indexes too.
            vListe.Columns[2].FormatChamp = ColumnCasing.TypeDate;
            vListe.Columns[6].FormatChamp = ColumnCasing.Decimal;
            var bas = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            bas.Controls.AddRange(new Control[] { vCreer, vModifier, vSupprimer, vVerifier, vFermer });
            Controls.Add(vListe);
            Controls.Add(bas);
            CancelButton = vFermer;
            vCreer.Click += (s, e) => Ouvre(null);
            vModifier.Click += (s, e) => { if (Selection != null) Ouvre(Selection.No); };
            vListe.DoubleClick += (s, e) => { if (Selection != null) Ouvre(Selection.No); };
            vSupprimer.Click += (s, e) => Supprime();
            vVerifier.Click += (s, e) => Verifie();
            vFermer.Click += (s, e) => Close();
            // Vérifier is enabled only for a reservation, the same condition that Verifie checks.
            vListe.SelectedIndexChanged += (s, e) => vVerifier.Enabled = Selection != null && Selection.Type == TypeCdeClient.Reservation;
            Charge();
        }

        /// <summary>
        /// Null when SelectValide reports no valid selection, otherwise the Ligne stored in the
        /// selected item's Tag.
        /// </summary>
        private Ligne Selection { get { return vListe.SelectValide() ? (Ligne)vListe.Items[vListe.Selected].Tag : null; } }

        /// <summary>Reads the orders again, newest first.</summary>
        public void Charge()
        {
            vListe.Items.Clear();
            // A detail's remaining quantity is ordered minus cancelled minus delivered, and the
            // total multiplies it by pvuttc. For example, 5 ordered, 1 cancelled and 2 delivered
            // at 10.00 give 2 and 20.00. Left joins keep orders with no lines, and COALESCE gives
            // them 0.
            using (var ctx = new ContexteFrontEnd(null))
                foreach (var r in ctx.SqlQueryRows("SELECT e.no_si_entcdecli, e.type, e.date_cde, trim(COALESCE(m.nom, '') || ' ' || COALESCE(m.prenom, '')) AS client, COALESCE(mg.libelle, '') AS magasin, e.valide, "
                    + "COALESCE(SUM(d.qte_cde - d.qte_annul - d.qte_livree), 0)::integer AS qte, COALESCE(SUM((d.qte_cde - d.qte_annul - d.qte_livree) * d.pvuttc), 0) AS total "
                    + "FROM si_entcdecli AS e LEFT JOIN membre AS m ON (m.no_membre = e.no_membre) LEFT JOIN magasin AS mg ON (mg.no_magasin = e.no_magasin) "
                    + "LEFT JOIN si_ligcdecli AS l ON (l.no_si_entcdecli = e.no_si_entcdecli) LEFT JOIN si_detcdecli AS d ON (d.no_si_ligcdecli = l.no_si_ligcdecli) "
                    + "GROUP BY e.no_si_entcdecli, m.nom, m.prenom, mg.libelle ORDER BY e.no_si_entcdecli DESC"))
                {
                    // The type column is unboxed as int before the enum cast, so a null type would
                    // throw.
                    var t = (TypeCdeClient)(int)r["type"];
                    vListe.Items.Add(new BListViewItem(new object[] { r["no_si_entcdecli"], AvComboBoxEnum.Libelle(t), r["date_cde"], r["client"], r["magasin"], r["qte"], r["total"], (bool)r["valide"] ? LoadPack.Translate("oui") : "" })
                    { Tag = new Ligne { No = Convert.ToString(r["no_si_entcdecli"]), Type = t } });
                }
            // Orders come newest first, so row 0 is the newest; an empty list gets -1, which
            // leaves Selection null.
            vListe.Selected = vListe.Items.Count > 0 ? 0 : -1;
        }

        /// <summary>Opens an order (null: a new one) in its window over the list; the list is read again once it is saved.</summary>
        public ModifReservation Ouvre(string No)
        {
            var f = new ModifReservation();
            // Reloads only when the window closed with OK and this list is not yet disposed.
            f.ApresParentReactive += (s, e) => { if (f.DialogResult == DialogResult.OK && !IsDisposed) Charge(); };
            f.ShowOwned(this);
            f.Ouvrir(No);
            return f;
        }

        private void Supprime()
        {
            if (Selection == null) return;
            if (MessageBox.Show(this, LoadPack.Translate("Voulez-vous réellement supprimer cet enregistrement?"), LoadPack.Translate("Demande de confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;
            // The window is created only to run Supprimer on this number and is disposed at once
            // without being shown.
            using (var f = new ModifReservation { No_Interne = Selection.No }) f.Supprimer();
            Charge();
        }

        /// <summary>Opens the check-list of the selected reservation.</summary>
        public ResaCheckList Verifie()
        {
            if (Selection == null || Selection.Type != TypeCdeClient.Reservation) return null;
            // Copied to a local so the Shown handler uses this number rather than reading
            // Selection later.
            string no = Selection.No;
            var f = new ResaCheckList { StartPosition = FormStartPosition.CenterParent };
            f.Shown += (s, e) => f.Init(no);
            f.ShowDialog(this);
            // Runs however the dialog was closed.
            Charge();
            return f;
        }
    }
}
