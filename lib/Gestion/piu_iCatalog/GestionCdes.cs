// the customer orders of piu_iCatalog (reservation,
// quote, customer order), as 006 uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InfosReaders;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using TemplateObjet.ParamsControl;

namespace piu_iCatalog.GestionCdes
{
    /// <summary>
    /// A customer order (si_entcdecli): its product lines (si_ligcdecli), each holding one detail
    /// per size (si_detcdecli). Quantities ordered, cancelled and delivered are kept apart; what is
    /// left to deliver is the remaining quantity. The units a reservation still holds are counted
    /// in the store's reserved quantity (article.qrev).
    /// </summary>
    public class CommandeClient : IEnumerable<LigneCommandeClient>
    {
        /// <summary>
        /// 0 until the order is saved; Sauvegarde then INSERTs instead of UPDATEs and stores the
        /// number it gets back.
        /// </summary>
        private long _No;
        /// <summary>
        /// One line per product; AddQte reuses a product's existing line.
        /// </summary>
        private readonly List<LigneCommandeClient> _Lignes = new List<LigneCommandeClient>();

        /// <summary>
        /// A new order is a reservation until SetCommandeClient or PasseEnNewCde changes the type.
        /// </summary>
        public TypeCdeClient CdeClient = TypeCdeClient.Reservation;
        public string No_Magasin = "";
        public InfosClient Client = new InfosClient();
        public DateTime DateCde;
        /// <summary>
        /// DateTime.MinValue means no cancellation date; Nul writes it as NULL.
        /// </summary>
        public DateTime Date_Annulation = DateTime.MinValue;
        public string Texte = "";
        public bool Valide;
        private string _No_Adresses = "";
        /// <summary>
        /// %nil% means no profile and, like "", is saved as NULL.
        /// </summary>
        private string _No_Profil = "%nil%";

        /// <summary>The order number, "" until saved.</summary>
        public string NoCde { get { return _No == 0 ? "" : _No.ToString(); } }
        /// <summary>
        /// Padded to six digits, e.g. 42 gives 000042; an unsaved order shows 000000.
        /// </summary>
        public string CodeCdeFormated { get { return _No.ToString("D6"); } }
        /// <summary>
        /// Counts ordered minus cancelled units, delivered ones included: 10 ordered, 2 cancelled
        /// and 3 delivered give 8 here but 5 for QteRestante.
        /// </summary>
        public int QteCde { get { return Details.Sum(d => d.Qte_cde - d.Qte_annul); } }
        public int QteRestante { get { return Details.Sum(d => d.Qte_restante); } }

        /// <summary>
        /// Every detail of every line, in line order.
        /// </summary>
        IEnumerable<DetailLigneCommandeClient> Details { get { return _Lignes.SelectMany(l => l); } }

        public IEnumerator<LigneCommandeClient> GetEnumerator() { return _Lignes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// The new order is unsaved (number 0) and a reservation.
        /// </summary>
        public static CommandeClient CreateCommande(DateTime DateCde, IParamsValues UserParams)
        {
            return new CommandeClient { DateCde = DateCde };
        }

        /// <summary>
        /// Opens a context only for loading and disposes of it before the order is returned.
        /// </summary>
        public static CommandeClient CreateFromNoCdeClient(TemplateObjet.Traitment Traitment, ListeConnexions Connexions, IParamsValues UserParams, string No_Cde)
        {
            using (var ctx = new ContexteMetier(Connexions.ConnectionString, UserParams))
                return CreateFromNoCdeClient(ctx, No_Cde);
        }

        /// <summary>
        /// Turns alternating names and values into parameters, e.g. P("no", 5, "l", 7) gives no = 5
        /// and l = 7; an odd count makes the last name's value read past the end and throw.
        /// </summary>
        static Dictionary<string, object> P(params object[] NomsValeurs)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < NomsValeurs.Length; i += 2) d[(string)NomsValeurs[i]] = NomsValeurs[i + 1];
            return d;
        }

        public static CommandeClient CreateFromNoCdeClient(ContexteMetier ContexteMetier, string No_Cde)
        {
            // The order number must parse as a 32-bit integer.
            var no = P("no", Convert.ToInt32(No_Cde));
            // The LEFT JOIN keeps an order whose member row is missing; nom and prenom then come
            // back null and become "".
            var e = ContexteMetier.SqlQueryRows("SELECT e.*, m.nom, m.prenom FROM si_entcdecli AS e LEFT JOIN membre AS m ON (m.no_membre = e.no_membre) WHERE e.no_si_entcdecli = @no", no).FirstOrDefault();
            if (e == null) throw new Exception(LoadResources.LoadPack.StringFormat("Commande {0} introuvable", No_Cde));
            var c = new CommandeClient
            {
                _No = Convert.ToInt32(e["no_si_entcdecli"]),
                CdeClient = (TypeCdeClient)(int)e["type"],
                No_Magasin = Convert.ToString(e["no_magasin"]),
                Client = new InfosClient { NoMembre = Convert.ToString(e["no_membre"]), Nom = (string)e["nom"] ?? "", Prenom = (string)e["prenom"] ?? "" },
                DateCde = (DateTime)e["date_cde"],
                Date_Annulation = e["date_annulation"] == null ? DateTime.MinValue : (DateTime)e["date_annulation"],
                Texte = (string)e["texte"],
                Valide = (bool)e["valide"],
                _No_Adresses = Convert.ToString(e["no_adresses"]),
                _No_Profil = e["no_profil"] == null ? "%nil%" : Convert.ToString(e["no_profil"])
            };
            // InfosProduit's product query gets the line key added to its select list and a join
            // to this order's lines on no_critmod, in line-key order.
            foreach (var l in ContexteMetier.SqlQueryRows(InfosProduit.SQL.Replace("SELECT ", "SELECT l.no_si_ligcdecli, ") + "JOIN si_ligcdecli AS l ON (l.no_critmod = c.no_critmod) WHERE l.no_si_entcdecli = @no ORDER BY l.no_si_ligcdecli", no))
            {
                var ligne = new LigneCommandeClient(c, InfosProduit.FromRow(l)) { NoLigne = Convert.ToString(l["no_si_ligcdecli"]) };
                // Details come in key order, one per size row; a missing size label becomes "".
                foreach (var d in ContexteMetier.SqlQueryRows("SELECT d.*, t.libelle FROM si_detcdecli AS d LEFT JOIN libtaille AS t ON (t.no_libtaille = d.no_libtaille) WHERE d.no_si_ligcdecli = @l ORDER BY d.no_si_detcdecli", P("l", l["no_si_ligcdecli"])))
                    ligne.Ajoute(new DetailLigneCommandeClient(ligne, new InfosTaille { NoLibTaille = Convert.ToString(d["no_libtaille"]), Libelle = (string)d["libelle"] ?? "" })
                    {
                        // _QteReserveeEnBase records the units the stored reservation already
                        // counts in article.qrev (ordered - cancelled - delivered) and is 0 for
                        // other types, so Sauvegarde moves qrev only by the difference.
                        NoDetail = Convert.ToString(d["no_si_detcdecli"]),
                        Qte_cde = (int)d["qte_cde"],
                        Qte_annul = (int)d["qte_annul"],
                        Qte_livree = (int)d["qte_livree"],
                        Pvuttc = (decimal)d["pvuttc"],
                        PvuttcNormal = (decimal)d["pvuttc_normal"],
                        Taxe1 = (decimal)d["taxe1"],
                        Taxe2 = (decimal)d["taxe2"],
                        Date_Pre = d["date_pre"] == null ? DateTime.MinValue : (DateTime)d["date_pre"],
                        Etat = (StatutVte)(int)d["etat"],
                        _QteReserveeEnBase = c.CdeClient == TypeCdeClient.Reservation ? (int)d["qte_cde"] - (int)d["qte_annul"] - (int)d["qte_livree"] : 0
                    });
                c._Lignes.Add(ligne);
            }
            return c;
        }

        /// <summary>
        /// Returns null when the product has no line yet.
        /// </summary>
        LigneCommandeClient Ligne(string NoCritmod)
        {
            return _Lignes.FirstOrDefault(l => l.Produit.NoCritmod == NoCritmod);
        }

        /// <summary>The detail of a size still open (not fully cancelled), null when there is none.</summary>
        DetailLigneCommandeClient Detail(string NoCritmod, string NoLibTaille)
        {
            var l = Ligne(NoCritmod);
            // Fully cancelled details are skipped, so adding a size again after a full
            // cancellation creates a new detail beside the old one.
            return l?.FirstOrDefault(d => d.Taille.NoLibTaille == NoLibTaille && d.Qte_annul < d.Qte_cde);
        }

        /// <summary>Adds Qte units of a product's size, priced by Args when the size is new to the order.</summary>
        public DetailLigneCommandeClient AddQte(InfosProduit Produit, InfosTaille Taille, int Qte, DetailLigneCommandeClient.DetailCommandeClientArgs Args)
        {
            var l = Ligne(Produit.NoCritmod);
            // A product new to the order gets a new line at the end.
            if (l == null)
            {
                l = new LigneCommandeClient(this, Produit);
                _Lignes.Add(l);
            }
            // Only an open detail of the same size receives the quantity.
            var d = Detail(Produit.NoCritmod, Taille.NoLibTaille);
            if (d == null)
            {
                // Args is read only here; an existing open detail keeps its prices, taxes, date
                // and state.
                d = new DetailLigneCommandeClient(l, Taille)
                {
                    Pvuttc = Args.Pvuttc,
                    PvuttcNormal = Args.Pvuttc_normal,
                    Taxe1 = Args.Taxe1,
                    Taxe2 = Args.Taxe2,
                    Date_Pre = Args.Date_Pre,
                    Etat = Args.Etat
                };
                l.Ajoute(d);
            }
            // Example: an open detail with 2 ordered plus 3 gives 5 ordered.
            d.Qte_cde += Qte;
            return d;
        }

        /// <summary>Sets the quantity left to deliver and the unit price of a product's size.</summary>
        public void ChangeQte(InfosProduit Produit, InfosTaille Taille, int Qte, decimal Pvuttc)
        {
            var d = Detail(Produit.NoCritmod, Taille.NoLibTaille);
            if (d == null) return;
            // Qte_cde is rebuilt so that Qte_restante equals Qte: with 2 cancelled and 1
            // delivered, Qte 4 gives Qte_cde 7. A size with no open detail is left alone.
            d.Qte_cde = Qte + d.Qte_annul + d.Qte_livree;
            d.Pvuttc = Pvuttc;
        }

        /// <summary>Cancels Qte units (at most what is left to deliver) of a product's size.</summary>
        public void Annulation(string NoCritmod, string NoLibTaille, int Qte)
        {
            var d = Detail(NoCritmod, NoLibTaille);
            if (d == null) return;
            // The cancellation is capped at what is left: 5 remaining and Qte 8 cancel only 5.
            d.Qte_annul += Math.Min(Qte, d.Qte_restante);
        }

        /// <summary>The order becomes a new one of another type (quote redone, quote turned into an order) with what was left to deliver.</summary>
        public void PasseEnNewCde(TypeCdeClient Type, string NoCde, DateTime DateCde, DateTime Date_Annulation)
        {
            // NoCde must parse as a number.
            _No = Convert.ToInt64(NoCde);
            CdeClient = Type;
            this.DateCde = DateCde;
            this.Date_Annulation = Date_Annulation;
            Valide = false;
            foreach (var l in _Lignes)
            {
                // Clearing the line and detail numbers makes Sauvegarde insert them as new rows
                // under the new order.
                l.NoLigne = "";
                // Details with nothing left are dropped; the rest restart with their remaining
                // quantity as the ordered one.
                l.Retire(l.Where(d => d.Qte_restante == 0).ToList());
                foreach (var d in l)
                {
                    d.NoDetail = "";
                    d.Qte_cde = d.Qte_restante;
                    d.Qte_annul = d.Qte_livree = 0;
                    // 0 because none of the new order's rows is counted in qrev yet; Sauvegarde
                    // adds its units if the new type is a reservation.
                    d._QteReserveeEnBase = 0;
                }
            }
            // Lines left with no detail are removed.
            _Lignes.RemoveAll(l => !l.Any());
        }

        public void SetCommandeClient(TypeCdeClient Type, string No_Magasin, string No_Membre, string No_Adresses, DateTime DateCde, string Texte, DateTime Date_Annulation, string No_Profil)
        {
            CdeClient = Type;
            this.No_Magasin = No_Magasin;
            // A different member replaces the client information, losing the loaded name; the same
            // member keeps it.
            if (Client.NoMembre != No_Membre) Client = new InfosClient { NoMembre = No_Membre };
            _No_Adresses = No_Adresses;
            this.DateCde = DateCde;
            this.Texte = Texte ?? "";
            this.Date_Annulation = Date_Annulation;
            _No_Profil = No_Profil;
        }

        /// <summary>The reservation is confirmed to the client: its remaining units are set aside.</summary>
        public void ValideReservation(ContexteMetier ContexteMetier)
        {
            // Sets Valide, or throws if the order is not a reservation; nothing reaches the
            // database until Sauvegarde.
            Reservation.ValidationReservation.Valide(this);
        }

        /// <summary>
        /// "" and %nil% become NULL; any other value must parse as a 32-bit integer.
        /// </summary>
        static object Nul(string Valeur) { return string.IsNullOrEmpty(Valeur) || Valeur == "%nil%" ? (object)null : Convert.ToInt32(Valeur); }
        /// <summary>
        /// MinValue becomes NULL; other dates keep only their date part.
        /// </summary>
        static object Nul(DateTime Valeur) { return Valeur == DateTime.MinValue ? (object)null : Valeur.Date; }

        /// <summary>Writes the order, its lines and details in one transaction, and moves the store's reserved quantities by what a reservation now holds.</summary>
        public NoReturns Sauvegarde(ContexteMetier ctx)
        {
            var ret = new NoReturns();
            // Opens the transaction that Commit or RollBack below ends.
            ctx.Transaction(true);
            try
            {
                // The store and member numbers must parse as integers; an unsaved order sends no =
                // 0, which the INSERT does not use.
                var v = P("no", _No, "type", (int)CdeClient, "mag", Convert.ToInt32(No_Magasin), "membre", Convert.ToInt32(Client.NoMembre), "adr", Nul(_No_Adresses),
                    "date", DateCde, "texte", Texte, "annul", Nul(Date_Annulation), "profil", Nul(_No_Profil), "valide", Valide);
                if (_No == 0)
                    _No = Convert.ToInt32(ctx.Execute("INSERT INTO si_entcdecli (type, no_magasin, no_membre, no_adresses, date_cde, texte, date_annulation, no_profil, valide) VALUES (@type, @mag, @membre, @adr, @date, @texte, @annul, @profil, @valide) RETURNING no_si_entcdecli", v));
                else
                    ctx.Execute("UPDATE si_entcdecli SET type = @type, no_magasin = @mag, no_membre = @membre, no_adresses = @adr, date_cde = @date, texte = @texte, date_annulation = @annul, no_profil = @profil, valide = @valide WHERE no_si_entcdecli = @no", v);
                foreach (var l in _Lignes)
                {
                    if (l.NoLigne == "")
                    {
                        // An unsaved line is written only if one of its details is already saved
                        // or still has units left; otherwise the line and all its details are
                        // skipped.
                        if (l.All(d => d.NoDetail == "" && d.Qte_restante == 0)) continue;
                        l.NoLigne = Convert.ToString(ctx.Execute("INSERT INTO si_ligcdecli (no_si_entcdecli, no_critmod) VALUES (@no, @critmod) RETURNING no_si_ligcdecli", P("no", _No, "critmod", Convert.ToInt32(l.Produit.NoCritmod))));
                    }
                    foreach (var d in l)
                    {
                        // An unsaved detail with nothing left is not written.
                        if (d.NoDetail == "" && d.Qte_restante == 0) continue;
                        // An unsaved detail sends no = 0, which only the UPDATE would use.
                        var dv = P("no", Convert.ToInt32(d.NoDetail == "" ? "0" : d.NoDetail), "lig", Convert.ToInt32(l.NoLigne), "taille", Convert.ToInt32(d.Taille.NoLibTaille),
                            "cde", d.Qte_cde, "annul", d.Qte_annul, "livree", d.Qte_livree, "pv", d.Pvuttc, "pvn", d.PvuttcNormal, "t1", d.Taxe1, "t2", d.Taxe2, "pre", Nul(d.Date_Pre), "etat", (int)d.Etat);
                        // The UPDATE does not touch size or taxes, which keep their first saved
                        // values.
                        if (d.NoDetail == "")
                            d.NoDetail = Convert.ToString(ctx.Execute("INSERT INTO si_detcdecli (no_si_ligcdecli, no_libtaille, qte_cde, qte_annul, qte_livree, pvuttc, pvuttc_normal, taxe1, taxe2, date_pre, etat) VALUES (@lig, @taille, @cde, @annul, @livree, @pv, @pvn, @t1, @t2, @pre, @etat) RETURNING no_si_detcdecli", dv));
                        else
                            ctx.Execute("UPDATE si_detcdecli SET qte_cde = @cde, qte_annul = @annul, qte_livree = @livree, pvuttc = @pv, pvuttc_normal = @pvn, date_pre = @pre, etat = @etat WHERE no_si_detcdecli = @no", dv);
                        // Only a reservation holds units. Example: loaded with 4 left, then 1
                        // delivered and saved, the delta is -1, so qrev drops by 1 and the detail
                        // records 3; changing the type away from reservation gives back all the
                        // held units.
                        int reservee = CdeClient == TypeCdeClient.Reservation ? d.Qte_restante : 0;
                        // The update targets the article row of this product, size and store; when
                        // no such row exists, nothing changes.
                        if (reservee != d._QteReserveeEnBase)
                            ctx.Execute("UPDATE article SET qrev = qrev + @delta WHERE no_critmod = @critmod AND no_libtaille = @taille AND no_magasin = @mag",
                                P("delta", reservee - d._QteReserveeEnBase, "critmod", Convert.ToInt32(l.Produit.NoCritmod), "taille", Convert.ToInt32(d.Taille.NoLibTaille), "mag", Convert.ToInt32(No_Magasin)));
                        d._QteReserveeEnBase = reservee;
                    }
                }
                ctx.Commit();
            }
            catch
            {
                // Any failure undoes the whole save and rethrows.
                ctx.RollBack();
                throw;
            }
            // Reports the saved order number under its table name.
            ret.Add("si_entcdecli", NoCde);
            return ret;
        }
    }

    /// <summary>A product of the order, with one detail per size.</summary>
    public class LigneCommandeClient : IEnumerable<DetailLigneCommandeClient>
    {
        private readonly List<DetailLigneCommandeClient> _Details = new List<DetailLigneCommandeClient>();

        public readonly CommandeClient Commande;
        public readonly InfosProduit Produit;
        public string NoLigne = "";

        public LigneCommandeClient(CommandeClient Commande, InfosProduit Produit)
        {
            this.Commande = Commande;
            this.Produit = Produit;
        }

        internal void Ajoute(DetailLigneCommandeClient Detail) { _Details.Add(Detail); }
        /// <summary>
        /// Removes every detail found in the given list.
        /// </summary>
        internal void Retire(List<DetailLigneCommandeClient> Details) { _Details.RemoveAll(Details.Contains); }

        public IEnumerator<DetailLigneCommandeClient> GetEnumerator() { return _Details.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A size of a product line: quantities, prices (incl. tax), taxes and expected date.</summary>
    public class DetailLigneCommandeClient
    {
        /// <summary>Prices, taxes, expected date and state of a size added to the order.</summary>
        public class DetailCommandeClientArgs
        {
            public decimal Pvuttc;
            public decimal Pvuttc_normal;
            public decimal Taxe1;
            public decimal Taxe2;
            public DateTime Date_Pre;
            public StatutVte Etat;

            public DetailCommandeClientArgs(decimal Pvuttc, decimal Pvuttc_normal, decimal Taxe1, decimal Taxe2, DateTime Date_Pre, StatutVte Etat)
            {
                this.Pvuttc = Pvuttc;
                this.Pvuttc_normal = Pvuttc_normal;
                this.Taxe1 = Taxe1;
                this.Taxe2 = Taxe2;
                this.Date_Pre = Date_Pre;
                this.Etat = Etat;
            }
        }

        /// <summary>
        /// The line that owns this detail; the order is reached through it.
        /// </summary>
        public readonly LigneCommandeClient LigneCdeClient;
        public readonly InfosTaille Taille;
        /// <summary>The detail's number, "" until saved.</summary>
        public string NoDetail = "";
        public int Qte_cde;
        public int Qte_annul;
        public int Qte_livree;
        public decimal Pvuttc;
        public decimal PvuttcNormal;
        public decimal Taxe1 = 1;
        public decimal Taxe2 = 1;
        public DateTime Date_Pre = DateTime.MinValue;
        public StatutVte Etat;
        /// <summary>
        /// Units of this detail already counted in article.qrev; set on load and after each save,
        /// and cleared by PasseEnNewCde.
        /// </summary>
        internal int _QteReserveeEnBase;

        public DetailLigneCommandeClient(LigneCommandeClient Ligne, InfosTaille Taille)
        {
            LigneCdeClient = Ligne;
            this.Taille = Taille;
        }

        public int Qte_restante { get { return Qte_cde - Qte_annul - Qte_livree; } }
    }
}

namespace piu_iCatalog.GestionCdes.Reservation
{
    /// <summary>Confirmation of a reservation once its units are checked.</summary>
    public static class ValidationReservation
    {
        public static void Valide(CommandeClient Cde)
        {
            // Any type other than a reservation throws before Valide changes.
            if (Cde.CdeClient != TypeCdeClient.Reservation) throw new InvalidOperationException(LoadResources.LoadPack.Translate("Seule une réservation peut être validée"));
            Cde.Valide = true;
        }
    }
}

namespace piu_iCatalog
{
    /// <summary>Removal instructions of the catalogue's records.</summary>
    public static class GestionBase
    {
        public static class Delete
        {
            /// <summary>Deletes an order with its lines; what a reservation held is given back to the store's free stock.</summary>
            public static Instruction Si_EntCdeCli(string Reference, string Quarantaine)
            {
                // The first statement reduces qrev by the remaining units summed per product, size
                // and store, only when the order is a reservation; the second deletes the order
                // row. Reference must parse as a 32-bit integer.
                return new InstSQLParametres(
                    "UPDATE article AS a SET qrev = a.qrev - r.qte FROM (SELECT l.no_critmod, d.no_libtaille, e.no_magasin, SUM(d.qte_cde - d.qte_annul - d.qte_livree) AS qte "
                    + "FROM si_entcdecli AS e JOIN si_ligcdecli AS l ON (l.no_si_entcdecli = e.no_si_entcdecli) JOIN si_detcdecli AS d ON (d.no_si_ligcdecli = l.no_si_ligcdecli) "
                    + "WHERE e.no_si_entcdecli = @no AND e.type = @resa GROUP BY 1, 2, 3) AS r WHERE a.no_critmod = r.no_critmod AND a.no_libtaille = r.no_libtaille AND a.no_magasin = r.no_magasin; "
                    + "DELETE FROM si_entcdecli WHERE no_si_entcdecli = @no",
                    new Dictionary<string, object> { { "no", Convert.ToInt32(Reference) }, { "resa", (int)TypeCdeClient.Reservation } });
            }
        }
    }
}
