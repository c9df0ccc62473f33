extern alias gestion;
using System;
using System.IO;
using System.Linq;
using evroBex;
using gestion::RepGestionBase;
using Npgsql;
using Xunit;
using TAction = gestion::ralrifen_GestionStock.QueVeuxTu.TAction;

namespace Tests.Fidelite
{
    /// <summary>A database of its own (fidelite_test): the sales data of tests/Ventes, with sql/003 and sql/006.</summary>
    public class BaseFidelite
    {
        public BaseFidelite()
        {
            using (var c = new NpgsqlConnection(Tests.Ventes.BaseVentes.Serveur + ";Database=postgres"))
            {
                c.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS fidelite_test WITH (FORCE)", c).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE fidelite_test", c).ExecuteNonQuery();
            }
            string dir = new Uri(typeof(BaseFidelite).Assembly.CodeBase).LocalPath;
            while (!File.Exists(Path.Combine(dir, "sql", "002_ventes.sql"))) dir = Path.GetDirectoryName(dir);
            Ctx = new ContexteMetier(Tests.Ventes.BaseVentes.Serveur + ";Database=fidelite_test");
            Ctx.Execute(string.Join("\n", new[] { "002_ventes.sql", "003_clients.sql", "006_fidelite.sql" }.Select(f => File.ReadAllText(Path.Combine(dir, "sql", f))))
                + Tests.Ventes.BaseVentes.Donnees);
        }

        public ContexteMetier Ctx { get; }
        public object Sql(string SQL) => Ctx.Execute(SQL);

        /// <summary>A new sale of the day (18/12/2026, store 1, till 4) by seller 1.</summary>
        public MetierDebit Debit()
        {
            var jr = MetierJourneeVente.AutoCreateVente(Ctx, new DateTime(2026, 12, 18), 1, 4);
            if (jr.IsCreation()) jr.Sauvegarde(Ctx);
            return jr.CreateDebit(Ctx, 1);
        }
    }

    public class FideliteTests : IClassFixture<BaseFidelite>
    {
        readonly BaseFidelite B;
        public FideliteTests(BaseFidelite B) { this.B = B; }

        /// <summary>E3: a saved sale is cancelled (negated copy tied to it), then a return is linked to another one.</summary>
        [Fact]
        public void E3_AnnulationEtRetour()
        {
            var dr = B.Debit();
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente, 2);
            dr.AddModReg("es");
            dr.SetLigVteTag("E3-1");
            dr.Sauvegarde(B.Ctx);
            long no = dr.GetLigVteNoLigVte().Value;

            var ann = dr.Annulation(B.Ctx, "Erreur de caisse");
            ann.SetLigVteTag("E3-ANN");
            ann.Sauvegarde(B.Ctx);
            long noAnn = ann.GetLigVteNoLigVte().Value;
            Assert.NotEqual(no, noAnn);
            Assert.Equal($"-50.00|{no}|true", B.Sql($"SELECT pvtttc || '|' || no_ligvteann || '|' || annulation FROM ligvte WHERE no_ligvte = {noAnn}"));
            Assert.Equal("-2x-50.00", B.Sql($"SELECT string_agg(qt_vte || 'x' || pvtttc, ';') FROM detvte WHERE no_ligvte = {noAnn}"));
            Assert.Equal(-50.00m, B.Sql($"SELECT sum(rg) FROM modreg WHERE no_ligvte = {noAnn}"));
            Assert.Equal(-50.00m, B.Sql($"SELECT sum(pvtttc) FROM tvavte WHERE no_ligvte = {noAnn}"));
            Assert.ThrowsAny<Exception>(() => MetierDebit.LoadLigVte(B.Ctx, noAnn).Annulation(B.Ctx, "encore"));

            // One of two T-shirts brought back, the money given back in cash; the same line cannot be returned twice.
            var ret = B.Debit();
            var d = ret.AddRetourLien(B.Ctx, MetierDebit.LoadLigVte(B.Ctx, no), "3700000000011");
            Assert.Null(ret.AddRetourLien(B.Ctx, MetierDebit.LoadLigVte(B.Ctx, no), "3700000000011"));
            Assert.Equal(-2, d.QT_Vte);
            ret.AddModReg("es");
            ret.SetLigVteTag("E3-RET");
            ret.Sauvegarde(B.Ctx);
            long noRet = ret.GetLigVteNoLigVte().Value;
            Assert.Equal("-2|-50.00|-50.00", B.Sql($"SELECT d.qt_vte || '|' || d.pvtttc || '|' || m.rg FROM detvte d JOIN modreg m USING (no_ligvte) WHERE no_ligvte = {noRet}"));
            Assert.Equal(B.Sql($"SELECT no_detvte FROM detvte WHERE no_ligvte = {no}"), B.Sql($"SELECT no_detvte FROM ligvtelien WHERE no_ligvte = {noRet}"));

            // A parked sale is on hold until it is taken back.
            var p = B.Debit();
            p.AddDetail(B.Ctx, "9782000000022", TAction.Vente);
            p.Pause();
            Assert.True(p.GetLigVteDebitEnAttente());
            p.PauseLog();
            p.RecupeLog();
        }
    }
}
