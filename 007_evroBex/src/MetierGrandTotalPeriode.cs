/*
 * Builds and archives monthly and fiscal-year grand totals of sales for one NUR, and exports the
 * signed total rows to a text file. ArchivageAuto walks month by month from the first unarchived
 * month up to the current month. For each month it calls CalulGrandTotalPeriode and then
 * CalulGrandTotalPeriodeExercice; both delegate to a fresh GenerationArchive and return 0 on
 * success or a code (3, 4, 10, 11) that the caller logs. The monthly computation first closes
 * pending sales days. Both then sum detail lines per tax rate twice (by creation date and by sale
 * date), chain perpetual totals from the previous signed row, and send insert, sign, archive and
 * finish instructions to the replicator in that order. Export reads four total tables for one NUR
 * and date range and writes one comma-separated line per row.
 */
using LoadResources;
using logger;
using ralrifen_Clients;
using ralrifen_GestionStock;
using ralrifen_Systeme;
using ralrifen_Systeme.Utilitaire.CronTache;
using RepCommon;
using Constantes = RepCommon.Constantes;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using RepMetier;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace evroBex
{
    /// <summary>
    /// Business object bound to the grandtotalperiode table. Its constructor is private and every
    /// other public member is static, so the archiving work runs without an instance.
    /// </summary>
    public class MetierGrandTotalPeriode : CMetier
    {
        /// <summary>
        /// Table wrapper assigned in NewClass; it is the only table this object exposes.
        /// </summary>
        private TClassTable _GrandTotalPeriode;

        private MetierGrandTotalPeriode()
            : base()
        {
        }

        /// <summary>
        /// Registers a single TClassTables over grandtotalperiode, built from the given parent and
        /// context, as this object's only table.
        /// </summary>
        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _GrandTotalPeriode = new TClassTables(Parent, new Ref_GrandTotalPeriode(), ContexteCMetier);
            return new TClassTable[] { _GrandTotalPeriode };
        }

        /// <summary>
        /// No data checks are defined for this table: the list returned is always empty.
        /// </summary>
        public override List<int> ListCheckData(ContexteMetier ContexteMetier)
        {
            return new List<int>();
        }

        /// <summary>
        /// Table description that only names grandtotalperiode; the construction handler attached
        /// below is empty, so it adds nothing beyond the name.
        /// </summary>
        private class Ref_GrandTotalPeriode : TRefTable
        {
            public Ref_GrandTotalPeriode() : base("grandtotalperiode")
            {
                base.EvConstruction += (sender, e) => 
                {
                };
            }
        }

        /// <summary>
        /// Builds a new GenerationArchive for each call, so no state is shared between calls.
        /// Returns 0 when done, 3 when a sales day could not be closed, 4 when the month is not yet
        /// over, 10 when the month is already finished, and 11 when the previous month is unsigned.
        /// </summary>
        public static int CalulGrandTotalPeriode(ContexteReplicateur ContexteMetier, DateTime DateTraitement, bool Signe)
        {
            return (new GenerationArchive()).CalulGrandTotalPeriode(ContexteMetier, DateTraitement, Signe);
        }
        /// <summary>
        /// Same pattern for the fiscal-year total; here 4 means the next fiscal year to close has
        /// not been reached yet.
        /// </summary>
        public static int CalulGrandTotalPeriodeExercice(ContexteReplicateur ContexteMetier, DateTime DateTraitement, bool Signe)
        {
            return (new GenerationArchive()).CalulGrandTotalPeriodeExercice(ContexteMetier, DateTraitement, Signe);
        }
        /// <summary>
        /// Checks an archive file of the monthly kind; the result comes straight from InsArchive.
        /// </summary>
        public static bool VerificationGrandTotalPeriode(string NameFile)
        {
            return RepGestionBase.Replication.InsArchive.VerificationGrandTotalPeriode(NameFile);
        }

        /// <summary>
        /// Checks an archive file of the fiscal-year kind; the result comes straight from
        /// InsArchive.
        /// </summary>
        public static bool VerificationGrandTotalPeriodeExercice(string NameFile)
        {
            return RepGestionBase.Replication.InsArchive.VerificationGrandTotalPeriodeExercice(NameFile);
        }
        /// <summary>
        /// Catches up on every month between the last finished monthly total and the current month
        /// for ctx.NUR. A null OutArgs is replaced by a fresh instance, so callers that ignore the
        /// error flag may omit it. IsError is set on the failure codes, but processing still
        /// continues with the next month.
        /// </summary>
        public static void ArchivageAuto(ContexteReplicateur ctx, CronTacheRunOutArgs OutArgs = null)
        {
            if(OutArgs == null)
            {
                OutArgs = new CronTacheRunOutArgs();
            }

            // fina is midnight on the first day of the current month, because AddDays(1 - Day)
            // steps back to day 1. For example, on 2024-04-10 fina is 2024-04-01, so only months
            // before April are attempted.
            DateTime fina = DateTime.Now.AddDays(1 - DateTime.Now.Day).Date;
            // Every log line of the run, including the early return below, goes through the
            // Archivages log scope.
            using (ctx.UseLog("Archivages"))
            {
                ctx.Logs.Info("Début du traitement");

                //Recuperation périodes mensuelles
                string tmp = (string)ctx.SQLReader(string.Format("SELECT upper(MAX(code_grandtotalperiode)) FROM grandtotalperiode WHERE (terminer is not null or not terminer) and substring(upper(code_grandtotalperiode), 7) = '{0}' ", ctx.NUR));
                // Start month of the loop; it stays null only when neither a total row nor an
                // opened sales day exists.
                DateTime? dateMem = null;
                // No monthly total row for this NUR: the first month comes from the earliest
                // opened sales day whose number carries the NUR in its low 14 bits (no_entvte &
                // 16383).
                if (tmp == null)
                {
                    dateMem = (DateTime?)ctx.SQLReader(string.Format("SELECT MIN(datecreate) FROM entvte WHERE ouverture is not null and no_entvte & 16383 = {0}", ctx.NUR));
                    // Neither a total nor a sales day exists, so the method logs and returns
                    // without touching OutArgs.
                    if (dateMem == null)
                    {
                        ctx.Logs.Warning(LoadPack.Translate("Il n'y a rien à faire"));
                        return;
                    }
                }
                else
                {
                    // Codes start with yyyyMM, so the first four characters give the year and the
                    // next two the month. The query keeps only codes whose text from the 7th
                    // character on equals the NUR. For example, a last code of 202401 followed by
                    // the NUR yields 2024-01-01, so the next month to process is 2024-02-01.
                    DateTime temp = new DateTime(Convert.ToInt32(tmp.Substring(0, 4)), Convert.ToInt32(tmp.Substring(4, 2)), 1);
                    dateMem = temp.AddMonths(1);
                }

                // The next month is the current one or later; the loop below then runs zero times.
                if (dateMem >= fina)
                {
                    ctx.Logs.Info("Aucune donnée à archiver au {0:yyyyMM}", dateMem.Value);
                }

                // One pass per month. Continuing the example, on 2024-04-10 the loop handles
                // 2024-02 and 2024-03. For 2024-03, CalulGrandTotalPeriode returns 4 because May
                // has not begun, and 4 falls into the default branch with no log. When dateMem
                // came from a sales day it keeps its day of month; the callees drop it by working
                // from the first of the month.
                while (dateMem < fina)
                {
                    ctx.Logs.Info("Traitement du {0:yyyyMM}", dateMem.Value);
                    // The monthly close runs first. Its result never stops the fiscal-year attempt
                    // for the same month.
                    switch (MetierGrandTotalPeriode.CalulGrandTotalPeriode(ctx, dateMem.Value, true))
                    {
                        case 3:
                            ctx.Logs.Warning(LoadPack.StringFormat("3 : Il n'est pas possible de clôturer le mois de : {0:yyyyMM}", dateMem.Value));
                            OutArgs.IsError = true;
                            break;
                        case 10:
                            ctx.Logs.Warning(LoadPack.Translate("10 : le mois est déjà clôturé"));
                            OutArgs.IsError = true;
                            break;
                        case 11:
                            ctx.Logs.Warning(LoadPack.Translate("11 : le mois précédent n'est pas clôturé"));
                            OutArgs.IsError = true;
                            break;
                        default:
                            break;
                    }
                    // Called for every month; months that do not reach the next fiscal-year start
                    // return 4, which is silent here. A code 3 from this call is only logged and
                    // leaves IsError unchanged, unlike the monthly switch.
                    switch (MetierGrandTotalPeriode.CalulGrandTotalPeriodeExercice(ctx, dateMem.Value, true))
                    {
                        case 3:
                            ctx.Logs.Warning(LoadPack.StringFormat("3 : Il n'est pas possible de clôturer l'exercice en : {0:yyyyMM}", dateMem.Value));
                            break;
                        case 10:
                            ctx.Logs.Warning(LoadPack.Translate("10 : l'exercice est déjà clôturé"));
                            OutArgs.IsError = true;
                            break;
                        case 11:
                            ctx.Logs.Warning(LoadPack.Translate("11 : l'exercice précédent n'est pas clôturé"));
                            OutArgs.IsError = true;
                            break;
                        default:
                            break;
                    }
                    // dateMem is never null inside the loop, so the null-conditional call simply
                    // advances one month.
                    dateMem = dateMem?.AddMonths(1);
                }

                ctx.Logs.Info("Fin du traitement");
            }
        }

        /// <summary>
        /// Writes one line per row of grandticket, grandtotal, grandtotalperiode and
        /// grandtotalperiodeexercice, in that table order, sorted by key within each table. Rows
        /// are kept when their low 14 bits equal nur and their heurecloture falls between datedeb
        /// and the end of datefin.
        /// </summary>
        public static void Export(ContexteMetier contexteMetier, string FileName, int nur, DateTime datedeb, DateTime datefin)
        {
            // Opened before the try so the finally can always close it. An existing file is
            // truncated, because append is false, and the text is written as UTF-8.
            StreamWriter stream = new StreamWriter(FileName, false, Encoding.UTF8);
            try
            {
                // Makes the end date inclusive: rows are kept while heurecloture < datefin + 1
                // day, so a range from 2024-03-01 to 2024-03-31 stops before 2024-04-01.
                datefin = datefin.AddDays(1);
                contexteMetier.SQLReader(
                        string.Format("SELECT no_grandticket, no_ligvte, montantpartaux, gt, gtr, gtp, heurecloture, signature " +
                        "FROM grandticket " +
                        "WHERE no_grandticket & 16383 = {0} and heurecloture >= '{1}' and heurecloture < '{2}' ORDER BY no_grandticket",nur, StringSQL.FormatSQLDate(datedeb), StringSQL.FormatSQLDate(datefin)),
                    (data) =>
                    {
                        // cpt walks the columns in SELECT order, and ++cpt yields 0 on the first
                        // read. The Append calls must therefore stay in the same order as the
                        // selected columns.
                        int cpt = -1;
                        StringBuilder sAudit = new StringBuilder();
                        sAudit.Append(Signature.FormatNF525DocumentNoInterne(data.DataReader.GetInt64(++cpt)));
                        sAudit.Append("\tgrandticket\t");
                        sAudit.Append(Signature.FormatNF525DocumentNoInterne(data.DataReader.GetInt64(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentGDH(data.DataReader.GetDateTime(++cpt)));
                        sAudit.Append("\t");
                        // Commas inside the already formatted fields become semicolons before the
                        // signature is appended, so the signature keeps its own commas. Then every
                        // tab, including any inside the signature, becomes the comma separator.
                        // Swapping these two Replace calls, or appending the signature earlier,
                        // would change the output.
                        sAudit.Replace(',',';');
                        string Trace = data.DataReader.GetString(++cpt);
                        sAudit.Append(Trace);
                        sAudit.Replace('\t', ',');
                        stream.WriteLine(sAudit.ToString());
                    });
                // Daily totals: each line holds the full code, the label, then the first eight
                // characters of the same code as the second identifier.
                contexteMetier.SQLReader(
                        string.Format("SELECT code_grandtotal, code_grandtotal, montantpartaux, gt, gtr, gtp, heurecloture, signature " +
                        "FROM grandtotal " +
                        "WHERE no_grandtotal & 16383 = {0} and heurecloture >= '{1}' and heurecloture < '{2}' ORDER BY code_grandtotal", nur, StringSQL.FormatSQLDate(datedeb), StringSQL.FormatSQLDate(datefin)),
                    (data) =>
                    {
                        int cpt = -1;
                        StringBuilder sAudit = new StringBuilder();
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\tperiodejournalière\t");
                        sAudit.Append(data.DataReader.GetString(++cpt).Substring(0, 8));
                        sAudit.Append("\t");
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentGDH(data.DataReader.GetDateTime(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Replace(',', ';');
                        string Trace = data.DataReader.GetString(++cpt);
                        sAudit.Append(Trace);
                        sAudit.Replace('\t', ',');
                        stream.WriteLine(sAudit.ToString());
                    });
                // Monthly totals: the second identifier is the first six characters of the code,
                // the yyyyMM part of the keys built in CalulGrandTotalPeriode.
                contexteMetier.SQLReader(
                        string.Format("SELECT code_grandtotalperiode, code_grandtotalperiode, montantpartaux, gt, gtr, gtp, heurecloture, signature " +
                        "FROM grandtotalperiode " +
                        "WHERE no_grandtotalperiode & 16383 = {0} and heurecloture >= '{1}' and heurecloture < '{2}' ORDER BY code_grandtotalperiode", nur, StringSQL.FormatSQLDate(datedeb), StringSQL.FormatSQLDate(datefin)),
                    (data) =>
                    {
                        int cpt = -1;
                        StringBuilder sAudit = new StringBuilder();
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\tperiodemensuel\t");
                        sAudit.Append(data.DataReader.GetString(++cpt).Substring(0, 6));
                        sAudit.Append("\t");
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentGDH(data.DataReader.GetDateTime(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Replace(',', ';');
                        string Trace = data.DataReader.GetString(++cpt);
                        sAudit.Append(Trace);
                        sAudit.Replace('\t', ',');
                        stream.WriteLine(sAudit.ToString());
                    });
                // Fiscal-year totals: the second identifier is the first four characters, the year
                // of the fiscal year's last month.
                contexteMetier.SQLReader(
                        string.Format("SELECT code_grandtotalperiodeexercice, code_grandtotalperiodeexercice, montantpartaux, gt, gtr, gtp, heurecloture, signature " +
                        "FROM grandtotalperiodeexercice " +
                        "WHERE no_grandtotalperiodeexercice & 16383 = {0} and heurecloture >= '{1}' and heurecloture < '{2}' ORDER BY code_grandtotalperiodeexercice", nur, StringSQL.FormatSQLDate(datedeb), StringSQL.FormatSQLDate(datefin)),
                    (data) =>
                    {
                        int cpt = -1;
                        StringBuilder sAudit = new StringBuilder();
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\tperiodeexercice\t");
                        sAudit.Append(data.DataReader.GetString(++cpt).Substring(0, 4));
                        sAudit.Append("\t");
                        sAudit.Append(data.DataReader.GetString(++cpt));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Append(Signature.FormatNF525DocumentGDH(data.DataReader.GetDateTime(++cpt)));
                        sAudit.Append("\t");
                        sAudit.Replace(',', ';');
                        string Trace = data.DataReader.GetString(++cpt);
                        sAudit.Append(Trace);
                        sAudit.Replace('\t', ',');
                        stream.WriteLine(sAudit.ToString());
                    });
            }
            finally
            {
                // Closes the writer even when a query or a format call throws, which also flushes
                // the lines already written.
                stream.Close();
            }
        }

        /// <summary>
        /// Holds the two computations; it has no fields, so each instance is only used for one
        /// call.
        /// </summary>
        private class GenerationArchive
        {

            /// <summary>
            /// Computes the total for the month containing DateTraitement. With Signe false it only
            /// writes the month's sums, leaving perpetual totals at zero and setting no signature
            /// or terminer flag. With Signe true it also chains the perpetual totals, signs the
            /// row, archives it and marks it finished.
            /// </summary>
            public int CalulGrandTotalPeriode(ContexteReplicateur ContexteMetier, DateTime DateTraitement, bool Signe)
            {
                List<Field> Fields = new List<Field>();
                // dpe is the first day of the processed month and fpe the first day of the month
                // after next. For example, DateTraitement 2024-03-15 gives dpe 2024-03-01 and fpe
                // 2024-05-01.
                DateTime dpe = (DateTraitement.AddDays(1 - DateTraitement.Day));
                DateTime fpe = dpe.AddMonths(2);

                // A month can be closed only once the following month is over as well. Before
                // that, 4 is returned and nothing is written.
                if (DateTime.Now < fpe)
                {
                    return 4;
                }

                //recuperation des journë de vente
                if (Convert.ToInt64(ContexteMetier.SQLReader(string.Format(
                            "SELECT count(*) FROM entvte WHERE ouverture is not null and (cloture = false or cloture  is null) and no_entvte & 16383 = {0} and date_vte < '{1}'",
                            ContexteMetier.NUR, StringSQL.FormatSQLDate(dpe.AddMonths(1)))))!=0)
                {
                    // Pending sales days exist before the month's end, so they are closed first.
                    // The selection keeps opened days for this NUR that are not both ended and
                    // closed, and that either have a number up to the highest such number dated
                    // before the month's end or were created before it. This first pass goes in
                    // sale-date order and ignores each Cloture result.
                    foreach (long CtrlCaisseNumber in ContexteMetier.SqlQueryListInt64(string.Format(
                                "SELECT no_entvte FROM entvte WHERE " +
                                " ouverture is not null and (findejournee = false or findejournee  is null or cloture = false or cloture  is null) and no_entvte & 16383 = {0} " +
                                " and  (no_entvte <= (SELECT MAX(no_entvte) FROM entvte WHERE ouverture is not null and (findejournee = false or findejournee  is null or cloture = false or cloture  is null) and no_entvte & 16383 = {0} and date_vte < '{1}') or datecreate < '{1}') " +
                                " ORDER BY date_vte, no_entvte & 16383 , no_entvte >> 14",
                                ContexteMetier.NUR, StringSQL.FormatSQLDate(dpe.AddMonths(1)))))
                    {
                        MetierJourneeVente.LoadEntVte(ContexteMetier, CtrlCaisseNumber, true, true).Cloture(ContexteMetier);

                    }
                    // Second pass over the same selection, ordered by the low 14 bits and then by
                    // the number shifted right by 14. Here a Cloture result above 1 logs the day,
                    // store, till and error description, then stops the month with 3. Results of 0
                    // and 1 let it continue.
                    foreach (long CtrlCaisseNumber in ContexteMetier.SqlQueryListInt64(string.Format(
                                "SELECT no_entvte FROM entvte WHERE " +
                                " ouverture is not null and (findejournee = false or findejournee  is null or cloture = false or cloture  is null) and no_entvte & 16383 = {0} " +
                                " and  (no_entvte <= (SELECT MAX(no_entvte) FROM entvte WHERE ouverture is not null and (findejournee = false or findejournee  is null or cloture = false or cloture  is null) and no_entvte & 16383 = {0} and date_vte < '{1}') or datecreate < '{1}') " +
                                " ORDER BY no_entvte & 16383 , no_entvte >> 14",
                                ContexteMetier.NUR, StringSQL.FormatSQLDate(dpe.AddMonths(1)))))
                    {
                        var JournLE = MetierJourneeVente.LoadEntVte(ContexteMetier, CtrlCaisseNumber, true, true);
                        int Err = JournLE.Cloture(ContexteMetier);
                        if (Err > 1)
                        {
                            ContexteMetier.Logs.Warning(LoadPack.StringFormat("La journée du : {0:d} magasin {2} caisse {1} : {3}",
                                JournLE.GetEntVteDateVte(), JournLE.GetEntVteCaisse(), JournLE.GetCodeMagasin(), MetierJourneeVente.DescriptionErreurCloture(Err)));
                            return 3;
                        }
                    }
                }


                // Key of the month's row: yyyyMM followed by the NUR, for example 202403 and then
                // the NUR for March 2024.
                string Location = string.Format("{0:yyyyMM}{1}",dpe, ContexteMetier.NUR);
                ContexteMetier.Logs.NF525.Audit330_InitialisationPeriode(LoadPack.StringFormat("Clôture mensuel : {0:yyyyMM}-{1}", dpe, ContexteMetier.NUR));
                //Test existance hors traitement
                bool? ex = null;
                // ex stays null when no row exists, is false for an unfinished row and is true
                // only when terminer is set. Only true blocks with 10, so a row left unfinished by
                // an unsigned run does not block a new run.
                ContexteMetier.SQLReader(string.Format(
                    "SELECT terminer is not null and terminer FROM grandtotalperiode WHERE code_grandtotalperiode = {0}", Location),
                    (data) =>
                    {
                        ex = data.DataReader.GetBoolean(0);
                    });

                if (ex == true)
                {
                    return 10;
                }

                //Audit Signer
                if (Signe)
                    ContexteMetier.Logs.NF525.Audit50_CloturePeriode(LoadPack.StringFormat("Période mensuel {0} NUR {1}", String.Format("{0:yyyyMM}", dpe), ContexteMetier.NUR));


                //Creation Grand Total Periode
                bool? cloture = null;
                // gt is the signed month total; gtmaxp and gtmaxr are this month's contributions
                // to the perpetual absolute and signed totals.
                decimal gt = 0;
                decimal gtmaxp = 0;
                decimal gtmaxr = 0;
                StringBuilder montantpartva = new StringBuilder();
                // Sums the detail lines per tax rate for sales days whose datecreate falls inside
                // the month.
                ContexteMetier.SQLReader(
                        string.Format(
                        "SELECT tv.taxe1, sum(tv.pvtttc), sum(abs(tv.pvtttc))\r\n" +
                        "                        FROM detvte as tv \r\n" +
                        "                        LEFT JOIN ligvte USING(no_ligvte) \r\n" +
                        "                        LEFT JOIN entvte as e USING(no_entvte)\r\n" +
                        "                        WHERE e.datecreate >= '{0}' and e.datecreate < '{1}' and (no_entvte & 16383) = {2} GROUP BY tv.taxe1 ORDER BY tv.taxe1",
                        StringSQL.FormatSQLDate(dpe), StringSQL.FormatSQLDate(dpe.AddMonths(1)), ContexteMetier.NUR),
                    (data) =>
                    {
                        // Each tax row appends rate:amount followed by a pipe. For example, rows
                        // (rate A, sum 100, abs-sum 120) and (rate B, sum -10, abs-sum 30) give
                        // two pairs, gt 90, gtmaxp 150 and gtmaxr 90.
                        montantpartva.AppendFormat("{0}:{1}|",
                            Signature.FormatNF525DocumentTaxe(data.DataReader.GetDecimal(0)),
                            Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(1)));
                        gt += data.DataReader.GetDecimal(1);
                        // The SQL already sums absolute values, so Math.Abs leaves the value
                        // unchanged.
                        gtmaxp += Math.Abs(data.DataReader.GetDecimal(2));
                        gtmaxr += data.DataReader.GetDecimal(1);
                    });
                // The trailing pipe is trimmed here. With no sales line the string is empty and
                // all three sums stay 0.
                Fields.Add(new Field("montantpartaux", montantpartva.ToString().TrimEnd('|')));
                Fields.Add(new Field("gt", gt));
                Fields.Add(new Field("code_grandtotalperiode", Location));
                // These zero perpetual totals are the values written when Signe is false; with
                // Signe, another gtp and gtr pair is appended further down.
                Fields.Add(new Field("gtp", decimal.Zero));
                Fields.Add(new Field("gtr", decimal.Zero));

                // Second set of totals, kept apart in the _dv fields.
                decimal gt_dv = 0;
                decimal gtmaxp_dv = 0;
                decimal gtmaxr_dv = 0;
                StringBuilder montantpartva_dv = new StringBuilder();
                // Same aggregation, but keyed on the sales day's date_vte instead of datecreate.
                ContexteMetier.SQLReader(
                        string.Format(
                        "SELECT tv.taxe1, sum(tv.pvtttc), sum(abs(tv.pvtttc))\r\n" +
                        "                        FROM detvte as tv \r\n" +
                        "                        LEFT JOIN ligvte USING(no_ligvte) \r\n" +
                        "                        LEFT JOIN entvte as e USING(no_entvte)\r\n" +
                        "                        WHERE e.date_vte >= '{0}' and e.date_vte < '{1}' and (no_entvte & 16383) = {2} GROUP BY tv.taxe1 ORDER BY tv.taxe1",
                        StringSQL.FormatSQLDate(dpe), StringSQL.FormatSQLDate(dpe.AddMonths(1)), ContexteMetier.NUR),
                    (data) =>
                    {
                        montantpartva_dv.AppendFormat("{0}:{1}|",
                            Signature.FormatNF525DocumentTaxe(data.DataReader.GetDecimal(0)),
                            Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(1)));
                        gt_dv += data.DataReader.GetDecimal(1);
                        gtmaxp_dv += Math.Abs(data.DataReader.GetDecimal(2));
                        gtmaxr_dv += data.DataReader.GetDecimal(1);
                    });
                Fields.Add(new Field("montantpartaux_dv", montantpartva_dv.ToString().TrimEnd('|')));
                Fields.Add(new Field("gt_dv", gt_dv)); 
                Fields.Add(new Field("gtp_dv", decimal.Zero));
                Fields.Add(new Field("gtr_dv", decimal.Zero));

                // Only a signed close links this month to the previous one and stamps the closing
                // time.
                if (Signe)
                {
                    decimal gtp = 0;
                    decimal gtr = 0;

                    decimal gtp_dv = 0;
                    decimal gtr_dv = 0;
                    // Reads the previous month's row (dpe minus one month, same NUR). If none
                    // exists, the callback never runs, cloture stays null and the running totals
                    // start from 0, as for a first month.
                    ContexteMetier.SQLReader(
                        string.Format("SELECT signature is not null, gtp, gtr, gtp_dv, gtr_dv, version FROM grandtotalperiode WHERE code_grandtotalperiode = {0}",
                        string.Format("{0:yyyyMM}{1}", dpe.AddMonths(-1), ContexteMetier.NUR)),
                        (data) =>
                        {
                            // cloture is true only when the previous row carries a signature.
                            cloture = data.DataReader.GetBoolean(0);
                            gtp = data.DataReader.GetDecimal(1);
                            gtr = data.DataReader.GetDecimal(2);

                            gtp_dv = data.DataReader.GetDecimal(3);
                            gtr_dv = data.DataReader.GetDecimal(4);

                            // Previous rows with a version below 8 restart all four perpetual
                            // totals from zero; the old gtp is recorded in the audit log first.
                            if (data.DataReader.GetInt32(5) < 8)
                            {
                                ContexteMetier.Logs.NF525.Audit270_ModificationParametre("Reset du compteur 'Cumul grand total perpétuel en valeur absolue' des archives 'Grand total période mensuel' suite au passage en version 8 sur le NUR" + ContexteMetier.NUR.ToString(), "L'ancienne valeur était de  " + gtp.ToString());
                                gtp = decimal.Zero;
                                gtr = decimal.Zero;

                                gtp_dv = decimal.Zero;
                                gtr_dv = decimal.Zero;
                            }


                        });
                    // Perpetual total = previous value + this month's contribution. For example, a
                    // previous gtp of 1000 with gtmaxp 150 gives 1150, before MaxGTP is applied.
                    gtp += gtmaxp;
                    gtr += gtmaxr;

                    gtp_dv += gtmaxp_dv;
                    gtr_dv += gtmaxr_dv;

                    // A previous row without a signature makes the method return 11 before
                    // anything is written.
                    if (cloture == null || cloture.Value)
                    {
                        Fields.Add(new Field("gtp", RepGestionBase.Replication.InsArchive.MaxGTP(gtp)));
                        Fields.Add(new Field("gtr", RepGestionBase.Replication.InsArchive.MaxGTP(gtr)));

                        Fields.Add(new Field("gtp_dv", RepGestionBase.Replication.InsArchive.MaxGTP(gtp_dv)));
                        Fields.Add(new Field("gtr_dv", RepGestionBase.Replication.InsArchive.MaxGTP(gtr_dv)));
                    }
                    else
                        return 11;

                    // The closing time is stored in UTC; version 8 marks rows whose totals follow
                    // the reset rule above.
                    Fields.Add(new Field("heurecloture", StringSQL.FormatSQLDateTime(DateTime.UtcNow)));
                    Fields.Add(new Field("version", 8));
                }

                //Insertion grand total période
                Instructions Instructs = new Instructions();
                // A single instruction carries all the Fields and writes the month row.
                var insert = new InstInsertToUpdateMagic("grandtotalperiode", Fields.ToArray());
                Instructs.Add(insert);
                if (Signe)
                {
                    // The row and its signing instruction go to the replicator in a first batch.
                    // That batch must reach it before the second batch, which holds the archive
                    // and the terminer update; after Clear the list is reused for the second
                    // batch.
                    Instructs.Add(new InsSignerVente("grandtotalperiode", new MagicField("code_grandtotalperiode", Location, MagicNumber.CreateMagic())));
                    ContexteMetier.SendToReplicateur(Instructs, Constantes.RepPriorities.Last, Constantes.JobTypes.Immediat);
                    Instructs.Clear();
                    //Insertion Archive
                    Instructs.Add(new InsArchive(dpe, Location, InsArchive.TypeGeneneration.GtMensuel));
                    // terminer is set last; once it is true, later runs for this month return 10.
                    Instructs.Add(new InsUpdateConditionMagic("grandtotalperiode", new Field[] { new Field("terminer", true) }, string.Format("code_grandtotalperiode = {0}", Location)));
                }
                // With Signe false this sends the single insert; with Signe true it sends the
                // archive and terminer batch.
                ContexteMetier.SendToReplicateur(Instructs, Constantes.RepPriorities.Last, Constantes.JobTypes.Immediat);
                // After a signed close the limit date moves to the first day of the next month,
                // for example 2024-04-01 after March 2024.
                if (Signe)
                    ((MetierParametre)ContexteMetier.UserParams).SetDateLimite(ContexteMetier, dpe.AddMonths(1));
                return 0;
            }

            /// <summary>
            /// Computes the fiscal-year total for the year ending just before the next fiscal-year
            /// start for this NUR. DateTraitement only decides whether that year may be closed yet;
            /// the year itself comes from the last finished fiscal-year row and the company
            /// settings. Signe behaves as in the monthly method, but no sales days are closed here.
            /// </summary>
            public int CalulGrandTotalPeriodeExercice(ContexteReplicateur ContexteMetier, DateTime DateTraitement, bool Signe)
            {
                List<Field> Fields = new List<Field>();

                // First day of the month named by DateTraitement; it is compared with prochain
                // below and then replaced.
                DateTime dpe = (DateTraitement.AddDays(1 - DateTraitement.Day));

                //Vérification si début d'exercice actuel compte est supérieur à date du dernier exercice clôturé
                int? moiref = null;


                // moiref is the fiscal-year end month read from every company row with quarantaine
                // = 0, with a null date counted as December. One shared month is kept, and
                // differing months fall back to 12. With no such row, moiref stays null and
                // moiref.Value below throws InvalidOperationException.
                ContexteMetier.SQLReader(
                    string.Format(
                    "SELECT COALESCE(date_exercice, '2019-12-31'::date) FROM societe WHERE quarantaine = 0"),
                (data) =>
                {
                    if (moiref == null)
                    {
                        moiref = data.DataReader.GetDateTime(0).Month;
                    }
                    else if (moiref != data.DataReader.GetDateTime(0).Month)
                    {
                        moiref = 12;
                    }

                });
                //Recherche année du prochain
                string yearRef = ContexteMetier.SQLReader(
                        string.Format("SELECT max(code_grandtotalperiodeexercice) FROM grandtotalperiodeexercice WHERE no_grandtotalperiodeexercice & 16383 = {0} and terminer is not null and terminer",
                        ContexteMetier.NUR))?.ToString();

                // With no finished fiscal-year row, the reference year is 2019. Otherwise it is
                // the year after the latest finished code.
                if (yearRef == null)
                {
                    yearRef = "2019";
                }
                else
                {
                    yearRef = (Convert.ToInt32(yearRef.Substring(0, 4)) + 1).ToString();
                }

                // prochain is the first day of the month after the reference year's fiscal-end
                // month. For example, with moiref 12: 2020-01-01 with no finished row, 2021-01-01 after a 2019 code.
                DateTime prochain = new DateTime(Convert.ToInt32(yearRef), moiref.Value, 1);
                prochain = prochain.AddMonths(1);


                // Work proceeds only when the current time is past prochain, the processed month
                // has reached prochain, and that month is not before 2019; otherwise the method
                // returns 4. For example, with moiref 12 and no finished row, prochain is
                // 2020-01-01, so DateTraitement 2019-12 returns 4 and 2020-01 onward may close.
                if (!(DateTime.Now > prochain && dpe >= prochain && dpe >= new DateTime(2019, 1, 1)))
                {
                    return 4;
                }

                // dpe becomes the last month of the fiscal year being closed, whatever month
                // DateTraitement named; in the example it is 2019-12-01.
                dpe = prochain.AddMonths(-1);

                // Row key: yyyyMM of that last month followed by the NUR, so a year ending in
                // December 2019 gets code 201912 plus the NUR.
                string Location = string.Format("{0:yyyyMM}{1}", dpe, ContexteMetier.NUR);

                ContexteMetier.Logs.NF525.Audit330_InitialisationPeriode(
                    LoadPack.StringFormat("Clôture exercice ou annuelle : {0:yyyyMM}-{1:yyyyMM}-{2}", 
                    dpe.AddMonths(-11), dpe, ContexteMetier.NUR));

                //Test existance hors traitement
                bool? ex = null;
                // As in the monthly method, only a row already marked terminer blocks the run with
                // 10.
                ContexteMetier.SQLReader(string.Format(
                    "SELECT terminer is not null and terminer FROM grandtotalperiodeexercice WHERE code_grandtotalperiodeexercice = {0}", Location),
                    (data) =>
                    {
                        ex = data.DataReader.GetBoolean(0);
                    });

                if (ex == true)
                {
                    return 10;
                }

                //Audit Signer
                if (Signe)
                    ContexteMetier.Logs.NF525.Audit60_ClotureExercice(LoadPack.StringFormat("Période exercice ou annuelle {0:yyyyMM}-{1:yyyyMM} NUR {2}", dpe.AddMonths(-11), dpe, ContexteMetier.NUR));


                //Creation Grand Total Periode
                bool? cloture = null;
                decimal gt = 0;
                decimal gtmaxp = 0;
                decimal gtmaxr = 0;
                StringBuilder montantpartva = new StringBuilder();
                // Covers twelve months, from dpe minus 11 months inclusive to dpe plus one month
                // exclusive; for example, 2019-01-01 up to 2020-01-01.
                ContexteMetier.SQLReader(
                        string.Format(
                        "SELECT tv.taxe1, sum(tv.pvtttc), sum(abs(tv.pvtttc))\r\n" +
                        "                        FROM detvte as tv \r\n" +
                        "                        LEFT JOIN ligvte USING(no_ligvte) \r\n" +
                        "                        LEFT JOIN entvte as e USING(no_entvte)\r\n" +
                        "                        WHERE e.datecreate >= '{0}' and e.datecreate < '{1}' and (no_entvte & 16383) = {2} GROUP BY tv.taxe1 ORDER BY tv.taxe1",
                        StringSQL.FormatSQLDate(dpe.AddMonths(-11)), StringSQL.FormatSQLDate(dpe.AddMonths(1)), ContexteMetier.NUR),
                    (data) =>
                    {
                        montantpartva.AppendFormat("{0}:{1}|",
                            Signature.FormatNF525DocumentTaxe(data.DataReader.GetDecimal(0)),
                            Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(1)));
                        gt += data.DataReader.GetDecimal(1);
                        gtmaxp += Math.Abs(data.DataReader.GetDecimal(2));
                        gtmaxr += data.DataReader.GetDecimal(1);
                    });
                Fields.Add(new Field("montantpartaux", montantpartva.ToString().TrimEnd('|')));
                Fields.Add(new Field("gt", gt));
                Fields.Add(new Field("code_grandtotalperiodeexercice", Location));
                Fields.Add(new Field("gtp", decimal.Zero));
                Fields.Add(new Field("gtr", decimal.Zero));

                decimal gt_dv = 0;
                decimal gtmaxp_dv = 0;
                decimal gtmaxr_dv = 0;
                StringBuilder montantpartva_dv = new StringBuilder();
                // Same twelve months, keyed on date_vte.
                ContexteMetier.SQLReader(
                        string.Format(
                        "SELECT tv.taxe1, sum(tv.pvtttc), sum(abs(tv.pvtttc))\r\n" +
                        "                        FROM detvte as tv \r\n" +
                        "                        LEFT JOIN ligvte USING(no_ligvte) \r\n" +
                        "                        LEFT JOIN entvte as e USING(no_entvte)\r\n" +
                        "                        WHERE e.date_vte >= '{0}' and e.date_vte < '{1}' and (no_entvte & 16383) = {2} GROUP BY tv.taxe1 ORDER BY tv.taxe1",
                        StringSQL.FormatSQLDate(dpe.AddMonths(-11)), StringSQL.FormatSQLDate(dpe.AddMonths(1)), ContexteMetier.NUR),
                    (data) =>
                    {
                        montantpartva_dv.AppendFormat("{0}:{1}|",
                            Signature.FormatNF525DocumentTaxe(data.DataReader.GetDecimal(0)),
                            Signature.FormatNF525DocumentDecimal(data.DataReader.GetDecimal(1)));
                        gt_dv += data.DataReader.GetDecimal(1);
                        gtmaxp_dv += Math.Abs(data.DataReader.GetDecimal(2));
                        gtmaxr_dv += data.DataReader.GetDecimal(1);
                    });
                Fields.Add(new Field("montantpartaux_dv", montantpartva_dv.ToString().TrimEnd('|')));
                Fields.Add(new Field("gt_dv", gt_dv));
                Fields.Add(new Field("gtp_dv", decimal.Zero));
                Fields.Add(new Field("gtr_dv", decimal.Zero));

                if (Signe)
                {
                    decimal gtp = 0;
                    decimal gtr = 0;

                    decimal gtp_dv = 0;
                    decimal gtr_dv = 0;


                    // The previous row is the highest code below this one for the same NUR,
                    // compared as text. Because codes start with yyyyMM, this picks the latest
                    // earlier fiscal year even when it is not exactly one year back.
                    ContexteMetier.SQLReader(
                        string.Format("SELECT signature is not null, gtp, gtr, gtp_dv, gtr_dv, version FROM grandtotalperiodeexercice WHERE code_grandtotalperiodeexercice = (SELECT MAX(code_grandtotalperiodeexercice) FROM grandtotalperiodeexercice WHERE code_grandtotalperiodeexercice < '{0:yyyyMM}{1}' and no_grandtotalperiodeexercice & 16383 = {1})", dpe, ContexteMetier.NUR),
                        (data) =>
                        {
                            cloture = data.DataReader.GetBoolean(0);
                            gtp = data.DataReader.GetDecimal(1);
                            gtr = data.DataReader.GetDecimal(2);

                            gtp_dv = data.DataReader.GetDecimal(3);
                            gtr_dv = data.DataReader.GetDecimal(4);

                            // Same reset rule as the monthly rows: below version 8 all four
                            // perpetual totals restart from zero.
                            if (data.DataReader.GetInt32(5) < 8)
                            {
                                ContexteMetier.Logs.NF525.Audit270_ModificationParametre("Reset du compteur 'Cumul grand total perpétuel en valeur absolue' des archives 'Grand total période exercice' suite au passage en version 8 sur le NUR" + ContexteMetier.NUR.ToString(), "L'ancienne valeur était de  " + gtp.ToString());
                                gtp = decimal.Zero;
                                gtr = decimal.Zero;

                                gtp_dv = decimal.Zero;
                                gtr_dv = decimal.Zero;
                            }


                        });
                    gtp += gtmaxp;
                    gtr += gtmaxr;

                    gtp_dv += gtmaxp_dv;
                    gtr_dv += gtmaxr_dv;

                    // An unsigned previous fiscal-year row gives 11 with nothing written.
                    if (cloture == null || cloture.Value)
                    {
                        Fields.Add(new Field("gtp", RepGestionBase.Replication.InsArchive.MaxGTP(gtp)));
                        Fields.Add(new Field("gtr", RepGestionBase.Replication.InsArchive.MaxGTP(gtr)));

                        Fields.Add(new Field("gtp_dv", RepGestionBase.Replication.InsArchive.MaxGTP(gtp_dv)));
                        Fields.Add(new Field("gtr_dv", RepGestionBase.Replication.InsArchive.MaxGTP(gtr_dv)));
                    }
                    else
                        return 11;



                    Fields.Add(new Field("heurecloture", StringSQL.FormatSQLDateTime(DateTime.UtcNow)));
                    Fields.Add(new Field("version", 8));
                }

                //Insertion grand total période
                Instructions Instructs = new Instructions();
                var insert = new InstInsertToUpdateMagic("grandtotalperiodeexercice", Fields.ToArray());
                Instructs.Add(insert);
                if (Signe)
                {
                    // Same two-batch order as the monthly close: the row and its signature first,
                    // then the GtAnnuel archive and the terminer update.
                    Instructs.Add(new InsSignerVente("grandtotalperiodeexercice", new MagicField("code_grandtotalperiodeexercice", Location, MagicNumber.CreateMagic())));
                    ContexteMetier.SendToReplicateur(Instructs, Constantes.RepPriorities.Last, Constantes.JobTypes.Immediat);
                    Instructs.Clear();
                    //Insertion Archive
                    Instructs.Add(new InsArchive(dpe, Location, InsArchive.TypeGeneneration.GtAnnuel));
                    Instructs.Add(new InsUpdateConditionMagic("grandtotalperiodeexercice", new Field[] { new Field("terminer", true) }, string.Format("code_grandtotalperiodeexercice = {0}", Location)));
                }
                ContexteMetier.SendToReplicateur(Instructs, Constantes.RepPriorities.Last, Constantes.JobTypes.Immediat);

                // Moves the limit date to the month after the closed fiscal year, for example
                // 2020-01-01.
                if (Signe)
                    ((MetierParametre)ContexteMetier.UserParams).SetDateLimite(ContexteMetier, dpe.AddMonths(1));

                return 0;
            }
        }

    }
}
