/*
 * Finds the best set of automatic promotions for a sale and spreads their discounts over its
 * lines. Load reads the promotion groups valid for the sale day and store, each with units that
 * list the eligible critmod or sous_famille ids, and SetDebit attaches the sale. ValidePromo then
 * resets the automatic discounts, groups the matching lines through Recolte, and keeps only the
 * groups in which every unit has enough quantity. It then searches recursively for the chain of
 * group applications with the largest total discount. The winning list goes either onto a discount
 * payment entry or straight onto the line discounts, depending on OptionVente.Promotion. Load must
 * run before ValidePromo, because matching reads _PGroups.
 */
using RepCommon;
using RepGestionBase;
using RepGestionSQL;
using System;
using System.Collections.Generic;
using System.Text;
using static evroBex.PromoNF525;

namespace evroBex
{
    public class PromoNF525
    {
        /// <summary>
        /// Sale-day context: it supplies the date and store for Load, and the decimal size, the
        /// rounding rules and the Promotion option used by every discount calculation.
        /// </summary>
        private MetierJourneeVente _MetierJourneeVente;
        /// <summary>
        /// Sale whose lines are matched; it is null until SetDebit, and while it is null, Recolte
        /// and ValidePromo return at once.
        /// </summary>
        private MetierDebit _MetierDebit;
        /// <summary>
        /// User filter in XML form; Load turns it into extra SQL conditions on the promotion query.
        /// </summary>
        private readonly string _XMLFilterSession = "";
        /// <summary>
        /// Base queries that list critmod ids and sous_famille ids; Load appends each unit's own
        /// filter to them as a WHERE clause to build that unit's membership query.
        /// </summary>
        private readonly string        _QueryArticle = "";
        private readonly string        _QueryRFS = "";
        /// <summary>
        /// Promotion groups keyed by group number; Load replaces the whole dictionary at once.
        /// </summary>
        private Dictionary<string, PGroup> _PGroups = new Dictionary<string, PGroup>();
        /// <summary>
        /// Sale lines grouped by match key ("A" + critmod id or "F" + sous_famille id). Recolte
        /// fills it, and SetDebit and ValidePromo clear it, so it covers only the current sale.
        /// </summary>
        private Dictionary<string, GVente> _GVentes = new Dictionary<string, GVente>();

        public PromoNF525(MetierJourneeVente MetierJourneeVente, string XMLFilter)
        {
            _MetierJourneeVente = MetierJourneeVente;
            _XMLFilterSession = XMLFilter;
            StringBuilder requete = new StringBuilder();
            requete.Append("SELECT ");
            requete.Append("no_critmod ");
            requete.Append( "FROM critmod AS c ");
            requete.Append( "LEFT JOIN modele AS m ON(m.no_modele = c.no_modele) ");

            // Neither base query has a WHERE clause, so a unit filter can be attached with a plain
            // "WHERE".
            _QueryArticle = requete.ToString();

            requete = new StringBuilder();
            requete.Append("SELECT ");
            requete.Append("no_sous_famille ");
            requete.Append("FROM sous_famille AS sf ");
            _QueryRFS = requete.ToString();
        }

        /// <summary>
        /// Reads one row per promotion unit, builds the groups and their units, then runs each
        /// unit's membership queries to fill its id sets. The work is done on a local dictionary
        /// that is swapped into _PGroups only at the end, so matching never sees a partly built
        /// set.
        /// </summary>
        public void Load(ContexteMetier ContexteMetier)
        {
            StringBuilder requete = new StringBuilder();
            requete.Append("SELECT  ");
            requete.Append("pg.no_promogroup, pg.pourcentage, pg.libelle, pg.vterfs, pg.solde, pu.no_promounite, pu.qte, pu.filtrexml,pg.isnonlimite, pg.isfixe, pg.pvfixe, pg.isdernier, pg.IsRoundEuro ");
            requete.Append("FROM promounite AS pu ");
            requete.Append("LEFT JOIN promogroup AS pg ON(pu.no_promogroup = pg.no_promogroup) ");
            requete.Append("LEFT JOIN lotplan AS lp ON(lp.no_lotplan = pg.no_lotplan) ");
            requete.Append("LEFT JOIN lotplanmagasin AS lpm ON(lp.no_lotplan = lpm.no_lotplan) ");
            // Keeps only units whose lot plan covers the sale date, where an open start or end
            // counts as unbounded, and is linked to the sale's store.
            requete.AppendFormat("WHERE (lp.datedebut IS NULL OR lp.datedebut <= '{0}') AND (lp.datefin IS NULL OR lp.datefin >= '{0}') AND lpm.no_magasin = '{1}' ", StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte()), _MetierJourneeVente.GetEntVteNoMagasin());
            // The session filter is resolved against the promotion query, and any condition it
            // yields is ANDed onto that query.
            Filters.FilterComponent filterprom = new Filters.UserFilterComponent(ContexteMetier, _XMLFilterSession, requete.ToString());
            filterprom.FilterQuery(requete.ToString());
            string sqlfilter = filterprom.SQLFilter;
            if (sqlfilter != "")
            {
                requete.AppendFormat("AND {0} ", sqlfilter);
            }
            // These two components are prepared once against the base queries, then reused for
            // every row by swapping in that unit's XML filter.
            Filters.FilterComponent filterpromArticle = new Filters.UserFilterComponent(ContexteMetier, _XMLFilterSession);
            filterpromArticle.FilterQuery(_QueryArticle);
            Filters.FilterComponent filterpromRFS = new Filters.UserFilterComponent(ContexteMetier, _XMLFilterSession);
            filterpromRFS.FilterQuery(_QueryRFS);
            Dictionary<string, PGroup> promoGroups = new Dictionary<string, PGroup>();

            ContexteMetier.SQLReader(requete.ToString(), delegate (SQLReaderResult data)
            {
                string No_Promogroup = data.DataReader.GetString(0);
                // Rows of the same group arrive once per unit. The group's settings are read only
                // from its first row, and every row adds one unit to it.
                if (!promoGroups.ContainsKey(No_Promogroup))
                {
                    var pG = new PGroup();
                    // Pourcentage is later multiplied directly with prices, so it holds a
                    // fraction: 0.15 takes 15 off 100.
                    pG.Pourcentage = data.DataReader.GetDecimal(1);
                    pG.Libelle = data.DataReader.GetString(2);
                    pG.VteRFS = data.DataReader.GetBoolean(3);
                    pG.Solde = data.DataReader.GetBoolean(4);

                    pG.IsFixe = data.DataReader.GetBoolean(9);
                    pG.PvFixe = data.DataReader.GetDecimal(10);
                    pG.IsNonLimite = data.DataReader.GetBoolean(8);
                    pG.IsDernier = data.DataReader.GetBoolean(11);
                    pG.IsRoundEuro = data.DataReader.GetBoolean(12);
                    promoGroups.Add(No_Promogroup, pG);
                }
                // Each unit keeps a reference to its group, through which PromoValide and
                // _MaxGroup read the group's flags.
                var promoUnite = new PUnite(promoGroups[No_Promogroup]);
                promoUnite.No_PUnite = data.DataReader.GetString(5);
                promoUnite.Qte = data.DataReader.GetInt32(6);

                // Setting XMLFilter changes what SQLFilter returns. When it yields no condition,
                // the unit accepts every id returned by the base query.
                filterpromArticle.XMLFilter = data.DataReader.GetString(7);
                if (filterpromArticle.SQLFilter == "")
                {
                    promoUnite.RequeteArticle = _QueryArticle;
                }
                else
                {
                    promoUnite.RequeteArticle = string.Format("{0} WHERE {1}", _QueryArticle, filterpromArticle.SQLFilter);
                }
                // The sous_famille query is built only for groups with VteRFS. Recolte and
                // PromoValide skip VteRFS lines for the other groups, so their units never need
                // that query.
                if (promoGroups[No_Promogroup].VteRFS)
                {
                    filterpromRFS.XMLFilter = data.DataReader.GetString(7);
                    if (filterpromRFS.SQLFilter == "")
                    {
                        promoUnite.RequeteRFS = _QueryRFS;
                    }
                    else
                    {
                        promoUnite.RequeteRFS = string.Format("{0} WHERE {1}", _QueryRFS, filterpromRFS.SQLFilter);
                    }
                }
                promoGroups[No_Promogroup].PUnites.Add(promoUnite);
            });

            // Membership queries run after the reader above has finished: one query per unit for
            // critmod ids, plus one for sous_famille ids when the group has VteRFS.
            foreach (PGroup pGroup in promoGroups.Values)
            {
                foreach (PUnite promoUnite in pGroup.PUnites)
                {
                    ContexteMetier.SQLReader(promoUnite.RequeteArticle, delegate (SQLReaderResult data)
                    {
                        promoUnite.AddCritMod(data.DataReader.GetInt64(0));
                    });
                    if (pGroup.VteRFS)
                    {
                        ContexteMetier.SQLReader(promoUnite.RequeteRFS, delegate (SQLReaderResult data)
                        {
                            promoUnite.AddSousFamille(data.DataReader.GetInt64(0));
                        });
                    }
                }
            }
            // Replaces the whole group set in a single assignment, under a lock on this instance.
            lock (this)
            {
                _PGroups = promoGroups;
            }
        }

        /// <summary>
        /// Groups the sale's lines into _GVentes by match key and records, for each key, which
        /// promotion units accept it. Lines removed with quarantine are ignored, and so are
        /// non-VteRFS lines without a critmod.
        /// </summary>
        internal void Recolte()
        {
            if (_MetierDebit == null)
            {
                return;
            }
            foreach (MetierDebit.DetVte detVte in _MetierDebit.GetDetVtes())
            {
                if (detVte.GetQuarantaine() == TypeQuarantaine.SupprimeSortie)
                {
                    continue;
                }
                string key = "";
                // VteRFS lines are keyed by sous_famille and the others by critmod, so the two
                // kinds never share a key.
                if (detVte.IsVteRFS)
                {
                    key = "F" + detVte.GetNoSousFamille().Value.ToString();
                }
                else
                {
                    if (!detVte.IsCritMod)
                    {
                        continue;
                    }
                    key = "A" + detVte.GetNoCritMod().Value.ToString();
                }
                // Every line is matched, so later lines with the same key may add units to the
                // key's unit list.
                if (_GVentes.ContainsKey(key))
                {
                    _GVentes[key].AddDetVte(detVte);
                }
                {
                    foreach (PGroup pGroup in _PGroups.Values)
                    {
                        // Lines that are already IsSoldeOrPromo count only for groups with Solde
                        // set, and VteRFS lines count only for groups with VteRFS.
                        if (detVte.IsSoldeOrPromo)
                        {
                            if (!pGroup.Solde)
                            {
                                continue;
                            }
                        }
                        if (detVte.IsVteRFS)
                        {
                            if (!pGroup.VteRFS)
                            {
                                continue;
                            }
                        }
                        foreach (PUnite pUnite in pGroup.PUnites)
                        {
                            bool exist = false;
                            if (detVte.IsVteRFS)
                            {
                                exist = pUnite.ExisteRFS(detVte.GetNoSousFamille().Value);
                            }
                            else
                            {
                                if (!detVte.IsCritMod)
                                {
                                    continue;
                                }
                                exist = pUnite.ExisteCritMod(detVte.GetNoCritMod().Value);
                            }
                            if (exist)
                            {
                                // A key gets a GVente only when some unit accepts it, and each
                                // unit is listed once per key however many lines matched it.
                                if (!_GVentes.ContainsKey(key))
                                {
                                    var gVente = new GVente(key);
                                    _GVentes.Add(key, gVente);
                                }
                                if (!_GVentes[key].PUnites.Contains(pUnite))
                                {
                                    _GVentes[key].PUnites.Add(pUnite);
                                }
                                _GVentes[key].AddDetVte(detVte);
                            }
                        }
                    }
                }
            }
        }

        public void SetDebit(MetierDebit MetierDebit)
        {
            // Switching to another sale drops the groupings built for the previous one.
            _GVentes.Clear();
            _MetierDebit = MetierDebit;
        }

        /// <summary>
        /// Turns _GVentes into candidates per group and unit. Each accepted line is expanded into
        /// one index per unit of its quantity, using the same quarantine, Solde and VteRFS rules as
        /// Recolte.
        /// </summary>
        private List<PEncours> PromoValide()
        {

            Dictionary<string, GVente> dicGVente =_GVentes;

            Dictionary<PGroup, Dictionary<PUnite, PossibleGroup>> dicPossible = new Dictionary<PGroup, Dictionary<PUnite, PossibleGroup>>();

            foreach (GVente gVente in dicGVente.Values)
            {
                foreach (PUnite pUnite in gVente.PUnites)
                {
                    PGroup pGroup = pUnite.Parent;
                    foreach (MetierDebit.DetVte detVte in gVente.DetVtes.Keys)
                    {
                        if (detVte.GetQuarantaine() == TypeQuarantaine.SupprimeSortie)
                        {
                            continue;
                        }

                        if (detVte.IsSoldeOrPromo)
                        {
                            if (!pGroup.Solde)
                            {
                                continue;
                            }
                        }

                        if (detVte.IsVteRFS)
                        {
                            if (!pGroup.VteRFS)
                            {
                                continue;
                            }
                        }

                        if (!dicPossible.ContainsKey(pGroup))
                        {
                            dicPossible.Add(pGroup, new Dictionary<PUnite, PossibleGroup>());
                        }
                        if (!dicPossible[pGroup].ContainsKey(pUnite))
                        {
                            var possibleGroup = new PossibleGroup(pUnite);
                            dicPossible[pGroup].Add(pUnite, possibleGroup);
                        }
                        dicPossible[pGroup][pUnite].AddDetVte(detVte);
                    }
                }
            }
            // A group survives only if every one of its units has candidates whose summed quantity
            // reaches the unit's Qte. Negative-quantity lines count -1 per index, so they lower
            // the sum: a unit needing 2, with lines of +2 and -1, reaches 1 and drops its group.
            List<PGroup> aSupprimer = new List<PGroup>();
            foreach(var o in dicPossible)
            {
                // The counts differ when at least one of the group's units matched no line.
                if(o.Key.PUnites.Count != o.Value.Count)
                {
                    aSupprimer.Add(o.Key);
                    continue;
                }

                foreach(PUnite pUnite in o.Key.PUnites)
                {
                    if(!o.Value.ContainsKey(pUnite))
                    {
                        aSupprimer.Add(o.Key);
                        break;
                    }
                    // Indices are sorted by price, most expensive first, once per candidate;
                    // _MaxGroup depends on this order.
                    if(!o.Value[pUnite].Trier)
                    {
                        o.Value[pUnite].Indices.Sort(_SortIndice);
                        o.Value[pUnite].Trier = true;
                    }

                    int qte = 0;
                    foreach(PossibleGroup.Indice indice in o.Value[pUnite].Indices)
                    {
                        if (indice.DetVte.GetQuarantaine() == TypeQuarantaine.SupprimeSortie)
                        {
                            continue;
                        }
                        qte += indice.Qte;
                    }
                    // A unit with a Qte of zero or below always drops its group, which also
                    // ensures that every later application uses at least one index.
                    if(qte < pUnite.Qte || pUnite.Qte <= 0)
                    {
                        aSupprimer.Add(o.Key);
                        break;
                    }
                }
            }
            // Removal happens after the loop, because a dictionary cannot be changed while it is
            // being enumerated.
            foreach(var o in aSupprimer)
            {
                dicPossible.Remove(o);
            }

            Dictionary<PossibleGroup.Key, bool> DejaUtiliser = new Dictionary<PossibleGroup.Key, bool>();
            decimal Remise = 0;

            // Starts with no index used, no applications and a running total of zero. The result
            // is null when no application yields a discount above zero.
            return _Max(dicPossible, DejaUtiliser, null, ref Remise);
        }



        /// <summary>
        /// Depth-first search over chains of group applications. At each level, every group is
        /// tried again on the indices not yet used, and each application that succeeds is scored on
        /// its own and then extended by a recursive call. The same group can be applied several
        /// times. The search ends because each application uses at least one new index.
        /// </summary>
        private List<PEncours> _Max(Dictionary<PGroup, Dictionary<PUnite, PossibleGroup>> DicPossible, Dictionary<PossibleGroup.Key, bool> DejaUtiliser, List<PEncours> PEncourss, ref decimal Remises)
        {
            bool isChange = false;
            decimal dMax = 0;
            List<PEncours> lMax = PEncourss;

            foreach (KeyValuePair<PGroup, Dictionary<PUnite, PossibleGroup>> enregistrement in DicPossible)
            {
                PEncours p = _MaxGroup(enregistrement, DejaUtiliser);

                if (p == null)
                {
                    continue;
                }

                // Each branch gets its own copy of the used set, so marking indices here does not
                // affect the siblings tried later in this loop.
                Dictionary<PossibleGroup.Key, bool> dejaUseCaseOrigin = new Dictionary<PossibleGroup.Key, bool>();

                foreach(PossibleGroup.Key key in DejaUtiliser.Keys)
                {
                    dejaUseCaseOrigin.Add(key, true);
                }
                p.AddDeja(dejaUseCaseOrigin);

                decimal dMaxCase = p.Remise(_MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);

                List<PEncours> pMaxCases = null;

                // The chain is copied as well, so branches never share one list.
                if(PEncourss != null)
                {
                    pMaxCases= new List<PEncours>();
                    foreach(PEncours pEncours in PEncourss)
                    {
                        pMaxCases.Add(pEncours);
                    }
                }
                else
                {
                    pMaxCases = new List<PEncours>();
                }
                pMaxCases.Add(p);

                // Scores the chain that ends with p against the best found so far at this level.
                if (dMax < dMaxCase + Remises)
                {
                    isChange = true;
                    lMax = pMaxCases;
                    dMax = dMaxCase + Remises;
                }


                // Remises receives p's own discount, and on success it comes back as the best
                // discount reachable below, plus p's. For example, if A is worth 5 at the top and
                // B is worth 3 inside the recursion, dMaxCase returns as 8 and the top compares 8
                // + 0.
                pMaxCases = _Max(DicPossible, dejaUseCaseOrigin, pMaxCases, ref dMaxCase);
                //on a remplacer le meilleur par le plus interessant de la recurssion
                if (dMax < dMaxCase + Remises && pMaxCases != null)
                {
                    lMax = pMaxCases;
                    dMax = dMaxCase + Remises;
                }

            }
            // Null tells the caller that this level found nothing above zero, and Remises is then
            // left unchanged.
            if(!isChange)
            {
                return null;
            }

            // Passes the best total back to the caller through the ref parameter.
            Remises = dMax;

            return lMax;


        }

        /// <summary>
        /// Builds one application of a group from the unused indices of each of its units, and
        /// returns null as soon as any unit cannot be filled.
        /// </summary>
        private PEncours _MaxGroup(KeyValuePair<PGroup, Dictionary<PUnite, PossibleGroup>> Enregistrement, Dictionary<PossibleGroup.Key, bool> DejaUtiliser)
        {
            PGroup pGroup = Enregistrement.Key;
            var pEncours = new PEncours(pGroup);

            foreach (PUnite pUnite in pGroup.PUnites)
            {
                var indices = new List<PossibleGroup.Indice>();

                PossibleGroup possible = Enregistrement.Value[pUnite];

                int cpt = 0;

                List<PossibleGroup.Indice> lIndicesComptage = new List<PossibleGroup.Indice>();

                // Because the list is sorted by price, this keeps the indices up to the first one
                // with a non-positive quantity; removed lines are skipped without stopping the
                // loop.
                foreach(PossibleGroup.Indice indiceComptage in possible.Indices)
                {
                    if (indiceComptage.DetVte.GetQuarantaine() == TypeQuarantaine.SupprimeSortie)
                    {
                        continue;
                    }
                    if(indiceComptage.Qte <= 0)
                    {
                        break;
                    }
                    lIndicesComptage.Add(indiceComptage);
                }


                // Alternates between the most expensive and the cheapest ends of the list. With
                // prices 50, 40, 30, 20, 10, the order becomes 50, 10, 40, 20, 30.
                List<PossibleGroup.Indice> lIndices = new List<PossibleGroup.Indice>();
                int min = 0;
                int max = lIndicesComptage.Count - 1;
                for (int i = 0; i < lIndicesComptage.Count; i++)
                {
                    if ((i % 2) == 0)
                    {
                        lIndices.Add(lIndicesComptage[min]);
                        min += 1;
                    }
                    else
                    {
                        lIndices.Add(lIndicesComptage[max]);
                        max -= 1;
                    }
                }

                // Skips indices used earlier in this chain. A limited group takes exactly Qte
                // indices in the alternating order, and a non-limited group takes every unused
                // one. With a Qte of 2 and 50 already used, it picks 10 and 40.
                foreach (PossibleGroup.Indice indice in lIndices)
                {
                    if (!DejaUtiliser.ContainsKey(indice.Key))
                    {
                        // The list gains one slot each time cpt reaches its length, so it always
                        // holds exactly cpt entries.
                        if (indices.Count <= cpt)
                        {
                            indices.Add(new PossibleGroup.Indice());
                        }
                        indices[cpt] = indice;
                        cpt++;
                        if (!pUnite.Parent.IsNonLimite && cpt == pUnite.Qte)
                        {
                            break;
                        }
                    }
                }
                // A limited unit needs exactly Qte indices, and a non-limited unit needs at least
                // Qte.
                if(!pUnite.Parent.IsNonLimite)
                {
                    if (cpt != pUnite.Qte)
                    {
                        return null;
                    }
                }
                else
                {
                    if (cpt < pUnite.Qte)
                    {
                        return null;
                    }
                }
                pEncours.AddIndice(indices.ToArray());
            }

            return pEncours;
        }

        private int _SortIndice(PossibleGroup.Indice X, PossibleGroup.Indice Y)
        {
            // Negating the comparison orders prices from highest to lowest for List.Sort.
            return -X.PV.CompareTo(Y.PV);
        }

        /// <summary>
        /// Recomputes the automatic discounts of the current sale from scratch, under a lock on the
        /// sale object. With OptionVente.Promotion on, lines are regrouped only when modReg is
        /// true; otherwise _GVentes stays empty and no promotion is found.
        /// </summary>
        public void ValidePromo(bool modReg = false)
        {
            if (_MetierDebit == null)
            {
                return;
            }
            lock (_MetierDebit)
            {
                _MetierDebit.ResetRemiseAuto();
                _GVentes.Clear();
                if (modReg || !_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                {
                    Recolte();
                }
                List<PEncours> lp = PromoValide();
                // The discount payment entry, if there is one, is marked valid only when
                // promotions were found and the Promotion option is off.
                MetierDebit.ModReg remise = _MetierDebit.RechercherRemise(ComportementReglement.Remise);
                if (remise != null)
                {
                    if (lp == null || lp.Count == 0 || _MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                    {
                        remise.TagValide = false;
                    }
                    else if (!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion && lp != null && lp.Count != 0)
                    {
                        remise.TagValide = true;
                    }

                }
                if (lp == null)
                {
                    return;
                }
                // With the option off, the total goes through the discount payment entry, and
                // nothing is applied when there is none; with it on, the discounts go straight
                // onto the lines.
                if(!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                {
                    if (remise != null)
                    {
                        _CalculRemiseAuto(remise, lp);
                    }
                }
                else
                {
                    _RepartitionPromo(lp);
                }
            }
        }

        /// <summary>
        /// Spreads each application's rounded discount over its indices. Every index except the
        /// last gets its own share, and the last usually takes what remains, so the line discounts
        /// add up to the rounded total.
        /// </summary>
        private void _RepartitionPromo(List<PEncours> Promos)
        {
            bool IsDernier = false;

            foreach(PEncours pEncours in Promos)
            {
                // Calling Remise also refreshes PvMoinsChere and Pourcentage on the group, which
                // the loop below reads, so this call must come first.
                decimal round = RoundEuro(pEncours.PGroup.IsRoundEuro, pEncours.Remise(_MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal));

                for (int i = 0; i < pEncours.Indices.Count - 1; i++)
                {
                    PossibleGroup.Indice indice = pEncours.Indices[i];

                    decimal remisePU = 0;

                    // In an IsDernier group, the first index priced at the cheapest value gets the
                    // whole discount. The flag is shared by all the applications in this call, so
                    // once one non-last index has taken it, no other non-last index does.
                    if (pEncours.PGroup.IsDernier)
                    {
                        if (indice.PV == pEncours.PGroup.PvMoinsChere && !IsDernier)
                        {
                            remisePU = RoundEuro(pEncours.PGroup.IsRoundEuro, pEncours.Remise(_MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal));
                            IsDernier = true;
                        }
                    }
                    else
                    {
                        remisePU = RoundEuro(pEncours.PGroup.IsRoundEuro, indice.PV * pEncours.PGroup.Pourcentage);
                    }
                    round -= remisePU;
                    if(!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                    {
                        indice.DetVte.RemiseAutoRu += remisePU;
                    }
                    else
                    {
                        indice.DetVte.RemiseAutoArticle += remisePU;
                    }
                }
                // For IsDernier groups and groups without euro rounding, the last index takes the
                // remainder. For example, if an earlier cheapest index took a full 5, the
                // remainder is 0, while a cheapest last index receives all 5. Euro-rounded groups
                // instead give the last index its own rounded share.
                PossibleGroup.Indice indiceFinal = pEncours.Indices[pEncours.Indices.Count - 1];

                if (!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                {
                    if (pEncours.PGroup.IsDernier)
                    {
                        indiceFinal.DetVte.RemiseAutoRu += round;
                    }
                    else if (!pEncours.PGroup.IsRoundEuro)
                    {
                        indiceFinal.DetVte.RemiseAutoRu += round;
                    }
                    else
                    {
                        indiceFinal.DetVte.RemiseAutoRu += RoundEuro(pEncours.PGroup.IsRoundEuro, indiceFinal.PV * pEncours.PGroup.Pourcentage);
                    }
                }
                else
                {
                    if (pEncours.PGroup.IsDernier)
                    {
                        indiceFinal.DetVte.RemiseAutoArticle += round;
                    }
                    else if (!pEncours.PGroup.IsRoundEuro)
                    {
                        indiceFinal.DetVte.RemiseAutoArticle += round;
                    }
                    else
                    {
                        indiceFinal.DetVte.RemiseAutoArticle += RoundEuro(pEncours.PGroup.IsRoundEuro, indiceFinal.PV * pEncours.PGroup.Pourcentage);
                    }
                }

            }
        }

        /// <summary>
        /// Spreads discounts like _RepartitionPromo, with three differences: non-last shares always
        /// use the configured rounding, the last index always takes the remainder, and the sum of
        /// all the rounded totals is written to the discount payment entry.
        /// </summary>
        private void _CalculRemiseAuto(MetierDebit.ModReg Remise, List<PEncours> Promos)
        {

            decimal dRemise = 0;

            bool IsDernier = false;

            foreach (PEncours pEncours in Promos)
            {
                decimal remiseTotal = RoundEuro(pEncours.PGroup.IsRoundEuro , pEncours.Remise(_MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal));

                dRemise += remiseTotal;

                for (int i = 0; i < pEncours.Indices.Count - 1; i++)
                {
                    PossibleGroup.Indice indice = pEncours.Indices[i];

                    decimal remisePU = 0;

                    if (pEncours.PGroup.IsDernier)
                    {
                        if (indice.PV == pEncours.PGroup.PvMoinsChere && !IsDernier)
                        {
                            remisePU = RoundEuro(pEncours.PGroup.IsRoundEuro, pEncours.Remise(_MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal));
                            IsDernier = true;
                        }
                    }
                    else
                    {
                        remisePU = RoundEuro(false, indice.PV *  pEncours.PGroup.Pourcentage);
                    }

                    remiseTotal -= remisePU;
                    if(!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                    {
                        indice.DetVte.RemiseAutoRu += remisePU;
                    }
                    else
                    {
                        indice.DetVte.RemiseAutoArticle += remisePU;
                    }

                }
                PossibleGroup.Indice indiceFinal = pEncours.Indices[pEncours.Indices.Count - 1];
                if(!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
                {
                    indiceFinal.DetVte.RemiseAutoRu += remiseTotal;
                }
                else
                {
                    indiceFinal.DetVte.RemiseAutoArticle += remiseTotal;
                }
            }

            // A zero total removes the payment entry instead of leaving it at zero.
            if(dRemise != 0)
            {
                Remise.RgSaisie = dRemise;
            }
            else
            {
                Remise.Remove();
            }
        }

        /// <summary>
        /// With IsRoundEuro, whole values stay as they are and any other value moves away from zero
        /// to the next whole unit: 2.3 gives 3, -2.3 gives -3 and 4 stays 4. Otherwise the value is
        /// rounded to TailleDecimal places with ArrondiRemise when the Promotion option is off, and
        /// with ArrondiSolde when it is on.
        /// </summary>
        public decimal RoundEuro(bool IsRoundEuro, decimal Valeur)
        {
            if(IsRoundEuro)
            {
                if(Valeur == Math.Truncate(Valeur))
                {
                    return Math.Round(Valeur, 0, MidpointRounding.ToEven);
                }
                if(Valeur >= 0)
                {
                    return Math.Truncate(Valeur) + 1;
                }
                else
                {
                    return Math.Truncate(Valeur) - 1;
                }
            }
            if(!_MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.Promotion)
            {
                return _MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.ArrondiRemise.Round(Valeur, _MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
            }
            return _MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.ArrondiSolde.Round(Valeur, _MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
        }

        /// <summary>
        /// One application of a group: the indices it takes from each unit, together with their
        /// total price and the cheapest price among them.
        /// </summary>
        private sealed class PEncours
        {
            public readonly PGroup PGroup;
            internal List<PossibleGroup.Indice> Indices = new List<PossibleGroup.Indice>();

            /// <summary>
            /// Sum of PV over all the chosen indices, which is the base for percentage and
            /// fixed-price discounts.
            /// </summary>
            private decimal _TotalBonus;
            private decimal _MoinsChere;

            public PEncours()
            {
            }

            public PEncours(PGroup PGroup)
            {
                this.PGroup = PGroup;
            }

            /// <summary>
            /// The cheapest price and the total both cover every batch added.
            /// </summary>
            public void AddIndice(PossibleGroup.Indice[] Indices)
            {
                // The cheapest price is reset to decimal.MaxValue only before the first batch, so
                // later batches can only lower it.
                if (this.Indices.Count == 0)
                {
                    _MoinsChere = decimal.MaxValue;
                }
                this.Indices.AddRange(Indices);
                foreach (PossibleGroup.Indice indice in Indices)
                {
                    _TotalBonus += indice.PV;
                    if(_MoinsChere > indice.PV)
                    {
                        _MoinsChere = indice.PV;
                    }
                }
            }

            /// <summary>
            /// Returns this application's discount and, as a side effect, writes PvMoinsChere,
            /// PvDernier or Pourcentage on the shared group, so those fields reflect the last
            /// application evaluated. For an IsDernier group with a cheapest price of 20 and 0.5,
            /// PvDernier is 10 and the discount is 10. A fixed-price group with a total of 100 and
            /// a PvFixe of 80 gives 20 and stores 0.2. A plain group with 100 and 0.15 gives 15.
            /// </summary>
            public decimal Remise(int TailleDecimal)
            {
                if(this.PGroup.IsDernier)
                {
                    this.PGroup.PvMoinsChere = _MoinsChere;
                    if(this.PGroup.IsFixe)
                    {
                        this.PGroup.Pourcentage = 0;
                        this.PGroup.PvDernier = this.PGroup.PvFixe;
                    }
                    else
                    {
                        this.PGroup.PvDernier = Math.Round(_MoinsChere * (1 - this.PGroup.Pourcentage), TailleDecimal);
                    }
                    return _MoinsChere - this.PGroup.PvDernier;
                }
                if(this.PGroup.IsFixe)
                {
                    // Guards the division when the chosen prices sum to zero.
                    if(_TotalBonus != 0)
                    {
                        this.PGroup.Pourcentage = (_TotalBonus - this.PGroup.PvFixe) / _TotalBonus;
                    }
                    else
                    {
                        this.PGroup.Pourcentage = 0;
                    }
                    return _TotalBonus - this.PGroup.PvFixe;
                }
                return Math.Round(_TotalBonus * this.PGroup.Pourcentage, TailleDecimal);
            }

          /// <summary>
          /// Marks this application's indices as used in the given set, leaving any key already
          /// present as it is.
          /// </summary>
          public void AddDeja(Dictionary<PossibleGroup.Key, bool> Deja)
            {
                foreach(PossibleGroup.Indice indice in this.Indices)
                {
                    if(!Deja.ContainsKey(indice.Key))
                    {
                        Deja.Add(indice.Key, true);
                    }
                }
            }
        }

        /// <summary>
        /// Sale lines that share one match key, held as a set in DetVtes, together with the
        /// promotion units that accept that key.
        /// </summary>
        private sealed class GVente
        {
            public readonly string Key;
            public Dictionary<MetierDebit.DetVte, bool> DetVtes = new Dictionary<MetierDebit.DetVte, bool>();
            public List<PUnite> PUnites = new List<PUnite>();

            public GVente()
            {
            }
            public GVente(string Key)
            {
                this.Key = Key;
            }

            public void AddDetVte(MetierDebit.DetVte DetVte)
            {
                if (!DetVtes.ContainsKey(DetVte))
                {
                    DetVtes.Add(DetVte, false);
                }
            }
        }

        /// <summary>
        /// A promotion group, which applies only when all of its units are filled. PEncours.Remise
        /// overwrites PvMoinsChere and PvDernier, and also Pourcentage for fixed-price groups.
        /// </summary>
        private sealed class PGroup
        {
            public List<PUnite> PUnites = new List<PUnite>();
            public decimal Pourcentage = 0;
            public string Libelle = "";
            public bool VteRFS = false;
            public string No_PGroup = "";
            public bool Solde = false;
            public bool IsFixe = false;
            public decimal PvFixe = 0;
            public bool IsNonLimite = false;
            public bool IsDernier = false;
            public bool IsRoundEuro = false;
            public decimal PvMoinsChere = 0;
            public decimal PvDernier = 0;
            public PGroup()
            {

            }
        }
        /// <summary>
        /// One requirement of a group: Qte items whose critmod or sous_famille id is in the sets
        /// that Load fills from RequeteArticle and RequeteRFS.
        /// </summary>
        private sealed class PUnite
        {
            internal string RequeteArticle = "";
            internal string RequeteRFS = "";
            /// <summary>
            /// Number of items the unit requires, read from the promotion row in Load.
            /// </summary>
            public int Qte = 1;
            public string No_PUnite = "";
            public readonly PGroup Parent;
            private Dictionary<long, bool> _CritMod = new Dictionary<long, bool> ();
            private Dictionary<long, bool> _SousFamille = new Dictionary<long, bool>();


            public PUnite()
            {
            }
            public PUnite(PGroup Parent)
            {
                this.Parent = Parent;
            }
            public bool ExisteCritMod(long No_CritMod)
            {
                return _CritMod.ContainsKey(No_CritMod);
            }
            public bool ExisteRFS(long No_Sous_Famille)
            {
                return _SousFamille.ContainsKey(No_Sous_Famille);
            }
            internal void AddCritMod(long No_CritMod)
            {
                if (!_CritMod.ContainsKey(No_CritMod))
                {
                    _CritMod.Add(No_CritMod, true);
                }
            }

            internal void AddSousFamille(long No_SousFamille)
            {
                if (!_SousFamille.ContainsKey(No_SousFamille))
                {
                    _SousFamille.Add(No_SousFamille, true);
                }
            }
        }

        /// <summary>
        /// Candidate items for one unit, holding one Indice per unit of quantity of each accepted
        /// line.
        /// </summary>
        private sealed class PossibleGroup
        {
            public readonly PUnite PUnite;

            /// <summary>
            /// Set once the indices are sorted, so that PromoValide sorts each candidate only once.
            /// </summary>
            public bool Trier = false;

            public List<Indice> Indices = new List<Indice>();

            public PossibleGroup()
            {
            }
            public PossibleGroup(PUnite PUnite)
            {
                this.PUnite = PUnite;
            }

            /// <summary>
            /// A line with a quantity of 3 or -3 yields three indices numbered 0 to 2, and a
            /// quantity of 0 yields none.
            /// </summary>
            public void AddDetVte(MetierDebit.DetVte DetVte)
            {
                for (int i = 0; i < Math.Abs(DetVte.QT_Vte); i++)
                {
                    Indices.Add(new Indice(i, DetVte));
                }
            }

            /// <summary>
            /// Identifies one unit of quantity of a line by its counter and its line; this is what
            /// the used set in _Max tracks.
            /// </summary>
            public struct Key
            {
                internal readonly int Cpt;
                internal readonly MetierDebit.DetVte DetVte;

                internal Key(int Cpt, MetierDebit.DetVte DetVte)
                {
                    this.Cpt = Cpt;
                    this.DetVte = DetVte;
                }
            }

            /// <summary>
            /// One unit of quantity of a line. Qte is the sign of the line's quantity (+1 or -1),
            /// and PV is the line total divided by the absolute quantity: PVTHT_Reel when
            /// GetMagasinEnPvht is true, otherwise PVT. For example, a PVT of 30 over a quantity of
            /// 3 gives a PV of 10 and a Qte of 1.
            /// </summary>
            public sealed class Indice
            {
                public readonly Key Key;
                public readonly int Qte = 0;
                public readonly MetierDebit.DetVte DetVte;
                public readonly decimal PV;
                public Indice()
                {
                }

                public Indice(int Cpt, MetierDebit.DetVte DetVte)
                {
                    this.Key = new Key(Cpt, DetVte);
                    this.DetVte = DetVte;
                    if (DetVte.QT_Vte != 0)
                    {
                        Qte = DetVte.QT_Vte / Math.Abs(DetVte.QT_Vte);
                        if (DetVte._MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        {
                            PV = DetVte.PVTHT_Reel / Math.Abs(DetVte.QT_Vte);

                        }
                        else
                        {
                            PV = DetVte.PVT / Math.Abs(DetVte.QT_Vte);
                        }
                    }
                }
            }
        }
    }
}
