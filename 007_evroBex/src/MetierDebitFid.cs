/*
 * Holds the per-ticket logic of a till sale on top of the _LigVte row and its detvte, modreg and
 * tvavte child tables. ListCheckData validates the ticket, and Sauvegarde then writes it inside a
 * transaction while FinDebit is raised. The static loaders rebuild a ticket, with its own
 * MetierJourneeVente, from a ticket id, a tag or a settlement id. InfoVente and
 * GetTextTicketFidelite turn the ticket and its loyalty card into text. The loyalty methods share
 * one IFid engine cached on MetierJourneeVente, serialise on that object, and keep their counters
 * in columns of _LigVte.
 */
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;
using ralrifen_Clients;
using System;
using System.Collections.Generic;
using logger;
using TemplateObjet.API;
using RepCommon;
using RepGestionBase.RepParamString;
using ralrifen_GestionStock.QueVeuxTu;

namespace evroBex
{
    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// True only when the autoannulation column holds true; a null column counts as false.
        /// </summary>
        public bool IsAnnulationEnCours
        {
            get
            {
                return _LigVte["autoannulation"] != null && (bool)_LigVte["autoannulation"];
            }
        }

        /// <summary>
        /// Builds a pipe-separated export of the ticket, one record per "&lt;br/&gt;": a header,
        /// then one D record per detail line, then one R record per valid settlement.
        /// </summary>
        public System.Text.StringBuilder InfoVente()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The record tag is "EE" for an outside sale and "E" otherwise; the D and R records
            // below use the same prefix.
            sb.AppendFormat("|{0}E", _MetierJourneeVente.VteExterieur ? "E" : "");
            sb.AppendFormat("|{0:yyyy-MM-dd}", _MetierJourneeVente.GetEntVteDateVte());
            sb.AppendFormat("|{0}", _MetierJourneeVente.GetCodeMagasin());
            sb.AppendFormat("|{0}", _MetierJourneeVente.GetEntVteCaisse());
            if (GetLigVteNDebit() != null)
            {
                sb.AppendFormat("|{0}", Signature.FormatNF525DocumentNoInterne(GetLigVteNDebit().Value));
            }
            else
            {
                // With no ticket number the field stays empty, so the header keeps the same number
                // of columns.
                sb.AppendFormat("|", new object[] { });
            }

            sb.AppendFormat("|\"{0}\"", GetLigVteLibelle());
            // The client block always takes 15 fields: either the card code and 14 member fields,
            // the card code and 14 empty fields, or 15 empty fields.
            if (IsCarte())
            {
                // Only the first code of the card is exported, trimmed.
                sb.AppendFormat("|{0}", MetierCarteClient.GetCodes()[0].Code.Trim());
                if (IsMembre())
                {
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreIdent());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreNom());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembrePrenom());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreAdresse1());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreAdresse2());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreAdresse3());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreCodePostal());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreVille());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembrePays());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreProvince());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreTel1());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreTel2());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreMail1());
                    sb.AppendFormat("|{0}", MetierCarteClient.GetMembreSexe().ToString());
                }
                else
                {
                    sb.Append("||||||||||||||");
                }
            }
            else
            {
                sb.Append("|||||||||||||||");
            }
            sb.Append("|<br/>");

            foreach (TClassTable ligvte in (TClassTable)_LigVte.GetTables("detvte"))
            {
                DetVte detvte = new DetVte(this, ligvte);
                sb.AppendFormat("|{0}D", _MetierJourneeVente.VteExterieur ? "E" : "");
                sb.AppendFormat("|{0}", detvte.Code.Trim());
                sb.AppendFormat("|{0}", detvte.Code_RFS);
                sb.AppendFormat("|{0}", detvte.FormatDescriptif());
                sb.AppendFormat("|{0}", detvte.QT_Vte);
                // Unit and total prices use the day's NumberFormatInfo, so the decimal and group
                // separators follow the store settings.
                sb.AppendFormat(_MetierJourneeVente.GetNumberFormatInfo(), "|{0:n}", detvte.PVUSaisie);
                sb.AppendFormat(_MetierJourneeVente.GetNumberFormatInfo(), "|{0:n}", detvte.PVTSaisie);
                sb.AppendFormat("|{0}", detvte.Statut.ToString());
                sb.AppendFormat("|{0}", detvte.Defectueux);
                sb.Append("|<br/>");
            }
            foreach (TClassTable modreg in (TClassTable)_LigVte.GetTables("modreg"))
            {
                ModReg usemod = new ModReg(this, modreg);
                // Settlements with TagValide false, such as a cancelled loyalty discount, are left
                // out of the export.
                if (usemod.TagValide)
                {
                    sb.AppendFormat("|{0}R", _MetierJourneeVente.VteExterieur ? "E" : "");
                    sb.AppendFormat("|{0}", usemod.Type_Reg);
                    sb.AppendFormat(_MetierJourneeVente.GetNumberFormatInfo(), "|{0:n}", usemod.Rg);
                    // An empty deferred date still writes its separator, so the columns stay
                    // aligned.
                    if (usemod.Date_Dif != null)
                        sb.AppendFormat("|{0:yyyy-MM-dd}", usemod.Date_Dif);
                    else
                        sb.Append("|");
                    // The currency takes two fields, label and value; both are left empty when
                    // there is no currency value.
                    if (usemod.ValeurDevise != null)
                    {
                        if (usemod.LibelleDevise != null)
                            sb.AppendFormat("|{0}", usemod.LibelleDevise);
                        else
                            sb.Append("|");
                        sb.AppendFormat(_MetierJourneeVente.GetNumberFormatInfo(), "|{0:n}", usemod.ValeurDevise);
                    }
                    else
                    {
                        sb.Append("||");
                    }
                    // Bon de retour
                    if(usemod.IsBonRetour)
                        sb.AppendFormat("|{0}", usemod.GetMetierRetourBon().GetBonCode());
                    else
                        sb.Append("|");

                    // Unlike header and detail records, a settlement record ends with "<br/>" and
                    // no trailing pipe.
                    sb.Append("<br/>");
                }
            }
            return sb;
        }

        internal bool GetAnnulation() { return _Annulation; }

        /// <summary>
        /// Automatic processing such as promotions stops during an import, a cancellation, a save
        /// in progress, or on a ticket that already has a no_ligvte.
        /// </summary>
        internal bool ArretAutoTraitement()
        {
            return _MetierJourneeVente.Importation || GetAnnulation() || _LigVte["no_ligvte"] != null || ArretAutoFinDebit();
        }

        internal void ValidePromo(bool modReg = false)
        {
            // ArretAutoTraitement gates this call so that promotions are never recomputed on an
            // imported, cancelled, saved or saving ticket.
            if (!ArretAutoTraitement())
            {
                _MetierJourneeVente._Promo.ValidePromo(modReg);
            }
        }

        /// <summary>
        /// Same as ArretAutoTraitement except that imports still go through, so imported tickets
        /// keep their loyalty processing.
        /// </summary>
        internal bool ArretAutoFid()
        {
            return GetAnnulation() || _LigVte["no_ligvte"] != null || ArretAutoFinDebit();
        }

        internal bool ArretAutoFinDebit()
        {
            // FinDebit is true only while Sauvegarde runs.
            return FinDebit;
        }

        internal void SetAnnulation(bool activationAnnulation)
        {
            _Annulation = activationAnnulation;
        }

        /// <summary>
        /// Takes its parameters from the sale day. The account, voucher and prepaid card lists are
        /// created for the day's sale date.
        /// </summary>
        internal MetierDebit(MetierJourneeVente MetierJourneeVente)
            : this()
        {
            _MetierJourneeVente = MetierJourneeVente;
            _ParamsValues = MetierJourneeVente._ParamsValues;
            lock (this)
            {
                _EnComptes = new EnComptes(MetierJourneeVente.GetEntVteDateVte());
                _ListeBons = new ListeBons(MetierJourneeVente.GetEntVteDateVte());
                _ListeCPCarte = new List<MetierCPCarte>();
                
            }
        }

        [ErreurAttribut(@"1 : Erreur sur les frais de caisse 
                         2 : Débit déséquilibré
                         3 : Débit vide
                         4 : La remise accordée est trop importante (Obsolète)
                         5 : Les soldes, les promotion ou les remises articles est trop importante (Obsolète) 
                         6 : La carte prépayée à recharger n'existe pas
                         7 : La carte prépayée à recharger n'est pas rechargeable 
                         8 : La carte prépayée à recharger n'a jamais été vendue 
                         9 : La carte prépayée à recharger n'est pas encore valide
                         10 : La carte prépayée à recharger n'est plus valide
                         11 : La carte prépayée est utilisée deux foix dans le même débit 
                         12 : La fin de journée est déjà faite
                         13 : Le nombre de points de fidélité dépensé dépasse celui acquit
                         14 : Le règlement EB ne plus être utilisé
                         15 : Il n'est pas possible d'acheter en point
                         16 : Un des articles achetés en point a un prix insuffisant
                         17 : Le nombre de points cumulé est insuffisant pour autoriser une vente en point
                         18 : La valeur quantitative et monétaire est trop importante")]
        public override List<int> ListCheckData(ContexteMetier ContexteMetier)
        {
            // Reports the numbered errors listed in the attribute as TIndiceErreur values. An
            // empty or unbalanced ticket and a prepaid reload stop the checks early; all other
            // errors are gathered, and the same code can appear more than once.
            DescriptionError((int)TIndiceErreur.FRAIS_ANNULER);
            List<int> Erreurs = new List<int>();
            List<DetVte> ListDetvte = GetDetVtes();
            List<ModReg> ListModReg = GetModRegs(true);
            decimal Montant = GetTotalDetail();
            decimal TotalMontant = GetTotalReg();

            ModReg UseModRg = RechercherReg(ComportementReglement.MODE_REGLEMENT_CARTE_AVOIR);

            int NbMod = 0;

            // A settlement counts when it has a non-zero amount or is linked to a customer order,
            // so a zero settlement tied to an order still keeps the ticket from being empty.
            foreach (ModReg modreg in ListModReg)
                if (modreg.Rg != 0 || modreg._ModReg["no_si_entcdecli"] != null)
                    NbMod++;

            // Cancellations and MetaFonction tickets may have no lines or settlements.
            if (ListDetvte.Count + NbMod == 0 && !_Annulation && !MetaFonction)
            {
                Erreurs.Add((int)TIndiceErreur.DEBITVIDE);
                return Erreurs;
            }

            // The detail total must equal the settlement total exactly; for example 49.90 against
            // 50.00 is reported as unbalanced, and no other check runs.
            if (Montant != TotalMontant)
            {
                Erreurs.Add((int)TIndiceErreur.DESEQUILIBRE);
                return Erreurs;
            }

            //Traitement de la carte prépayée
            if (UseModRg != null)
            {
                // A credit-note card settlement marks the ticket as a reload unless it is flagged
                // exceptional. This changes typevente as a side effect of validation.
                if ((int)_LigVte["typevente"] != (int)TypeDebit.Exceptionnel) _LigVte["typevente"] = (int)TypeDebit.Rechargement;

                // A reload must have no detail line, no customer card, exactly two settlements,
                // and one of them must be the card fee. Every failed rule raises the counter, but
                // only one ERREUR_CHARGEMENT is added; with one detail line and three settlements
                // the counter reaches 2 and a single error is reported.
                int SommeErreur = 0;
                if (ListDetvte.Count != 0) SommeErreur++;
                if (_LigVte["no_carte"] != null) SommeErreur++;
                if (ListModReg.Count != 2) SommeErreur++;
                if (RechercherReg(ComportementReglement.MODE_REGLEMENT_FRAIS_CARTE) == null) SommeErreur++;
                if (SommeErreur > 0) Erreurs.Add((int)TIndiceErreur.ERREUR_CHARGEMENT);
                // Reload tickets return here and skip the point, prepaid card and closed-day
                // checks below.
                return Erreurs;
            }
            else
            {
                if ((int)_LigVte["typevente"] != (int)TypeDebit.Exceptionnel) _LigVte["typevente"] = (int)TypeDebit.Normal;
            }

            bool VenteEnPoint = false;
            int SommePoint = 0;
            foreach (DetVte det in ListDetvte)
            {
                if (det.VenteEnPoint)
                {
                    VenteEnPoint = true;
                    SommePoint += det.PointCadeaux;
                }
                // Each line whose absolute quantity times price is above 50,000,000 adds its own
                // VALEUR_ASBOLUE_TROP_LOURDE entry.
                if (Math.Abs(det.QT_Vte*det.PV) > 50000000)
                {
                    Erreurs.Add((int)TIndiceErreur.VALEUR_ASBOLUE_TROP_LOURDE);
                }
            }
            if (Math.Abs(SommePoint) > 50000000)
            {
                Erreurs.Add((int)TIndiceErreur.VALEUR_ASBOLUE_TROP_LOURDE);
            }

            // Points sales are allowed only with a card whose type is ActionCarteFID and whose
            // point option enables VenteEnPoint; each other case adds VENTEPOINT_IMPOSSIBLE.
            if (VenteEnPoint && !IsAnnulationEnCours)
            {
                if (IsCarte())
                {
                    if (MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().ActionCarte == TypeCarte.ActionCarteFID)
                    {
                        TPoint TPoint = MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                        if (TPoint.VenteEnPoint)
                        {
                            // The minimum total points are checked only when the items bought with
                            // points sum to a positive amount, so a ticket that returns items only
                            // is not blocked.
                            if (GetTotalPoint() < TPoint.PointMin && SommePoint > 0)
                            {
                                Erreurs.Add((int)TIndiceErreur.POINT_INSUFFISANT);
                            }
                            foreach (DetVte det in ListDetvte)
                            {
                                // Each points item is held to CptMin separately, one error per
                                // line; for example CptMin 50 and a line of 30 points adds
                                // MINPOINT_INSUFFISANT.
                                if (det.VenteEnPoint && Math.Abs(det.PointCadeaux) < TPoint.CptMin)
                                {
                                    Erreurs.Add((int)TIndiceErreur.MINPOINT_INSUFFISANT);
                                }
                            }
                        }
                        else
                        {
                            Erreurs.Add((int)TIndiceErreur.VENTEPOINT_IMPOSSIBLE);
                        }
                    }
                    else
                    {
                        Erreurs.Add((int)TIndiceErreur.VENTEPOINT_IMPOSSIBLE);
                    }
                }
                else
                {
                    Erreurs.Add((int)TIndiceErreur.VENTEPOINT_IMPOSSIBLE);
                }
            }

            // Card numbers seen so far are shared by gift and rechargeable settlements, so the
            // same card used twice on one ticket is reported whatever its type.
            HashSet<long> HNumCarte = new HashSet<long>();
            foreach (ModReg modreg in ListModReg)
            {
                if (Math.Abs(modreg.Rg) > 50000000)
                {
                    Erreurs.Add((int)TIndiceErreur.VALEUR_ASBOLUE_TROP_LOURDE);
                }

                if (modreg.TypeReglement == ComportementReglement.MODE_REGLEMENT_CARTE_CADEAU && !MetaFonction)
                {
                    MetierCPCarte CPCarte = modreg.MetierCPCarte;
                    {
                        if (HNumCarte.Contains(CPCarte.GetCPCarteNoCPCarte().Value))
                        {
                            Erreurs.Add((int)TIndiceErreur.CARTE_DEJA_DEBITEE);
                        }
                        else
                        {
                            HNumCarte.Add(CPCarte.GetCPCarteNoCPCarte().Value);
                        }
                    }
                        
                }

                else if (modreg.TypeReglement == ComportementReglement.MODE_REGLEMENT_CARTE_RECHARGEABLE && !MetaFonction)
                {
                    // A card being created by this ticket only has to exist; the validity checks
                    // apply to existing cards.
                    if (!modreg.IsCreationCPCarte)
                    {
                        MetierCPCarte CPCarte = modreg.MetierCPCarte;
                        MetierCPParam CPParam = CPCarte.MetierCPParam;
                        if (HNumCarte.Contains(CPCarte.GetCPCarteNoCPCarte().Value))
                        {
                            Erreurs.Add((int)TIndiceErreur.CARTE_DEJA_DEBITEE);
                        }
                        else
                        {
                            HNumCarte.Add(CPCarte.GetCPCarteNoCPCarte().Value);

                            // The checks form an else-if chain, so only the first failing
                            // condition is reported for a card. A cancellation skips the
                            // rechargeable rule.
                            if (!CPParam.OptionCP.Rechargeable && !_Annulation)
                            {
                                Erreurs.Add((int)TIndiceErreur.MEDIA_NON_RECHARGEABLE);
                            }
                            else if (!CPCarte.GetCPCarteVendue())
                            {
                                Erreurs.Add((int)TIndiceErreur.MEDIA_NON_VENDUE);
                            }
                            else if (CPCarte.GetCPCarteDateDepart() > _MetierJourneeVente.GetEntVteDateVte())
                            {
                                Erreurs.Add((int)TIndiceErreur.MEDIA_NONENCORE_VALIDE);
                            }
                            else if (CPCarte.GetCPCarteDateValidite() != null && CPCarte.GetCPCarteDateValidite() < _MetierJourneeVente.GetEntVteDateVte() && !CPParam.OptionCP.RecalculValidite)
                            {
                                Erreurs.Add((int)TIndiceErreur.MEDIA_NON_VALIDE);
                            }
                        }
                    }
                    else
                    {
                        if (modreg.MetierCPCarte == null)
                        {
                            Erreurs.Add((int)TIndiceErreur.MEDIA_NON_TROUVE);
                        }
                    }
                }
                // The "eb" settlement type, compared without case, is refused only for tickets
                // that still go through automatic processing.
                if (!ArretAutoTraitement() && modreg.Type_Reg.ToLower() == "eb")
                {
                    Erreurs.Add((int)TIndiceErreur.EB_DEPRECATED);
                }
            }
            // The in-memory end-of-day flag is checked first. Otherwise, once the day header has a
            // number, the database flag is read, with null taken as false.
            if (_MetierJourneeVente.IsFinDeJournee)
            {
                Erreurs.Add((int)TIndiceErreur.ERREUR_FIN_DE_JOURNEE);
            }
            else
            {
                if (_MetierJourneeVente.GetEntVteNoEntVte() != null
                    && (bool)ContexteMetier.SQLReader(string.Format("SELECT COALESCE(findejournee, false) FROM entvte WHERE no_entvte = {0}", _MetierJourneeVente.GetEntVteNoEntVte())))
                {
                    Erreurs.Add((int)TIndiceErreur.ERREUR_FIN_DE_JOURNEE);
                }
            }

            // Points spent may not exceed the points held; for example 120 held and 150 used gives
            // -30 and adds the error.
            int TotalPointUse = GetTotalPointUse();
            if (TotalPointUse > 0 && GetTotalPoint() - TotalPointUse < 0)
            {
                Erreurs.Add((int)TIndiceErreur.ERREUR_SUR_FINDEJOURNEE);
            }
            return Erreurs;
        }

        protected override TClassTable[] NewClass(TClassTable Parent, CMetier.ContexteCMetier ContexteCMetier)
        {
            // The ticket row is the only root table. _LigVte is set here, so the accessors in this
            // class work only after loading or creation.
            _LigVte = new TClassTable(Parent, new Ref_LigVte(), ContexteCMetier);
            return new TClassTable[] { _LigVte };
        }

        public static MetierDebit LoadLigVte(ContexteMetier ContexteMetier, string No_Ligvte, bool VteExterieur = true, bool Importation = true)
        {
            // Convert.ToInt64 throws FormatException on a non-numeric id.
            return LoadLigVte(ContexteMetier, Convert.ToInt64(No_Ligvte), VteExterieur, Importation);
        }

        public static MetierDebit LoadLigVte(ContexteMetier ContexteMetier, Int64 No_Ligvte, bool VteExterieur = true, bool Importation = true)
        {
            // The sale day is loaded from the ticket id first, and then the ticket row is loaded
            // with the same id.
            MetierDebit MetierDebit = new MetierDebit(MetierJourneeVente.LoadLigVte(ContexteMetier, No_Ligvte, VteExterieur, Importation));
            MetierDebit.Load(ContexteMetier, new ChampWhere("ligvte", string.Format("ligvte.no_ligvte = {0}", No_Ligvte), "", ""));
            return MetierDebit;
        }

        /// <summary>
        /// A value with "%" is matched with LIKE as a pattern; any other value is compared exactly.
        /// Each match is loaded on its own, so each ticket gets its own MetierJourneeVente.
        /// </summary>
        public static List<MetierDebit> LoadTagMeta(ContexteMetier ContexteMetier, string TagMeta, bool VteExterieur = true, bool Importation = true)
        {
            List<MetierDebit> Ret = new List<MetierDebit>();

            string conditions;
            if (TagMeta.Contains("%"))
                conditions = string.Format("SELECT no_ligvte FROM ligvte WHERE tagmeta LIKE '{0}'", FormatString.SqlEscape(TagMeta));
            else
                conditions = string.Format("SELECT no_ligvte FROM ligvte WHERE tagmeta = '{0}'", FormatString.SqlEscape(TagMeta));

           foreach(Int64 i in ContexteMetier.SqlQueryListInt64(conditions))
                Ret.Add(LoadLigVte(ContexteMetier, i, VteExterieur, Importation));

            return Ret;
        }

        /// <summary>
        /// Same lookup as LoadTagMeta, on the tag column.
        /// </summary>
        public static List<MetierDebit> LoadTag(ContexteMetier ContexteMetier, string Tag, bool VteExterieur = true, bool Importation = true)
        {
            List<MetierDebit> Ret = new List<MetierDebit>();

            string conditions;
            if (Tag.Contains("%"))
                conditions = string.Format("SELECT no_ligvte FROM ligvte WHERE tag LIKE '{0}'", FormatString.SqlEscape(Tag));
            else
                conditions = string.Format("SELECT no_ligvte FROM ligvte WHERE tag = '{0}'", FormatString.SqlEscape(Tag));

            foreach (Int64 i in ContexteMetier.SqlQueryListInt64(conditions))
                Ret.Add(LoadLigVte(ContexteMetier, i, VteExterieur, Importation));

            return Ret;
        }

        public static MetierDebit LoadModReg(ContexteMetier ContexteMetier, Int64 No_ModReg, bool VteExterieur = true, bool Importation = true)
        {
            // Finds the ticket that owns the settlement; returns null when no modreg row has that
            // id.
            var No_Ligvte = (Int64?)ContexteMetier.SQLReader(string.Format("SELECT no_ligvte FROM modreg WHERE no_modreg = {0}", No_ModReg));
            if (No_Ligvte != null)
            {
                MetierDebit MetierDebit = new MetierDebit(MetierJourneeVente.LoadLigVte(ContexteMetier, (Int64)No_Ligvte, VteExterieur, Importation));
                MetierDebit.Load(ContexteMetier, new ChampWhere("ligvte", string.Format("ligvte.no_ligvte = {0}", No_Ligvte), "", ""));
                return MetierDebit;
            }
            return null;
        }

        public override void Sauvegarde(ContexteMetier ContexteMetier, bool Reload = false)
        {
            // Raising FinDebit makes ArretAutoFinDebit true, so promotions and loyalty processing
            // triggered during the save are skipped; the outer finally lowers it again even when
            // the save throws.
            FinDebit = true;
            try
            {
                // Only a new ticket on a day where IsAutoriseSaisie is not negative may be saved;
                // anything else throws UEGJB_1001 before a transaction opens.
                if (!IsCreation() || _MetierJourneeVente.IsAutoriseSaisie(ContexteMetier) < 0)
                {
                    throw new UEG_Exception(UErreurGenerique.UEGJB_1001);
                }

                ContexteMetier.Transaction(true);
                try
                {
                    // The base save always runs with reload set to true, whatever value Reload
                    // has.
                    base.Sauvegarde(ContexteMetier, true);
                }
                catch
                {
                    // A save that throws is rolled back, so no part of the ticket is kept.
                    ContexteMetier.RollBack();
                    throw;
                }
                ContexteMetier.Commit();
            }
            finally
            {
                FinDebit = false;
            }
        }

        public object GetVariableLocal(string nom)
        {
            return _LigVte[nom];
        }
        public void SetVariableLocal(string nom, object obj)
        {
            _LigVte[nom] = obj;
        }

        public long? GetLigVteCompteCarte()
        {
            // Null when the ticket has no card account.
            return (Int64?)_LigVte["no_carte_compte"];
        }

        /// <summary>
        /// Sets _GroupeEdit to one more than the highest GroupeEdit of the detail lines, or 0 when
        /// there are none. For example lines in groups 0, 2 and 1 give 3.
        /// </summary>
        public void AddGroupeEdit()
        {
            int Sousnb = 0;
            byte MaxG = 0;
            foreach (DetVte det in GetDetVtes())
            {
                Sousnb++;
                if (MaxG < det.GroupeEdit)
                {
                    MaxG = det.GroupeEdit;
                }
            }
            if (Sousnb == 0)
            {
                _GroupeEdit = 0;
            }
            else
            {
                _GroupeEdit = ++MaxG;
            }
        }

        /// <summary>
        /// Clears the automatic article and unit discounts on every line so that a later promotion
        /// pass starts from zero.
        /// </summary>
        public void ResetRemiseAuto()
        {
            foreach (DetVte detvte in GetDetVtes())
            {
                detvte.RemiseAutoArticle = 0;
                detvte.RemiseAutoRu = 0;
            }
        }

        internal RepGestionBase.Replication.MagicNumber MagicNumber { get { return _LigVte.MagicNumber; } }

        internal bool IsPrimaryKey { get { return _LigVte.IsPrimaryKey; } }

        public MetierJourneeVente MetierJourneeVente { get { return _MetierJourneeVente; } set { _MetierJourneeVente = value; } }

        public bool IsSaisie()
        {
            // A loyalty card alone counts as input, even with no lines or settlements.
            if (IsCarte())
                return true;
            return _LigVte.GetTable("detvte").Count != 0 || _LigVte.GetTable("modreg").Count != 0;
        }

        public bool IsCorrection()
        {
            // A ticket is a correction when it points to the ticket it cancels.
            return _LigVte["autoannule_no_ligvte"] != null;
        }

        public string GetTextTicketFidelite(System.Globalization.NumberFormatInfo NumberFormatInfo)
        {
            // Returns an empty string when the card type has no end message; otherwise it fills
            // the message's tags.
            string Ret = MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().MessageFin;
            if (Ret.Trim().Length > 0)
            {
                string NPointNextElapse = "";

                if(MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().ActionCarte == TypeCarte.ActionCarteFID)
                {
                    ralrifen_Clients.TPoint TPoint = MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                    // Floating points still valid on the sale date are the base for the
                    // next-threshold distance.
                    Int32 Point = MetierCarteClient.GetMetaCartePointFlottantRestant(MetierJourneeVente.GetEntVteDateVte());

                    int BestRestElapse = int.MaxValue;
                    // Takes the first amount threshold above the points, in list order; with 120
                    // points and thresholds 100, 200, 500 the distance is 80.
                    foreach (List<decimal> Palier in TPoint.ListMontant)
                    {
                        if (Palier[1] > Point)
                        {
                            BestRestElapse = (int)Palier[1] - Point;
                            break;
                        }
                    }

                    int BestRestElapsePourcentage = int.MaxValue;
                    foreach (List<decimal> Palier in TPoint.ListPourcentage)
                    {
                        if (Palier[1] > Point)
                        {
                            BestRestElapsePourcentage = (int)Palier[1] - Point;
                            break;
                        }
                    }

                    int BestRestElapseSelecteur = int.MaxValue;
                    foreach (MetierTypeCarteClient.Selecteur Selecteur in MetierCarteClient.MetierTypeCarteClient.GetSelecteurs())
                    {
                        if (Selecteur.Donnee > Point)
                        {
                            BestRestElapseSelecteur = (int)Selecteur.Donnee - Point;
                            break;
                        }
                    }

                    // The smallest distance among amount thresholds, percentage thresholds and
                    // selectors wins. If none is above the points, int.MaxValue stays and the text
                    // becomes the translated "Palier Max".
                    if (BestRestElapse > BestRestElapsePourcentage)
                        BestRestElapse = BestRestElapsePourcentage;

                    if (BestRestElapse > BestRestElapseSelecteur)
                        BestRestElapse = BestRestElapseSelecteur;

                    if (BestRestElapse == int.MaxValue)
                        NPointNextElapse = LoadResources.LoadPack.Translate("Palier Max");
                    else
                        NPointNextElapse = BestRestElapse.ToString();
                }

                // Translated tags are turned into composite-format slots; the card values are then
                // applied with the given NumberFormatInfo.
                Ret = Ret.Replace(LoadResources.LoadPack.Translate("<NombresPassages>"), "{0}");
                Ret = Ret.Replace(LoadResources.LoadPack.Translate("<NombresArticles>"), "{1}");
                Ret = Ret.Replace(LoadResources.LoadPack.Translate("<MontantVentes>"), "{2:c}");
                Ret = Ret.Replace(LoadResources.LoadPack.Translate("<PourcentageRemise>"), "{3:p}");
                Ret = Ret.Replace(LoadResources.LoadPack.Translate("<NombresPoints>"), "{4}");
                Ret = Ret.Replace(LoadResources.LoadPack.Translate("<RestPointsPalier>"), "{5}");

                // The remise percent is divided by 100 because the p format multiplies by 100; 15
                // becomes 0.15 and prints as 15 %.
                Ret = string.Format(NumberFormatInfo, Ret, MetierCarteClient.GetMetaCarteNPassage(), MetierCarteClient.GetMetaCarteNArticle(), MetierCarteClient.GetMetaCarteVente(), MetierCarteClient.GetCarteClientPRemise() / 100, MetierCarteClient.GetMetaCartePointFlottantRestant(MetierJourneeVente.GetEntVteDateVte()), NPointNextElapse);
                return Ret;
            }
            return "";
        }


        /// <summary>
        /// Runs Calcule_Remise_Article before summing the TVA of every line. With DetaxeSup set,
        /// the sum is rounded up to a whole unit.
        /// </summary>
        private decimal _CalCulDetaxe()
        {
            decimal Retour = 0;
            Calcule_Remise_Article();
            foreach (DetVte detvte in GetDetVtes())
            {
                Retour += detvte.TVA;
            }

            if (_ParamsValues.LocalComportement.OptionVente.DetaxeSup)
            {
                Retour = _DeviceSup(Retour);
            }

            return Retour;
        }

        /// <summary>
        /// Rounds up to the next whole number: 12.30 gives 13, 12 stays 12, and -2.5 gives -2.
        /// </summary>
        private decimal _DeviceSup(decimal ValeurDevise)
        {
            decimal dDec = Math.Truncate(ValeurDevise);
            if (dDec < ValeurDevise)
            {
                dDec++;
            }
            return dDec;
        }

        public List<TVAVte> GetTVAVtes()
        {
            List<TVAVte> Retour = new List<TVAVte>();
            // Only rows from A_Afficher are used, sorted by ascending Taxe.
            foreach (TClassTable tvavte in ((TClassTable)_LigVte.GetTables("tvavte")).A_Afficher)
            {
                TVAVte Ret = new TVAVte(this, tvavte);
                Retour.Add(Ret);
            }
            Retour.Sort(delegate(TVAVte x, TVAVte y) { return x.Taxe.CompareTo(y.Taxe); });
            return Retour;
        }

        public int MinPoint
        {
            get
            {
                // With no loyalty engine chosen yet, int.MaxValue is returned.
                if (MetierJourneeVente._IFid == null)
                    return int.MaxValue;

                return MetierJourneeVente._IFid.MinPoint;
            }
        }
        // ========= FIDELISATION ============= //

        public void AddFidelite()
        {
            // Cancelled, saved and saving tickets are skipped before the lock is taken.
            if (ArretAutoFid())
                return;
            lock (MetierJourneeVente)
            {
                // _IFEntrant blocks re-entry while the engine runs, so calls made back into this
                // ticket from AddFidelite return at once.
                if (_IFEntrant)
                {
                    return;
                }
                _IFEntrant = true;
                try
                {
                    if (MetierJourneeVente._IFid == null)
                    {
                        // The engine is chosen once and cached on the sale day for later calls.
                        MetierJourneeVente._IFid = ChoixIFid();
                    }
                    MetierJourneeVente._IFid.AddFidelite(this);
                }
                finally
                {
                    _IFEntrant = false;
                }
            }
        }

        public void SetCadeaux(ContexteMetier ContexteMetier)
        {
            lock (MetierJourneeVente)
            {
                if (_IFEntrant)
                {
                    return;
                }
                _IFEntrant = true;
                try
                {
                    // Unlike AddFidelite and FinFidelite, the engine is always chosen again here,
                    // so a card added or changed since the last call is taken into account. Gifts
                    // are set before ArretAutoFid is checked, so a stopped ticket still gets them
                    // without being counted again.
                    MetierJourneeVente._IFid = ChoixIFid();
                    MetierJourneeVente._IFid.SetCadeaux(ContexteMetier, this);
                    if (ArretAutoFid()) 
                        return;
                    MetierJourneeVente._IFid.AddFidelite(this);
                }
                finally
                {
                    _IFEntrant = false;
                }
            }
        }

        public Instructions FinFidelite()
        {
            lock (MetierJourneeVente)
            {
                if (_IFEntrant)
                {
                    // A nested call gets empty Instructions instead of running the engine again.
                    return new Instructions();
                }
                _IFEntrant = true;
                try
                {
                    if (MetierJourneeVente._IFid == null)
                    {
                        MetierJourneeVente._IFid = ChoixIFid();
                    }
                    return MetierJourneeVente._IFid.FinFidelite(this);
                }
                finally
                {
                    _IFEntrant = false;
                }
            }
        }

        /// <summary>
        /// The progressive engine is used only with a card whose trigger option asks for
        /// PluginFID.CarteProgressive; a missing option or a ticket without a card gets the standard
        /// engine.
        /// </summary>
        private IFid ChoixIFid()
        {
            if (IsCarte())
            {
                if (MetierCarteClient.MetierTypeCarteClient.GetOptionDeclancheur() == null) return new StandardIFid();
                if (((TOptionCarte)MetierCarteClient.MetierTypeCarteClient.GetOptionDeclancheur()).PluginFID == PluginFID.CarteProgressive)
                {
                    return new FidCarteProgressive();
                }
                else
                {
                    return new StandardIFid();
                }
            }
            else
            {
                return new MetierDebit.StandardIFid();
            }
        }

        internal void AnnuleBonnusCarte()
        {
            // Zeros all loyalty counters and gifts, then neutralises the fidelity discount
            // settlement so that it adds nothing and is left out of the export.
            CompteurAZero();
            ModReg ModReg = RechercherRemise(ComportementReglement.MODE_REGLEMENT_REMISE_FIDELITE);
            if (ModReg != null)
            {
                ModReg.InfoCadeaux = null;
                ModReg.Rg = 0;
                ModReg.TagValide = false;
            }
        }
        internal void CompteurAZero()
        {
            // Both the final counters and their Tmp working copies are cleared. SetNPoint(0)
            // clears n_point and pointflottant.
            N_Article = 0;
            N_Passage = 0;
            SetNPoint(0);
            MontantCadeaux = 0;
            Vente = 0;
            _Totalpoint = 0;
            TmpN_Article = 0;
            TmpN_Passage = 0;
            TmpMontantCadeaux = 0;
            TmpVente = 0;
            ResetCadeaux();
        }

        internal int N_Point
        {
            set
            {
                _LigVte["n_point"] = value;
            }
            get
            {
                // Unlike the Tmp counters, this getter casts directly and needs a value in the
                // column.
                return (int)_LigVte["n_point"];
            }
        }

        internal int CptBonus
        {
            set
            {
                _LigVte["cptbonus"] = value;
            }
            get
            {
                if (_LigVte["cptbonus"] == null)
                    return 0;
                return (int)_LigVte["cptbonus"];
            }
        }

        internal int N_PointFull
        {
            get
            {
                // Total points of the ticket: whole points plus floating points, with a null
                // floating column counted as 0.
                return (int)_LigVte["n_point"] + (_LigVte["pointflottant"] == null ? 0 : (int)_LigVte["pointflottant"]);
            }
        }

        internal int N_Article
        {
            set
            {
                _LigVte["n_article"] = value;
            }
            get
            {
                return (int)_LigVte["n_article"];
            }
        }

        internal int N_Passage
        {
            set
            {
                _LigVte["n_passage"] = value;
            }
            get
            {
                return (int)_LigVte["n_passage"];
            }
        }

        internal decimal MontantCadeaux
        {
            set
            {
                _LigVte["montant_cadeaux"] = value;
            }
            get
            {
                return (decimal)_LigVte["montant_cadeaux"];
            }
        }

        internal decimal Vente
        {
            set
            {
                _LigVte["vente"] = value;
            }
            get
            {
                return (decimal)_LigVte["vente"];
            }
        }

        internal int TmpN_Article
        {
            set
            {
                _LigVte["tmpn_article"] = value;
            }
            get
            {
                // The Tmp counters read a null column as 0.
                if (_LigVte["tmpn_article"] != null)
                    return (int)_LigVte["tmpn_article"];
                else
                    return 0;
            }
        }

        internal int TmpN_Passage
        {
            set
            {
                _LigVte["tmpn_passage"] = value;
            }
            get
            {
                if (_LigVte["tmpn_passage"] != null)
                    return (int)_LigVte["tmpn_passage"];
                else
                    return 0;
            }
        }

        internal decimal TmpMontantCadeaux
        {
            set
            {
                _LigVte["tmpmontantcadeaux"] = value;
            }
            get
            {
                if (_LigVte["tmpmontantcadeaux"] != null)
                    return (decimal)_LigVte["tmpmontantcadeaux"];
                else
                    return 0;
            }
        }


        internal decimal TmpVente
        {
            set
            {
                _LigVte["tmpvente"] = value;
            }
            get
            {
                if (_LigVte["tmpvente"] != null)
                    return (decimal)_LigVte["tmpvente"];
                else
                    return 0;
            }
        }

        /// <summary>
        /// Both point columns are reset first. A positive value goes to pointflottant when the
        /// card's point option is floating and to n_point otherwise; without a card or a point
        /// option it stays 0. A negative value always goes to n_point, so with floating points, +30
        /// gives pointflottant 30 and -30 gives n_point -30.
        /// </summary>
        public void SetNPoint(int Point)
        {
            N_Point = 0;
            _LigVte["pointflottant"] = 0;
            if (Point > 0)
            {
                if (IsCarte())
                {
                    TPoint TPoint = MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                    if (TPoint != null)
                    {
                        if (TPoint.PointFlottant)
                        {
                            _LigVte["pointflottant"] = Point;
                            N_Point = 0;
                        }
                        else
                        {
                            N_Point = Point;
                            _LigVte["pointflottant"] = 0;
                        }
                    }
                }
            }
            else if (Point < 0)
            {
                N_Point = Point;
            }
        }

        /// <summary>
        /// Reuses the ticket's fidelity discount settlement or creates one with the given amount.
        /// </summary>
        internal ModReg GestionRemiseRF(decimal? Montant, decimal? P100)
        {
            ModReg Ret = RechercherRemise(ComportementReglement.MODE_REGLEMENT_REMISE_FIDELITE);
            if (Ret == null)
            {
                Ret = AddModReg(ComportementReglement.MODE_REGLEMENT_REMISE_FIDELITE, Montant, default(decimal?), default(TAction?), null);
            }

            MetierCarteClient.InfoCadeaux Info = new MetierCarteClient.InfoCadeaux();
            Info.Montant = Montant;
            Info.Pourcentage = P100;

            // A percentage takes priority: the amount is cleared from the info and RgSaisie is
            // left as it was. Only an amount alone is written to RgSaisie.
            if (Info.Pourcentage != null)
            {
                Info.Montant = null;
            }
            else
            {
                Ret.RgSaisie = Montant.Value;
            }
            Ret.InfoCadeaux = Info;
            // With a null amount the comparison with 0 is true, so a percentage-only discount
            // stays valid; only an amount of exactly 0 invalidates it.
            Ret.TagValide = (Montant != 0);
            return Ret;
        }
    }
}
