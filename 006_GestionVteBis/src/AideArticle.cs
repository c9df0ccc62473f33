/*
 * Lets the user pick an article. Enter in the search box runs Cherche, which lists the store's
 * articles whose model code or label holds the text typed. Valider or a double-click runs Choisit,
 * which keeps the selected row's code in Ret and closes with OK. The constructor's flags decide
 * which extra columns exist, and Cherche appends the matching values in the same order, so headers
 * and cells stay aligned. Annuler or Escape closes with Cancel and leaves Ret empty.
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

namespace GestionVteBis
{
    /// <summary>
    /// The article picker: the sizes of the products whose model code or label holds the text
    /// typed, with their bar code, price on the day at the store and free stock there (plus, as the
    /// sale settings ask, the quantity on customer orders and the stock of every store). Valider
    /// (or a double-click) hands back the chosen article's code in Ret.
    /// </summary>
    public class AideArticle : VForm
    {
        /// <summary>
        /// Copied from the constructor; the currency and store numbers stay strings and are
        /// converted to int at each search, so a value that is not a number throws there.
        /// </summary>
        private readonly bool _TousMagasins, _Commandes;
        private readonly DateTime _DateVte;
        private readonly string _NoMonnaie, _NoMagasin;

        private readonly VTextBox vRecherche = new VTextBox { Dock = DockStyle.Top, TextInterieur = LoadPack.Translate("Rechercher un modèle...") };
        private readonly BListView vListe = new BListView { Dock = DockStyle.Fill, BackColor_ligne1 = Color.FromArgb(220, 232, 255) };
        private readonly VButton vOk = new VButton { Text = LoadPack.Translate("Valider") };
        private readonly VButton vAnnuler = new VButton { Text = LoadPack.Translate("Annuler"), DialogResult = DialogResult.Cancel };

        /// <summary>The code of the article chosen.</summary>
        public string Ret = "";

        public AideArticle(bool ListeDesMagasin, bool LigneCommande, bool LigneDateCommande, bool LigneVente, DateTime DateVte, string NoMonnaie, string NoMagasin)
        {
            _TousMagasins = ListeDesMagasin;
            _Commandes = LigneCommande;
            _DateVte = DateVte;
            _NoMonnaie = NoMonnaie;
            _NoMagasin = NoMagasin;
            Text = LoadPack.Translate("Recherche d'un article");
            ClientSize = new Size(620, 380);
            // Each entry is a header text and a width in pixels; the two optional columns are
            // added in the same order Cherche appends their values.
            var colonnes = new List<string[]> { new[] { "Code", "110" }, new[] { "Modèle", "90" }, new[] { "Libellé", "170" }, new[] { "Taille", "50" }, new[] { "Prix", "70" }, new[] { "Stock", "50" } };
            if (_Commandes) colonnes.Add(new[] { "Réservé", "55" });
            if (_TousMagasins) colonnes.Add(new[] { "Tous magasins", "80" });
            foreach (var c in colonnes) vListe.Columns.Add(new BColumnHeader { Text = LoadPack.Translate(c[0]), Width = int.Parse(c[1]) });
            var bas = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bas.Controls.AddRange(new Control[] { vAnnuler, vOk });
            Controls.Add(vListe);
            Controls.Add(vRecherche);
            Controls.Add(bas);
            // Escape triggers Annuler.
            CancelButton = vAnnuler;
            // Enter starts the search, and SuppressKeyPress keeps the key from the text box.
            vRecherche.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; Cherche(); } };
            vOk.Click += (s, e) => Choisit();
            vListe.DoubleClick += (s, e) => Choisit();
            vAnnuler.Click += (s, e) => Close();
        }

        /// <summary>Lists the articles of the products whose model code or label holds the text typed.</summary>
        public void Cherche()
        {
            // Emptied first, so a search that finds nothing leaves no rows.
            vListe.Items.Clear();
            using (var ctx = new ContexteFrontEnd(null))
            {
                // A null result becomes an empty string; the Trim applied to each formatted price
                // then drops the trailing space.
                string monnaie = Convert.ToString(ctx.Execute("SELECT code FROM monnaies WHERE no_monnaies = @no", new Dictionary<string, object> { { "no", Convert.ToInt32(_NoMonnaie) } }) ?? "");
                // For each article of the store, code is the smallest bar code of its variant and
                // size. The price is returnsolde's result on the sale date, or a.pva when that
                // result is 0 or null: with a result of 0 and a pva of 30, the price shown is 30.
                // Stock is stock less qrev, and tous adds up stock over the articles of the same
                // variant and size in every store. The text is wrapped in % so ILIKE matches it
                // anywhere in the code or label, ignoring case; an empty text matches every
                // article.
                foreach (var r in ctx.SqlQueryRows("SELECT (SELECT min(co.code) FROM critcode AS cc JOIN code AS co ON (co.no_code = cc.no_code) WHERE cc.no_critmod = a.no_critmod AND cc.no_libtaille = a.no_libtaille) AS code, "
                    + "m.code_modele, m.libelle, t.libelle AS taille, COALESCE(NULLIF(returnsolde(a.no_article, @date::date, true, false, false, true, ''), 0), a.pva) AS pv, a.stock - a.qrev AS stock, a.qrev, "
                    + "(SELECT SUM(b.stock) FROM article AS b WHERE b.no_critmod = a.no_critmod AND b.no_libtaille = a.no_libtaille)::integer AS tous "
                    + "FROM article AS a JOIN critmod AS c ON (c.no_critmod = a.no_critmod) JOIN modele AS m ON (m.no_modele = c.no_modele) LEFT JOIN libtaille AS t ON (t.no_libtaille = a.no_libtaille) "
                    + "WHERE a.no_magasin = @mag AND (m.code_modele ILIKE @texte OR m.libelle ILIKE @texte) ORDER BY m.code_modele, a.no_libtaille",
                    new Dictionary<string, object> { { "date", _DateVte.Date }, { "mag", Convert.ToInt32(_NoMagasin) }, { "texte", "%" + vRecherche.Text.Trim() + "%" } }))
                {
                    // Rows without a bar code are left out, because the code is both the first
                    // cell and the Tag that Choisit returns.
                    if (r["code"] == null) continue;
                    var v = new List<object> { r["code"], r["code_modele"], r["libelle"], r["taille"], string.Format("{0:N2} {1}", r["pv"], monnaie).Trim(), r["stock"] };
                    // The optional values follow the header order built in the constructor.
                    if (_Commandes) v.Add(r["qrev"]);
                    if (_TousMagasins) v.Add(r["tous"]);
                    vListe.Items.Add(new BListViewItem(v.ToArray()) { Tag = r["code"] });
                }
            }
            // The first row is preselected so Valider works without a click; -1 marks an empty
            // list.
            vListe.Selected = vListe.Items.Count > 0 ? 0 : -1;
        }

        private void Choisit()
        {
            // Without a valid selection nothing happens, and Ret keeps its value.
            if (!vListe.SelectValide()) return;
            // Ret is set before DialogResult, so a caller that reads it after OK gets the code.
            Ret = (string)vListe.Items[vListe.Selected].Tag;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
