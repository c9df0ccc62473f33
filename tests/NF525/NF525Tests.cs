extern alias gestion;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using evroBex;
using gestion::RepGestionBase;
using gestion::RepGestionBase.Methodes;
using gestion::ralrifen_Systeme;
using Npgsql;
using Replicateur;
using Xunit;

namespace Tests.NF525
{
    /// <summary>
    /// A database of its own (nf525_test: the whole sql/, the store, articles and
    /// payment modes of tests/Ventes) and the stand-in service started on it, its module Ventes loaded.
    /// Web sales are sent to the service for December 2025, January, June and October 2026, as made then.
    /// </summary>
    public class BaseNF525 : IDisposable
    {
        public readonly Service Service;
        public readonly ContexteMetier Ctx;
        public readonly string Jeton;
        readonly RepClient.RepStream _Rs;

        public BaseNF525()
        {
            string serveur = Tests.Ventes.BaseVentes.Serveur;
            Tests.Ventes.BaseVentes.NouvelleBase("nf525_test");
            Ctx = new ContexteMetier(serveur + ";Database=nf525_test");
            Ctx.Execute(Tests.Ventes.BaseVentes.Donnees + " UPDATE code SET type = 1; INSERT INTO societe (date_exercice) VALUES ('2019-12-31');");

            var b = new NpgsqlConnectionStringBuilder(serveur + ";Database=nf525_test");
            var reglages = new Reglages { Port = Tests.RepClientTests.ServicesFixture.PortLibre(), Annonces = false, BaseParams = string.Format("pgsql://{0}:{1}@{2}:{3}/nf525_test", b.Username, b.Password, b.Host, b.Port) };
            reglages.WebConnect = new WebConnectConfig { Prefix = "WEB", CodeCaisse = 3, CodeCaissier = 7, NoMagasin = 1 };
            reglages.Utilisateurs.Add(new Utilisateur { Nom = "admin", MotDePasse = "admin", Droits = "*" });
            reglages.Utilisateurs.Add(new Utilisateur { Nom = "caisse", MotDePasse = "caisse", Droits = "ConnectedRepRight, TaskControleVentes" });
            Service = new Service(reglages, Path.Combine(Path.GetTempPath(), "replicateur-" + Guid.NewGuid().ToString("N")));
            Service.Demarrer();
            _Rs = new RepClient.RepStream();
            _Rs.Open(new TemplateObjet.ProgressTraitment(null), "127.0.0.1", "admin", "admin", new RepClient.OpenConfig(), reglages.Port);
            Jeton = _Rs.CurrentUser.WebSessionId;

            foreach (var v in new[] { "2025-12-12", "2026-01-20", "2026-06-05", "2026-10-02" })
                Assert.True(Poster(Vente("V" + v, v), out string r) == 200, r);
            Ctx.Execute("UPDATE entvte SET datecreate = date_vte + time '12:00', ouverture = date_vte + time '09:00'");
        }

        public static string Vente(string RefExt, string Date) => (@"{ 'RefExt': '" + RefExt + "', 'DateVente': '" + Date + @"T10:00:00',
            'Details': [ { 'SKU': '3700000000011', 'MontantTTC': 45.00, 'RemiseTTC': 5.00, 'Qte': 2 }, { 'SKU': '9782000000022', 'MontantTTC': 8.00 } ],
            'Reglements': [ { 'Code': 'CC', 'Montant': 53.00 } ] }").Replace('\'', '"');

        /// <summary>POST /api/WebConnect/Vente to the service; the status and the answer.</summary>
        public int Poster(string Json, out string Reponse)
        {
            var rq = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + (Service.Reglages.Port + 10) + "/api/WebConnect/Vente");
            rq.Method = "POST";
            rq.Headers["X-API-Token"] = Jeton;
            byte[] b = Encoding.UTF8.GetBytes(Json);
            using (var s = rq.GetRequestStream()) s.Write(b, 0, b.Length);
            HttpWebResponse rp;
            try { rp = (HttpWebResponse)rq.GetResponse(); }
            catch (WebException e) when (e.Response != null) { rp = (HttpWebResponse)e.Response; }
            using (rp) using (var rd = new StreamReader(rp.GetResponseStream())) { Reponse = rd.ReadToEnd(); return (int)rp.StatusCode; }
        }

        public object Sql(string SQL) => Ctx.Execute(SQL);

        public void Dispose()
        {
            _Rs.Close();
            Service.Dispose();
            Ctx.Dispose();
        }
    }

    public class NF525Tests : IClassFixture<BaseNF525>
    {
        readonly BaseNF525 B;
        public NF525Tests(BaseNF525 B) { this.B = B; }

        /// <summary>P2: a web sale sent to the service's HTTP route is saved and answered with its keys; a bad one gets its message.</summary>
        [Fact]
        public void P2_VenteWebParLeService()
        {
            Assert.Equal(200, B.Poster(BaseNF525.Vente("H1", "2026-12-01"), out string r));
            long no = Newtonsoft.Json.Linq.JObject.Parse(r).Value<long>("NoTicket");
            Assert.Equal(53.00m, B.Sql($"SELECT pvtttc FROM ligvte WHERE no_ligvte = {no} AND tag = 'WEB-H1'"));
            Assert.Equal(400, B.Poster("{ \"RefExt\": \"H2\" }", out r));
            Assert.Contains("Aucun détail ou Aucun paiement", r);
        }

        /// <summary>E8: the module's three tasks are listed by the service with their translated labels, group and rights.</summary>
        [Fact]
        public void E8_EntreesDuModule()
        {
            Assert.Equal(new[] {
                "1. [Système] Grand Total Période (TaskGrandTotalPeriode)",
                "2. [Système] Contrôle des ventes (TaskControleVentes)",
                "3. [Système] Correction automatique des ventes (TaskMajVentes)" }, B.Service.Taches.Lignes());
            Assert.Equal(typeof(global::Ventes.ArgsMajVente), B.Service.Taches.Liste[2].GetTypeArgs());
        }

        /// <summary>
        /// E7: the Grand Total task, refused to a user without its right, closes for admin each past month
        /// (totals by VAT rate, perpetual totals chained, signed, archived) and the fiscal years one by one;
        /// the audit export lists them and the tickets, and an archive checks until it is altered; a web sale then
        /// dated in a closed month goes to the limit the closing set.
        /// </summary>
        [Fact]
        public void E7_ClotureMensuelleEtAnnuelleExportEtArchive()
        {
            Assert.Throws<UnauthorizedAccessException>(() => B.Service.Taches.Lancer("caisse", 1, ""));
            Assert.False(B.Service.Taches.Lancer("admin", 1, "").IsError);

            Assert.Equal("2025121:0550:800|2000:4500:53.00:53.00;2026011:0550:800|2000:4500:53.00:106.00;2026061:0550:800|2000:4500:53.00:159.00;2026101:0550:800|2000:4500:53.00:212.00",
                B.Sql("SELECT string_agg(code_grandtotalperiode || ':' || montantpartaux || ':' || gt || ':' || gtp, ';' ORDER BY 1) FROM grandtotalperiode WHERE gt <> 0 AND terminer AND signature IS NOT NULL"));
            Assert.Equal(11L, B.Sql("SELECT count(*) FROM grandtotalperiode WHERE terminer"));  // 2025-12 .. 2026-10
            Assert.Equal("2019121,2020121,2021121,2022121,2023121,2024121,2025121:53.00", B.Sql("SELECT string_agg(code_grandtotalperiodeexercice::text, ',' ORDER BY 1) || ':' || max(gt) FROM grandtotalperiodeexercice WHERE terminer"));

            string audit = Path.GetTempFileName();
            MetierGrandTotalPeriode.Export(B.Ctx, audit, 1, new DateTime(2025, 1, 1), DateTime.UtcNow);
            var l = File.ReadAllLines(audit);
            Assert.Equal(11, l.Count(x => x.Contains(",periodemensuel,")));
            Assert.Contains(l, x => x.StartsWith("2025121,periodeexercice,2025,0550:800|2000:4500,"));
            // Every saved ticket is listed with its amounts by rate, its total and the running totals, signed.
            var tickets = l.Where(x => x.Contains(",grandticket,")).ToList();
            Assert.Equal(B.Sql("SELECT count(*) FROM ligvte"), (long)tickets.Count);
            Assert.Matches(",grandticket,[0-9]+,0550:800[|]2000:4500,5300,5300,5300,[0-9]{14},[0-9]{14},", tickets[0]);
            Assert.Contains(",0550:800|2000:4500,5300,10600,10600,", tickets[1]);

            string archive = Path.Combine(B.Service.DossierFichiers, "archives", "GtMensuel_202601_2026011.txt");
            Assert.True(MetierGrandTotalPeriode.VerificationGrandTotalPeriode(archive));
            File.WriteAllText(archive, File.ReadAllText(archive).Replace("\t53.00\t", "\t35.00\t"));
            Assert.False(MetierGrandTotalPeriode.VerificationGrandTotalPeriode(archive));

            // The closing's limit is read back by the service's next context: a web sale dated in a closed month goes to the limit.
            Assert.Equal(200, B.Poster(BaseNF525.Vente("H3", "2026-06-10"), out string r));
            Assert.Equal(new DateTime(2026, 11, 1), B.Sql("SELECT date_vte FROM entvte JOIN ligvte USING (no_entvte) WHERE tag = 'WEB-H3'"));
        }

        /// <summary>
        /// E6: a ticket from the central site is imported as a local sale (its text record given by
        /// InfoVente) and exported again, a second import is skipped, an unbalanced one is refused and leaves no transaction open.
        /// </summary>
        [Fact]
        public void E6_ImportationDeTickets()
        {
            Func<string, decimal, MetierDebit.Ticket> ticket = (tag, rg) => new MetierDebit.Ticket
            {
                TagMeta = tag, DateValeur = new DateTime(2026, 11, 3), CodeMagasin = 1, Caisse = 4, Heure = new DateTime(2026, 11, 3, 15, 0, 0),
                Details = { new MetierDebit.Ticket.Detail { CodeBarre = "3700000000011", Qte = 2, PVT = 50.00m }, new MetierDebit.Ticket.Detail { CodeBarre = "9782000000022", Qte = 1, PVT = 8.00m } },
                Reglements = { new MetierDebit.Ticket.Reglement { Type = "es", Rg = rg } }
            };
            var comportement = new MetaCentral.MetaComportement { NoCaisse = 1 };
            MetierDebit.Ticket.Importation(B.Ctx, comportement, ticket("C9-41", 58.00m));
            MetierDebit.Ticket.Importation(B.Ctx, comportement, ticket("C9-41", 58.00m));
            Assert.Equal("1:58.00:2", B.Sql("SELECT count(*) || ':' || sum(pvtttc) || ':' || sum((SELECT count(*) FROM detvte AS d WHERE d.no_ligvte = l.no_ligvte)) FROM ligvte AS l WHERE tagmeta = 'C9-41'"));
            long no = (long)B.Sql("SELECT no_ligvte FROM ligvte WHERE tagmeta = 'C9-41'");
            Assert.StartsWith("|EE|2026-11-03|1|4|", MetierDebit.LoadLigVte(B.Ctx, no).InfoVente().ToString());

            MetierDebit.CalculTLRKey(B.Ctx);
            var exportes = new List<MetierDebit.Ticket>();
            MetierDebit.Ticket.Export(B.Ctx, new MetaCentral.EtatServeur { MetaComportement = { Magasins = { 1 } } }, exportes.Add);
            Assert.Contains(exportes, t => t.Caisse == 4 && t.Details.Count == 2 && t.Reglements.Count == 1);

            MetierDebit.Ticket.Importation(B.Ctx, comportement, ticket("C9-42", 10.00m));
            Assert.False(B.Ctx.EnTransaction);
            Assert.Equal(0L, B.Sql("SELECT count(*) FROM ligvte WHERE tagmeta = 'C9-42'"));
        }
    }
}
