using System;
using System.Collections.Generic;
using TemplateObjet.API;
using RepGestionBase;
using System.Data.OleDb;
using RepCommon;
using System.Data.Odbc;
using Filters;
using RepMetier;
using System.Data;
using RepGestionSQL;

namespace evroBex
{
    public class FidCarteProgressive : IFid
    {
        private int _GetCompteur = 0;
        private int _MinPoint = int.MaxValue;
        public int MinPoint
        {
            get
            {
                return _MinPoint;
            }
        }

        /// <summary>
        /// Totals the sale the way the card's options count it. Both amount and quantity are reset
        /// to zero before anything else, so the caller's values never carry over. A voucher paid
        /// with the "rf" settlement is then taken off, and the result is clamped so it never
        /// crosses zero.
        /// </summary>
        public void CalculTotalCarte(MetierDebit MetierDebit, ref decimal MontantDeb, ref int QteDeb, ralrifen_Clients.TOptionCarte OptionCarte)
        {
            //on execute le calcule des remises
            MetierDebit.Calcule_Remise_Article();

            //si l'utilisateur veur que des remises sur des articles ne compte pas dans le montant on met que la valeur a 0 et on qui sors
            if (OptionCarte.SansRemise && MetierDebit.RechercherRemiseCaisse(OptionCarte.SansRB))
            {
                // Discounted sales are excluded completely when SansRemise is set and a till
                // discount matching SansRB is found. Both totals are zeroed and no line is read.
                MontantDeb = 0;
                QteDeb = 0;
                return;
            }

            //sinon
            else
            {
                //on met le montant et la quantitées a 0
                MontantDeb = 0;
                QteDeb = 0;

                //pour chaque detvt dans le debit en cours
                foreach(MetierDebit.DetVte detvte in MetierDebit.GetDetVtes())
                {
                    //si info cadeaux est null (point en euros ou point en % est provenant de la carte)
                    if (detvte.InfoCadeaux == null)
                    {
                        //si le filtre n'est pas actif, ou si l'article n'est pas exclu et que les codes inexistants sont acceptés ou que le code existe
                        if (!OptionCarte.Filtre || detvte.OptionCarteComportement != MetierDebit.OptionCarteComportement.Non && (OptionCarte.ArtErr || !detvte.IsCodeInexistant()))
                        {
                            //si les articles en soldes sont pris en compte
                            if (OptionCarte.SansSolde)
                            {
                                //on prend pas en compte les soldes
                                if(!detvte.IsSoldeOrPromo)
                                {
                                    //on ajoute le montant de la ligne
                                    MontantDeb += detvte.PVTSaisie;

                                    //on rajoute les quantité en plus
                                    QteDeb += detvte.QT_Vte;
                                }
                            }
                            else
                            {
                                //on ajout le montant de la ligne
                                MontantDeb += detvte.PVTSaisie;

                                //on rajoute les quantité en plus
                                QteDeb += detvte.QT_Vte;
                            }
                        }
                    }
                }

                //si le montant est supperieur a 0
                if (MontantDeb >= 0)
                {
                    //on récupére le montant du bon de réduction
                    MontantDeb = MontantDeb - MetierDebit.RechercherRemise(MetierDebit.RechercherReg("rf"));

                    //si le montant est plus petit que 0 on remet le montant a 0
                    if (MontantDeb < 0)
                    {
                        // A voucher larger than a positive total would make the sale negative. The
                        // total stops at zero instead. Example: lines of 20 with a voucher of 25
                        // give 0, not -5.
                        MontantDeb = 0;
                        return;
                    }
                }
                else
                {
                    //on récupére le montant du bon de réduction
                    MontantDeb = MontantDeb - MetierDebit.RechercherRemise(MetierDebit.RechercherReg("rf"));

                    //si le montant est plus grand que 0 on remet le montant a 0
                    if (MontantDeb > 0)
                    {
                        // This branch handles a negative total, such as a return. The voucher is
                        // still subtracted, but the result may not rise above zero. Example: -10
                        // with a voucher of -15 gives 0, not 5.
                        MontantDeb = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Walks a line one unit at a time and adds each unit's net price until the running tier
        /// quantity passes qtepalierMax. It returns true as soon as it passes, and false once every
        /// unit has been counted.
        /// </summary>
        private bool CalculArticle(MetierDebit MetierDebit, ref decimal MontantDebArticle, MetierDebit.DetVte detvte, int qtepalierMax, ref int qtepalier)
        {
            // The loop runs once per unit whatever the sign. A quantity of -3 runs three times,
            // and a quantity of 0 never enters.
            for (int i = 0; i < Math.Abs(detvte.QT_Vte); i++)
            {
                if (detvte.QT_Vte != 0)
                {
                    // Adds +1 for a sale line and -1 for a return line. A QT_Vte of -3 therefore
                    // lowers qtepalier by 3 over the loop.
                    qtepalier += detvte.QT_Vte / Math.Abs(detvte.QT_Vte);

                    // The check comes before the amount is added, so the unit that passes the
                    // limit contributes nothing.
                    if (qtepalier > qtepalierMax)
                    {
                        return true;
                    }
                    // This is the per-unit share of the net line price. Example: PVT 30, RemiseTTC
                    // 6 and quantity 3 add 8 on each pass.
                    MontantDebArticle += (detvte.PVT - detvte.RemiseTTC) / Math.Abs(detvte.QT_Vte);
                }
            }
            return false;
        }

        /// <summary>
        /// Works out this sale's points from the card's tier options. It then refreshes the
        /// auto-selected voucher and the temporary counters. If the sale has no card or the update
        /// date is not found, the bonus is cancelled.
        /// </summary>
        public void AddFidelite(MetierDebit MetierDebit)
        {
            //si le débit est associé a une carte client et que la date de mise a jour est trouvée
            if (MetierDebit.IsCarte() && MetierDebit.MetierCarteClient.MiseAJourDate(MetierDebit._MetierJourneeVente.GetEntVteNoMagasin(), MetierDebit._MetierJourneeVente.GetEntVteDateVte()))
            {
                //Metier de la carte client
                ralrifen_Clients.MetierCarteClient MetierCarteClient = MetierDebit.MetierCarteClient;

                //on recupere les infos de la carte client memoriser pour le point
                int metaCarteNArticle = MetierCarteClient.GetMetaCarteNArticle();
                decimal metaCarteVente = MetierCarteClient.GetMetaCarteVente();
                int metaCarteNPassage = MetierCarteClient.GetMetaCarteNPassage();
                decimal metaMontantCadeaux = MetierCarteClient.GetCarteMetaCarteMontantCadeaux();

                //Metier type de carte client
                ralrifen_Clients.MetierTypeCarteClient MetierTypeCarteClient = MetierCarteClient.MetierTypeCarteClient;

                //option de la carte
                ralrifen_Clients.TOptionCarte OptionCarte = MetierTypeCarteClient.GetOptionCarte();

                //on recupere les infos pour gerer le point

                // montant du debit
                decimal MontantDeb;
                MontantDeb = 0;

                //quantite du debit
                int QteDeb;
                QteDeb = 0;

                //on recupere les infos sur le total du débit en cours avec les options de la décoche
                CalculTotalCarte(MetierDebit, ref MontantDeb, ref QteDeb, OptionCarte);

                //on reinnitialise le message de points
                MetierDebit.SetLigVteMessage(null);

                //on test l'option de la carte :
                //Si c'est en point
                if (OptionCarte.ActionCarte == ralrifen_Clients.TypeCarte.Point)
                {
                    //on recup les point restant pour cette carte
                    MetierCarteClient.GetMetaCartePointFlottantRestant(MetierDebit._MetierJourneeVente.GetEntVteDateVte());

                    //On initialise le montant pour lequel on décide d'affecter des points automatiquement
                    decimal montant;
                    montant = 0;

                    //au départ les points sont a -1.
                    int point = -1;

                    //Options des points
                    ralrifen_Clients.TPoint pointOption = MetierTypeCarteClient.GetOptionPoint();

                    // Each trigger decides what is measured against the tiers: quantity, amount,
                    // or visit count. Only these three cases can set point. Any other trigger
                    // leaves point at -1.
                    switch(pointOption.Declancheur)
                    {
                        //option du point qte +tous les cadeaux
                        case ralrifen_Clients.Declancheur.QuantiteEtTDC:
                            // The tier lookup uses the absolute value, so a return reaches the
                            // same tier as a sale. The sign is kept in montant, and that is what
                            // later turns the points negative.
                            point = pointOption.ReturnPalier(Math.Abs(QteDeb));
                            montant = Convert.ToDecimal(QteDeb);
                            break;

                        //option du point montant +tous les cadeaux
                        case ralrifen_Clients.Declancheur.MontantEtTDC:
                            point = pointOption.ReturnPalier(Math.Abs(MontantDeb));
                            montant = MontantDeb;
                            break;

                        //option du point en nombre de passages
                        case ralrifen_Clients.Declancheur.MontantEtUnCdx:

                            //pour le point on ajoute 1 au nombre de passage si QteDeb > 0 et le MontantDeb > 0
                            int nPassageTmp = metaCarteNPassage;
                            // A visit counts only when both quantity and amount are positive.
                            // Returns and zero sales do not raise the visit count.
                            if (QteDeb > 0 && MontantDeb > 0)
                            {
                                nPassageTmp += 1;
                            }

                            //on calcul le point
                            point = pointOption.ReturnPalier(Convert.ToDecimal(nPassageTmp));
                            montant = Convert.ToDecimal(nPassageTmp);
                            break;

                        default:
                            // The bonus is cancelled here, but point stays at -1. Execution still
                            // falls through to the -1 branch and to the steps that follow.
                            MetierDebit.AnnuleBonnusCarte();
                            break;
                    }



                    //si point different de -1, on met a jour les points,les cadeaux, on initialise ...
                    if (point != -1)
                    {
                        //init du multiple du nombre de palier
                        int mult;
                        mult = 1;

                        //si le montant est negatif, on passe le mult en negatif.
                        if (montant < 0)
                        {
                            // A negative measure, such as a return, makes the awarded points
                            // negative. The card's total is reduced instead of increased.
                            mult = -1;
                        }

                        //Si le nombre de palier (commence par 0), est egal au nombre de palier moins 1 et repeat est sur true et le montant est superieur au pallier minimal, on fait la calcul du nombre de fois qu'il faut multiplier le point
                        if (point == pointOption.NbPalier - 1 && pointOption.Repeat == true && pointOption.Paliers[point][0] > 0)
                        {
                            // This is a repeatable top tier. The points are multiplied by how many
                            // whole times the measure covers the tier's threshold. Example: a
                            // threshold of 100 and an amount of 250 give mult 2, and -250 gives
                            // -2. Truncation keeps the sign, so this also replaces the -1 set
                            // above.
                            mult = Convert.ToInt32(Math.Truncate(montant / pointOption.Paliers[point][0]));
                        }

                        //on recupere le nombre de points a attribuer
                        int nPoint = Convert.ToInt32(pointOption.Paliers[point][1] * mult);

                        //On ne prend pas en compte les points du débit en cours
                        if (pointOption.NoDebitEncours)
                        {
                            //on ajoute pas les points du débit au total du point
                            MetierDebit._Totalpoint = 0;
                        }
                        else
                        {
                            //on ajoute les points du débit au total du point
                            MetierDebit._Totalpoint = nPoint;
                        }

                        //on inverse le signe de toutes les variables du points
                        MetierDebit.N_Article = -metaCarteNArticle;
                        // These sale totals are set to the negated stored card totals for every
                        // tier hit. The -1 branch writes this sale's own totals instead.
                        MetierDebit.Vente = -metaCarteVente;
                        MetierDebit.N_Passage = -metaCarteNPassage;
                        MetierDebit.MontantCadeaux = -metaMontantCadeaux;

                        //si le nombre de point en cour est different du nombre de point indiquer pour ce débit (Totalpoint)
                        if(MetierDebit.N_PointFull != nPoint)
                        {
                            //on applique la valeur du point en metier debit
                            MetierDebit.SetNPoint(nPoint);
                        }
                    }
                    else
                    {
                        // No tier was reached. For amount, quantity and plain triggers the bonus
                        // is cancelled. Every other trigger records this sale's totals and sets
                        // zero points.
                        switch (pointOption.Declancheur)
                        {
                            case ralrifen_Clients.Declancheur.Aucun:
                            case ralrifen_Clients.Declancheur.MontantEtTDC:
                            case ralrifen_Clients.Declancheur.QuantiteEtTDC:
                            case ralrifen_Clients.Declancheur.TDC:

                                MetierDebit.AnnuleBonnusCarte();
                                break;

                            //pour les autres  on met a jour le nombre de point pour le débit en fonction des totaux de ce débit
                            default:
                                // This is reached for MontantEtUnCdx only when the visit count
                                // hits no tier. The sale's quantity and amount are then recorded
                                // as they are.
                                MetierDebit.N_Article = QteDeb;

                                MetierDebit.Vente = MontantDeb;

                                //on met a jour le nombre de point du debit
                                MetierDebit.SetNPoint(0);

                                //pour N_passage, si la qte vendu est supperieur a 0 et le montant si superieur a 0 alors on met 1 sinon 0
                                if (QteDeb > 0 && MontantDeb > 0)
                                {
                                    // This uses the same visit rule as above: one visit only when
                                    // quantity and amount are both positive.
                                    MetierDebit.N_Passage = 1;
                                }
                                else
                                {
                                    MetierDebit.N_Passage = 0;
                                }
                                break;
                        }
                    }

                    //si il y a des cadeaux en auto matique
                    if (pointOption.AffectationAuto)
                    {
                        //on alllume le comportement affecter bon de réduction id auto
                        ralrifen_Clients.MetierCarteClient.InfoCadeaux InfoCadeauxAuto = new ralrifen_Clients.MetierCarteClient.InfoCadeaux();
                        // Starting at zero means a gift costing zero points is never picked. If
                        // nothing qualifies, the result is a new empty gift with Point 0.
                        InfoCadeauxAuto.Point = 0;
                        int totalPoint = MetierDebit.GetTotalPoint();
                        foreach(ralrifen_Clients.MetierCarteClient.InfoCadeaux InfoCadeaux in MetierCarteClient.Cadeaux)
                        {
                            if(InfoCadeaux.Montant != null || InfoCadeaux.Pourcentage != null)
                            {
                                // Keeps the most expensive amount or percentage gift the card can
                                // afford. The comparison is strict, so among gifts with equal cost
                                // the first one listed wins.
                                if (InfoCadeaux.Point <= totalPoint && InfoCadeauxAuto.Point < InfoCadeaux.Point)
                                {
                                    InfoCadeauxAuto = InfoCadeaux;
                                }
                            }
                        }

                        //on recupere le premier moyen de paiement qui a le comportement d'un bon de réduction sans infocadeaux
                        MetierDebit.ModReg ModRegRemCarte = MetierDebit.RechercherRemise(ComportementReglement.RemiseCarte);

                        //si il y en a un
                        if (ModRegRemCarte != null)
                        {
                            //si infocadeuax est null ou si les points de l'info cadeaux sont different des nveau points ( points affecter adapter au nombre de points de la carte)
                            if (ModRegRemCarte.InfoCadeaux == null || ModRegRemCarte.InfoCadeaux.Point != InfoCadeauxAuto.Point)
                            {
                                //si infocadeaux auto change on met a jour le ModReg
                                ModRegRemCarte.InfoCadeaux = InfoCadeauxAuto;
                            }
                        }
                    }

                    // The temporary counters follow the same split as the -1 branch. They are
                    // later copied into the card update when fidelity is deactivated.
                    switch (pointOption.Declancheur)
                    {
                        case ralrifen_Clients.Declancheur.Aucun:
                        case ralrifen_Clients.Declancheur.MontantEtTDC:
                        case ralrifen_Clients.Declancheur.QuantiteEtTDC:
                        case ralrifen_Clients.Declancheur.TDC:

                            //on met les variable temporaire a 0
                            MetierDebit.TmpN_Article = 0;
                            MetierDebit.TmpVente = 0;
                            MetierDebit.TmpMontantCadeaux = 0;
                            MetierDebit.TmpN_Passage = 0;
                            break;

                        //pour les autres  on met a jour le nombre de point pour le débit en fonction des totaux de ce débit
                        default:
                            //on met a jour le nombre de point temporaire
                            MetierDebit.TmpN_Article = QteDeb;

                            MetierDebit.TmpVente = MontantDeb;

                            // Temporary gift amount is always zero for these triggers.
                            MetierDebit.TmpMontantCadeaux = 0;

                            //pour N_passage, si la qte vendu est supperieur a 0 et le montant si superieur a 0 alors on met 1 sinon 0
                            if (QteDeb > 0 && MontantDeb > 0)
                            {
                                MetierDebit.TmpN_Passage = 1;
                            }
                            else
                            {
                                MetierDebit.TmpN_Passage = 0;
                            }
                            break;
                    }
                }
                else
                {
                    // The card is not in point mode, so no points apply to this sale.
                    MetierDebit.AnnuleBonnusCarte();
                }
            }
            else
            {
                MetierDebit.AnnuleBonnusCarte();
            }
        }

        //FONCTION D'ECRITURE DES POINTS

        public RepGestionBase.Replication.Instructions FinFidelite(MetierDebit MetierDebit)
        {
            //initialisation des instructions
            RepGestionBase.Replication.Instructions Instructions = new RepGestionBase.Replication.Instructions();

            //On recupere les infos pour le nombre de points ( qte en positif, qte en negatif, montant total de la vente)
            int qtepos;
            // qteneg only ever decreases, so it is zero or negative. It is used as the card's
            // article count for a cancellation sale.
            int qteneg;
            decimal ventedebit;

            qtepos = 0;
            qteneg = 0;
            ventedebit = 0;

            //on parcours les table débit :
            foreach (TClassTable row in (TClassTable)MetierDebit._LigVte.GetTables("detvte"))
            {
                //on met a jour les infos de la ligne
                MetierDebit.DetVte VteDetVte = new MetierDebit.DetVte(MetierDebit, row);

                //Si la qte de l'article est superieur a 0 on ajoute a la qte du debit
                if (VteDetVte.QT_Vte > 0)
                {
                    if (VteDetVte.IsCritMod)
                    {
                        if (VteDetVte.SystemeMetrique != SystemeMetrique.modele)
                        {
                            // A line of this kind counts as one article whatever its quantity,
                            // unless it is measured in modele units. Example: a quantity of 5 adds
                            // 1.
                            qtepos += 1;
                        }
                        else
                        {
                            qtepos += VteDetVte.QT_Vte;
                        }
                    }
                    else
                    {
                        qtepos += VteDetVte.QT_Vte;
                    }
                }

                //sinon on ajoute la quantité a la quantité négative
                else if (VteDetVte.QT_Vte < 0)
                {
                    if (VteDetVte.IsCritMod)
                    {
                        if (VteDetVte.SystemeMetrique != SystemeMetrique.modele)
                        {
                            // This is the return-side mirror of the single-article rule: a whole
                            // line removes one article.
                            qteneg -= 1;
                        }
                        else
                        {
                            qteneg += VteDetVte.QT_Vte;
                        }
                    }
                    else
                    {
                        qteneg += VteDetVte.QT_Vte;
                    }
                }
                //on additionne le total des lignes
                ventedebit += VteDetVte.PVTSaisie;
            }

            //on crée un valeur pour savoir si on ajoute les points ou pas
            bool isAddPoint;
            isAddPoint = false;

            //si le débit en cours est associé a une carte
            if (MetierDebit.IsCarte() && MetierDebit.IsCarteValide())
            {
                //on l'autorise a ajouter les points
                isAddPoint = true;

                //on recupere les options de la carte associé au débit
                ralrifen_Clients.TOptionCarte OptionCarte = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte();

                //Sources de Cadeaux : 
                //Cadeaux Article => metier detvte
                //Cadeaux Carte => metier ficmodreg

                //on crée l'instruction de mise a jour de la carte associé au débit
                RepGestionBase.Replication.InstMajCarte InstCarte = new RepGestionBase.Replication.InstMajCarte(MetierDebit.MetierCarteClient.GetCarteClientNoCarte()?.ToString());

                //si Le champ autoannulation ne contient pas de valeur true, on peut mettre a jour les points, l'annulation est géré dans FinFidelite de metier principal
                if (MetierDebit._LigVte["autoannulation"] == null || !(Boolean)MetierDebit._LigVte["autoannulation"])
                {
                    // Points already used in this sale are taken off the sale's total, so only the
                    // points still valid are written. This happens only for point cards.
                    int totalPointUseAuto = 0;
                    //on met les cumul a jour en fonction du débit
                    //Si il y a au moins un point utilisé par le débit, on decremente le montant afin de calculer le total des points valides
                    if (OptionCarte.ActionCarte == ralrifen_Clients.TypeCarte.Point)
                    {
                        totalPointUseAuto = MetierDebit.GetTotalPointUse();
                        MetierDebit.SetNPoint(MetierDebit.N_PointFull - totalPointUseAuto);
                    }
                    InstCarte.TotalArticle = qtepos;
                    // A sale adds one visit to the card, and a cancellation sale (below) removes
                    // one.
                    InstCarte.TotalPassage = 1;
                }
                //sinon, le champ autoannulation contient la valeur true donc c'est un débit d'annulation
                else
                {
                    // A cancellation writes the negative quantity, so the card's article count
                    // goes down.
                    InstCarte.TotalArticle = qteneg;
                    InstCarte.TotalPassage = -1;
                }
                //on met a jour le total de la vente
                InstCarte.TotalVente = ventedebit;

                //nombre de cadeaux du cycle
                InstCarte.ModeBonus = GetCompteur;

                //on peut mettre a jour les points si la fidelité de la carte est activé 
                decimal montantoutpass = 0;
                // montantoutpass is passed by ref, so IsFidActive may fill it in. Whichever value
                // it leaves is handed on to IsFidDesActive.
                if (MetierDebit.IsFidActive(ref montantoutpass))
                {
                    //si le comportement est en annulation on prend les points, nombre de passage, nombre d'article, le montant de la vente et le montant des cadeaux du débit en cours. 
                    //Les infos viennent du debit soldé voulu
                    if (MetierDebit.GetAnnulation())
                    {
                        // A cancellation copies the counter and points from the sale being
                        // cancelled, instead of recomputing them.
                        InstCarte.CptBonus = MetierDebit.CptBonus;
                        InstCarte.N_Point = MetierDebit.N_Point;
                    }
                    else
                    {
                        //on ne prends pas en compte les info de la base on met en tant que si cest un cadeaux il n'est plus disponible
                        InstCarte.CptBonus = 1;
                        // When the next bonus completes the cycle, only this sale's points are
                        // written. Otherwise the used points are added back, both in the
                        // instruction and on the sale. Example: with 3 tiers and a counter of 2,
                        // 2+1 >= 3 keeps N_Point unchanged.
                        if (MetierDebit.MetierCarteClient.GetCarteClientCptBonus() + 1 >= GetCompteur)
                        {
                            InstCarte.N_Point = MetierDebit.N_Point;
                        }
                        else
                        {
                            InstCarte.N_Point = MetierDebit.N_Point + MetierDebit.GetTotalPointUse();
                            MetierDebit.N_Point = MetierDebit.N_Point + MetierDebit.GetTotalPointUse();
                        }
                    }

                    InstCarte.N_Passage = MetierDebit.N_Passage;
                    InstCarte.N_Article = MetierDebit.N_Article;
                    InstCarte.Vente = MetierDebit.Vente;
                    InstCarte.MontantCadeaux = MetierDebit.MontantCadeaux;
                }
                //si la fid de la carte n'est pas activé mais que les autres c'est un calcul des autres valeur
                else if (MetierDebit.IsFidDesActive(ref montantoutpass))
                {
                    //si le comportement est en annulation
                    if (MetierDebit.GetAnnulation())
                    {
                        //on actualise le nombre de bonus et le nombre de point
                        InstCarte.CptBonus = MetierDebit.CptBonus;
                        // Points still follow the sale here. Visits, articles, sale amount and
                        // gift amount come from the temporary counters filled by AddFidelite.
                        InstCarte.N_Point = MetierDebit.N_Point;
                    }
                    else
                    {
                        InstCarte.CptBonus = 0;
                        InstCarte.N_Point = MetierDebit.N_Point;
                    }

                    //on met les valeurs temporaires comme valeur par default
                    InstCarte.N_Passage = MetierDebit.TmpN_Passage;
                    InstCarte.N_Article = MetierDebit.TmpN_Article;
                    InstCarte.Vente = MetierDebit.TmpVente;
                    InstCarte.MontantCadeaux = MetierDebit.TmpMontantCadeaux;

                    // The sale takes the same temporary values, so both sides agree on what was
                    // written to the card.
                    MetierDebit.N_Passage = MetierDebit.TmpN_Passage;
                    MetierDebit.N_Article = MetierDebit.TmpN_Article;
                    MetierDebit.Vente = MetierDebit.TmpVente;
                    MetierDebit.MontantCadeaux = MetierDebit.TmpMontantCadeaux;
                }

                else
                {
                    //si le comportement est en annulation
                    if (MetierDebit.GetAnnulation())
                    {
                        //on actualise le nombre de bonus
                        InstCarte.CptBonus = MetierDebit.CptBonus;

                        //on actualise le nombre de point
                        InstCarte.N_Point = MetierDebit.N_Point;
                    }
                    //sinon
                    else
                    {
                        //le user choisi le prochain cadeau grille, on attribut alors 1 au compteur de palier (_CptBonus += intvalue)
                        if (MetierDebit.IsCadeauxEnCours())
                        {
                            // The counter goes up by one only when a grid gift is being redeemed
                            // in this sale.
                            InstCarte.CptBonus = 1;
                        }

                        //sinon on met 0
                        else
                        {
                            InstCarte.CptBonus = 0;
                        }

                        //si le par le cumul du point + le point actuel est supperieur au prochain point a atteindre alors on met juste le point atteint
                        if (MetierDebit.MetierCarteClient.GetCarteClientCptBonus() + 1 >= GetCompteur)
                        {
                            // This is the same cycle test as in the active-fidelity branch. Only
                            // this sale's points are kept once the next bonus reaches the number
                            // of tiers.
                            InstCarte.N_Point = MetierDebit.N_Point;
                        }

                        //si le point cumulé par le client ne permet pas de controler le cycle on ajoute les points pour controler ce cycle et on incremente leur points
                        else
                        {
                            InstCarte.N_Point = MetierDebit.N_Point + MetierDebit.GetTotalPointUse();
                            MetierDebit.N_Point = MetierDebit.N_Point + MetierDebit.GetTotalPointUse();


                        }
                    }

                    //on met a jour le nombre de passage, nombre d'article, le montant de la vente et le montant des cadeaux du débit en cours.
                    InstCarte.N_Passage = MetierDebit.N_Passage;
                    InstCarte.N_Article = MetierDebit.N_Article;
                    InstCarte.Vente = MetierDebit.Vente;
                    InstCarte.MontantCadeaux = MetierDebit.MontantCadeaux;
                }
                
                //si le débit n'est pas une annulation on met a jour le nombre de bonus
                if(!MetierDebit.GetAnnulation())
                {
                    // A cancellation keeps its own counter. Every other sale stores the counter
                    // just written, so the sale and the instruction match.
                    MetierDebit.CptBonus = InstCarte.CptBonus;
                }

                InstCarte.Date_Vte = MetierDebit._MetierJourneeVente.GetEntVteDateVte();

                //on recupere les infos des options de la carte client
                ralrifen_Clients.TPoint OptionPoint = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                // A card type without point options leaves the floating-point fields on the
                // instruction untouched.
                if (OptionPoint != null)
                {
                    InstCarte.PointFlottant = OptionPoint.PointFlottant;
                    InstCarte.NMoisPointFlottant = OptionPoint.NMoisPointFlottant;
                }

                //on recupere les infos des options de la carte client
                switch (OptionCarte.Validite)
                {
                    //dans le cas ou la carte est en validité de type durée
                    case ralrifen_Clients.Validite.Duree:
                        //on crée les instructions pour modifier la carte
                        InstCarte.ModifDateValidite = true;
                        InstCarte.NBJour = OptionCarte.NbJour;
                        InstCarte.IsDateFix = false;
                        InstCarte.Reset = MetierDebit.MetierCarteClient.Reset;
                        break;

                    //dans le cas ou la carte est en validité de type date anniversaire
                    case ralrifen_Clients.Validite.DateAnniv:
                        // The date is moved to the anniversary only when automatic change is
                        // allowed and the card is due for reset. Otherwise the validity date is
                        // left as it is.
                        if (OptionCarte.AutoModifValidite && MetierDebit.MetierCarteClient.Reset)
                        {
                            //on crée les instruction pour modifier la carte
                            InstCarte.ModifDateValidite = true;
                            InstCarte.IsDateFix = true;
                            if (MetierDebit.MetierCarteClient.GetMetaCarteDateValidite() != null)
                            {
                                // DateFix is set only when a stored validity date exists. Without
                                // one, the instruction keeps its default value.
                                InstCarte.DateFix = MetierDebit.MetierCarteClient.GetMetaCarteDateValidite().Value;
                            }

                            InstCarte.Reset = true;
                        }

                        break;

                    //dans le cas ou la carte est en validité de type durée + pt flottant
                    case ralrifen_Clients.Validite.DureeEtPointFlottant:

                        // Like a plain duration, but applied only under the same auto-change and
                        // reset condition as the anniversary case.
                        if (OptionCarte.AutoModifValidite && MetierDebit.MetierCarteClient.Reset)
                        {
                            //on crée les instructions pour modifier les items de la carte
                            InstCarte.ModifDateValidite = true;
                            InstCarte.NBJour = OptionCarte.NbJour;
                            InstCarte.IsDateFix = false;
                            if (MetierDebit.MetierCarteClient.GetMetaCarteDateValidite() != null)
                            {
                                InstCarte.DateFix = MetierDebit.MetierCarteClient.GetMetaCarteDateValidite().Value;
                            }
                            InstCarte.Reset = MetierDebit.MetierCarteClient.Reset;
                        }
                        break;
                }
                //on ajoute la ligne
                Instructions.Add(InstCarte);

                //si Le champ autoannulation ne contient pas de valeur true, c'est un débit de vente
                if (MetierDebit._LigVte["autoannulation"] == null || !(Boolean)MetierDebit._LigVte["autoannulation"])
                {
                    // The null test is done first so the cast is only reached when the field holds
                    // a value. The balance shown is the stored points plus this sale's points.
                    MetierDebit._LigVte["soldepoint"] = MetierDebit.MetierCarteClient.GetMetaCarteNPoint() + MetierDebit.N_PointFull;
                }
            }
            // Without a valid card, every point field on the sale is zeroed so nothing is carried
            // into the sale record.
            if (!isAddPoint)
            {
                MetierDebit.N_Point = 0;
                MetierDebit.N_Passage = 0;
                MetierDebit.N_Article = 0;
                MetierDebit.Vente = 0;
                MetierDebit.MontantCadeaux = 0;
                MetierDebit._LigVte["soldepoint"] = 0;
            }

            return Instructions;
        }

        /// <summary>
        /// Loads the gifts the card can claim. When the real bonus counter is negative, one full
        /// cycle of tiers is added to it and the gifts are loaded again. Example: with 3 tiers, a
        /// counter of -1 becomes 2.
        /// </summary>
        public void SetCadeaux(ContexteMetier ContexteMetier, MetierDebit MetierDebit)
        {
            //si la carte est associé au débit en cours
            if (MetierDebit.IsCarte())
            {
                //on cherche les cadeaux en fonction des items de la carte
                MetierDebit.MetierCarteClient.Cadeaux = LoadCadeaux(ContexteMetier, MetierDebit);
                //si le compteur des cadeaux des n'est pas null on récupere sa valeur
                if(MetierDebit.MetierCarteClient.GetCarteClientCptBonusReel() != null)
                {
                    //on recuper la valeur du compteur de bonus
                    if(MetierDebit.MetierCarteClient.GetCarteClientCptBonusReel() < 0)
                    {
                        //on peut mettre le compteur du bonus d'une carte en négatif car on ne peut pas les cumuler. Pour cela on debloqu les cadeaux, on decremente le compteur de bonus de la celle la valeur de _Frequence et on réupdate les cadeaux disponibles
                        MetierDebit.MetierCarteClient.SetCarteClientCptBonus(MetierDebit.MetierCarteClient.GetCarteClientCptBonusReel().Value + _GetCompteur);
                        // The list is cleared before reloading so the new gifts are built from the
                        // adjusted counter.
                        MetierDebit.MetierCarteClient.Cadeaux = null;
                        MetierDebit.MetierCarteClient.Cadeaux = LoadCadeaux(ContexteMetier, MetierDebit);
                    }
                }
            }
        }

        #region Fonction

        /// <summary>
        /// Loads the gifts if the card holds none yet. With a point value, it returns only the
        /// gifts that cost at most that value, as a new list. With no value, it returns the card's
        /// own list.
        /// </summary>
        internal List<ralrifen_Clients.MetierCarteClient.InfoCadeaux> LoadCadeaux(ContexteMetier ContexteMetier, MetierDebit MetierDebit, int? Point = null)
        {
            //si aucun cadeaux saisis
            if (!MetierDebit.MetierCarteClient.IsCadeaux)
            {
                //on store les cadeaux dans la dic des cadeaux
                MetierDebit.MetierCarteClient.Cadeaux = _LoadCadeaux(ContexteMetier, MetierDebit);
            }

            //si on cherche des cadeaux avec un nombre de point donné
            if (Point != null)
            {
                //on initialise la liste des cadeaux
                List<ralrifen_Clients.MetierCarteClient.InfoCadeaux> list = new List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>();

                //on parcours la liste des cadeaux en mode point
                foreach (ralrifen_Clients.MetierCarteClient.InfoCadeaux row in MetierDebit.MetierCarteClient.Cadeaux)
                {
                    //si le bonus coute un nombre de point inferieur ou egal au nombre de point donné, on l'ajoute a la liste
                    if (row.Point <= Point)
                    {
                        // A gift costing exactly the given point value is included.
                        list.Add(row);
                    }
                }

                //et on return
                return list;
            }

            //sinon on return la liste des cadeaux en mode point
            else
            {
                return MetierDebit.MetierCarteClient.Cadeaux;
            }
        }

        /// <summary>
        /// This is the number of distinct point costs found by the last _LoadCadeaux. It is 0
        /// before any load, and it is unchanged by loads that return early for cards not in point
        /// mode.
        /// </summary>
        public int GetCompteur
        {
            get
            {
                return _GetCompteur;
            }
        }

        /// <summary>
        /// Gathers the amount gifts, percentage gifts and, when automatic gifts are allowed, the
        /// products matched by the voucher filters. They are grouped by point cost and the cost
        /// list is sorted. Only the group at (bonus counter % number of costs) is returned.
        /// Example: costs 50, 100 and 200 with a counter of 4 give 4 % 3 = 1, so the 100-point
        /// gifts are returned.
        /// </summary>
        private List<ralrifen_Clients.MetierCarteClient.InfoCadeaux> _LoadCadeaux(ContexteMetier ContexteMetier,  MetierDebit MetierDebit)
        {

            Filters.UserFilterComponent FilterComponent;
            bool statutauto = false;

            //on crée une dictionnaire de cadeax avec comme key le nombre point
            Dictionary<int, List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>> diccadeaux = new Dictionary<int, List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>>();

            //si la carte est configurer en comportement point
            if (MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().ActionCarte == ralrifen_Clients.TypeCarte.Point)
            {
                //on recupere les options de la carte
                ralrifen_Clients.TPoint MetierPoint = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();

                //on recupere la permission d'utiliser des cadeaux automatique
                statutauto = MetierPoint.Cadeau;

                //si on collecte les cadeaux par montant
                if (MetierPoint.Montant)
                {
                    //pour tous les cadeaux montant
                    foreach (List<decimal> row in MetierPoint.ListMontant)
                    {
                        ralrifen_Clients.MetierCarteClient.InfoCadeaux i = new ralrifen_Clients.MetierCarteClient.InfoCadeaux();
                        i.Montant = row[0];
                        // decimal.ToInt32 truncates toward zero. A cost of 12.7 groups under 12.
                        i.Point = decimal.ToInt32(row[1]);
                        i.cheque = MetierPoint.Cheque;

                        //si le nb de point n'a pas de key on crée la liste
                        if(!diccadeaux.ContainsKey(i.Point))
                        {
                            diccadeaux.Add(i.Point,new List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>());
                        }

                        //on ajoute dans la liste les infos
                        diccadeaux[i.Point].Add(i);
                    }
                }

                //si on collecte les cadeaux par pourcentage
                if (MetierPoint.Pourcentage)
                {
                    //pour tous les cadeaux pourcentage
                    foreach (List<decimal> row in MetierPoint.ListPourcentage)
                    {
                        ralrifen_Clients.MetierCarteClient.InfoCadeaux i = new ralrifen_Clients.MetierCarteClient.InfoCadeaux();
                        i.Pourcentage = row[0];
                        i.Point = decimal.ToInt32(row[1]);
                        i.cheque = MetierPoint.Cheque;

                        //si le nb de point n'a pas de key on crée la liste
                        if (!diccadeaux.ContainsKey(i.Point))
                        {
                            diccadeaux.Add(i.Point, new List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>());
                        }

                        //on ajoute dans la liste les infos
                        diccadeaux[i.Point].Add(i);
                    }
                }
            }

            //sinon on retourne une liste vide
            else
            {
                // Cards not in point mode get an empty list, and _MinPoint and _GetCompteur keep
                // their previous values.
                return new List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>();
            }

            //pour faire un remplissage des katégory on met le filtre produit pour utliser les moyen de paiement dans le filtre
            if (statutauto)
            {
                string SQL = "";

                FilterComponent = ContexteMetier.CreateFilter();
                //on prepare le filtre

                FilterComponent.FilterQuery(String.Format("SELECT distinct m.code_modele, m.libelle, c.libelle, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, 0, {0}, c.no_critmod, lt.no_libtaille FROM critmod AS c LEFT JOIN critcode USING(no_critmod) LEFT JOIN libtaille AS lt USING(no_libtaille) LEFT JOIN modele AS m USING(no_modele) LEFT JOIN niveau1 AS n1 USING (no_niveau1) LEFT JOIN niveau2 AS n2 USING (no_niveau2) LEFT JOIN niveau3 AS n3 USING(no_niveau3) LEFT JOIN niveau4 AS n4 USING (no_niveau4)",0));

                //pour tous les bons de remise de la carte
                foreach (ralrifen_Clients.MetierTypeCarteClient.Selecteur row in MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetSelecteurs())
                {
                    //si leur quarantaine est inf a une semaine
                    if (row.Quarantaine == TypeQuarantaine.Inf1Semaine)
                    {
                        //si c'est un bon de remise
                        if (row.Type == TypeSelecteur.Remise)
                        {
                            // Each voucher selector's XML filter is turned into an SQL condition
                            // on the shared filter component. This is done one selector after
                            // another.
                            FilterComponent.XMLFilter = row.ParamSelecteur;
                            string SQLFilter = FilterComponent.SQLFilter;

                            string SQL2 = "";

                            //on crée la requette avec son filtre
                            if (SQLFilter != "")
                            {
                                // The selector's Donnee fills the fixed tenth column, so every
                                // product row carries the selector's point cost. The filter is
                                // appended as a WHERE clause.
                                SQL2 = String.Format("{0} WHERE {1}", String.Format("SELECT distinct m.code_modele, m.libelle, c.libelle, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, 0, {0}, c.no_critmod, lt.no_libtaille FROM critmod AS c LEFT JOIN critcode USING(no_critmod) LEFT JOIN libtaille AS lt USING(no_libtaille) LEFT JOIN modele AS m USING(no_modele) LEFT JOIN niveau1 AS n1 USING (no_niveau1) LEFT JOIN niveau2 AS n2 USING (no_niveau2) LEFT JOIN niveau3 AS n3 USING(no_niveau3) LEFT JOIN niveau4 AS n4 USING (no_niveau4)", Convert.ToInt32(row.Donnee)), SQLFilter);
                            }
                            else
                            {
                                SQL2 = String.Format("SELECT distinct m.code_modele, m.libelle, c.libelle, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, 0, {0}, c.no_critmod, lt.no_libtaille FROM critmod AS c LEFT JOIN critcode USING(no_critmod) LEFT JOIN libtaille AS lt USING(no_libtaille) LEFT JOIN modele AS m USING(no_modele) LEFT JOIN niveau1 AS n1 USING (no_niveau1) LEFT JOIN niveau2 AS n2 USING (no_niveau2) LEFT JOIN niveau3 AS n3 USING(no_niveau3) LEFT JOIN niveau4 AS n4 USING (no_niveau4)", Convert.ToInt32(row.Donnee));
                            }

                            // Queries from several selectors are combined with UNION. This also
                            // removes rows that are identical across selectors.
                            if(SQL == "")
                            {
                                SQL = SQL2;
                            }
                            else
                            {
                                SQL = SQL + " UNION " + SQL2;
                            }
                        }
                    }
                }

                if(SQL != "")
                {
                    // LIMIT applies to the whole union, so at most 50 products are loaded across
                    // all selectors together.
                    ContexteMetier.SQLReader(SQL + " LIMIT 50 ", (data) =>
                    {
                        List<string> libl = new List<string>();
                        libl.Add(data.DataReader.GetString(0).ToUpper());

                        // Joins the four level labels and drops the empty ones.
                        libl.Add(FormatString.SansChaineVide(new string[] {
                            FormatString.Style(data.DataReader.GetString(3)), FormatString.Style(data.DataReader.GetString(4)), FormatString.Style(data.DataReader.GetString(5)), FormatString.Style(data.DataReader.GetString(6)) }));
                        libl.Add(string.Format("({0})", data.DataReader.GetString(7).ToUpper()));

                        ralrifen_Clients.MetierCarteClient.InfoCadeaux i = new ralrifen_Clients.MetierCarteClient.InfoCadeaux();

                        i.Libelle = FormatString.SansChaineVide(libl);
                        // The point cost is the selector's points. A product appearing under two
                        // selectors with different costs lands in two groups.
                        i.Point = Convert.ToInt32(data.DataReader.GetValue(9));
                        i.No_CritMod = data.DataReader.GetInt64(10);
                        i.No_LibTaille = data.DataReader.GetInt64(11);

                        //si le nb de point n'a pas de key on crée la liste
                        if (!diccadeaux.ContainsKey(i.Point))
                        {
                            diccadeaux.Add(i.Point, new List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>());
                        }

                        //on ajoute dans la liste les infos
                        diccadeaux[i.Point].Add(i);
                    });
                }
            }

            //on crée une liste de int qui va stocker les nombre de points disponibles. Ceux sont les KEYS 
            List<int> ListCleDic = new List<int>();

            //transformation des dictionary en list
            ListCleDic.AddRange(diccadeaux.Keys);

            //on tri la liste de tout les points
            ListCleDic.Sort((x, y) => x.CompareTo(y));

            //on recupere le compteur de bonus
            int TmpCompteur = MetierDebit.MetierCarteClient.GetCarteClientCptBonus();

            //on crée la liste des informations sur les cadeaux.
            List<ralrifen_Clients.MetierCarteClient.InfoCadeaux> InfoCadeauxList = new List<ralrifen_Clients.MetierCarteClient.InfoCadeaux>();

            //si il y a des cadeaux :
            if (ListCleDic.Count > 0)
            {
                //on prends le point minimal le point du compteur bonus modulo le nombre de cadeaux disponible
                _MinPoint = ListCleDic[TmpCompteur % ListCleDic.Count];

                //on met a jour la liste des cadeaux
                InfoCadeauxList.AddRange(diccadeaux[_MinPoint]);
            }

            //sinon le user aprendra quil a pas de cadeaux
            else
            {
                // With no gifts, _MinPoint returns to int.MaxValue, which no point total can
                // reach.
                _MinPoint = Int32.MaxValue;
            }

            //le compteur correspond au nombre de paliers de cadeaux disponibles
            _GetCompteur = ListCleDic.Count;

            //on retourne la liste des cadeaux
            return InfoCadeauxList;
        }
        #endregion

    }
}
