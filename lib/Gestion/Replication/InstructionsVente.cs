/*
 * Database steps that a ContexteMetier runs when a sale is recorded or a period is closed: signing
 * a row with a SHA-256 hash chained to the last signed row, recording grand-ticket totals, and
 * updating article stock, customer orders, vouchers, cards and row quarantine. InsGrandTicket
 * first sets the sale's running grand total. It then inserts a grandticket row whose cumulative
 * totals build on the latest row of the same NUR, and last runs InsSignerVente on that new row.
 * InsArchive writes a period's sale lines to a text file closed by a seal line, which
 * VerificationGrandTotalPeriode recomputes. Cumulative totals pass through InsArchive.MaxGTP so
 * they stay within what an archive can hold.
 */
using RepCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Signe une vente (NF525) : empreinte SHA-256 du contenu de la ligne, chaînée à la signature
    /// de la vente signée avant elle, écrite dans sa colonne signature.
    /// </summary>
    public class InsSignerVente : Instruction
    {
        /// <summary>
        /// The table name is pasted into the SQL text, so it must name a table that has a signature
        /// column and the key column given by _Cle.Nom.
        /// </summary>
        readonly string _Table;
        /// <summary>
        /// Nom is the key column; for the key value, Location is used when it is not null,
        /// otherwise Valeur.
        /// </summary>
        readonly MagicField _Cle;
        public InsSignerVente(string Table, MagicField Cle) { _Table = Table; _Cle = Cle; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            // The same parameter set k serves all three statements below and later also carries s.
            var p = new Dictionary<string, object> { { "k", Valeur(_Cle.Location ?? _Cle.Valeur) } };
            // t::text renders the whole row in PostgreSQL's composite text form, so the hash
            // covers every stored column as it is at this moment.
            var ligne = ContexteMetier.Execute("SELECT t::text FROM " + _Table + " AS t WHERE " + Colonne(_Cle.Nom) + " = @k", p) as string;
            // The chained signature comes from the signed row with the highest key other than this
            // one; precedente is null when no other row is signed.
            var precedente = ContexteMetier.Execute("SELECT signature FROM " + _Table + " WHERE signature IS NOT NULL AND " + Colonne(_Cle.Nom) + " <> @k ORDER BY " + Colonne(_Cle.Nom) + " DESC LIMIT 1", p) as string;
            string empreinte;
            using (var sha = SHA256.Create())
                empreinte = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes((precedente ?? "") + "\n" + ligne)));
            // A SHA-256 hash in Base64 is 44 characters, so the stored value is a UTC timestamp, a
            // tab, the first 22 characters, a tab, and the last 22.
            p["s"] = DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "\t" + empreinte.Substring(0, 22) + "\t" + empreinte.Substring(22);
            // Any signature the row already had is replaced.
            ContexteMetier.Execute("UPDATE " + _Table + " SET signature = @s WHERE " + Colonne(_Cle.Nom) + " = @k", p);
        }
    }

    /// <summary>
    /// Grand total perpétuel des ventes porté sur la vente, et sa ligne signée de grandticket
    /// (NF525) que lit l'export d'audit : montants par taux, total du ticket, cumuls réel (gtr) et
    /// en valeur absolue (gtp) des tickets du NUR, qui est dans les bits bas de sa clé.
    /// </summary>
    public class InsGrandTicket : Instruction
    {
        /// <summary>
        /// Key of the sale line (no_ligvte) the grand ticket is built for.
        /// </summary>
        readonly MagicField _Cle;
        public InsGrandTicket(MagicField Cle) { _Cle = Cle; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            // nur is this context's replicator number; it selects this site's previous grandticket
            // and is packed into the new key.
            var p = new Dictionary<string, object> { { "k", Valeur(_Cle.Valeur) }, { "nur", ContexteMetier.NUR } };
            // The grand total sums pvtttc over every sale line of the table whose key is at most
            // this one; COALESCE gives 0 when there is none.
            ContexteMetier.Execute("UPDATE ligvte SET grandtotal = (SELECT COALESCE(sum(pvtttc), 0) FROM ligvte WHERE no_ligvte <= @k) WHERE no_ligvte = @k", p);
            // Gives one row per tax rate of this sale's details: m is the signed sum and a the sum
            // of absolute values, so a return of -10 adds -10 to m but 10 to a.
            var taux = ContexteMetier.SqlQueryRows("SELECT taxe1, sum(pvtttc) AS m, sum(abs(pvtttc)) AS a FROM detvte WHERE no_ligvte = @k GROUP BY taxe1 ORDER BY taxe1", p);
            // The mask keeps the low 14 bits of the key, where the INSERT below puts the NUR; with
            // no earlier row for this NUR, prec is null and both cumuls start from 0.
            var prec = ContexteMetier.SqlQueryRows("SELECT gtr, gtp FROM grandticket WHERE no_grandticket & 16383 = @nur ORDER BY no_grandticket DESC LIMIT 1", p).FirstOrDefault();
            // Amounts per rate are written as rate:amount pairs joined by |, in the rate order the
            // query returns.
            p["mpt"] = string.Join("|", taux.Select(t => Signature.FormatNF525DocumentTaxe((decimal)t["taxe1"]) + ":" + Signature.FormatNF525DocumentDecimal((decimal)t["m"])));
            // gt is the ticket total across rates; with no detail rows the sum is 0.
            p["gt"] = taux.Sum(t => (decimal)t["m"]);
            // Example: a previous gtr of 100.00 and a gt of -20.00 give 80.00; MaxGTP changes the
            // value only past the archive limit.
            p["gtr"] = InsArchive.MaxGTP((prec == null ? 0 : (decimal)prec["gtr"]) + (decimal)p["gt"]);
            // gtp grows by every amount whatever its sign: a previous gtp of 100.00 and a ticket
            // of +30 and -20 give 150.00.
            p["gtp"] = InsArchive.MaxGTP((prec == null ? 0 : (decimal)prec["gtp"]) + taux.Sum(t => (decimal)t["a"]));
            p["h"] = DateTime.UtcNow;
            // The key is the next grandtotal_seq value shifted left 14 bits with the NUR OR-ed in,
            // e.g. sequence 5 and NUR 3 give 5 × 16384 + 3 = 81923; only a NUR below 16384 is
            // recovered intact by the mask.
            var no = ContexteMetier.Execute("INSERT INTO grandticket (no_grandticket, no_ligvte, montantpartaux, gt, gtr, gtp, heurecloture) VALUES ((nextval('grandtotal_seq') << 14) | @nur, @k, @mpt, @gt, @gtr, @gtp, @h) RETURNING no_grandticket", p);
            // Signing comes after the insert so that the hashed row text already holds the totals
            // just stored.
            new InsSignerVente("grandticket", new MagicField("no_grandticket", no)).Executer(ContexteMetier);
        }
    }

    /// <summary>Une ligne de vente enregistrée sort du stock de son article.</summary>
    public class InstMajDetvteMagic : Instruction
    {
        readonly MagicField _Cle;
        public InstMajDetvteMagic(MagicField Cle) { _Cle = Cle; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            // The detail's sold quantity is taken from its article, with a null stock counting as
            // 0; a negative qt_vte adds stock back, and an unknown detail updates nothing.
            ContexteMetier.Execute("UPDATE article SET stock = COALESCE(stock, 0) - d.qt_vte FROM detvte AS d WHERE d.no_detvte = @k AND article.no_article = d.no_article", new Dictionary<string, object> { { "k", Valeur(_Cle.Valeur) } });
        }
    }

    /// <summary>La commande client liée à une vente est marquée livrée par elle.</summary>
    public class InstMajCdeCliMagic : Instruction
    {
        readonly long _NoCommande;
        readonly MagicField _Cle;
        /// <summary>
        /// The order number is parsed here, so a non-numeric value fails when the instruction is
        /// built, not when it runs.
        /// </summary>
        public InstMajCdeCliMagic(string No_SiEntCdeCli, MagicField Cle) { _NoCommande = Convert.ToInt64(No_SiEntCdeCli); _Cle = Cle; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            // Sets the order's state to 100 and links it to the sale line given by the key.
            ContexteMetier.Execute("UPDATE si_entcdecli SET etat = 100, no_ligvte = @v WHERE no_si_entcdecli = @k", new Dictionary<string, object> { { "k", _NoCommande }, { "v", Valeur(_Cle.Valeur) } });
        }
    }

    /// <summary>Un bon repris en règlement est consommé (ou rendu par une annulation).</summary>
    public class InstMajBon : Instruction
    {
        readonly long _NoBon;
        readonly bool _Utilise;
        public InstMajBon(long No_Bon, bool Utilise) { _NoBon = No_Bon; _Utilise = Utilise; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            // Using a voucher adds 1 to nretour and sets quarantaine to 1; giving it back
            // subtracts 1 and sets it to 0. Example: nretour null with Utilise true gives 1.
            ContexteMetier.Execute("UPDATE bon SET nretour = COALESCE(nretour, 0) + @n, quarantaine = CASE WHEN @u THEN 1 ELSE 0 END WHERE no_bon = @k", new Dictionary<string, object> { { "k", _NoBon }, { "n", _Utilise ? 1 : -1 }, { "u", _Utilise } });
        }
    }

    /// <summary>Quarantaine des lignes d'une table qui remplissent une condition ({0} : la valeur du champ).</summary>
    public class InstQuanrantaineWithCondition : Instruction
    {
        readonly string _Table, _Condition;
        readonly RepCommon.TypeQuarantaine _Quarantaine;
        readonly Field _Field;
        public InstQuanrantaineWithCondition(string Table, string Condition, RepCommon.TypeQuarantaine Quarantaine, Field Field) { _Table = Table; _Condition = Condition; _Quarantaine = Quarantaine; _Field = Field; }
        public override void Executer(ContexteMetier ContexteMetier)
        {
            // {0} in the condition becomes the @v parameter, e.g. "col = {0}" gives "col = @v";
            // the field's value must convert to a 64-bit integer.
            ContexteMetier.Execute("UPDATE " + _Table + " SET quarantaine = @q WHERE " + string.Format(_Condition, "@v"), new Dictionary<string, object> { { "q", (int)_Quarantaine }, { "v", Convert.ToInt64(_Field.Valeur) } });
        }
    }

    /// <summary>Cumuls d'une carte client mis à jour par une vente.</summary>
    public class InstMajCarte : Instruction
    {
        readonly long? _NoCarte;
        /// <summary>
        /// A null or empty card number leaves _NoCarte null, and Executer then does nothing.
        /// </summary>
        public InstMajCarte(string No_Carte) { _NoCarte = string.IsNullOrEmpty(No_Carte) ? (long?)null : Convert.ToInt64(No_Carte); }

        /// <summary>
        /// Filled by the caller before Executer runs: TotalArticle, TotalPassage and TotalVente are
        /// added to the card's counters, while N_Point and CptBonus replace the stored values.
        /// </summary>
        public int TotalArticle, TotalPassage, N_Article, N_Passage, N_Point, CptBonus, ModeBonus, NBJour, NMoisPointFlottant;
        public decimal TotalVente, Vente, MontantCadeaux;
        public bool Reset, IsDateFix, ModifDateValidite, PointFlottant;
        public DateTime? Date_Vte, DateFix;

        public override void Executer(ContexteMetier ContexteMetier)
        {
            if (_NoCarte == null) return;
            var p = new Dictionary<string, object> { { "k", _NoCarte.Value }, { "a", TotalArticle }, { "pa", TotalPassage }, { "v", TotalVente }, { "pt", N_Point }, { "cb", CptBonus }, { "mc", MontantCadeaux }, { "r", Reset } };
            // With Reset, the article, visit and sales counters restart from this sale's amounts;
            // gift amounts always accumulate. Example: n_article 12 and TotalArticle 3 give 15
            // without Reset, 3 with it.
            ContexteMetier.Execute("UPDATE carte SET n_article = CASE WHEN @r THEN 0 ELSE COALESCE(n_article, 0) END + @a, n_passage = CASE WHEN @r THEN 0 ELSE COALESCE(n_passage, 0) END + @pa, " +
                "vente = CASE WHEN @r THEN 0 ELSE COALESCE(vente, 0) END + @v, n_point = @pt, cptbonus = @cb, montant_cadeaux = COALESCE(montant_cadeaux, 0) + @mc WHERE no_carte = @k", p);
            if (ModifDateValidite)
            {
                // With IsDateFix the fixed date is written, and a null DateFix clears the validity
                // date; otherwise the date is the sale date (today when null) plus NBJour days.
                p["d"] = IsDateFix ? DateFix : (Date_Vte ?? DateTime.Today).AddDays(NBJour);
                ContexteMetier.Execute("UPDATE carte SET date_validite = @d WHERE no_carte = @k", p);
            }
        }
    }

    /// <summary>
    /// Archive NF525 d'une période close (mensuelle ou annuelle) : un fichier texte des ventes de
    /// la période, chaque ligne chaînée par son empreinte, la dernière ligne scellant le tout.
    /// </summary>
    public class InsArchive : Instruction
    {
        public enum TypeGeneneration { GtMensuel, GtAnnuel }

        /// <summary>Dossier des archives.</summary>
        public static string Dossier = Path.Combine(Path.GetTempPath(), "archives");
        /// <summary>Plus grand cumul qu'une archive porte : numeric(18,2).</summary>
        const decimal _Max = 9999999999999999.99m;

        /// <summary>
        /// Last month of the archive; lines are read from debut up to, but not including, _Periode
        /// plus one month.
        /// </summary>
        readonly DateTime _Periode;
        /// <summary>
        /// Used only in the file name.
        /// </summary>
        readonly object _Location;
        readonly TypeGeneneration _Type;
        public InsArchive(DateTime Periode, object Location, TypeGeneneration Type) { _Periode = Periode; _Location = Location; _Type = Type; }

        /// <summary>Cumul borné à ce qu'une archive peut porter ; au-delà il repart de zéro.</summary>
        public static decimal MaxGTP(decimal Valeur) => Math.Abs(Valeur) > _Max ? Valeur % _Max : Valeur;

        public override void Executer(ContexteMetier ContexteMetier)
        {
            // A yearly archive starts 11 months before _Periode, so with the end one month after
            // it the archive spans months M-11 through M.
            DateTime debut = _Type == TypeGeneneration.GtMensuel ? _Periode : _Periode.AddMonths(-11);
            var lignes = new List<string>();
            // Lines come in key order, each as key, sale date in yyyyMMdd, amount in invariant
            // culture and signature ('' when null), separated by tabs.
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT l.no_ligvte, e.date_vte, l.pvtttc, COALESCE(l.signature, '') AS signature FROM ligvte AS l JOIN entvte AS e USING(no_entvte) WHERE e.date_vte >= @debut AND e.date_vte < @fin ORDER BY l.no_ligvte",
                new Dictionary<string, object> { { "debut", debut }, { "fin", _Periode.AddMonths(1) } }))
                lignes.Add(string.Join("\t", Convert.ToInt64(r["no_ligvte"]), ((DateTime)r["date_vte"]).ToString("yyyyMMdd"), ((decimal)r["pvtttc"]).ToString(System.Globalization.CultureInfo.InvariantCulture), (string)r["signature"]));
            // CreateDirectory leaves an existing folder as it is.
            Directory.CreateDirectory(Dossier);
            // The name holds the type, the period as yyyyMM and the location, so running again for
            // the same period and location overwrites the file.
            File.WriteAllLines(Path.Combine(Dossier, string.Format("{0}_{1:yyyyMM}_{2}.txt", _Type, _Periode, _Location)), Sceller(lignes));
        }

        /// <summary>
        /// Runs lazily while File.WriteAllLines enumerates it, passing each line through unchanged.
        /// </summary>
        static IEnumerable<string> Sceller(List<string> Lignes)
        {
            string chaine = "";
            foreach (var l in Lignes)
            {
                // Each step hashes the previous hash followed by the line, so changing, removing
                // or reordering any line changes the final hash.
                chaine = Empreinte(chaine + l);
                yield return l;
            }
            // The seal line is # followed by the hash of the whole chain.
            yield return "#" + chaine;
        }

        /// <summary>
        /// Base64 of the SHA-256 hash of the string's UTF-8 bytes; Sceller and the check share it
        /// so both compute the same chain.
        /// </summary>
        static string Empreinte(string s)
        {
            using (var sha = SHA256.Create()) return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(s)));
        }

        /// <summary>Contrôle une archive : son sceau est bien celui de ses lignes.</summary>
        public static bool VerificationGrandTotalPeriode(string NomFichier)
        {
            // A file that is empty, or whose last line does not start with #, fails at once.
            var l = File.ReadAllLines(NomFichier);
            if (l.Length == 0 || !l[l.Length - 1].StartsWith("#")) return false;
            string chaine = "";
            // Rebuilds the chain over every line except the seal, exactly as Sceller built it.
            for (int i = 0; i < l.Length - 1; i++) chaine = Empreinte(chaine + l[i]);
            return "#" + chaine == l[l.Length - 1];
        }

        /// <summary>
        /// Yearly archives are checked the same way as monthly ones.
        /// </summary>
        public static bool VerificationGrandTotalPeriodeExercice(string NomFichier) => VerificationGrandTotalPeriode(NomFichier);
    }
}
