/*
 * Handles the customer side of a sale ticket. It attaches a customer card, adds prepaid-card lines
 * and payment lines backed by vouchers, and builds the automatic voucher due at the end of the
 * ticket from the configured thresholds. Most methods read and write the ticket row object _LigVte
 * and its "modreg" child tables. Several lock the instance so the card and the lists are read and
 * replaced together. Changing the card through AddCarte resets client state, removes payments tied
 * to another member and rebuilds gifts. Adding a voucher payment runs RecalculMontantBon, which
 * reshares every gift-cheque line against the ticket total and is limited in depth by _reentrance.
 * CalculTLRKey stands apart: under a static lock it numbers ligvte rows that lack a conflict key
 * and sends the updates to the replicator.
 */
using System.Collections.Generic;
using RepMetier;
using TemplateObjet;
using RepGestionBase;
using RepGestionSQL;
using logger;
using System;
using RepCommon;
using LoadResources;
using RepGestionBase.Replication;
using Filters;

namespace evroBex
{
    
    
    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// Maximum de MetierDebit créés (pour gérer les debord récursif)
        /// </summary>
        public const int MaxEntrance = 2;
        #region Champs
        /// <summary>
        /// Prepaid cards held for the ticket. LCPCarte returns this same list under the instance
        /// lock, and ClearClient empties it when the card is removed.
        /// </summary>
        List<MetierCPCarte> _ListeCPCarte;
        /// <summary>
        /// Depth counter for the voucher reallocation in RecalculMontantBon. It is raised before
        /// the reallocation and lowered in a finally block, so it drops back even when an exception
        /// is thrown. Calls made while it is at MaxEntrance (2) do nothing.
        /// </summary>
        int _reentrance = 0;
        #endregion

        #region Proprietes
        /// <summary>
        /// Metier sur la carte client (Carte normale ou carte fidélité)
        /// </summary>
        ralrifen_Clients.MetierCarteClient _MetierCarteClient;
        /// <summary>
        /// Total des points associé au client
        /// </summary>
        internal int _Totalpoint;
        /// <summary>
        /// Metier de l'etable LigVte
        /// </summary>
        internal TClassTable _LigVte;
        /// <summary>
        /// Journée de vente associée au MetierDebit
        /// </summary>
        internal MetierJourneeVente _MetierJourneeVente;
        /// <summary>
        /// Paramètre de vente
        /// </summary>
        TemplateObjet.ParamsControl.IParamsValues _ParamsValues;
        /// <summary>
        /// Permet d'aller chercher des informations dans la grille pos lorsque le debit est mis en attente ou recupérer.
        /// </summary>
        internal bool MetaFonction = false;
        /// <summary>
        /// Si True, le debit parler une Annulation
        /// </summary>
        bool _Annulation = false;
        /// <summary>
        /// Si True, déclanche un affichage
        /// </summary>
        bool FinDebit = false;
        /// <summary>
        /// Groupe d'édition sur lequel il y a eu au moins un transfert.
        /// </summary>
        byte _GroupeEdit = byte.MaxValue;
        /// <summary>
        /// Si True le debit provient d'une importation
        /// </summary>
        bool _IFEntrant = false;
        /// <summary>
        /// Numero provisoire de ligvte dans le cas où l'on garde cet MetierDebit sur une ligvte temporaire
        /// </summary>
        internal long NumeroTmp = 0;
        /// <summary>
        /// Ticket en suspend
        /// </summary>
        bool IsPause = false;
        Vendeur _Vendeur = null;
        /// <summary>
        /// ClearClient calls Clear on this field without a null check, so it must be assigned
        /// before a card is removed from the ticket.
        /// </summary>
        ListeBons _ListeBons = null;
        /// <summary>
        /// Articles recemment acheté
        /// </summary>
        List<Recent> _ListRecent;
        /// <summary>
        /// Like _ListeBons, this field is cleared by ClearClient without a null check.
        /// </summary>
        EnComptes _EnComptes = null;
        #endregion

        #region Methodes

        /// <summary>
        /// Attribut une clé de résolution de conflit de LigVte
        /// </summary>
        public static long CalculTLRKey(ContexteMetier ContexteMetier)
        {
            // The static lock serialises key allocation across all debit instances, so two callers
            // cannot hand out the same keytlr value.
            lock (_lockobjet)
            {
                // The counter is seeded once per process. It takes the larger of the highest
                // keytlr already on ligvte (nulls counted as 0) and the value stored in maxtable
                // under 'keytlrligvte'. Later calls go on from the in-memory value.
                if (!_keytlr.HasValue)
                {

                    _keytlr = Convert.ToInt32(ContexteMetier.SQLReader("SELECT max(keytlr) FROM (SELECT max(COALESCE(keytlr, 0)) as keytlr FROM ligvte UNION SELECT max_no_interne::integer as keytlr FROM maxtable WHERE nomtable = 'keytlrligvte') as r"));
                }
                // At most 1000 unkeyed rows are taken per call, oldest first by t_dateinsert, with
                // heure used when t_dateinsert is null. The returned count tells the caller
                // whether rows were found.
                List<long> list = ContexteMetier.SqlQueryListInt64(string.Format("SELECT no_ligvte FROM ligvte WHERE keytlr is null ORDER BY COALESCE(t_dateinsert, heure)  limit 1000"));
                if (list.Count > 0)
                {
                    Instructions instructions = new Instructions();
                    foreach (long no_ligvte in list)
                    {
                        // Each row gets the next value. For example, with the counter at 500 and
                        // three rows, the rows receive 501, 502 and 503 and the counter ends at
                        // 503.
                        _keytlr = _keytlr + 1;
                        instructions.Add(new InsUpdateMagic("ligvte", new Field[] { new Field("keytlr", _keytlr) }, no_ligvte));
                    }
                    // The final counter is upserted into maxtable in the same batch, so a later
                    // seeding read starts no lower than the keys just assigned.
                    instructions.Add(new InstSQL(string.Format("INSERT INTO maxtable (max_no_interne, nomtable) VALUES ({0}, 'keytlrligvte') ON CONFLICT (nomtable) DO  UPDATE SET max_no_interne = {0}", _keytlr)));
                    RepCommon.Constantes.RepPriorities rp = RepCommon.Constantes.RepPriorities.Low;
                    RepCommon.Constantes.JobTypes jt = RepCommon.Constantes.JobTypes.SQL;
                    // All updates go out together as one low-priority SQL job through the
                    // replicator instead of being run here.
                    ContexteMetier.SendToReplicateur(100, instructions, rp, jt, null, false);
                }
                // Returns how many rows were keyed in this call, or 0 when none lacked a key. The
                // in-memory counter only moves when rows were found.
                return list.Count;
            }
        }

        /// <summary>
        /// Attribue chèques auto en fin de debit
        /// </summary>
        private List<ralrifen_GestionStock.Metier.Vente.MetierBon> ChequeAutoFinDeTicket(ContexteMetier ContexteMetier)
        {
            // An empty list is the "no voucher" result for every early exit below and for an
            // amount that stays at 0.
            List<ralrifen_GestionStock.Metier.Vente.MetierBon> r = new List<ralrifen_GestionStock.Metier.Vente.MetierBon>();
            if (_MetierJourneeVente._MetierParamCHAuto == null)
                return r;
            ralrifen_Clients.TOptionChAuto otca = _MetierJourneeVente._MetierParamCHAuto.OptionChAuto;
            if (otca.TypeChAuto == ralrifen_Clients.TypeChAuto.Aucun)
                return r;
            // Reads the ticket's discount total and its loyalty payment line. A loyalty line whose
            // TagValide is false counts as no loyalty.
            decimal Remise = RechercherRemise(null);
            ModReg ModRemise = RechercherRemise(ComportementReglement.Type_FIDELITE);
            if (ModRemise != null && !ModRemise.TagValide)
                ModRemise = null;
            // The options can refuse the voucher when the ticket already carries a discount or a
            // valid loyalty payment.
            if ((otca.SansRemise && Remise != 0) || (otca.SansFidelite && ModRemise != null))
                return r;
            HashSet<long> HashFam = new HashSet<long>();
            HashSet<long> HashCrit = new HashSet<long>();
            // With a filter, the saved XML filter is applied in SQL to the ticket's model criteria
            // and sub-families. The ids that pass fill HashCrit and HashFam for the line test
            // further down.
            if (otca.Filtre)
            {
                FilterComponent fltr = ContexteMetier.CreateFilter();
                fltr.XMLFilter = otca.DonneeFiltre;
                List<long> lcritmod = new List<long>();
                List<long> lsousfam = new List<long>();
                foreach (DetVte detail in GetDetVtes())
                {
                    if (detail.GetNoCritMod().HasValue)
                        lcritmod.Add(detail.GetNoCritMod().Value);
                    // Sub-families are gathered only from non-criterion lines, because criterion
                    // lines are matched by their criterion id.
                    if (!detail.IsCritMod)
                    {
                        if (detail.GetNoSousFamille().HasValue)
                            lsousfam.Add(detail.GetNoSousFamille().Value);
                    }
                }
                if (lcritmod.Count > 0)
                {
                    string query = string.Format("SELECT no_critmod FROM critmod AS c LEFT JOIN modele AS m USING(no_modele) WHERE c.no_critmod IN ({0})", StringSQL.GenerationIN(lcritmod));
                    fltr.FilterQuery(query);
                    string SQLFilter = fltr.SQLFilter;
                    // The filter condition is appended only when it is not empty. Otherwise every
                    // listed id passes.
                    if (SQLFilter != "")
                        query += " AND " + SQLFilter;
                    ContexteMetier.SQLReader(query, delegate(SQLReaderResult data)
                    {
                        if (!HashCrit.Contains(data.DataReader.GetInt64(0)))
                            HashCrit.Add(data.DataReader.GetInt64(0));
                    });
                }

                if (lsousfam.Count > 0)
                {
                    string query2 = string.Format("SELECT sf.no_sous_famille FROM sous_famille AS sf WHERE sf.no_sous_famille IN ({0})", StringSQL.GenerationIN(lsousfam));
                    fltr.FilterQuery(query2);
                    string SQLFilter2 = fltr.SQLFilter;
                    if (SQLFilter2 != "")
                        query2 += " AND " + SQLFilter2;
                    ContexteMetier.SQLReader(query2, delegate(SQLReaderResult data)
                    {
                        if (!HashFam.Contains(data.DataReader.GetInt64(0)))
                            HashFam.Add(data.DataReader.GetInt64(0));
                    });
                }

            }
            decimal PVTSaisie = 0;
            decimal TTCReel = 0;
            foreach (DetVte dt in GetDetVtes())
            {
                // Line test under a filter. A line that is neither IsVteRFS nor a criterion line
                // counts only when ArtErr is set. A criterion line needs its id in HashCrit, and
                // any other line needs its sub-family in HashFam.
                if (otca.Filtre)
                {
                    if (!dt.IsVteRFS && !dt.IsCritMod)
                    {
                        if (otca.ArtErr)
                        {

                        }
                        else
                            continue;
                    }
                    else
                    {
                        if (dt.IsCritMod)
                        {
                            if (!HashCrit.Contains(dt.GetNoCritMod().Value))
                                continue;
                        }
                        else
                        {
                            if (!HashFam.Contains(dt.GetNoSousFamille().Value))
                                continue;
                        }
                    }
                }
                // PVTSaisie is the base compared with the thresholds, and TTCReel is the base for
                // percentage amounts. The first mode adds every line to both. The second leaves
                // sale or promotion lines out of both. The third keeps them in PVTSaisie but
                // leaves them out of TTCReel.
                switch (otca.CalculChAuto)
                {
                    case ralrifen_Clients.CalculChAuto.PVTsaisi_Promo_Fid:
                        PVTSaisie += dt.PVTSaisie;
                        TTCReel += dt.PVTTTC_Reel;
                        break;
                    case ralrifen_Clients.CalculChAuto.PVTsaisi_Promo_Fid_sans_Solde:
                        if (!dt.IsSoldeOrPromo)
                        {
                            PVTSaisie += dt.PVTSaisie;
                            TTCReel += dt.PVTTTC_Reel;
                        }
                        break;
                    case ralrifen_Clients.CalculChAuto.PVTsaisi_sans_Promo_Fid:
                        PVTSaisie += dt.PVTSaisie;
                        if (!dt.IsSoldeOrPromo)
                            TTCReel += dt.PVTTTC_Reel;
                        break;
                }

            }
            // montant stays at 0 when no tier is reached, or when the voucher type has no case
            // below.
            decimal montant = 0;
            switch (otca.TypeChAuto)
            {
                case ralrifen_Clients.TypeChAuto.Pourcentage_sup_seuil:
                    {
                        // Tiers are scanned from the last one down, and the first tier whose Seuil
                        // is at most PVTSaisie is used. With ascending tiers, this picks the
                        // highest tier reached.
                        for (int i = otca.NbPalier - 1; i >= 0; i--)
                        {
                            if (otca.Paliers[i].Seuil <= PVTSaisie)
                            {
                                // Only the top tier repeats, and only when Repeat is set. The
                                // amount is its Remise times the number of whole thresholds
                                // reached. For example, Seuil 100, Remise 10 and PVTSaisie 350
                                // give Truncate(3.5) = 3, times 10 = 30. A zero threshold leaves
                                // the amount at 0 instead of dividing.
                                if (i == otca.NbPalier - 1 && otca.Repeat)
                                {
                                    if (otca.Paliers[i].Seuil > 0)
                                        montant = Math.Truncate(PVTSaisie / otca.Paliers[i].Seuil) * otca.Paliers[i].Remise;
                                }
                                else
                                    montant = otca.Paliers[i].Remise;
                                break;
                            }
                        }
                    }
                    break;
                // The tier's Remise is kept as a percentage here and stored with SetBonP100 rather
                // than as an amount.
                case ralrifen_Clients.TypeChAuto.Pourcentage_Suivant_Achat:
                    {
                        for (int i = otca.NbPalier - 1; i >= 0; i--)
                        {
                            if (otca.Paliers[i].Seuil <= PVTSaisie)
                            {
                                montant = otca.Paliers[i].Remise;
                                break;
                            }
                        }
                    }
                    break;
                case ralrifen_Clients.TypeChAuto.Pourcentage_Inf_Seuil:
                    {
                        for (int i = otca.NbPalier - 1; i >= 0; i--)
                        {
                            if (otca.Paliers[i].Seuil <= PVTSaisie)
                            {
                                // The tier percentage is applied to TTCReel and rounded to the
                                // local decimal size. For example, TTCReel 80 at 5 percent gives
                                // 4.
                                montant = otca.Arrondi.Round(TTCReel * otca.Paliers[i].Remise / 100, Parametre.CurrentUser.Params.LocalComportement.TailleDecimal);
                                break;
                            }
                        }
                    }
                    break;
            }

            // A voucher is created only for a positive amount.
            if (montant > 0)
            {
                ralrifen_GestionStock.Metier.Vente.MetierBon bon = new ralrifen_GestionStock.Metier.Vente.MetierBon();
                bon.SetBonDateEmis(ContexteMetier, _MetierJourneeVente.GetEntVteDateVte());
                bon.SetBonNoMonnaies(_MetierJourneeVente.MonnaiesMagasin.GetPariteNoMonnaies());
                if (otca.TypeChAuto == ralrifen_Clients.TypeChAuto.Pourcentage_Suivant_Achat)
                    bon.SetBonP100(montant);
                else
                    bon.SetBonMontant(montant);
                bon.SetBonTypeBon(ContexteMetier, TemplateObjet.TType_Bon.ChAuto);
                bon.SetBonLibelle(LoadPack.StringFormat("Création en fin de ticket : {0:d}", bon.GetBonDateEmis()));
                // Value 2 is ORed into the current flag, so the other bits are kept.
                bon.SetBonFlag((2 | bon.GetBonFlag()));
                if (IsMembre())
                {
                    bon.SetBonNoMembre(MetierCarteClient.GetCarteClientNoMembre());
                }
                r.Add(bon);
                _LigVte.LienTClassTable("no_ligvte", bon, 0);
                // The issue date stays the sale date unless the option is a fixed date (DDEnJour
                // false) or a non-zero day offset. For example, DDNJour 7 moves it one week past
                // the sale date.
                if ((otca.DDEnJour == false) || (otca.DDNJour != 0))
                {
                    if (otca.DDEnJour == true)
                        bon.SetBonDateEmis(ContexteMetier, MetierJourneeVente.GetEntVteDateVte().AddDays(otca.DDNJour));
                    else
                        bon.SetBonDateEmis(ContexteMetier, otca.DDDateFixe);
                }
                // The validity date is set under the same rule: DFNJour days after the sale date,
                // or DFDateFixe when DFEnJour is false.
                if ((otca.DFEnJour == false) || (otca.DFNJour != 0))
                {
                    if (otca.DFEnJour == true)
                        bon.SetBonDateValidite(MetierJourneeVente.GetEntVteDateVte().AddDays(otca.DFNJour));
                    else
                        bon.SetBonDateValidite(otca.DFDateFixe);
                }
            }
            return r;
        }


        /// <summary>
        /// Liste des cartes CP qui doivent être UPDATE à la validation du debit.
        /// </summary>
        public List<MetierCPCarte> LCPCarte
        {
            get
            {
                // Returns the list itself, not a copy, so callers share the instance that
                // ClearClient empties.
                lock (this)
                {
                    return _ListeCPCarte;
                }
            }
        }


        /// <summary>
        /// Adds a prepaid-card article line for the card's parameter. The article sizes of the
        /// parameter's model in this store are read in size order. The first row is the default,
        /// and a row whose pva equals the card value replaces it. For example, sizes priced 20, 50
        /// and 100 with a card value of 50 select the 50 size. Returns null when no row comes back,
        /// and throws when the parameter is not loaded for the sale day.
        /// </summary>
        public DetVte AddCPCarte(ContexteMetier ContexteMetier, ralrifen_GestionStock.QueVeuxTu.RetourCarteInterne CarteInterne)
        {
            if (_MetierJourneeVente._DicParam.ContainsKey(CarteInterne.No_CP_Param))
            {
                long no_critmod = _MetierJourneeVente._DicParam[CarteInterne.No_CP_Param].GetCPParamNoCritMod();
                long? nolibtaille = null;
                string code = "";
                System.Text.StringBuilder query = new System.Text.StringBuilder();
                query.Append("SELECT ");
                query.Append("a.no_libtaille, a.pva, MAX(c.code) ");
                query.Append("FROM article AS a ");
                query.Append("LEFT JOIN libtaille AS lt ON(lt.no_libtaille = a.no_libtaille) ");
                query.Append("LEFT JOIN critcode AS cc ON(cc.no_libtaille = a.no_libtaille AND cc.no_critmod = a.no_critmod) ");
                query.Append("LEFT JOIN code AS c ON(cc.no_code = c.no_code) ");
                query.AppendFormat("WHERE a.no_magasin = '{0}' AND a.no_critmod = '{1}' AND c.type = 0 ", _MetierJourneeVente.GetEntVteNoMagasin(), no_critmod);
                query.Append("GROUP BY a.no_libtaille, a.pva, lt.ordre ");
                query.Append("ORDER BY lt.ordre ");
                ContexteMetier.SQLReader(query.ToString(), delegate(SQLReaderResult data)
                {
                    if (!nolibtaille.HasValue)
                    {
                        nolibtaille = data.DataReader.GetInt64(0);
                        code = data.DataReader.GetString(2);
                    }
                    // A later row with the same price overwrites an earlier one, so the last
                    // matching size wins.
                    if (data.DataReader.GetDecimal(1) == CarteInterne.Valeur)
                    {
                        nolibtaille = data.DataReader.GetInt64(0);
                        code = data.DataReader.GetString(2);
                    }
                });
                if (nolibtaille.HasValue)
                {
                    DetVte detail = this.AddDetail(ContexteMetier, no_critmod, nolibtaille, code, ralrifen_GestionStock.QueVeuxTu.TAction.CartePrepayee, 1, (decimal?)CarteInterne.Valeur);
                    // The new detail line then loads or creates the card record for No_CP_Carte.
                    detail.CreateOrLoadCPCarte(ContexteMetier, CarteInterne.No_CP_Carte);
                    return detail;
                }
            }
            else
            {
                throw new UEG_Exception(0x01000093, new object[] { });
            }
            return null;
        }

        /// <summary>
        /// Payment line of type "cpp", paid with the prepaid card found by its code. A null montant
        /// is handed to SetMontant as it is.
        /// </summary>
        public ModReg AddRegCPCarte(ContexteMetier ContexteMetier, string code, decimal? montant = null)
        {
            ModReg ligbon = AddModReg("cpp", null, null, null, null);
            MetierCPCarte metiercpcarte = MetierCPCarte.LoadFromCPCarte(ContexteMetier, code);
            ligbon.MetierCPCarte = metiercpcarte;
            ligbon.SetMontant(montant);
            return ligbon;
        }

        /// <summary>
        /// Same as the code overload, but the card is loaded by its number. No_CP_Carte.Value
        /// throws when the number is null.
        /// </summary>
        public ModReg AddRegCPCarte(ContexteMetier ContexteMetier, ralrifen_GestionStock.QueVeuxTu.RetourCarteInterne CarteInterne)
        {
            ModReg ligbon = AddModReg("cpp", null, null, null, null);
            MetierCPCarte metiercpcarte = MetierCPCarte.LoadFromCPCarte(ContexteMetier, CarteInterne.No_CP_Carte.Value);
            ligbon.MetierCPCarte = metiercpcarte;
            ligbon.SetMontant(null);
            return ligbon;
        }

        /// <summary>
        /// Recharge line of type "rpp". Finding the card and applying the amount is left to
        /// ModReg.RechercheCPCarte, here by card number and below by code.
        /// </summary>
        public ModReg AddRechargeCPCarte(ContexteMetier ContexteMetier, long No_CP_Carte, decimal? Montant = null)
        {
            ModReg ligbon = AddModReg("rpp", null, null, null, null);
            ligbon.RechercheCPCarte(ContexteMetier, No_CP_Carte, Montant);
            return ligbon;
        }

        public ModReg AddRechargeCPCarte(ContexteMetier ContexteMetier, string code, decimal? Montant = null)
        {
            ModReg ligbon = AddModReg("rpp", null, null, null, null);
            ligbon.RechercheCPCarte(ContexteMetier, code, Montant);
            return ligbon;
        }

        /// <summary>
        /// Lists the prepaid cards of the given members that can be used in this store. They must
        /// not be quarantined or locked, must have a positive value and must have started by the
        /// sale date. Their validity date must be empty or no earlier than one month before the
        /// sale date. Each id is then loaded as a full MetierCPCarte.
        /// </summary>
        List<MetierCPCarte> LoadListCPCarte(ContexteMetier ContexteMetier, List<long> No_Membres)
        {
            List<long> cp_cartes = new List<long>();
            ContexteMetier.SQLReader(
                string.Format("SELECT no_cp_carte FROM cp_carte LEFT JOIN cp_magasin USING(no_cp_param) WHERE no_membre IN({0}) and (date_validite is null or date_validite >= '{1}') and quarantaine = 0 and date_depart <= '{2}' AND no_magasin = {3} and not verrou and valeur > 0",
                StringSQL.GenerationIN(No_Membres),
                StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte().AddMonths(-1)),
                StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte()),
                _MetierJourneeVente.GetEntVteNoMagasin()),
                delegate(SQLReaderResult data)
                {
                    cp_cartes.Add(data.DataReader.GetInt64(0));
                });
            List<MetierCPCarte> ret = new List<MetierCPCarte>();
            foreach (long no_cp_carte in cp_cartes)
            {
                ret.Add(MetierCPCarte.LoadFromCPCarte(ContexteMetier, no_cp_carte));
            }
            return ret;
        }
        /// <summary>
        /// Attention, Le bon n'est pas cree mais référencé dans le MetierDebit.
        /// </summary>
        public ModReg AddBonModReg(ContexteMetier ContexteMetier, string Code_Bon)
        {
            // The code is trimmed and stripped of leading zeros before the lookup, so "000123" and
            // "123" find the same voucher. Quotes are doubled for the SQL literal. Returns null
            // when the lookup yields null.
            long? no_bon = (long?)ContexteMetier.SQLReader(string.Format("SELECT no_bon FROM bon LEFT JOIN code USING(no_code) WHERE code = '{0}'", Code_Bon.Trim().TrimStart(new char[] { '0' }).Replace("'", "''")));
            if (no_bon != null)
            {
                return AddBonModReg(ContexteMetier, (long)no_bon);
            }
            return null;
        }
        /// <summary>
        /// Attention, Le bon n'est pas cree mais référencé dans le MetierDebit.
        /// </summary>
        public ModReg AddBonModReg(ContexteMetier ContexteMetier, long no_bon)
        {
            // A voucher whose currency differs from the sale day's currency is refused with null.
            ralrifen_GestionStock.Metier.Vente.MetierBon BonBase = ralrifen_GestionStock.Metier.Vente.MetierBon.LoadFromBon(ContexteMetier, no_bon);
            long monnaieEuroBon = BonBase.GetBonNoMonnaies();
            long? euro = _MetierJourneeVente.GetNoMonnaies();
            //Bon non géré par le magasin
            if (monnaieEuroBon != euro)
                return null;
            // If the ticket already has a line with the same payment type and the same voucher
            // code, that line's amount is recalculated and the line is returned. Adding the same
            // voucher twice therefore gives no second line.
            foreach (TClassTable line in _LigVte.GetTables("modreg"))
            {
                ModReg ligbon = new ModReg(this, (TClassTable)line);
                if (ligbon.TypeReglement == BonBase.GetTypeReglementBon())
                {
                    ralrifen_GestionStock.Metier.Vente.MetierBon bon = ligbon.GetMetierRetourBon();
                    if (bon != null)
                    {
                        if (BonBase.GetBonCode() == bon.GetBonCode())
                        {
                            RecalculMontantBon(ligbon);
                            return ligbon;
                        }
                    }
                }
            }
            // Otherwise a new line is created with the bon flag combined with the voucher's own
            // payment type, starting at 0. The EvRg handler recalculates its amount each time the
            // line raises that event, and one recalculation runs straight away.
            ModReg myligbon = AddModReg(ComportementReglement.bon | (ComportementReglement)BonBase.GetTypeReglementBon(), 0m);
            myligbon.EvRg += new EventHandler(delegate(object sender, EventArgs e)
            {
                ModReg tAV_ModReg = (ModReg)sender;
                RecalculMontantBon(tAV_ModReg);
            });
            myligbon.SetBon(BonBase, TypeRW.Write);
            RecalculMontantBon(myligbon);
            return myligbon;
        }
        /// <summary>
        /// Recalcul le montant d'un bon d'achat lorsque le total du ticket change
        /// </summary>
        /// <param name="ligbon"></param>
        private void RecalculMontantBon(ModReg ligbon)
        {
            // Nothing is recalculated on a cancellation, once the ticket row has a no_ligvte, or
            // when ArretAutoFinDebit returns true.
            if (GetAnnulation())
                return;
            if (_LigVte["no_ligvte"] != null)
                return;
            if (ArretAutoFinDebit())
                return;
            ralrifen_GestionStock.Metier.Vente.MetierBon bonaffecter = ligbon.GetMetierRetourBon();
            TType_Bon typebon = bonaffecter.GetBonTypeBon();
            // Credit notes, returned automatic vouchers and miscellaneous-debtor vouchers always
            // take their full amount.
            switch (typebon)
            {
                case TType_Bon.Avoir:
                case TType_Bon.RetourChAuto:
                case TType_Bon.DebiteursDivers:
                    ligbon._ModReg["rg"] = bonaffecter.GetBonMontant();
                    return;
                default:
                    break;
            }
            // On an import, an amount already set on the line is kept. The voucher amount is only
            // filled in when the line is empty or 0.
            if (_MetierJourneeVente.Importation && !ArretAutoFinDebit())
            {
                if (_LigVte["no_ligvte"] == null)
                {
                    if (ligbon._ModReg["rg"] == null || (decimal)ligbon._ModReg["rg"] == 0m)
                        ligbon._ModReg["rg"] = bonaffecter.GetBonMontant();
                    return;
                }
            }
            #region decoupage des chèques cadeaux

            // When ParamsChequecadeauNonSecable is false, a gift cheque takes its face amount and
            // no reallocation runs.
            if ((bonaffecter.GetBonTypeBon() == TType_Bon.ChCadeau) && (!_ParamsValues.GetBool("ParamsChequecadeauNonSecable")))
            {
                ligbon._ModReg["rg"] = bonaffecter.GetBonMontant();
                return;
            }
            #endregion
            lock (this)
            {
                // The reallocation runs at most MaxEntrance levels deep. Deeper calls leave the
                // amounts unchanged and skip AddFidelite.
                if (_reentrance < MaxEntrance)
                {
                    _reentrance++;
                    try
                    {
                        // Gathers every gift-cheque line, plus automatic-voucher lines when
                        // ParamsChequecadeauNonSecable is set. The lines are then sorted by
                        // rounded voucher amount in ascending order, so the smaller vouchers are
                        // handled first.
                        List<KeyValuePair<ModReg, ralrifen_GestionStock.Metier.Vente.MetierBon>> LModRegBon = new List<KeyValuePair<ModReg, ralrifen_GestionStock.Metier.Vente.MetierBon>>();
                        foreach (TClassTable line in _LigVte.GetTables("modreg"))
                        {
                            ModReg ligbon2 = new ModReg(this, line);
                            ralrifen_GestionStock.Metier.Vente.MetierBon bon = ligbon2.GetMetierRetourBon();
                            if (bon != null)
                            {
                                if (bon.GetBonTypeBon() == TType_Bon.ChCadeau || (bon.GetBonTypeBon() == TType_Bon.ChAuto && _ParamsValues.GetBool("ParamsChequecadeauNonSecable")))
                                {
                                    LModRegBon.Add(new KeyValuePair<ModReg, ralrifen_GestionStock.Metier.Vente.MetierBon>(ligbon2, bon));
                                }
                            }
                        }
                        LModRegBon.Sort(delegate(KeyValuePair<ModReg, ralrifen_GestionStock.Metier.Vente.MetierBon> x, KeyValuePair<ModReg, ralrifen_GestionStock.Metier.Vente.MetierBon> y)
                        { return x.Value.GetBonMontant(0, _MetierJourneeVente.GetArrondiRemise(), _ParamsValues.LocalComportement.TailleDecimal).CompareTo(y.Value.GetBonMontant(0, _MetierJourneeVente.GetArrondiRemise(), _ParamsValues.LocalComportement.TailleDecimal)); });
                        // total is the detail total minus GetTotalRegNegatif for this line and
                        // minus RechercherRemiseSansRremiseP100(null). dejareg starts at the same
                        // figure without that discount. It is passed by reference, so each
                        // GetMontant call can carry a running figure on to the next voucher.
                        decimal total = (GetTotalDetail() - GetTotalRegNegatif(ligbon) - RechercherRemiseSansRremiseP100(null));
                        decimal dejareg = (GetTotalDetail() - GetTotalRegNegatif(ligbon));
                        decimal resteradecouper = dejareg;
                        foreach (KeyValuePair<ModReg, ralrifen_GestionStock.Metier.Vente.MetierBon> pair in LModRegBon)
                        {
                            pair.Key._ModReg["rg"] = pair.Value.GetMontant(total, ref dejareg, resteradecouper, _MetierJourneeVente.GetArrondiRemise(), _ParamsValues.LocalComportement.TailleDecimal, _ParamsValues.GetBool("ParamsChequecadeauNonSecable"), _ParamsValues.LocalComportement.OptionVente.SeuilRb);
                            ModReg mod = new ModReg(this, pair.Key._ModReg);
                            // A line is marked valid only when its allocated amount is non-null
                            // and non-zero. A voucher given nothing stays on the ticket but is not
                            // validated.
                            mod.TagValide = pair.Key._ModReg["rg"] != null && (decimal)pair.Key._ModReg["rg"] != 0m;
                        }
                        // If no line qualified for the reallocation, the voucher being
                        // recalculated takes its full amount.
                        if (LModRegBon.Count == 0)
                            ligbon._ModReg["rg"] = bonaffecter.GetBonMontant();
                    }
                    finally
                    {
                        _reentrance--;
                    }
                    // AddFidelite runs once the depth counter has been lowered, while the instance
                    // lock is still held.
                    AddFidelite();
                }
            }
        }
        /// <summary>
        /// Renvoi les bons crees (en entrer ou sortie) durant le MetierDebit.
        /// </summary>
        public List<ralrifen_GestionStock.Metier.Vente.MetierBon> GetBonDebit(ContexteMetier ContexteMetier)
        {
            // Vouchers created by the payment lines come first, followed by the entries held in
            // _Listbon.
            List<ralrifen_GestionStock.Metier.Vente.MetierBon> ListBon = new List<ralrifen_GestionStock.Metier.Vente.MetierBon>();
            foreach (ModReg ligbon in GetModRegs(true))
            {
                ralrifen_GestionStock.Metier.Vente.MetierBon b = ligbon.GetMetierCreateBon(ContexteMetier);
                if (b != null)
                    ListBon.Add(b);
            }
            ListBon.AddRange(_Listbon);
            return ListBon;
        }

        /// <summary>
        /// Renvoi les bons retour
        /// </summary>
        public List<ralrifen_GestionStock.Metier.Vente.MetierBon> GetBonRetour()
        {
            // Same walk as GetBonDebit but collects the vouchers used as payment. _Listbon is
            // appended here too, so its entries appear in both lists.
            List<ralrifen_GestionStock.Metier.Vente.MetierBon> ListBon = new List<ralrifen_GestionStock.Metier.Vente.MetierBon>();
            foreach (ModReg ligbon in GetModRegs(true))
            {
                ralrifen_GestionStock.Metier.Vente.MetierBon b = ligbon.GetMetierRetourBon();
                if (b != null)
                    ListBon.Add(b);
            }
            ListBon.AddRange(_Listbon);
            return ListBon;
        }
        /// <summary>
        /// Test si une carte est presente
        /// </summary>
        public bool IsCarte()
        {
            // Tests the ticket row's no_carte, which AddCarte sets and clears together with
            // _MetierCarteClient.
            return _LigVte["no_carte"] != null;
        }
        /// <summary>
        /// Test si le porteur de la carte est membre.
        /// </summary>
        public bool IsMembre()
        {
            return _MetierCarteClient != null && _MetierCarteClient.IsMembre();
        }

        public ralrifen_Clients.MetierCarteClient MetierCarteClient
        {
            get
            {
                lock (this)
                {
                    return _MetierCarteClient;
                }
            }
        }

        /// <summary>
        /// Recherche une carte en fonction de son id dans la base de données.
        /// </summary>
        public ralrifen_Clients.MetierCarteClient AddCarte(ContexteMetier ContexteMetier, long No_Carte)
        {
            // Takes element [0] of the search result directly, so a card with this number must
            // exist.
            return AddCarte(ContexteMetier, LoadFromCarteClient(ContexteMetier, null, null, No_Carte)[0]);
        }

        /// <summary>
        /// Searches cards by whichever criteria are given and sorts them for this store and sale
        /// date. The first valid card is attached, or else the first inactive one. Cards that only
        /// land in ListCarteDate, or no match at all, return null and leave the ticket unchanged.
        /// </summary>
        public ralrifen_Clients.MetierCarteClient AddCarte(ContexteMetier ContexteMetier, long? No_FamilleClient = null, long? No_Membre = null, long? No_Carte = null, string CodeCarte = null, string Mail = null)
        {
            List<ralrifen_Clients.MetierCarteClient> ListCarteInactive;
            List<ralrifen_Clients.MetierCarteClient> ListCarteDate;
            List<ralrifen_Clients.MetierCarteClient> ListCarteValide;
            List<ralrifen_Clients.MetierCarteClient> ListeCarteClient = LoadFromCarteClient(ContexteMetier, No_FamilleClient, No_Membre, No_Carte, CodeCarte, Mail);
            ralrifen_Clients.MetierCarteClient.TriDesCartes(ContexteMetier, ListeCarteClient, out ListCarteValide, out ListCarteInactive, out ListCarteDate, _MetierJourneeVente.GetEntVteNoMagasin(), _MetierJourneeVente.GetEntVteDateVte());

            if (ListCarteValide.Count >= 1)
            {
                return AddCarte(ContexteMetier, ListCarteValide[0]);
            }
            else
            {
                if (ListCarteInactive.Count >= 1)
                    return AddCarte(ContexteMetier, ListCarteInactive[0]);
            }
            return null;
        }

        /// <summary>
        /// Set le porteur de carte du ticket.
        /// </summary>
        public ralrifen_Clients.MetierCarteClient AddCarte(ContexteMetier ContexteMetier, ralrifen_Clients.MetierCarteClient MetierCarteClient)
        {

            lock (this)
            {
                bool bChange = false;
                // When a card is already on the ticket, a new card counts as a change only if its
                // card number or its no_carte magic id differs. Passing null, or having no card
                // yet, always counts as a change.
                if (IsCarte() && MetierCarteClient != null)
                {
                    if (_MetierCarteClient.GetCarteNoCarte() != MetierCarteClient.GetCarteNoCarte() || _MetierCarteClient.GetPrincipalMagicField("no_carte").MagicID != MetierCarteClient.GetPrincipalMagicField("no_carte").MagicID)
                    {
                        _MetierCarteClient = MetierCarteClient;
                        bChange = true;
                    }
                }
                else
                {
                    _MetierCarteClient = MetierCarteClient;
                    bChange = true;
                }
                if (bChange == true)
                {
                    // A new card writes its no_carte and postal code and refilters the detail
                    // lines. A null card clears no_carte and all client state.
                    if (_MetierCarteClient != null)
                    {
                        _LigVte["no_carte"] = _MetierCarteClient.GetCarteClientNoCarte();
                        SetLigVteCodePostal(MetierCarteClient.GetMembreCodePostal());
                        Filtrage(ContexteMetier, GetDetVtes());
                    }
                    else
                    {
                        _LigVte["no_carte"] = null;
                        ClearClient();

                    }
                    // Every change resets gifts, removes payments tied to another member, then
                    // sets gifts again, in that order.
                    ResetCadeaux();
                    SuppressionRegClient();
                    SetCadeaux(ContexteMetier);
                }
            }
            // Returns the argument rather than the stored card, so the caller gets back what it
            // passed even when nothing changed.
            return MetierCarteClient;
        }

        /// <summary>
        /// Reinitialise le MetierDebit au statut client vierge
        /// </summary>
        void ClearClient()
        {
            // Only _ListRecent is checked for null. _ListeBons, _EnComptes and _ListeCPCarte are
            // cleared directly, then counters are zeroed and the postal code is emptied.
            if (_ListRecent != null)
                _ListRecent.Clear();
            _ListeBons.Clear();
            _EnComptes.Clear();
            _ListeCPCarte.Clear();
            CompteurAZero();
            SetLigVteCodePostal("");
        }
        /// <summary>
        /// Supprime les réglements liés au client.
        /// </summary>
        internal void SuppressionRegClient(bool Force = false)
        {
            foreach (ModReg ligbon in GetModRegs(false))
            {
                ralrifen_GestionStock.Metier.Vente.MetierBon bon = ligbon.GetMetierRetourBon();
                if (bon != null)
                {
                    long? bonnomembre = bon.GetBonNoMembre();
                    // A voucher payment is removed when Force is set, or when the voucher belongs
                    // to a member and the ticket has no member or a different one. For example, a
                    // voucher of member 12 on a ticket now carrying member 15 is removed. A
                    // voucher with no member is kept.
                    if (bonnomembre != null || Force)
                    {
                        bool different = true;
                        if (IsMembre() == true)
                        {
                            long? carteClientNoMembre = MetierCarteClient.GetCarteClientNoMembre();
                            long? bonnomembre2 = bon.GetBonNoMembre();
                            // The numbers count as the same when both are present and equal, or
                            // when both are null.
                            different = !(carteClientNoMembre == bonnomembre2 && (carteClientNoMembre != null) == (bonnomembre2 != null));
                        }
                        if (different || Force)
                        {
                            ligbon.Remove();
                            continue;
                        }
                    }
                }
                // A prepaid-card payment is removed unless the ticket has a member whose number
                // matches the card's member, and always when Force is set.
                if (ligbon.MetierCPCarte != null)
                {
                    bool different = true;
                    if (IsMembre() == true)
                    {
                        long? membre = ligbon.MetierCPCarte.GetCPCarteNoMembre();
                        long? carteClientNoMembre = MetierCarteClient.GetCarteClientNoMembre();
                        different = !(membre == carteClientNoMembre && (membre != null) == (carteClientNoMembre != null));
                    }
                    if (different || Force)
                    {
                        ligbon.Remove();
                        continue;
                    }
                }
                // Loyalty lines are kept but emptied under their own lock: gift info is dropped,
                // the amount is set to 0 and the line is marked not valid.
                if (ligbon.TypeReglement == ComportementReglement.Type_FIDELITE)
                    lock (ligbon)
                    {
                        ligbon.InfoCadeaux = null;
                        ligbon.Rg = 0m;
                        ligbon.TagValide = false;
                    }
            }
        }

        #endregion


    }
}
