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
    /// <summary>A database of its own (fidelite_test): the whole sql/ and the sales data of tests/Ventes.</summary>
    public class BaseFidelite
    {
        public BaseFidelite()
        {
            Tests.Ventes.BaseVentes.NouvelleBase("fidelite_test");
            Ctx = new ContexteMetier(Tests.Ventes.BaseVentes.Serveur + ";Database=fidelite_test");
            Ctx.Execute(Tests.Ventes.BaseVentes.Donnees + Donnees);
        }

        /// <summary>
        /// Payment modes credit note (av), prepaid card top-up (rpp) and spending (cpp), automatic
        /// discount (ra); a prepaid
        /// card CP-1 holding 30.00; a Canadian store; the promotion "two T-shirts, 20 % off" of
        /// store 1 in December, and two others (January; store 2).
        /// </summary>
        const string Donnees = @"
INSERT INTO rev_reglement (no_reglement, type_reg, libelle, libellecourt, libelledevise, flag) VALUES
 (7, 'av', 'Avoir', 'AV', '', 23592960), (8, 'rpp', 'Recharge carte', 'RPP', '', 17301504), (9, 'cpp', 'Carte prépayée', 'CPP', '', 17825792),
 (10, 'ra', 'Remise automatique', 'RA', '', 67115008);
INSERT INTO reglement (type_reg, libelle, no_rev_reglement) SELECT type_reg, libelle, no_rev_reglement FROM rev_reglement WHERE no_rev_reglement > 6 ORDER BY no_rev_reglement;
INSERT INTO cp_param (optioncp) VALUES ('<TOptionCP><Rechargeable>true</Rechargeable></TOptionCP>');
INSERT INTO cp_magasin VALUES (1, 1);
INSERT INTO cp_carte (code, no_cp_param, valeur, date_depart, vendue) VALUES ('CP-1', 1, 30.00, '2026-01-01', true);
INSERT INTO magasin (libelle, code_magasin, no_rev_entite, no_monnaies, pays) VALUES ('Montréal', 2, 1, 1, 'CA');
INSERT INTO lotplan (libelle, datedebut, datefin) VALUES ('Noël', '2026-12-01', '2026-12-31'), ('Janvier', '2027-01-01', '2027-01-31'), ('Montréal', NULL, NULL);
INSERT INTO lotplanmagasin VALUES (1, 1), (2, 1), (3, 2);
INSERT INTO promogroup (no_promogroup, no_lotplan, libelle, pourcentage) VALUES ('P1', 1, 'Deux tee-shirts', 0.20), ('P2', 2, 'Janvier', 0.50), ('P3', 3, 'Montréal', 0.50);
INSERT INTO promounite VALUES ('U1', 'P1', 2, '<Filtre><Condition Champ=""m.code_modele"" Operateur=""="" Valeur=""TS01""/></Filtre>'), ('U2', 'P2', 1, ''), ('U3', 'P3', 1, '');";

        public ContexteMetier Ctx { get; }
        public object Sql(string SQL) => Ctx.Execute(SQL);

        /// <summary>A new sale of the day (18/12/2026, store 1 or 2 (Canada), till 4) by seller 1.</summary>
        public MetierDebit Debit(long Magasin = 1)
        {
            var jr = MetierJourneeVente.AutoCreateVente(Ctx, new DateTime(2026, 12, 18), Magasin, 4);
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
        }

        /// <summary>Options of a card type as the card-type editor (001) writes them in typecarte.options.</summary>
        internal static string Options(ralrifen_Clients.TOptionCarte Option)
        {
            var w = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(typeof(ralrifen_Clients.TOptionCarte)).Serialize(w, Option);
            return w.ToString();
        }

        /// <summary>A card of a new card type with those options (open in the store given), holding some points.</summary>
        long Carte(string Code, ralrifen_Clients.TOptionCarte Option, int Points, decimal? Selecteur = null, long Magasin = 1)
        {
            var p = new System.Collections.Generic.Dictionary<string, object> { { "o", Options(Option) }, { "c", Code }, { "p", Points }, { "m", Magasin } };
            int type = (int)B.Ctx.Execute("INSERT INTO typecarte (libelle, action_carte, options) VALUES (@c, 2, @o) RETURNING no_typecarte", p);
            B.Ctx.Execute($"INSERT INTO typecarte_magasin VALUES ({type}, @m)", p);
            if (Selecteur != null)
                B.Ctx.Execute($"INSERT INTO typecarte_selecteur VALUES ({type}, 0, 0, {Selecteur.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}, '')");
            return (long)B.Ctx.Execute($"INSERT INTO carte (code, no_typecarte, n_point) VALUES (@c, {type}, @p) RETURNING no_carte", p);
        }

        /// <summary>
        /// E4: a points card (1 point per 10.00, repeated) on a sale: its gifts are offered, the
        /// sale's points counted and written to the card on save; its cancellation takes them back.
        /// </summary>
        [Fact]
        public void E4_CarteAPointsStandard()
        {
            var o = new ralrifen_Clients.TPoint { ActionCarte = ralrifen_Clients.TypeCarte.Point, Repeat = true, NbPalier = 1, Cadeau = true, Montant = true, SansRemise = false };
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 10, 1 });
            o.ListMontant.Add(new System.Collections.Generic.List<decimal> { 5, 10 });
            long carte = Carte("PT-1", o, 12, 30);

            var dr = B.Debit();
            dr.AddCarte(B.Ctx, carte);
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente, 2);
            dr.SetCadeaux(B.Ctx);
            Assert.Equal("5€/10;LV01 1|Textile 2|Haut 3|Tee 4|Col rond (U)/30;TS01 1|Textile 2|Haut 3|Tee 4|Col rond (M)/30", string.Join(";", dr.MetierCarteClient.Cadeaux.Select(c => (c.Libelle ?? c.Montant + "€") + "/" + c.Point).OrderBy(c => c)));
            dr.AddModReg("es");
            dr.Sauvegarde(B.Ctx);
            long no = dr.GetLigVteNoLigVte().Value;
            Assert.Equal("5|1|2|50.00", B.Sql($"SELECT n_point || '|' || n_passage || '|' || n_article || '|' || vente FROM ligvte WHERE no_ligvte = {no}"));
            Assert.Equal("17|1|2|50.00", B.Sql($"SELECT n_point || '|' || n_passage || '|' || n_article || '|' || vente FROM carte WHERE no_carte = {carte}"));

            dr.Annulation(B.Ctx, "Erreur").Sauvegarde(B.Ctx);
            Assert.Equal("12|0|0|0.00", B.Sql($"SELECT n_point || '|' || n_passage || '|' || n_article || '|' || vente FROM carte WHERE no_carte = {carte}"));

            // The same card given by its code in a web sale request.
            Newtonsoft.Json.JsonConvert.DeserializeObject<MetierDebit.WebConnectVenteUpdateable>(@"{ 'RefExt': 'F1', 'CodeCarteFidelite': 'PT-1', 'DateVente': '2026-12-18T10:00:00',
                'Details': [ { 'SKU': '3700000000011', 'MontantTTC': 50.00, 'Qte': 2 } ], 'Reglements': [ { 'Code': 'CC', 'Montant': 50.00 } ] }")
                .CreateMetierDebit(B.Ctx, new gestion::RepGestionBase.Methodes.WebConnectConfig { Prefix = "WEB", CodeCaisse = 3, CodeCaissier = 7, NoMagasin = 1 }, true);
            Assert.Equal("17|1|2|50.00", B.Sql($"SELECT n_point || '|' || n_passage || '|' || n_article || '|' || vente FROM carte WHERE no_carte = {carte}"));
        }
    

        /// <summary>
        /// E4: a card counts in the stores its type is open in (another store's card is attached
        /// as inactive) and until its end date; floating points count for the type's
        /// NMoisPointFlottant months.
        /// </summary>
        [Fact]
        public void E4_CarteSelonMagasinEtDates()
        {
            var o = new ralrifen_Clients.TPoint { ActionCarte = ralrifen_Clients.TypeCarte.Point, Repeat = true, NbPalier = 1, SansRemise = false };
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 10, 1 });
            Carte("MAG-2", o, 0, Magasin: 2);
            long finie = Carte("FIN-1", o, 0);
            B.Sql($"UPDATE carte SET date_fin = '2026-12-01' WHERE no_carte = {finie}");
            var ailleurs = B.Debit();
            ailleurs.AddCarte(B.Ctx, CodeCarte: "MAG-2");
            var perimee = B.Debit();
            perimee.AddCarte(B.Ctx, finie);
            foreach (var dr in new[] { ailleurs, perimee })
            {
                Assert.False(dr.IsCarteValide());
                dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente);
                Assert.Equal(0, dr.GetTotalPoint());
            }

            var f = new ralrifen_Clients.TPoint { ActionCarte = ralrifen_Clients.TypeCarte.Flottante, PointFlottant = true, NMoisPointFlottant = 6 };
            long flottante = Carte("FLO-1", f, 0);
            B.Sql($"INSERT INTO cartepointflottant (no_carte, point, datecreation) VALUES ({flottante}, 7, '2026-06-17'), ({flottante}, 3, '2026-06-18')");
            var fl = B.Debit();
            fl.AddCarte(B.Ctx, flottante);
            Assert.Equal(3, fl.GetTotalPoint());
        }

        /// <summary>
        /// E4: a T-shirt brought back is refunded by a credit note (voucher issued on save), which
        /// then pays another sale (voucher used); a prepaid card pays a book and is topped up.
        /// </summary>
        [Fact]
        public void E4_BonsEtCartePrepayee()
        {
            var ret = B.Debit();
            ret.AddDetail(B.Ctx, "3700000000011", TAction.Retour, -1);
            Assert.Equal(-25.00m, ret.AddModReg("av").Rg);
            ret.Sauvegarde(B.Ctx);
            long noBon = (long)B.Sql($"SELECT no_bon FROM modreg WHERE no_ligvte = {ret.GetLigVteNoLigVte()}");
            Assert.Equal("25.00|1|0", B.Sql($"SELECT montant || '|' || type_bon || '|' || quarantaine FROM bon WHERE no_bon = {noBon}"));

            string code = (string)B.Sql($"SELECT code FROM bon JOIN code USING(no_code) WHERE no_bon = {noBon}");
            var dr = B.Debit();
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente);
            Assert.Equal(25.00m, dr.AddBonModReg(B.Ctx, code).Rg);
            Assert.True(dr.IsEquilibrer());
            dr.Sauvegarde(B.Ctx);
            Assert.Equal(noBon, B.Sql($"SELECT no_bon FROM modreg WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
            Assert.Equal("1|1", B.Sql($"SELECT quarantaine || '|' || nretour FROM bon WHERE no_bon = {noBon}"));

            long cp = (long)B.Sql("SELECT no_cp_carte FROM cp_carte WHERE code = 'CP-1'");
            var livre = B.Debit();
            livre.AddDetail(B.Ctx, "9782000000022", TAction.Vente);
            Assert.Equal(8.00m, livre.AddRegCPCarte(B.Ctx, new gestion::ralrifen_GestionStock.QueVeuxTu.RetourCarteInterne { No_CP_Carte = cp }).Rg);
            livre.Sauvegarde(B.Ctx);
            Assert.Equal(22.00m, B.Sql($"SELECT valeur FROM cp_carte WHERE no_cp_carte = {cp}"));

            var recharge = B.Debit();
            Assert.Equal(-20.00m, recharge.AddRechargeCPCarte(B.Ctx, "CP-1", -20m).Rg);
            recharge.AddModReg("es");
            recharge.Sauvegarde(B.Ctx);
            Assert.Equal(42.00m, B.Sql($"SELECT valeur FROM cp_carte WHERE no_cp_carte = {cp}"));
        }
    

        /// <summary>The basket of the promotion tests: a T-shirt, a book, a T-shirt.</summary>
        void DeuxTShirtsEtUnLivre(MetierDebit dr)
        {
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente);
            dr.AddDetail(B.Ctx, "9782000000022", TAction.Vente);
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente);
        }

        /// <summary>
        /// E5: "two T-shirts, 20 % off", planned for store 1 over December: at payment the 10.00
        /// discount is spread over the two T-shirt lines, the book keeps its price; a plan of
        /// another store or another month gives nothing.
        /// </summary>
        [Fact]
        public void E5_PromotionRepartieSurLesLignes()
        {
            B.Ctx.UserParams.LocalComportement.OptionVente.Promotion = true;
            try
            {
                var dr = B.Debit();
                DeuxTShirtsEtUnLivre(dr);
                Assert.Equal(58.00m, dr.GetTotalDetail());
                Assert.Equal(48.00m, dr.AddModReg("es").Rg);
                dr.Sauvegarde(B.Ctx);
                Assert.Equal("20.00;8.00;20.00", B.Sql($"SELECT string_agg(pvtttc::text, ';' ORDER BY code_ligne) FROM detvte WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
            }
            finally { B.Ctx.UserParams.LocalComportement.OptionVente.Promotion = false; }
        }
    

        /// <summary>A line sold by a second seller: the next line still takes the sale's seller.</summary>
        [Fact]
        public void VendeurDUneLigneGardeCeluiDeLaVente()
        {
            long vendeur2 = Convert.ToInt64(B.Sql("INSERT INTO rev_user (code_user, nom, prenom) VALUES (8, 'Durand', 'Paul'); INSERT INTO vendeur (code_vendeur, no_rev_user) VALUES (8, 2) RETURNING no_vendeur"));
            var dr = B.Debit();
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente).SetVendeur(B.Ctx, vendeur2);
            Assert.Equal(1L, dr.AddDetail(B.Ctx, "9782000000022", TAction.Vente).GetVendeur().No_Vendeur);
        }

        /// <summary>E5 with the Promotion option off: the same 10.00 is booked on the automatic discount payment line.</summary>
        [Fact]
        public void E5_PromotionSurLaLigneDeRemise()
        {
            var dr = B.Debit();
            var ra = dr.AddModReg("ra", 0m);
            DeuxTShirtsEtUnLivre(dr);
            Assert.Equal(10.00m, ra.Rg);
            Assert.Equal(48.00m, dr.AddModReg("es").Rg);
            dr.Sauvegarde(B.Ctx);
            Assert.Equal("ra 10.00;es 48.00", B.Sql($"SELECT string_agg(type_reg || ' ' || rg, ';' ORDER BY no_modreg) FROM modreg JOIN reglement USING(no_reglement) WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
        }

        /// <summary>E4: the store's end-of-ticket voucher: 5.00 from 50.00 bought, 12.00 from 100.00, issued with the sale.</summary>
        [Fact]
        public void E4_ChequeFinDeTicket()
        {
            B.Sql(@"INSERT INTO paramchauto VALUES (1, '<TOptionChAuto><TypeChAuto>Pourcentage_sup_seuil</TypeChAuto><DDEnJour>true</DDEnJour><DFEnJour>true</DFEnJour><DFNJour>30</DFNJour>
<Paliers><Palier><Seuil>50</Seuil><Remise>5</Remise></Palier><Palier><Seuil>100</Seuil><Remise>12</Remise></Palier></Paliers></TOptionChAuto>')");
            try
            {
                var dr = B.Debit();
                dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente, 2);
                dr.AddDetail(B.Ctx, "9782000000022", TAction.Vente);
                dr.AddModReg("cc");
                dr.Sauvegarde(B.Ctx);
                Assert.Equal("5.00|2|2026-12-18|2027-01-17", B.Sql($"SELECT montant || '|' || type_bon || '|' || date_emis || '|' || date_validite FROM bon WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
            }
            finally { B.Sql("DELETE FROM paramchauto"); }
        }

        /// <summary>Tiers of a points card (20.00: 1 point, 50.00: 3 points, repeated): a return takes points back.</summary>
        [Theory]
        [InlineData(1, 15.00, 0)]
        [InlineData(1, 25.00, 1)]
        [InlineData(1, 60.00, 3)]
        [InlineData(-1, 25.00, -1)]
        public void PointsSelonLesPaliers(int Qte, decimal Pv, int Points)
        {
            var o = new ralrifen_Clients.TPoint { ActionCarte = ralrifen_Clients.TypeCarte.Point, Repeat = true, NbPalier = 2, SansRemise = false };
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 20, 1 });
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 50, 3 });
            long carte = Carte("PAL" + Qte + Pv, o, 100);
            var dr = B.Debit();
            dr.AddCarte(B.Ctx, carte);
            dr.AddDetail(B.Ctx, "3700000000011", Qte < 0 ? TAction.Retour : TAction.Vente, Qte, Pv);
            dr.AddModReg("es");
            dr.Sauvegarde(B.Ctx);
            Assert.Equal(Points, B.Sql($"SELECT n_point FROM ligvte WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
            Assert.Equal(100 + Points, B.Sql($"SELECT n_point FROM carte WHERE no_carte = {carte}"));
        }

        /// <summary>A cheque in a Canadian store is rounded to five cents (0.04 used to divide 0 by 0).</summary>
        [Theory]
        [InlineData(12.31, 12.30)]
        [InlineData(12.34, 12.35)]
        [InlineData(12.38, 12.40)]
        [InlineData(0.04, 0.05)]
        public void ChequeArrondiAuCanada(decimal Montant, decimal Arrondi)
        {
            var dr = B.Debit(2);
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente);
            Assert.Equal(Arrondi, dr.AddModReg("ch", Montant).Rg);
        }
    

        /// <summary>
        /// E4: a card type whose plug-in is the progressive card (PluginFID) gets the progressive
        /// engine: the sale's amount reaches the second tier (50.00: 5 points).
        /// </summary>
        [Fact]
        public void E4_CarteProgressive()
        {
            var o = new ralrifen_Clients.TPoint { ActionCarte = ralrifen_Clients.TypeCarte.Point, PluginFID = ralrifen_Clients.PluginFID.CarteProgressive,
                Declancheur = ralrifen_Clients.Declancheur.MontantEtTDC, NbPalier = 2, SansRemise = false };
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 20, 2 });
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 50, 5 });
            long carte = Carte("PROG-1", o, 0);
            var dr = B.Debit();
            dr.AddCarte(B.Ctx, carte);
            dr.AddDetail(B.Ctx, "3700000000011", TAction.Vente, 2);
            dr.AddModReg("es");
            dr.Sauvegarde(B.Ctx);
            Assert.Equal("5|0|0|0.00|0", B.Sql($"SELECT n_point || '|' || n_passage || '|' || n_article || '|' || vente || '|' || cptbonus FROM ligvte WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
            Assert.Equal("5|1|1|50.00|0", B.Sql($"SELECT n_point || '|' || n_passage || '|' || n_article || '|' || vente || '|' || cptbonus FROM carte WHERE no_carte = {carte}"));
        }
    

        /// <summary>
        /// Of two promotions on the same T-shirt, the combination with the larger discount wins:
        /// "T-shirt + book" at 30 % (9.90) loses to the two T-shirts' 10.00, at 40 % (13.20) it wins.
        /// </summary>
        [Theory]
        [InlineData(0.30, "20.00;8.00;20.00")]
        [InlineData(0.40, "15.00;4.80;25.00")]
        public void MeilleureCombinaisonDePromotions(decimal Pourcentage, string Lignes)
        {
            var p = new System.Collections.Generic.Dictionary<string, object> { { "p", Pourcentage } };
            B.Ctx.Execute(@"INSERT INTO promogroup (no_promogroup, no_lotplan, libelle, pourcentage) VALUES ('P4', 1, 'Tee-shirt et livre', @p);
INSERT INTO promounite VALUES ('U4a', 'P4', 1, '<Filtre><Condition Champ=""m.code_modele"" Operateur=""="" Valeur=""TS01""/></Filtre>'),
 ('U4b', 'P4', 1, '<Filtre><Condition Champ=""m.code_modele"" Operateur=""="" Valeur=""LV01""/></Filtre>');", p);
            B.Ctx.UserParams.LocalComportement.OptionVente.Promotion = true;
            try
            {
                var dr = B.Debit();
                DeuxTShirtsEtUnLivre(dr);
                dr.AddModReg("es");
                dr.Sauvegarde(B.Ctx);
                Assert.Equal(Lignes, B.Sql($"SELECT string_agg(pvtttc::text, ';' ORDER BY code_ligne) FROM detvte WHERE no_ligvte = {dr.GetLigVteNoLigVte()}"));
            }
            finally
            {
                B.Ctx.UserParams.LocalComportement.OptionVente.Promotion = false;
                B.Sql("DELETE FROM promounite WHERE no_promogroup = 'P4'; DELETE FROM promogroup WHERE no_promogroup = 'P4'");
            }
        }
    

        /// <summary>
        /// A gift product chosen among the card's gifts is a free line, and its points are taken
        /// from the card on save; a gift beyond the card's points is refused.
        /// </summary>
        [Fact]
        public void CadeauChoisiPayeEnPoints()
        {
            var o = new ralrifen_Clients.TPoint { ActionCarte = ralrifen_Clients.TypeCarte.Point, Repeat = true, NbPalier = 1, Cadeau = true, SansRemise = false };
            o.Paliers.Add(new System.Collections.Generic.List<decimal> { 10, 1 });
            long carte = Carte("CAD-1", o, 40, 30);
            var dr = B.Debit();
            dr.AddCarte(B.Ctx, carte);
            dr.AddDetail(B.Ctx, "9782000000022", TAction.Vente);
            var cadeau = dr.MetierCarteClient.Cadeaux.Single(c => c.Libelle.StartsWith("TS01"));
            var ligne = dr.AddCadeaux(B.Ctx, cadeau);
            Assert.Equal(0m, ligne.PVT);
            dr.AddModReg("es");
            Assert.Empty(dr.ListCheckData(B.Ctx));
            // A second one would take more points than the card holds.
            var deux = dr.AddCadeaux(B.Ctx, cadeau);
            Assert.Equal(new[] { (int)MetierDebit.TIndiceErreur.ERREUR_SUR_FINDEJOURNEE }, dr.ListCheckData(B.Ctx));
            deux.Remove();
            Assert.Empty(dr.ListCheckData(B.Ctx));
            dr.Sauvegarde(B.Ctx);
            Assert.Equal("0.00|true", B.Sql($"SELECT pvtttc || '|' || (infovte LIKE '%<Point>30</Point>%') FROM detvte WHERE no_ligvte = {dr.GetLigVteNoLigVte()} AND no_critmod = 1"));
            Assert.Equal(40 - 30, B.Sql($"SELECT n_point FROM carte WHERE no_carte = {carte}"));
        }
    }
}
