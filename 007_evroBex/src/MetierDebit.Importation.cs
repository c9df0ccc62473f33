/*
 * Imports sales tickets from a central feed and builds sales debits from web API requests.
 * Importation ignores a ticket whose tag is already stored, resolves the store through a static
 * cache, and creates the sales day and a debit. It then attaches a loyalty card, adds the lines
 * and payments, checks the balance, and saves inside a transaction. Cancellation and modification
 * links are sent to the replicator for the store. CreateMetierDebit returns the existing debit
 * when the prefixed RefExt is already known. Otherwise it validates the till, cashier and store,
 * and adds the lines (returns are found through WebConnectVenteId), vouchers, prepaid cards and
 * payment modes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using LoadResources;
using ralrifen_Clients;
using ralrifen_GestionStock;
using ralrifen_Systeme;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Methodes;
using RepGestionBase.Replication;
using RepMetier;
using TemplateObjet;
using WebServiceCore;
using WebServiceCore.RestApi;


namespace evroBex
{
    public partial class MetierDebit
    {
        public partial class Ticket
        {
            /// <summary>
            /// Maps a store code to its no_magasin and is shared by every import in the process.
            /// Only stores that were found are added, so an unknown code is queried again on each
            /// ticket.
            /// </summary>
            private static Dictionary<int, long> _DicMagasin = new Dictionary<int, long>();

            [Description("Détails de ventes")]
            public List<Detail> Details = new List<Detail>();

            [Description("Détails de réglement")]
            public List<Reglement> Reglements = new List<Reglement>();

            [Description("liste des clés exterieurs du client de la vente")]
            public List<string> Cles = new List<string>();

            [Description("Détail de vente")]
            public class Detail
            {
                [Description("Gencod de la vente")]
                public string CodeBarre;

                [Description("Code de classification")]
                public string Classification;

                [Description("Quantités vendues")]
                public int? Qte;

                [Description("Prix de ventes totales")]
                public decimal? PVT;

                [Description("Taxe sur le produit")]
                public decimal? Taxe;
            }

            [Description("Réglement")]
            public class Reglement
            {
                [Description("Code barre du bon")]
                public string CodeBarre;

                [Description("Code de réglement")]
                public string Type;

                [Description("Montant réglée")]
                public decimal? Rg;

                [Description("Montant réglée en devise")]
                public decimal? RgDevise;

                [Description("Date de rémise en banque demandé par le client")]
                public DateTime? DateValeur;

                [Description("Nom de la devise")]
                public string Devise;
            }

            /// <summary>
            /// Saves one central ticket as a debit. It returns without doing anything when the tag
            /// already exists, so feeding the same ticket twice is harmless. It throws when the
            /// date, store, till or store row is missing. It drops the ticket with a warning when
            /// CheckData reports an imbalance. Every other exception is logged and thrown again to
            /// the caller.
            /// </summary>
            public static void Importation(ContexteMetier ContexteMetier, MetaCentral.MetaComportement MetaComportement,
                Ticket Ticket)
            {
                try
                {
                    // Held for the whole import and released in the finally block, so the
                    // duplicate check, the cache update and the save of one ticket are not
                    // interleaved with another import.
                    Semaphore.Wait();
                    // Duplicate detection by tag, with quotes doubled. A null TagMeta is formatted
                    // as an empty string.
                    var NoLigVte =
                        (long?)
                        ContexteMetier.SQLReader(string.Format("SELECT no_ligvte FROM ligvte WHERE tagmeta = '{0}'",
                            Ticket.TagMeta?.Replace("'", "''")));

                    if (NoLigVte != null)
                        return;

                    // These checks run only after the duplicate check, so a ticket that was
                    // already imported returns quietly even if it is incomplete.
                    if (Ticket.DateValeur == null)
                        throw new ArgumentNullException("Date de vente null");
                    if (Ticket.CodeMagasin == null)
                        throw new ArgumentNullException("Code magasin null");
                    if (Ticket.Caisse == null)
                        throw new ArgumentNullException("Code caisse null");

                    long? NoMagasin = null;
                    if (_DicMagasin.ContainsKey(Ticket.CodeMagasin.Value))
                    {
                        NoMagasin = _DicMagasin[Ticket.CodeMagasin.Value];
                    }
                    else
                    {
                        // Cache miss: the store row is read from the magasin table by code.
                        NoMagasin = ((long?)
                                     ContexteMetier.SQLReader(string.Format(
                                         "SELECT no_magasin FROM magasin WHERE code_magasin = {0}",
                                         Ticket.CodeMagasin)));
                        // A missing store is not cached, so a store created later is picked up.
                        if (NoMagasin != null)
                            _DicMagasin.Add(Ticket.CodeMagasin.Value, NoMagasin.Value);
                    }

                    if (NoMagasin == null)
                        throw new ArgumentNullException("Magasin non trouvé");

                    // The till is cast to short to match the sales day key. The day is saved
                    // before any debit is created from it.
                    var Journee = MetierJourneeVente.AutoCreateVente(ContexteMetier, Ticket.DateValeur.Value,
                        NoMagasin.Value, (short) Ticket.Caisse.Value, true, true);

                    Journee.Sauvegarde(ContexteMetier);

                    // The debit number comes from MetaComportement.NoCaisse, while the day was
                    // chosen with the ticket's own till.
                    var Debit = Journee.CreateDebit(ContexteMetier, MetaComportement.NoCaisse.Value);
                    // Storing the tag lets later imports of the same ticket stop at the duplicate
                    // check and lets later tickets find this one through their cancellation or
                    // modification links.
                    Debit.SetLigVteTagMeta(Ticket.TagMeta);

                    if (Ticket.Heure != null)
                        Debit.Heure = Ticket.Heure.Value;

                    // Gestion des clients
                    if (Ticket.Cles.Count > 0)
                    {
                        // Finds the cards of members whose cached key, under the client prefix, is
                        // one of the ticket's keys. When several cards match, only the first
                        // returned is attached.
                        var NoCarte = ContexteMetier.SqlQueryListInt64(string.Format("SELECT distinct no_carte FROM (SELECT ca.no_carte, ca.t_lastmodif FROM cachemembre as cm LEFT JOIN carte as ca USING(no_membre) WHERE prefix = '{1}' and cle IN({0}) ORDER BY ca.t_lastmodif) as f" ,
                            StringSQL.GenerationINCote(Ticket.Cles), MetaComportement.PrefixClient));

                        if (NoCarte.Count > 0)
                        {
                            Debit.AddCarte(ContexteMetier, NoCarte[0]);
                        }
                        else if (Ticket.Client != null && MetaComportement.GestionClient)
                        {
                            // No card matched, so the client is imported first and the same lookup
                            // is run again. This only happens when the ticket carries a client and
                            // client management is enabled.
                            MetierClient.Client.Importation(ContexteMetier, MetaComportement, Ticket.Client);

                            NoCarte = ContexteMetier.SqlQueryListInt64(
                            string.Format(
                                "SELECT distinct no_carte FROM (SELECT ca.no_carte, ca.t_lastmodif FROM cachemembre as cm LEFT JOIN carte as ca USING(no_membre) WHERE prefix = '{1}' and cle IN({0}) ORDER BY ca.t_lastmodif) as f",
                                StringSQL.GenerationINCote(Ticket.Cles), MetaComportement.PrefixClient));

                            if (NoCarte.Count > 0)
                            {
                                Debit.AddCarte(ContexteMetier, NoCarte[0]);
                            }
                            else
                            {
                                // The ticket is still imported, only without a card.
                                ContexteMetier.Logs.Warning("Erreur de carte : " + StringSQL.GenerationINCote(Ticket.Cles));
                            }
                        }
                        else
                        {
                            ContexteMetier.Logs.Warning("Erreur de carte : " + StringSQL.GenerationINCote(Ticket.Cles));
                        }
                    }


                    // Détails
                    foreach (var Det in Ticket.Details)
                    {
                        // A barcode accepted by TagExiste is replaced by the matching code of type
                        // 1. When no code matches, the SQL result is null, so the second check
                        // below sends the line to the classification path instead.
                        if (MetaCentral.TagExiste(Det.CodeBarre))
                            Det.CodeBarre =
                                (string)
                                    ContexteMetier.SQLReader(string.Format(
                                        "SELECT code FROM code WHERE code = '{0}' and type = 1", Det.CodeBarre?.Replace("'", "''")));

                        DetVte Detail = null;
                        if (MetaCentral.TagExiste(Det.CodeBarre))
                        {
                            // Qte.Value throws when the quantity is missing, so every detail must
                            // carry one.
                            Detail = Debit.AddDetail(ContexteMetier, Det.CodeBarre, ralrifen_GestionStock.QueVeuxTu.TAction.Retour, Det.Qte.Value);
                        }
                        else
                        {
                            // The line falls back to MetaComportement.NoClassification when the
                            // classification tag is not accepted or its t_coderef is not found.
                            long? NoClass = null;
                            if (MetaCentral.TagExiste(Det.Classification))
                                NoClass =
                                    (long?)
                                        ContexteMetier.SQLReader(string.Format(
                                            "SELECT no_classification FROM classification WHERE t_coderef = '{0}'",
                                            Det.Classification?.Replace("'", "''")));
                            if (NoClass == null)
                                NoClass = MetaComportement.NoClassification;

                            Detail = Debit.AddDetail(ContexteMetier, NoClass, Det.Qte.Value);
                        }

                        // Price and tax replace the values computed by AddDetail only when the
                        // ticket supplies them.
                        if (Det.PVT != null)
                            Detail.PVT = Det.PVT.Value;

                        if (Det.Taxe != null)
                            Detail.Taxe1 = Det.Taxe.Value;
                    }

                    // Réglements
                    foreach (var Reg in Ticket.Reglements)
                    {
                        // The payment type is kept only if it exists in the reglement table. An
                        // unknown, missing or empty type becomes "rg". For example, a type "XYZ"
                        // with no row is recorded as "rg".
                        string TypeReg = null;
                        if (MetaCentral.TagExiste(Reg.Type))
                            TypeReg =
                                (string)
                                    ContexteMetier.SQLReader(
                                        string.Format("SELECT type_reg FROM reglement WHERE type_reg = '{0}'", Reg.Type?.Replace("'", "''")));
                        if (TypeReg == null || TypeReg == "")
                            TypeReg = "rg";

                        // Rg is passed to AddModReg and assigned again to Modreg.Rg when present.
                        var Modreg = Debit.AddModReg(TypeReg, Reg.Rg);
                        if (Reg.Rg != null)
                            Modreg.Rg = Reg.Rg.Value;
                    }

                    // Only an error list whose first code is 2 stops the import. Other codes still
                    // let the debit be saved.
                    List<int> Erreurs = null;
                    Debit.CheckData(ContexteMetier, out Erreurs);

                    ContexteMetier.Transaction();
                    try
                    {
                        // Code 2 is logged as an imbalance together with the sale details, and the
                        // ticket is skipped without being saved.
                        if (Erreurs.Count > 0 && Erreurs[0] == 2)
                        {
                            ContexteMetier.Logs.Warning("Erreur de débit déséquilibre : \n" + Debit.InfoVente());
                            ContexteMetier.RollBack();
                            return;
                        }

                        // The debit is saved first so that its no_ligvte field can be referenced
                        // by the update instructions built below.
                        Debit.Sauvegarde(ContexteMetier);
                        // Collects the flag and link updates that are sent to the replicator for
                        // the ticket's store.
                        var Instructions = new Instructions();

                        // Annulation de la vente
                        if (Ticket.Annulation)
                        {
                            // Marks the new debit itself as cancelled.
                            Instructions.Add(new InsUpdateMagic("ligvte", new Field("annulation", true), Debit.GetPrincipalMagicField("no_ligvte")));
                        }

                        // Liaison d'annulation
                        if (Ticket.TagMetaLienAnnulation != null)
                        {
                            // Links both ways: the new debit points to the cancelled one, and the
                            // cancelled one is flagged as cancelled. If that ticket has not been
                            // imported yet, the link is skipped without a warning.
                            var NoLigVteAnnulation = (long?)ContexteMetier.SQLReader(string.Format("SELECT no_ligvte FROM ligvte WHERE tagmeta = '{0}'", Ticket.TagMetaLienAnnulation.Replace("'", "''")));
                            if (NoLigVteAnnulation != null)
                            {
                                Instructions.Add(new InsUpdateMagic("ligvte", new Field("no_ligvteann", NoLigVteAnnulation), Debit.GetPrincipalMagicField("no_ligvte")));
                                Instructions.Add(new InsUpdateMagic("ligvte", new Field("annulation", true), NoLigVteAnnulation));
                            }
                        }

                        // Liaison de modification
                        if (Ticket.TagMetaLienModification != null)
                        {
                            // A modification link is only recorded on the new debit. The modified
                            // ticket is left unchanged.
                            var NoLigVteModification = (long?)ContexteMetier.SQLReader(string.Format("SELECT no_ligvte FROM ligvte WHERE tagmeta = '{0}'", Ticket.TagMetaLienModification.Replace("'", "''")));
                            if (NoLigVteModification != null)
                                Instructions.Add(new InsUpdateMagic("ligvte", new Field("no_ligvtemodif", NoLigVteModification), Debit.GetPrincipalMagicField("no_ligvte")));
                        }

                        // Replication
                        if (Instructions.Count > 0)
                            ContexteMetier.SendToReplicateur(Instructions, RepCommon.Constantes.RepPriorities.Always, RepCommon.Constantes.JobTypes.ApresVenteTotale,
                                new string[] {NoMagasin.ToString()});

                        // Replication, with priority Always, job type ApresVenteTotale, targeted
                        // at the store number, is queued only when at least one instruction
                        // exists. The commit follows it.
                        ContexteMetier.Commit();
                    }
                    catch (CancelException C)
                    {
                        // A CancelException rolls back and is swallowed, so the import ends
                        // without error. Any other exception rolls back and is rethrown to the
                        // outer handler, which logs it.
                        ContexteMetier.RollBack();
                    }
                    catch
                    {
                        ContexteMetier.RollBack();
                        throw;
                    }
                }
                catch (Exception Ex)
                {
                    ContexteMetier.Logs.Error(Ex);
                    throw Ex;
                }
                finally
                {
                    // Runs on every path, including the early duplicate return and the imbalance
                    // return.
                    Semaphore.Release();
                }
            }
        }

        /// <summary>
        /// One line of a web sale. The unit price is derived as (MontantTTC + RemiseTTC) / Qte. For
        /// example, MontantTTC 18, RemiseTTC 2 and Qte 2 give 10 per unit. Qte defaults to 1 and
        /// must be negative for a return.
        /// </summary>
        public class WebConnectDetailVente
        {
            [Description("Code barres de l'article, peut être un EAN fournisseur")]
            public string SKU;

            [Description("Dans le cas d'un retour, une des données permettant d'identifier ce dernier, et quantité ci-dessous négative")]
            public WebConnectVenteId RetourDe;

            [Description("Montant total TTC, remises inclues")]
            public decimal MontantTTC;

            [Description("Montant total TTC des remises accordées")]
            public decimal RemiseTTC;

            [Description("Type de remise (solde, promo, caisse, ...)")]
            public StatutVte TypeRemise;

            /// <summary>
            /// A percentage that is turned into a multiplier: 20 becomes Taxe1 = 1.20.
            /// </summary>
            [Description("Taux de TVA appliqué ou vide pour TVA automatique")]
            public decimal? TauxTVA;

            [Description("Quantité")]
            public int Qte = 1;
        }

        /// <summary>
        /// Payment line of a web sale. Code goes to AddModReg after the forbidden codes are
        /// rejected.
        /// </summary>
        [RestApiDoc("", Readme = "WebConnect.Reglements")]
        public class WebConnectReglement
        {
            [RestApiDoc("Mode de règlement (types standard : CC pour carte de crédit, ES pour espèce, CH pour chèque)")]
            public string Code;

            [Description("Montant du mode de règlement")]
            public decimal Montant;

            [Description("En cas de transaction de carte bleue, identifiant de la transaction (optionnel)")]
            public string TransactionId;
        }

        /// <summary>
        /// Prepaid card use or top-up. Montant is passed as is, null included, to AddRegCPCarte or
        /// AddRechargeCPCarte.
        /// </summary>
        [RestApiDoc("", Readme = "WebConnect.CartePrePayee")]
        public class WebConnectCartePrePayee
        {
            [RestApiDoc("Code barres de la carte")]
            public string Code;

            [Description("Montant à utiliser sur la carte ou de recharge. Null pour forcer la carte à sa valeur maximum")]
            public decimal? Montant;
        }

        /// <summary>
        /// Identifies an existing sale through one of three keys, tried in a fixed order by
        /// GetMetierDebit.
        /// </summary>
        [Description("Identifiant d'une vente")]
        public class WebConnectVenteId
        {
            [Description("Numéro unique du ticket créée")]
            public long? NoTicket;

            [Description("Code unique du ticket créée (Numéro ticket formaté)")]
            public string CodeTicket;

            [Description("Référence extérieure de la vente. Cette référence doit-être unique.")]
            public string RefExt;

            /// <summary>
            /// Tries NoTicket first, then CodeTicket turned back into a number by PCodeRevert, then
            /// the prefixed RefExt tag. When a key is set, later keys are never tried, even if that
            /// lookup fails. A loaded object still in creation state counts as not found and gives
            /// null.
            /// </summary>
            public MetierDebit GetMetierDebit(ContexteMetier ctx, string prefixKey)
            {
                if (NoTicket != null)
                {
                    var Tck = LoadLigVte(ctx, NoTicket.Value);
                    if (!Tck.IsCreation())
                        return Tck;
                    return null;
                }
                else if (CodeTicket != null && CodeTicket != "")
                {
                    var Tck = LoadLigVte(ctx, ProcedureFormatage.PCodeRevert(CodeTicket));
                    if (!Tck.IsCreation())
                        return Tck;
                    return null;
                }
                else if (RefExt != null && RefExt != "")
                {
                    // Uses the same prefix-RefExt format as SetLigVteTag in CreateMetierDebit, so
                    // a web sale can be found for a return. For example, prefix "WEB" and RefExt
                    // "A12" give "WEB-A12". The first debit carrying that tag is returned.
                    var Tag = prefixKey + "-" + RefExt;
                    foreach (var dv in LoadTag(ctx, Tag))
                        return dv;
                    return null;
                }
                return null;
            }

            /// <summary>
            /// Used in the "ticket not found" message. It joins the keys that are set, so NoTicket
            /// 42 with RefExt "A12" gives "42, A12".
            /// </summary>
            public override string ToString()
            {
                var L = new List<string>();
                if (NoTicket != null)
                    L.Add(NoTicket.ToString());
                if (CodeTicket != null && CodeTicket != "")
                    L.Add(CodeTicket);
                if (RefExt != null && RefExt != "")
                    L.Add(RefExt);
                return string.Join(", ", L);
            }
        }

        /// <summary>
        /// Web sale request that CreateMetierDebit turns into a debit.
        /// </summary>
        [Description("Vente")]
        public class WebConnectVenteUpdateable
        {
            [Description("Référence extérieure de la vente. Cette référence doit-être unique.")]
            public string RefExt;

            [Description("Client lié à la vente, si existant")]
            public MetierClient.WebConnectClientMinimal Client;

            [Description("Magasin dans lequel enregitrer la vente")]
            public int? CodeMagasin;

            [Description("Code de la caisse, si connu")]
            public int? CodeCaisse;

            [Description("Code caissier, si connu")]
            public int? CodeCaissier;

            [Description("Si une carte de fidélité a été utilisée, code de la carte.\r\nLaissez vide pour utiliser la carte par défaut du client quand il en a une.")]
            public string CodeCarteFidelite;

            [Description("Date de la vente")]
            public DateTime? DateVente;

            [Description("Notes rapides sur la vente (50 caractères maximum)")]
            public string Memo;

            [Description("Détails de la vente")]
            public List<WebConnectDetailVente> Details = new List<WebConnectDetailVente>();

            [Description("Liste des codes des bons à utiliser pour le règlement")]
            public List<string> UtiliserBons = new List<string>();

            [Description("Détails du règlement de la vente")]
            public List<WebConnectReglement> Reglements = new List<WebConnectReglement>();

            [Description("Détails des cartes prépayé de la vente")]
            public List<WebConnectCartePrePayee> UtiliserCartePrePayees = new List<WebConnectCartePrePayee>();

            [Description("Détails des cartes prépayé à recharger")]
            public List<WebConnectCartePrePayee> RechargeCartePrePayees = new List<WebConnectCartePrePayee>();

            /// <summary>
            /// Builds a debit from the request. It first returns any debit already tagged with the
            /// prefixed RefExt, without applying the request again. Validation failures throw
            /// LException. When Sauvegarder is false, the debit is returned unsaved.
            /// </summary>
            public MetierDebit CreateMetierDebit(ContexteMetier ctx, WebConnectConfig cfg, bool Sauvegarder)
            {
                // Vérification du ticket existant
                if (RefExt != null && RefExt.Trim() != "")
                {
                    var Tag = cfg.Prefix + "-" + RefExt;
                    foreach (var dv in LoadTag(ctx, Tag))
                        return dv;
                }

                // At least one line, voucher or payment is required. Prepaid card lists alone do
                // not satisfy this check.
                if ((Details == null || Details.Count == 0) && (UtiliserBons == null || UtiliserBons.Count == 0) && (Reglements == null || Reglements.Count == 0))
                    throw new LException("Aucun détail ou Aucun paiement n'a été spécifié");

                if (CodeCaisse == null) CodeCaisse = cfg.CodeCaisse;
                // Accepted tills run from 0 to 99. The value must fit the short cast used for the
                // sales day.
                if (CodeCaisse < 0 || CodeCaisse > 99) throw new LException("{0} n'est pas un code caisse autorisé (0 -> 99)", CodeCaisse);

                if (CodeCaissier == null) CodeCaissier = cfg.CodeCaissier;
                // A result of 0 is treated as not found. Vendors in quarantine are excluded.
                var noVendeur = ctx.SqlQueryScalar<long>($"SELECT no_vendeur FROM vendeur WHERE code_vendeur = {CodeCaissier} AND quarantaine = 0");
                if (noVendeur == 0) throw new LException("Vendeur code {0} non trouvé", CodeCaissier);

                // The default store is cfg.NoMagasin. An explicit code must exist, must not be in
                // quarantine, and must be in cfg.NoMagasins when that list is set.
                var noMagasin = cfg.NoMagasin;
                if (CodeMagasin != null)
                {
                    noMagasin = ctx.SqlQueryScalar<long>($"SELECT no_magasin FROM magasin WHERE code_magasin = {CodeMagasin} AND quarantaine = 0");
                    if (noMagasin == 0) throw new LException("Le magasin code {0} est introuvable !", CodeMagasin);
                    if (cfg.NoMagasins != null && !cfg.NoMagasins.Contains(noMagasin))
                        throw new LException("Magasin non autorisé !");
                }

                long? noCarte = null;
                string noCodeCarte = null;

                if (Client != null)
                {
                    MetierClient c = Client.GetOrCreateMetierClient(ctx, cfg);
                    if (c != null)
                    {
                        // When the client has several cards, the last card's number and the last
                        // code of that card are kept.
                        foreach (var Car in MetierCarteClient.LoadFromCarteClient(ctx, null, c.GetMembreNoMembre()))
                        {
                            noCarte = Car.GetCarteNoCarte();
                            foreach (var Code in Car.GetCodes())
                                noCodeCarte = Code.Code;
                        }

                        // The client's card code is used only when no loyalty card code was given.
                        if (CodeCarteFidelite == null || CodeCarteFidelite.Trim() == "")
                            CodeCarteFidelite = noCodeCarte; // On enregistre avec le code carte du client
                    }
                }

                if (DateVente == null)
                    DateVente = DateTime.Now;

                var jr = MetierJourneeVente.AutoCreateVente(ctx, DateVente.Value, noMagasin, (short)CodeCaisse);

                // A day that already exists is not saved again.
                if (jr.IsCreation())
                    jr.Sauvegarde(ctx);

                var dr = jr.CreateDebit(ctx, noVendeur, false);

                if (CodeCarteFidelite != null)
                {
                    // Fallback chain: the requested code, then the client's card code, then the
                    // card number. It is only entered when a code was given or found, so a client
                    // with no card code gets no card.
                    if (dr.AddCarte(ctx, CodeCarte: CodeCarteFidelite) == null)
                        if (dr.AddCarte(ctx, CodeCarte: noCodeCarte) == null)
                            if (noCarte != null)
                                dr.AddCarte(ctx, noCarte.Value);
                }

                // Tagging makes a repeated call with the same RefExt return this debit.
                if (RefExt != null && RefExt.Trim() != "")
                    dr.SetLigVteTag(cfg.Prefix + "-" + RefExt);

                if (Memo != null && Memo.Trim() != "")
                    dr.SetLigVteLibelle(Memo);

                // Détails
                if (Details != null)
                foreach (var det in Details)
                {
                    // Lines with zero quantity are skipped, which also avoids dividing by zero in
                    // the unit price.
                    if (det.Qte == 0) continue;

                    DetVte det2 = null;
                    if (det.RetourDe != null)
                    {
                        // A return must point to a loaded ticket that contains the SKU. The
                        // returned line then gets the request's negative quantity and unit price.
                        var dret = det.RetourDe.GetMetierDebit(ctx, cfg.Prefix);
                        if (dret == null)
                            throw new LException("Ticket {0} introuvable", det.RetourDe);

                        det2 = dr.AddRetourLien(ctx, dret, det.SKU);
                        if (det2 == null)
                            throw new LException("Article {0} introuvable dans le ticket d'origine pour le retour", det.SKU);

                        det2.QT_Vte = det.Qte;
                        det2.PVUSaisie = (det.MontantTTC + det.RemiseTTC) / det.Qte;
                    }
                    else
                    {
                        // The article is looked up by SKU, and the unit price is given explicitly.
                        det2 = dr.AddDetail(ctx, det.SKU, ralrifen_GestionStock.QueVeuxTu.TAction.Retour, det.Qte, (det.MontantTTC + det.RemiseTTC) / det.Qte);
                    }

                    // TypeRemise 0, the default, leaves the status set by AddDetail.
                    if (det.TypeRemise != 0)
                        det2.Statut = det.TypeRemise;
                    // The total is set after the unit price so that the line total matches
                    // MontantTTC exactly.
                    det2.PVT = det.MontantTTC;
                    if (det.TauxTVA != null)
                        det2.Taxe1 = 1 + det.TauxTVA.Value / 100;

                    // IsCPCarte returning 0 means the prepaid card cannot be sold in this store.
                    // Returning 1 loads the card with the line amount. Any other value adds no
                    // prepaid handling.
                    switch (det2.IsCPCarte())
                    {
                        case 0:
                            throw new LException("Cette carte ne peut pas être vendue dans ce magasin : " + det2.Code);
                        case 1:
                            det2.GetCPCarte().SetCPCarteValeur(det.MontantTTC);
                            break;
                    }
                }

                // Enregistrement des bons
                if (UtiliserBons != null)
                    foreach (string bon in UtiliserBons)
                    {
                        // A null result means the voucher is unknown or already used, and the
                        // whole request fails.
                        if (dr.AddBonModReg(ctx, bon) == null)
                            throw new LException("Impossible d'ajouter le bon {0} : inexistant ou déjà utilisé", bon);
                    }

                if (UtiliserCartePrePayees != null)
                {
                    foreach (var cp in UtiliserCartePrePayees)
                    {
                        if (dr.AddRegCPCarte(ctx, cp.Code, cp.Montant) == null)
                            throw new LException("Impossible d'ajouter la carte prépayé {0} : inexistant ou déjà utilisé", cp.Code);
                    }
                }

                if (RechargeCartePrePayees != null)
                {
                    foreach (var cp in RechargeCartePrePayees)
                    {
                        if (dr.AddRechargeCPCarte(ctx, cp.Code, cp.Montant) == null)
                            throw new LException("Impossible de recharger la carte prépayé {0} : inexistant ou déjà utilisé", cp.Code);
                    }
                }

                // Enregistrement des chèques by reglement
                if (Reglements != null)
                {
                    foreach (var reg in Reglements)
                    {
                        // Codes are compared in lowercase, so "RF" and "rf" are both rejected. The
                        // error message shows the code in uppercase.
                        var ty = reg.Code.ToLower();
                        if (ty == "rf" || ty == "ru" || ty == "epa" || ty == "era")
                            throw new LException("Code de règlement {0} non autorisé !", reg.Code.ToUpper());

                        var mod = dr.AddModReg(reg.Code, reg.Montant);
                        if (mod == null)
                            throw new LException("Code de règlement {0} inconnu", reg.Code.ToUpper());
                        // A blank transaction id is not stored.
                        if (reg.TransactionId != null && reg.TransactionId.Trim() != "")
                            mod.TransacId = reg.TransactionId;
                    }
                }

                // Without saving, the caller owns the debit and must save it itself.
                if (Sauvegarder)
                    dr.Sauvegarde(ctx);

                return dr;
            }
        }

        /// <summary>
        /// Adds the created ticket's number, formatted code and debit code to the request fields.
        /// </summary>
        [Description("Vente")]
        public class WebConnectVente : WebConnectVenteUpdateable
        {
            [Description("Numéro unique du ticket créée")]
            public long NoTicket;

            [Description("Code unique du ticket créée (Numéro ticket formaté)")]
            public string CodeTicket;

            [Description("Code du ticket de vente créé")]
            public string CodeDebit;
        }
    }
}
