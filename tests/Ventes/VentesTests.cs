/*
 * Tests the sales layer of RepGestionBase against a PostgreSQL database that BaseVentes rebuilds
 * from the repository's sql/ scripts and fills with seed rows, once for all tests of VentesTests.
 * A web sale is deserialized from JSON and turned into a saved debit, and some requests are
 * refused. A sale is built line by line with a discount and payments in two currencies. A closed
 * day must refuse a sale, and sale lines get numbered keys. As the tests share one database, each
 * uses its own tags and sale days, and checks read the tables directly with scalar SQL.
 */
extern alias gestion;
using System;
using System.IO;
using System.Linq;
using evroBex;
using gestion::RepGestionBase;
using gestion::RepGestionBase.Methodes;
using Newtonsoft.Json;
using Npgsql;
using Xunit;
using TAction = gestion::ralrifen_GestionStock.QueVeuxTu.TAction;

namespace Tests.Ventes
{
    /// <summary>
    /// A database of its own (ventes_test) with the whole sql/ and a store, two articles
    /// (VAT 20 % and 5.5 %), a seller and the payment modes es, cc, ch, rf, ru and us (dollars).
    /// </summary>
    public class BaseVentes
    {
        /// <summary>
        /// The BACKOFFICE_PG variable overrides the local default; the database name is appended at
        /// each use.
        /// </summary>
        public static readonly string Serveur = Environment.GetEnvironmentVariable("BACKOFFICE_PG") ?? "Host=127.0.0.1;Username=backoffice;Password=backoffice";
        /// <summary>
        /// Foreign keys in these rows are literal ids such as 1 and 2, so they rely on the fresh
        /// database's sequences starting at 1. Tax rates are coefficients on the price before tax,
        /// 1.20 and 1.055, and the us mode points at the USD row with parity 1.10. The articles
        /// sell at 25.00 and 8.00 and are tied to their barcodes through critcode.
        /// </summary>
        public const string Donnees = @"
INSERT INTO rev_entite (libelle) VALUES ('Boutique');
INSERT INTO monnaies (libelle, parite) VALUES ('EUR', 1), ('USD', 1.10);
INSERT INTO magasin (libelle, code_magasin, no_rev_entite, no_monnaies) VALUES ('Paris', 1, 1, 1);
INSERT INTO taxe VALUES (1, 'TVA 20', 1.20, 0, 0, 0, 1), (2, 'TVA 5,5', 1.055, 0, 0, 0, 2), (16384, 'Défaut', 1.20, 0, 0, 0, 1);
INSERT INTO rev_reglement (no_reglement, type_reg, libelle, libellecourt, libelledevise, flag, no_monnaies) VALUES
 (1, 'es', 'Espèces', 'ES', '', 524288, NULL), (2, 'cc', 'Carte bancaire', 'CC', '', 1572864, NULL), (3, 'ch', 'Chèque', 'CH', '', 26214400, NULL),
 (4, 'rf', 'Remise montant', 'RF', '', 85987328, NULL), (5, 'ru', 'Remise pourcentage', 'RU', '', 86511616, NULL), (6, 'us', 'Dollars', 'US', 'USD', 524320, 2);
INSERT INTO reglement (type_reg, libelle, no_rev_reglement) SELECT type_reg, libelle, no_rev_reglement FROM rev_reglement ORDER BY no_rev_reglement;
INSERT INTO rev_user (code_user, nom, prenom) VALUES (7, 'Martin', 'Anne');
INSERT INTO vendeur (code_vendeur, no_rev_user) VALUES (7, 1);
INSERT INTO profil (no_rev_user) VALUES (1);
INSERT INTO sous_famille (code_rfs, libelle, no_groupe_taxe) VALUES ('TS', 'T-shirts', 1), ('LIV', 'Livres', 2);
INSERT INTO modele (code_modele, libelle, no_sous_famille, no_groupe_taxe) VALUES ('TS01', 'T-shirt', 1, 1), ('LV01', 'Roman', 2, 2);
INSERT INTO niveau1 (libelle) VALUES ('1|Textile'); INSERT INTO niveau2 (libelle) VALUES ('2|Haut');
INSERT INTO niveau3 (libelle) VALUES ('3|Tee'); INSERT INTO niveau4 (libelle) VALUES ('4|Col rond');
INSERT INTO critmod (no_modele, libelle, no_niveau1, no_niveau2, no_niveau3, no_niveau4) VALUES (1, 'Blanc', 1, 1, 1, 1), (2, 'Poche', 1, 1, 1, 1);
INSERT INTO libtaille (libelle) VALUES ('M'), ('U');
INSERT INTO article (no_critmod, no_libtaille, no_magasin, pva) VALUES (1, 1, 1, 25.00), (2, 2, 1, 8.00);
INSERT INTO code (code, type) VALUES ('3700000000011', 0), ('9782000000022', 0);
INSERT INTO critcode VALUES (1, 1, 1), (2, 2, 2);";

        /// <summary>
        /// Built once by xUnit for the test class: a new database, then the seed rows through the
        /// business context.
        /// </summary>
        public BaseVentes()
        {
            NouvelleBase("ventes_test");
            Ctx = new ContexteMetier(Serveur + ";Database=ventes_test");
            Ctx.Execute(Donnees);
        }

        /// <summary>Makes the database Nom anew on the server with every sql/*.sql in name order, as scripts/db.sh does; gives the repository's sql/ folder.</summary>
        public static string NouvelleBase(string Nom)
        {
            // Pooled connections are cleared so none holds the old database open; WITH (FORCE)
            // ends any other session on it before the drop.
            NpgsqlConnection.ClearAllPools();
            using (var c = new NpgsqlConnection(Serveur + ";Database=postgres"))
            {
                c.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + Nom + " WITH (FORCE)", c).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE " + Nom, c).ExecuteNonQuery();
            }
            // Walks up from the test assembly's folder to the first one holding
            // sql/002_ventes.sql; if none is found, GetDirectoryName reaches null and the loop
            // throws.
            string dir = new Uri(typeof(BaseVentes).Assembly.CodeBase).LocalPath;
            while (!File.Exists(Path.Combine(dir, "sql", "002_ventes.sql"))) dir = Path.GetDirectoryName(dir);
            using (var c = new NpgsqlConnection(Serveur + ";Database=" + Nom))
            {
                c.Open();
                // Ordinal order runs the scripts by their name prefix whatever the culture; each
                // file is sent as one command text.
                foreach (var f in Directory.GetFiles(Path.Combine(dir, "sql"), "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                    new NpgsqlCommand(File.ReadAllText(f), c).ExecuteNonQuery();
            }
            return Path.Combine(dir, "sql");
        }

        public ContexteMetier Ctx { get; }
        /// <summary>
        /// Runs SQL through the business context; the tests use it for single-value selects and
        /// compare counts with long values such as 1L.
        /// </summary>
        public object Sql(string SQL) => Ctx.Execute(SQL);
    }

    public class VentesTests : IClassFixture<BaseVentes>
    {
        readonly BaseVentes B;
        /// <summary>
        /// WEB becomes the tag prefix, so RefExt A12 is saved as WEB-A12; cashier 7 is the seeded
        /// seller, the till is 3 and the store 1.
        /// </summary>
        readonly WebConnectConfig Cfg = new WebConnectConfig { Prefix = "WEB", CodeCaisse = 3, CodeCaissier = 7, NoMagasin = 1 };
        public VentesTests(BaseVentes B) { this.B = B; }

        /// <summary>
        /// Json.NET accepts the single-quoted JSON used in these tests.
        /// </summary>
        static MetierDebit.WebConnectVenteUpdateable Requete(string Json) => JsonConvert.DeserializeObject<MetierDebit.WebConnectVenteUpdateable>(Json);

        /// <summary>
        /// Two lines make up the sale: article 1 twice for 45.00 after a 5.00 discount, and article
        /// 2 at 8.00. One card payment of 53.00 balances them.
        /// </summary>
        const string Vente = @"{ 'RefExt': 'A12', 'DateVente': '2026-12-18T10:00:00',
            'Details': [ { 'SKU': '3700000000011', 'MontantTTC': 45.00, 'RemiseTTC': 5.00, 'Qte': 2 }, { 'SKU': '9782000000022', 'MontantTTC': 8.00 } ],
            'Reglements': [ { 'Code': 'CC', 'Montant': 53.00, 'TransactionId': 'T-998' } ] }";

        /// <summary>E1: a web sale is saved with its lines, payment and VAT lines, and is found again by its keys.</summary>
        [Fact]
        public void E1_VenteWebConnectEnregistreeEtRetrouvee()
        {
            var dr = Requete(Vente).CreateMetierDebit(B.Ctx, Cfg, true);
            long no = dr.GetLigVteNoLigVte().Value;

            // The sale line must carry the tag, the total 53.00 and a signature.
            Assert.Equal(53.00m, B.Sql($"SELECT pvtttc FROM ligvte WHERE no_ligvte = {no} AND tag = 'WEB-A12' AND signature IS NOT NULL"));
            Assert.Equal(1L, B.Sql($"SELECT count(*) FROM entvte WHERE no_entvte = (SELECT no_entvte FROM ligvte WHERE no_ligvte = {no}) AND caisse = 3"));
            // Prices before tax come from the rate: 45.00 / 1.20 = 37.50 and 8.00 / 1.055 = 7.58;
            // the VAT lines below then hold 45.00 − 37.50 = 7.50 and 8.00 − 7.58 = 0.42.
            Assert.Equal("2x45.00/37.50;1x8.00/7.58", B.Sql($"SELECT string_agg(qt_vte || 'x' || pvtttc || '/' || pvtht, ';' ORDER BY code_ligne) FROM detvte WHERE no_ligvte = {no}"));
            Assert.Equal("53.00 T-998", B.Sql($"SELECT rg || ' ' || transacid FROM modreg WHERE no_ligvte = {no}"));
            // One VAT line per rate, numbered by rate: 5.5 % then 20 %; the 5.00 line discount is on the 20 % one.
            Assert.Equal("1.0550:0.42:8.00:0.00;1.2000:7.50:45.00:5.00", B.Sql($"SELECT string_agg(taxe1 || ':' || tva || ':' || pvtttc || ':' || remiseartttc, ';' ORDER BY code_ligne) FROM tvavte WHERE no_ligvte = {no}"));

            // The same RefExt gives back the saved sale, nothing new is written.
            Assert.Equal(no, Requete(Vente).CreateMetierDebit(B.Ctx, Cfg, true).GetLigVteNoLigVte());
            // Still one row with this tag after the second request.
            Assert.Equal(1L, B.Sql("SELECT count(*) FROM ligvte WHERE tag = 'WEB-A12'"));

            // A sale is found by RefExt with the WEB prefix or by ticket number; an unknown ticket
            // gives null.
            var lu = new MetierDebit.WebConnectVenteId { RefExt = "A12" }.GetMetierDebit(B.Ctx, "WEB");
            Assert.Equal(53.00m, lu.GetTotalDetail());
            Assert.Equal(no, new MetierDebit.WebConnectVenteId { NoTicket = no }.GetMetierDebit(B.Ctx, "WEB").GetLigVteNoLigVte());
            Assert.Null(new MetierDebit.WebConnectVenteId { NoTicket = 999999 }.GetMetierDebit(B.Ctx, "WEB"));
        }

        /// <summary>E1: requests refused with their message, and nothing saved.</summary>
        [Theory]
        [InlineData("{ 'RefExt': 'R1' }", "Aucun détail ou Aucun paiement n'a été spécifié")]
        [InlineData("{ 'RefExt': 'R2', 'CodeCaissier': 99, 'Reglements': [ { 'Code': 'ES', 'Montant': 1 } ] }", "Vendeur code 99 non trouvé")]
        [InlineData("{ 'RefExt': 'R3', 'CodeCaisse': 120, 'Reglements': [ { 'Code': 'ES', 'Montant': 1 } ] }", "120 n'est pas un code caisse autorisé (0 -> 99)")]
        [InlineData("{ 'RefExt': 'R4', 'Reglements': [ { 'Code': 'RU', 'Montant': 1 } ] }", "Code de règlement RU non autorisé !")]
        [InlineData("{ 'RefExt': 'R5', 'Reglements': [ { 'Code': 'ZZ', 'Montant': 1 } ] }", "Code de règlement ZZ inconnu")]
        public void E1_RequetesRefusees(string Json, string Message)
        {
            // Each request misses or breaks one thing: no lines or payments, an unknown seller, a
            // till outside 0 to 99, a mode refused here, an unknown mode. The message is compared
            // exactly, and since all these RefExt start with R, the tag count shows none was
            // saved.
            var e = Assert.ThrowsAny<Exception>(() => Requete(Json).CreateMetierDebit(B.Ctx, Cfg, true));
            Assert.Equal(Message, e.Message);
            Assert.Equal(0L, B.Sql("SELECT count(*) FROM ligvte WHERE tag LIKE 'WEB-R%'"));
        }

        /// <summary>
        /// E2: a sale built in memory (line by code, line by article, 10 % discount spread on the
        /// lines, payment in dollars, cash for the rest), its checks, its save and its reading back.
        /// </summary>
        [Fact]
        public void E2_VenteLignesRemiseReglementsControlesSauvegarde()
        {
            // The day is saved only when new, so a day already in the database is reused as is; an
            // empty debit reports DEBITVIDE alone.
            var jr = MetierJourneeVente.AutoCreateVente(B.Ctx, new DateTime(2026, 12, 18), 1, 4);
            if (jr.IsCreation()) jr.Sauvegarde(B.Ctx);
            var dr = jr.CreateDebit(B.Ctx, 1);
            Assert.Equal(new[] { (int)MetierDebit.TIndiceErreur.DEBITVIDE }, dr.ListCheckData(B.Ctx));

            // The barcode is found despite its spaces, giving 2 × 25.00 = 50; article 2 by its
            // number gives 8.00, so the total is 58.
            var d1 = dr.AddDetail(B.Ctx, " 3700000000011 ", TAction.Vente, 2);
            var d2 = dr.AddDetail(B.Ctx, 2L, TAction.Vente);
            Assert.Equal(50m, d1.PVT);
            Assert.Equal(8m, d2.PVT);
            Assert.Equal(58m, dr.GetTotalDetail());

            // RU is a 10 % discount on 58, that is 5.80; the debit stays unbalanced and
            // DESEQUILIBRE is the only error.
            var remise = dr.AddModReg("ru", null, 10m);
            Assert.Equal(5.80m, remise.Rg);
            Assert.False(dr.IsEquilibrer());
            Assert.Equal(new[] { (int)MetierDebit.TIndiceErreur.DESEQUILIBRE }, dr.ListCheckData(B.Ctx));

            var us = dr.AddModReg("us", 0m);
            // 20 dollars at parity 1.10 give 18.18 in the store's currency; cash then takes the
            // rest, 58 − 5.80 − 18.18 = 34.02, which balances the debit.
            us.SetDevise(20m);
            Assert.Equal(18.18m, us.Rg);
            Assert.Equal(20m, us.ValeurDevise);
            var es = dr.AddModReg("es");
            Assert.Equal(34.02m, es.Rg);
            Assert.True(dr.IsEquilibrer());
            Assert.Empty(dr.ListCheckData(B.Ctx));

            dr.SetLigVteTag("E2-1");
            dr.Sauvegarde(B.Ctx);
            // Spreading 10 % turns 50 into 45.00 and 8.00 into 7.20; the VAT is then 45.00 − 45.00
            // / 1.20 = 7.50 and 7.20 − 7.20 / 1.055 = 0.38.
            long no = dr.GetLigVteNoLigVte().Value;
            // The discount is spread on both lines, and the VAT follows: 45.00 at 20 %, 7.20 at 5.5 %.
            Assert.Equal("1.0550:0.38:7.20;1.2000:7.50:45.00", B.Sql($"SELECT string_agg(taxe1 || ':' || tva || ':' || pvtttc, ';' ORDER BY code_ligne) FROM tvavte WHERE no_ligvte = {no}"));

            // Single also checks that the tag is unique; payments read back in their order RU, US,
            // ES with the amounts saved.
            var lu = MetierDebit.LoadTag(B.Ctx, "E2-1").Single();
            Assert.Equal(no, MetierDebit.LoadLigVte(B.Ctx, no).GetLigVteNoLigVte());
            Assert.Equal(2, lu.GetDetVtes().Count);
            Assert.Equal(58.00m, lu.GetTotalDetail());
            Assert.Equal("RU=5.80;US=18.18;ES=34.02", string.Join(";", lu.GetModRegs(true).Select(m => m.Type_Reg + "=" + m.Rg)));
            Assert.True(lu.IsEquilibrer());
        }

        /// <summary>A closed sale day takes no more sales: the check reports it and the save is refused.</summary>
        [Fact]
        public void JourneeCloseRefuseLaVente()
        {
            // Uses a day other than E2's; the close flag is set straight in entvte after the debit
            // is built, so ListCheckData must report only ERREUR_FIN_DE_JOURNEE.
            var jr = MetierJourneeVente.AutoCreateVente(B.Ctx, new DateTime(2026, 12, 19), 1, 5);
            jr.Sauvegarde(B.Ctx);
            var dr = jr.CreateDebit(B.Ctx, 1);
            dr.AddDetail(B.Ctx, "9782000000022", TAction.Vente);
            dr.AddModReg("es");
            B.Sql($"UPDATE entvte SET findejournee = true WHERE no_entvte = {jr.GetEntVteNoEntVte()}");

            Assert.Equal(new[] { (int)MetierDebit.TIndiceErreur.ERREUR_FIN_DE_JOURNEE }, dr.ListCheckData(B.Ctx));
            Assert.Equal(1L, B.Sql($"SELECT count(*) FROM entvte WHERE no_entvte = {jr.GetEntVteNoEntVte()} AND findejournee"));
            // Reading the day again and saving a new debit on it must throw UEG_Exception and
            // leave no sale line on that day.
            var jrLue = MetierJourneeVente.AutoCreateVente(B.Ctx, new DateTime(2026, 12, 19), 1, 5);
            Assert.Throws<logger.UEG_Exception>(() => jrLue.CreateDebit(B.Ctx, 1).Sauvegarde(B.Ctx));
            Assert.Equal(0L, B.Sql($"SELECT count(*) FROM ligvte WHERE no_entvte = {jr.GetEntVteNoEntVte()}"));
        }

        /// <summary>E9: CalculTLRKey gives each unnumbered sale line a key and sends the SQL that writes them.</summary>
        [Fact]
        public void E9_CalculTLRKeyNumeroteLesLignes()
        {
            // Adds three sale lines with no key and insert times 1 to 3 minutes back; the expected
            // count takes every unkeyed line in the table, other tests' lines included.
            B.Sql("INSERT INTO ligvte (t_dateinsert) SELECT now() - (i || ' minutes')::interval FROM generate_series(1, 3) AS i");
            long attendu = (long)B.Sql("SELECT count(*) FROM ligvte WHERE keytlr IS NULL");

            // The first call keys them all and returns their number, and the second finds none;
            // keys must be distinct across the table and maxtable's keytlrligvte row must hold the
            // highest.
            Assert.Equal(attendu, MetierDebit.CalculTLRKey(B.Ctx));
            Assert.Equal(0L, MetierDebit.CalculTLRKey(B.Ctx));
            Assert.Equal(0L, B.Sql("SELECT count(*) FROM ligvte WHERE keytlr IS NULL"));
            Assert.Equal(B.Sql("SELECT count(*) FROM ligvte"), B.Sql("SELECT count(DISTINCT keytlr) FROM ligvte"));
            Assert.Equal(B.Sql("SELECT max(keytlr) FROM ligvte"), B.Sql("SELECT max_no_interne FROM maxtable WHERE nomtable = 'keytlrligvte'"));
        }
    }
}
