/*
 * Opens, from the selected row of a browse of movements, a read-only window with the order that
 * the row belongs to. The row's Tag holds an order line number. Commande reads that line's order
 * header and its store, with MagFilter as an optional store restriction. It then reads every line
 * of that order, with the quantities added up across its detail rows, and shows the header in a
 * title bar and the lines in a list, in a modal window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using Listes;
using LoadResources;

namespace AvSaisie.Lieur
{
    /// <summary>Kind of the documents a list of movements opens.</summary>
    public enum TypeMouvement { CommandeInterne }

    /// <summary>
    /// Opens the document of the selected row of a browse of movements: for orders, the row's reference is
    /// an order line (ligcde) and Commande shows its order, header and lines. MagFilter: the store the
    /// list is narrowed to ("0": every store).
    /// </summary>
    public class LieurMouvements
    {
        private readonly Browse.Browse _Browse;
        private readonly TypeMouvement _Type;

        public string MagFilter { get; set; } = "0";

        public LieurMouvements(Browse.Browse Browse, TypeMouvement Type)
        {
            _Browse = Browse;
            _Type = Type;
        }

        /// <summary>Shows the order of the selected line (nothing when no line is selected).</summary>
        public void Commande()
        {
            // Nothing happens for any other kind of document, when no row is validly selected, or
            // when the row has no Tag.
            if (_Type != TypeMouvement.CommandeInterne || !_Browse.SelectValide() || _Browse.Items[_Browse.Selected].Tag == null) return;
            // MagFilter is read as a number: "0" lets the query below accept any store, and any
            // other number accepts only that store's orders.
            var p = new Dictionary<string, object> { { "l", Convert.ToInt32(_Browse.Items[_Browse.Selected].Tag) }, { "mag", Convert.ToInt32(MagFilter) } };
            List<Dictionary<string, object>> ent, lignes;
            using (var ctx = new ContexteFrontEnd(null))
            {
                ent = ctx.SqlQueryRows("SELECT e.no_entcde, e.code_ent, e.date_ent, m.no_magasin, m.libelle FROM ligcde l JOIN entcde e ON e.no_entcde = l.no_entcde JOIN magasin m ON m.no_magasin = e.no_magasin WHERE l.no_ligcde = @l AND (@mag = 0 OR e.no_magasin = @mag)", p);
                // When the line does not exist or its order belongs to another store, nothing is
                // shown.
                if (ent.Count == 0) return;
                // Each order line gives one row, even when two lines share a code, because the
                // grouping includes no_ligcde. The inner join keeps only lines that have detail
                // rows. Example: details with qt_cde 2 and 3 show 5 under Commandé.
                lignes = ctx.SqlQueryRows("SELECT l.code_ligne, c.code, c.libelle, l.date_liv, SUM(d.qt_cde) AS cde, SUM(d.qt_liv) AS liv, SUM(d.qt_ann) AS ann FROM ligcde l JOIN critmod c ON c.no_critmod = l.no_critmod JOIN detcde d ON d.no_ligcde = l.no_ligcde WHERE l.no_entcde = @e GROUP BY l.no_ligcde, l.code_ligne, c.code, c.libelle, l.date_liv ORDER BY l.code_ligne",
                    new Dictionary<string, object> { { "e", ent[0]["no_entcde"] } });
            }
            var e = ent[0];
            var liste = new BListView { Dock = DockStyle.Fill };
            liste.Columns.AddRange(new[]
            {
                new BColumnHeader { Text = LoadPack.Translate("Ligne"), Width = 45 },
                new BColumnHeader { Text = LoadPack.Translate("Code"), Width = 80 },
                new BColumnHeader { Text = LoadPack.Translate("Libellé"), Width = 160 },
                new BColumnHeader { Text = LoadPack.Translate("Date prévisionnelle"), Width = 95 },
                new BColumnHeader { Text = LoadPack.Translate("Commandé"), Width = 70, FormatChamp = RepCommon.ColumnCasing.Entier },
                new BColumnHeader { Text = LoadPack.Translate("Reçu"), Width = 55, FormatChamp = RepCommon.ColumnCasing.Entier },
                new BColumnHeader { Text = LoadPack.Translate("Annulé"), Width = 55, FormatChamp = RepCommon.ColumnCasing.Entier }
            });
            foreach (var r in lignes)
                liste.Items.Add(new BListViewItem(new object[] { r["code_ligne"], r["code"], r["libelle"], (r["date_liv"] as DateTime?)?.ToShortDateString(), r["cde"], r["liv"], r["ann"] }));
            using (var f = new Form { Text = LoadPack.Translate("Commande") + " " + e["code_ent"], ClientSize = new Size(580, 300), StartPosition = FormStartPosition.CenterParent })
            {
                f.Controls.Add(liste);
                f.Controls.Add(new Label
                {
                    Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft,
                    Text = string.Format(LoadPack.Translate("Commande {0} du {1} - magasin {2} - {3}"), e["code_ent"], ((DateTime)e["date_ent"]).ToShortDateString(), e["no_magasin"], e["libelle"])
                });
                // The window is modal over the browse's window and is disposed when it closes.
                f.ShowDialog(_Browse.FindForm());
            }
        }
    }
}
