/*
 * Manages the state of one till sale (sale header fields, detail lines and payment entries).
 * Loyalty-card discounts and gifts are attached to a REMISE_FID payment entry, and RfCalcul later
 * works out their amount, capped by ControlRemise. Filtrage marks each line as accepted or refused
 * by the card's SQL filter. GetDroit collects the rights the sale requires, and IsEquilibrer
 * checks that payments match the detail total, using an "aes" entry for cent differences when
 * IsCanada is true. When a sale is cancelled, CloneNew copies it and reverses its card and
 * credit-card effects before the loyalty logic runs again; the CompteTicket methods count printed
 * tickets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepCommon;
using RepGestionBase;
using RepMetier;
using logger;
using Filters;
using RepCommon.Constantes;
using IOLicence;
using ralrifen_GestionStock.QueVeuxTu;
using ralrifen_GestionStock.Metier.Vente;
using LoadResources;
using RepGestionSQL;

namespace evroBex
{
    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// Finds the REMISE_RU entry or creates it with Montant. While automatic processing is
        /// stopped, the stored Rg is kept and only revalidated; otherwise Rg is overwritten with
        /// Montant. In both cases the entry is valid only when its amount is non-zero.
        /// </summary>
        private ModReg GestionRemiseRU(decimal Montant)
        {
            var r = RechercherRemise(ComportementReglement.REMISE_RU);
            if (r == null)
            {
                // A newly created entry already holds Montant, so the stopped-processing branch
                // below validates on that value.
                r = AddModReg(ComportementReglement.REMISE_RU, Montant);
            }

            if (ArretAutoTraitement())
            {
                r.TagValide = r.Rg != 0;
                return r;
            }

            r.Rg = Montant;
            r.TagValide = Montant != 0;

            return r;
        }

        /// <summary>
        /// Caps Rg at MontantDebit. When both are non-negative the smaller one wins: Rg 30 against
        /// 20 gives 20, and Rg 10 against 20 gives 10. Otherwise the larger one wins: -30 against
        /// -20 gives -20.
        /// </summary>
        internal decimal ControlRemise(decimal Rg, decimal MontantDebit)
        {
            if (Rg >= 0 && MontantDebit >= 0)
            {
                if (Rg > MontantDebit)
                {
                    return MontantDebit;
                }
            }
            else if (Rg < MontantDebit)
            {
                return MontantDebit;
            }
            return Rg;
        }

        /// <summary>
        /// Reports a loyalty error when more points are used than are held (for example 120 used
        /// out of 100), or when a valid REMISE_FID amount exceeds the detail total.
        /// </summary>
        public bool IsErreurFid()
        {
            bool res = false;
            if ((GetTotalPoint() - GetTotalPointUse()) < 0)
            {
                res = true;
            }
            ModReg r = RechercherReg(ComportementReglement.REMISE_FID, null);
            if (r != null && !r.TagValide)
            {
                r = null;
            }
            if (r != null && r.Rg > GetTotalDetail())
            {
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Returns true only for a valid REMISE_FID entry and copies its Rg into montantremise.
        /// When no valid entry exists, montantremise is left as the caller passed it.
        /// </summary>
        public bool IsFidActive(ref decimal montantremise)
        {
            ModReg r = RechercherReg(ComportementReglement.REMISE_FID, null);
            if (r != null)
            {
                if (!r.TagValide)
                    r = null;
                else
                    montantremise = r.Rg;
            }
            return r != null;
        }

        /// <summary>
        /// Unlike IsFidActive, this also accepts an entry that is not valid but has Desactivation
        /// set, so a discount that was switched off still reports its amount.
        /// </summary>
        public bool IsFidDesActive(ref decimal montantremise)
        {
            ModReg r = RechercherReg(ComportementReglement.REMISE_FID, null);
            if (r != null)
            {
                if (!r.TagValide && !r.Desactivation)
                    r = null;
                else
                    montantremise = r.Rg;
            }

            return r != null;
        }

        /// <summary>
        /// RFActive and RFDesactive only toggle Desactivation on the REMISE_FID entry and do
        /// nothing when there is none. TagValide is left unchanged.
        /// </summary>
        public void RFActive()
        {
            ModReg r = RechercherReg(ComportementReglement.REMISE_FID, null);
            if (r != null)
            {
                r.Desactivation = false;
            }
        }

        public void RFDesactive()
        {
            ModReg r = RechercherReg(ComportementReglement.REMISE_FID, null);
            if (r != null)
            {
                r.Desactivation = true;
            }
        }

        /// <summary>
        /// Applies a loyalty gift, checking its fields in a fixed order: barcode, percentage,
        /// amount, then No_CritMod; the first one that is set wins. A barcode or No_CritMod gift
        /// adds a free line (quantity 1, price 0) and returns it. A percentage or amount gift is
        /// only attached to the REMISE_FID entry and returns null, and RfCalcul computes its value
        /// later from InfoCadeaux.
        /// </summary>
        public DetVte AddCadeaux(ContexteMetier ContexteMetier, ralrifen_Clients.MetierCarteClient.InfoCadeaux InfoCadeaux)
        {
            DetVte detvte = null;
            if (InfoCadeaux.code_barre != null)
            {
                detvte = AddDetail(ContexteMetier, InfoCadeaux.code_barre, TAction.INDIFFERENT, 1, 0);
                detvte.InfoCadeaux = InfoCadeaux;
            }
            else if (InfoCadeaux.Pourcentage != null)
            {
                // When there is no REMISE_FID entry, percentage and amount gifts are dropped
                // without notice.
                ModReg modreg = RechercherReg(ComportementReglement.REMISE_FID, null);
                if (modreg != null)
                {
                    modreg.InfoCadeaux = InfoCadeaux;
                    modreg.TagValide = true;
                }
            }
            else if (InfoCadeaux.Montant != null)
            {
                ModReg modreg = RechercherReg(ComportementReglement.REMISE_FID, null);
                if (modreg != null)
                {
                    modreg.InfoCadeaux = InfoCadeaux;
                    modreg.TagValide = true;
                }

            }
            else if (InfoCadeaux.No_CritMod != null)
            {
                detvte = AddDetail(ContexteMetier, InfoCadeaux.No_CritMod, InfoCadeaux.No_LibTaille, null, TAction.INDIFFERENT, 1, 0);
                detvte.InfoCadeaux = InfoCadeaux;
            }
            else
            {
                // A gift with none of these fields set clears any gift from the REMISE_FID entry
                // and invalidates it.
                ModReg modreg = RechercherReg(ComportementReglement.REMISE_FID, null);
                if (modreg != null)
                {
                    modreg.InfoCadeaux = null;
                    modreg.TagValide = false;
                }
            }
            return detvte;
        }

        /// <summary>
        /// Event handler whose sender is the REMISE_FID entry. It recomputes the gift amount from
        /// the entry's InfoCadeaux and sets TagValide from the stored "rg" value.
        /// </summary>
        public static void RfCalcul(object sender, EventArgs e)
        {
            var r = (ModReg)sender;
            // While automatic processing is stopped, the amount is not recomputed. Validity is
            // refreshed from "rg" unless ArretAutoFinDebit is also true, in which case the handler
            // returns with TagValide unchanged.
            if (r.MetierDebit.ArretAutoTraitement())
            {
                if (!r.MetierDebit.ArretAutoFinDebit())
                    r.TagValide = r._ModReg["rg"] != null && (decimal)r._ModReg["rg"] != 0;
                return;
            }
            // Locks on the entry, so concurrent recalculations of the same entry run one after the
            // other.
            lock (r)
            {
                if (r.InfoCadeaux != null)
                {
                    decimal rg = 0;
                    // A cheque gift leaves rg at 0, so the entry ends up invalid unless "rg" holds
                    // something else.
                    if (!r.InfoCadeaux.cheque)
                    {
                        var metdebit = r.MetierDebit;
                        var option = metdebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte();
                        decimal total = 0;
                        int nb = 0;
                        // The base is the card total computed by _IFid when one is set, and the
                        // plain detail total otherwise. Negative payments are then subtracted, so
                        // a total of 100 with -20 in negative payments gives a debit of 80.
                        if (metdebit.MetierJourneeVente._IFid != null)
                        {
                            metdebit.MetierJourneeVente._IFid.CalculTotalCarte(metdebit, ref total, ref nb, option);
                        }
                        else
                        {
                            total = metdebit.GetTotalDetail();
                        }
                        decimal debit = total - metdebit.GetTotalRegNegatif();

                        if (r.InfoCadeaux != null)
                        {
                            if (r.InfoCadeaux.Montant != null)
                            {
                                rg = metdebit.ControlRemise(r.InfoCadeaux.Montant.Value, debit);
                            }
                            else if (r.InfoCadeaux.Pourcentage != null)
                            {
                                // The percentage is applied to the debit as a fraction, rounded
                                // with the card option's Arrondi to TailleDecimal places, then
                                // capped: debit 80 with Pourcentage 0.10 gives 8.00.
                                rg = metdebit.ControlRemise(metdebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().Arrondi.Round(debit * r.InfoCadeaux.Pourcentage.Value, metdebit._ParamsValues.LocalComportement.TailleDecimal), debit);
                            }
                        }
                    }
                    // The "locking" entry is set to 1 only for the RgSaisie assignment and is
                    // reset in finally, even if the assignment throws. If it is already non-zero,
                    // the value is assigned without touching the flag, so whoever set it still
                    // resets it.
                    if (r._ModReg["locking"] == null || (int)r._ModReg["locking"] == 0)
                    {
                        r._ModReg["locking"] = 1;
                        try
                        {
                            r.RgSaisie = rg;
                        }
                        finally
                        {
                            r._ModReg["locking"] = 0;
                        }
                    }
                    else
                    {
                        r.RgSaisie = rg;
                    }
                }
                // Validity is taken from the stored "rg" value, not from rg computed above.
                r.TagValide = r._ModReg["rg"] != null && (decimal)r._ModReg["rg"] != 0;
            }

        }

        /// <summary>
        /// Single-line overload; it wraps the line in a list for the list version.
        /// </summary>
        public void Filtrage(ContexteMetier ContexteMetier, DetVte DetVte)
        {
            var lDetVte = new List<DetVte>(); lDetVte.Add(DetVte);
            Filtrage(ContexteMetier, lDetVte);
        }

        /// <summary>
        /// Sets OptionCarteComportement on each line from the card's XML filter: Inconnue for
        /// unknown codes, and OK or Refus for model and RFS lines depending on whether the filtered
        /// query returns their number. When the card is missing, out of date or has Filtre off, no
        /// line is changed, and lines of other kinds are never changed.
        /// </summary>
        public void Filtrage(ContexteMetier ContexteMetier, List<DetVte> ListVte)
        {
            //On regarde uniquement si la carte existe et qu'elle est bien dans la période de validité
            //On s'autorise à appeler la méthode sans avoir vérifié la carte pour simplifier l'écriture ailleurs
            if (IsCarte() && MetierCarteClient.MiseAJourDate(_MetierJourneeVente.GetEntVteNoMagasin(), _MetierJourneeVente.GetEntVteDateVte())
                && MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().Filtre)
            {
                // The same filter object turns the card's XML filter into a SQL condition for each
                // query, through FilterQuery followed by SQLFilter.
                var filter = ContexteMetier.CreateFilter();
                filter.XMLFilter = MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().DonneeFiltre;

                string inCritMod = "", inRFS = "";

                foreach (var d in ListVte)
                {
                    if (d.IsCodeInexistant())
                    {
                        d.OptionCarteComportement = OptionCarteComportement.Inconnue;
                    }
                    else if (d.IsCritMod)
                        inCritMod += ", " + d.GetNoCritMod().ToString();
                    else if (d.IsVteRFS)
                        inRFS += ", " + d.GetNoSousFamille().ToString();
                }

                //Filtrage des critmod
                if (inCritMod.Length > 0)
                {
                    // Removes the leading ", ", so ", 12, 15" becomes "12, 15" for the IN clause.
                    inCritMod = inCritMod.Substring(2);
                    string query = string.Format("SELECT c.no_critmod FROM critmod AS c LEFT JOIN modele AS m ON(m.no_modele = c.no_modele) WHERE c.no_critmod IN ({0})", inCritMod);
                    filter.FilterQuery(query);
                    string ajout = filter.SQLFilter;
                    // An empty SQLFilter leaves only the IN condition, so every listed model is
                    // accepted.
                    if (ajout != "")
                        query += " AND " + ajout;
                    var nocritmod = ContexteMetier.SqlQueryListInt64(query);
                    foreach (var d in ListVte)
                    {
                        // Lines whose number the filtered query did not return are marked Refus.
                        if (!d.IsCodeInexistant() && d.IsCritMod)
                            d.OptionCarteComportement = nocritmod.Contains(d.GetNoCritMod().Value) ? OptionCarteComportement.OK : OptionCarteComportement.Refus;
                    }
                }

                //Cas des RFS
                if (inRFS.Length > 2)
                {
                    inRFS = inRFS.Substring(2);
                    string query = string.Format("SELECT sf.no_sous_famille FROM sous_famille AS sf WHERE sf.no_sous_famille IN ({0})", inRFS);
                    filter.FilterQuery(query);
                    string ajout = filter.SQLFilter;
                    if (ajout != "")
                        query += " AND " + ajout;
                    var nosousfamille = ContexteMetier.SqlQueryListInt64(query);
                    foreach (var d in ListVte)
                    {
                        if (!d.IsCodeInexistant() && d.IsVteRFS)
                            d.OptionCarteComportement = nosousfamille.Contains(d.GetNoSousFamille().Value) ? OptionCarteComportement.OK : OptionCarteComportement.Refus;
                    }
                }
            }
        }

        public object Metierbon { get; private set; }

        /// <summary>
        /// Time of the sale: the stored "heure" if set, otherwise the first detail line's Heure,
        /// otherwise the current local time. Heure below has the same getter.
        /// </summary>
        public DateTime GetLigVteHeure()
        {
            if (_LigVte["heure"] != null)
                return (DateTime)_LigVte["heure"];

            var listVte = GetDetVtes();
            if (listVte.Count > 0)
            {
                return listVte[0].Heure;
            }

            return DateTime.Now;
        }

        public DateTime Heure
        {
            get
            {
                if (_LigVte["heure"] != null)
                    return (DateTime)_LigVte["heure"];

                var listVte = GetDetVtes();
                if (listVte.Count > 0)
                {
                    return listVte[0].Heure;
                }

                return DateTime.Now;
            }
            // The setter writes "heureforce", which this getter never reads, so a forced time does
            // not show in Heure.
            internal set
            {
                _LigVte["heureforce"] = value;
            }
        }

        /// <summary>
        /// Only takes effect while the sales day is importing; otherwise the call is ignored.
        /// </summary>
        public void SetLigVteHeure(DateTime Heure)
        {
            if (MetierJourneeVente.Importation)
            {
                _LigVte["heureforce"] = Heure;
            }
        }

        public bool? GetModeEcole()
        {
            return (bool?)_LigVte["modeecole"];
        }

        public long? GetLigVteNoLigVte()
        {
            return (long?)_LigVte["no_ligvte"];
        }

        public string GetLigVteLibelle()
        {
            return (string)_LigVte["libelle"];
        }
        public string GetLigVteMessage()
        {
            return (string)_LigVte["message"];
        }
        public string GetLigVteTag()
        {
            return (string)_LigVte["tag"];
        }
        public string GetLigVteTagMeta()
        {
            return (string)_LigVte["tagmeta"];
        }

        public void SetLigVteLibelle(string Libelle)
        {
            _LigVte["libelle"] = Libelle.Trim();
        }

        /// <summary>
        /// For a sale that already exists (not in creation), the label change is written to the
        /// NF525 editor audit log and the new trimmed label is sent to the replicator for this
        /// no_ligvte before it is stored locally. Libelle must not be null, because Trim is called
        /// on it.
        /// </summary>
        public void SetLigVteLibelle(ContexteMetier ContexteMetier, string Libelle)
        {
            if (!IsCreation())
            {
                string sLog = "";
                // The log wording depends on whether a previous non-empty label is being replaced.
                if ((string)_LigVte["libelle"] != "" && _LigVte["libelle"] != null)
                {
                    sLog = LoadPack.StringFormat("Le libellé de la vente [{0}] est remplacé par [{1}]", _LigVte["libelle"], Libelle);
                }
                else
                {
                    sLog = LoadPack.StringFormat("Le libellé de la vente modifié en [{0}]", Libelle);
                }
                ContexteMetier.Logs.NF525.AuditFonctionEditeur(logger.FonctionEditeurAuditNF525.RISQUE, sLog);
                ContexteMetier.SendToReplicateur(new RepGestionBase.Replication.InsUpdateMagic("ligvte", new RepGestionBase.Replication.Field("libelle", Libelle.Trim()), GetLigVteNoLigVte()));
            }
            SetLigVteLibelle(Libelle);
        }

        public void SetLigVteTag(string tag)
        {
            _LigVte["tag"] = tag;
        }

        public void SetLigVteTagMeta(string tagmeta)
        {
            _LigVte["tagmeta"] = tagmeta;
        }

        public void SetLigVteMessage(string Libelle)
        {
            _LigVte["message"] = Libelle;
        }

        internal void SetLigVteExterieur(bool Exterieur = true)
        {
            _LigVte["exterieur"] = Exterieur;
        }

        /// <summary>
        /// Unboxing throws if "exterieur" was never set; SetLigVteExterieur must have run first.
        /// </summary>
        public bool GetLigVteExterieur()
        {
            return (bool)_LigVte["exterieur"];
        }

        public string GetLigVteCodePostal()
        {
            return (string)_LigVte["code_postal"];
        }

        public void SetLigVteCodePostal(string CodePostal)
        {
            _LigVte["code_postal"] = CodePostal;
        }

        public int? GetLigVteNLigne()
        {
            return (int?)_LigVte["n_ligne"];
        }

        public decimal? GetLigVtePVTHT()
        {
            return (decimal?)_LigVte["pvtht"];
        }

        public decimal? GetLigVtePVTTTC()
        {
            return (decimal?)_LigVte["pvtttc"];
        }

        public long? GetLigVteNDebit()
        {
            return (long?)_LigVte["n_debit"];
        }

        public long GetLigVteNoRevEntite()
        {
            return (long)_LigVte["no_rev_entite"];
        }

        private int GetFlag()
        {
            return (int)_LigVte["flag"];
        }

        public bool GetLigVteAnnulation()
        {
            return (bool)_LigVte["annulation"];
        }

        /// <summary>
        /// A sale counts as on hold when the InPause bit of its flag is set or when it has a
        /// non-zero NumeroTmp.
        /// </summary>
        public bool GetLigVteDebitEnAttente()
        {
            return (GetFlag() & (int)TFlagLigvte.InPause) == (int)TFlagLigvte.InPause || NumeroTmp != 0;
        }

        /// <summary>
        /// Sets or clears only the InPause bit with OR or AND-NOT; the other flag bits are kept.
        /// </summary>
        [Obsolete]
        internal void SetLigVteDebitEnAttente(bool Attente = true)
        {
            if (Attente)
                _LigVte["flag"] = GetFlag() | (int)TFlagLigvte.InPause;
            else
                _LigVte["flag"] = GetFlag() & ~(int)TFlagLigvte.InPause;
        }

        public TypeDebit GetLigVteTypeDebit()
        {
            return (TypeDebit)_LigVte["typevente"];
        }

        internal void SetLigVteNoEntVte(long no_entvte)
        {
            _LigVte["no_entvte"] = no_entvte;
        }

        /// <summary>
        /// Builds the list of rights the sale requires, collected in a set. Lines add rights for
        /// RFS sales, services, quarantine, negative stock and price changes; payments add their
        /// own rights and voucher checks; then come refund signing, unlabelled discounts, and
        /// percentage limits on sale prices and manual discounts.
        /// </summary>
        public List<QDroit> GetDroit()
        {
            var rTemp = new HashSet<QDroit>();

            foreach (var detVte in GetDetVtes())
            {
                if (detVte.IsVteRFS)
                {
                    var qdroit = new QDroit(CSTRights.VENTE_RFS, CSTRights.VENTE_RFS_EDIT);
                    if (!rTemp.Contains(qdroit))
                        rTemp.Add(qdroit);
                }

                if (!detVte.IsArticle() && !detVte.IsVteRFS)
                {
                    var qdroit = new QDroit(CSTRights.PRESTATION, CSTRights.PRESTATION_EDIT);
                    if (!rTemp.Contains(qdroit))
                        rTemp.Add(qdroit);
                }

                if (detVte.GetQuarantaine() != TypeQuarantaine.Aucune)
                {
                    var qdroit = new QDroit(CSTRights.VENTE_QUARANTAINE, CSTRights.VENTE_QUARANTAINE_EDIT);
                    if (!rTemp.Contains(qdroit))
                        rTemp.Add(qdroit);
                }

                // Negative stock needs a right only for lines that are not defective and have a
                // non-negative quantity, so returns do not trigger it.
                if (detVte.GetStock() < 0 && !detVte.Defectueux && detVte.QT_Vte >= 0)
                {
                    var qdroit = new QDroit(CSTRights.NEGATIF_AUTORISE, CSTRights.NEGATIF_AUTORISE_EDIT);
                    if (!rTemp.Contains(qdroit))
                        rTemp.Add(qdroit);
                }

                // Sale or promotion lines need the right unless the price is automatic and at
                // least PvSoldeAuto in absolute value.
                if (detVte.IsSoldeOrPromo && (!detVte.IsSoldeAuto || Math.Abs(detVte.PVT) < detVte.PvSoldeAuto))
                {
                    var qdroit = new QDroit(CSTRights.RECLAME, CSTRights.RECLAME_EDIT);
                    if (!rTemp.Contains(qdroit))
                        rTemp.Add(qdroit);
                }

                if (detVte.IsPVUModifier)
                {
                    var qdroit = new QDroit(CSTRights.PVU_MODIF, CSTRights.PVU_MODIF_EDIT);
                    if (!rTemp.Contains(qdroit))
                        rTemp.Add(qdroit);
                }
            }

            // Each payment adds the right given by _DroitReglement, read and edit parts together.
            foreach (var mr in GetModRegs(true))
            {
                _DroitReglement(mr, out var right, out var right_read);
                var qdroit = new QDroit(right, right_read);
                if (!rTemp.Contains(qdroit))
                    rTemp.Add(qdroit);

                // A return voucher needs extra rights when it was already returned, has expired
                // before the sale date, is issued after the sale date, or its quarantine is
                // Aucune.
                var m = mr.GetMetierRetourBon();
                if (m != null && (m.GetBonNRetour() != 0 || m.GetBonDateValidite() < _MetierJourneeVente.GetEntVteDateVte()
                    || m.GetBonDateEmis() > _MetierJourneeVente.GetEntVteDateVte() || m.GetBonQuarantaine() == TypeQuarantaine.Aucune))
                {
                    var qdroitBon = new QDroit(CSTRights.REGLEMENT_BYON, CSTRights.REGLEMENT_BYON_EDIT);
                    if (!rTemp.Contains(qdroitBon))
                        rTemp.Add(qdroitBon);
                }
            }

            if (_ControleRemboursement())
            {
                var qdroit = new QDroit(CSTRights.REM_SIGNER, CSTRights.REM_SIGNER);
                if (!rTemp.Contains(qdroit))
                    rTemp.Add(qdroit);
            }

            // Adds up only percentage-type discounts, skipping ru, rf and rb. The code's own
            // comment says these are negative, so any such discount makes the total non-zero.
            decimal nbRemise = 0;
            foreach (var r in GetRemises())
            {
                //Attention pour les remises ru & rf & rb ce sont des montants absolus, il faut les prendre tels qu'ils sont
                if (r.Type_Reg.ToLower() != "ru" && r.Type_Reg.ToLower() != "rf" && r.Type_Reg.ToLower() != "rb")
                    nbRemise += r.Rg; //toujours un montant en négatif pour les remises
            }

            // Requires a right when the sale has such a discount and an empty label. A null label
            // does not trigger it.
            if (nbRemise != 0 && GetLigVteLibelle() == "" && GetLigVteLibelle() != null)
            {
                var qdroit = new QDroit(CSTRights.SANS_LIBELLE, CSTRights.SANS_LIBELLE);
                if (!rTemp.Contains(qdroit))
                    rTemp.Add(qdroit);
            }

            if (_ParamsValues.LocalComportement.OptionVente.BP100Solde)
            {
                foreach (var det in GetDetVtes())
                {
                    // P100Solde is a fraction scaled to percent. 0.35 gives 35, which is above a
                    // limit of 30, so QDroit(35, -1) is added with -1 in the discount slot.
                    if (det.IsSoldeOrPromo && !det.IsSoldeAuto && (det.P100Solde * 100) > _ParamsValues.LocalComportement.OptionVente.P100Solde)
                    {
                        rTemp.Add(new QDroit(det.P100Solde * 100, -1));
                    }
                }
            }

            if (_ParamsValues.LocalComportement.OptionVente.BP100Remise)
            {
                var totalDetail = GetTotalDetail();
                foreach (var mr in GetModRegs(true))
                {
                    if (mr.IsRemiseManuel && !MetierJourneeVente.Importation)
                    {
                        // A manual discount of -20 on a detail total of 100 gives 0.20, that is 20
                        // percent; above a limit of 15 this adds QDroit(-1, 20). A zero detail
                        // total cannot be divided, so it adds QDroit(-1, 0) instead. Imported
                        // sales are skipped.
                        if (totalDetail != 0)
                        {
                            decimal p100Remise = Math.Abs(mr.Rg / totalDetail);
                            if ((p100Remise) * 100 > _ParamsValues.LocalComportement.OptionVente.P100Remise)
                            {
                                rTemp.Add(new QDroit(-1, p100Remise * 100));
                            }
                        }
                        else
                            rTemp.Add(new QDroit(-1, 0));
                    }
                }
            }

            return rTemp.ToList();
        }

        /// <summary>
        /// True when a refund entry needs a signature. With a detail total, the "-" refund entry
        /// must be exactly its opposite (-50 against 50 passes). Without one, a "+" refund entry
        /// must be at least as large as the "-" entry.
        /// </summary>
        private bool _ControleRemboursement()
        {
            bool res = false;
            ModReg r = RechercherReg(ComportementReglement.REMBOURSEMENT, "-");
            if (r != null)
            {
                ModReg total = RechercherReg(ComportementReglement.TOTAL_DETAIL, null);

                if (total != null)
                {
                    if (r.Rg != -total.Rg)
                        res = true;
                }
                else
                {
                    // With no detail-total entry and no "+" refund entry, a "-" refund entry
                    // always needs a signature.
                    ModReg r2 = RechercherReg(ComportementReglement.REMBOURSEMENT, "+");
                    if (r2 != null)
                    {
                        if (r2.Rg < r.Rg)
                            res = true;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// An empty sale is never balanced. Otherwise, when IsCanada is true, the cent check in
        /// _PrixAES decides; elsewhere, detail total minus payment total must be exactly zero.
        /// </summary>
        public bool IsEquilibrer()
        {
            var listLigVte = GetDetVtes();
            var listModReg = GetModRegs(true);
            if (listLigVte.Count != 0 || listModReg.Count != 0)
            {
                if (_MetierJourneeVente._MetierMagasin.IsCanada())
                    return _PrixAES();
                if ((GetTotalDetail() - GetTotalReg()) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides balance when IsCanada is true and keeps the "aes" entry in step: valid with the
        /// cent difference, or invalidated. Payments are checked one at a time, excluding "aes" and
        /// discounts, and the flags carry over from one payment to the next.
        /// </summary>
        private bool _PrixAES()
        {
            lock (this)
            {
                // On veut équilibrer les centimes en surplus par un modReg appelé 'AES'
                // AES correspond au calcul des arrondis sur différentes TVA et en fonction du mode de règlement, mais cette explication n'est pas nécessaire à l'utilisateur
                // On teste si AES est le seul mode de règlement restant à gérer. 
                // Si c'est le cas, on calcul la différence Detail HT + TVA - Règlement + TVA + Remise + PrixOfferts.
                // Si la différence est de 0 cent => On met le Rg de l'AES à 0 cent, le ticket est totalement payé
                // Si la différence est de 1 ou 2 cents => on met Rg AES à 1 ou 2 cents en fonction

                bool contreMarque = false;
                bool remboursement = false;
                bool pieceSelect = false;
                // The "aes" entry is passed to GetModRegs and GetTotalReg, and so is left out of
                // both the loop and the payment total.
                ModReg aes = RechercherReg("aes");
                foreach (ModReg r in GetModRegs(true, aes))
                {
                    if (r.IsRemise)
                    {
                        continue;
                    }
                    switch (r.TypeReglement)
                    {
                        case ComportementReglement.REMBOURSEMENT:
                            contreMarque = true;
                            break;
                        case ComportementReglement.TOTAL_DETAIL:
                            remboursement = true;
                            break;
                        case ComportementReglement.PIECE_SELECT_AVOIR:
                        case ComportementReglement.PIECE_SELECT_VENTE:
                            pieceSelect = true;
                            break;
                    }

                    // Once a TOTAL_DETAIL payment has been seen, contreMarque stays cleared for
                    // every later payment, so only the exact-match test applies.
                    if (remboursement) //on veut pas que les remboursement soient inclus dans le calcul d'écart AES
                        contreMarque = false;

                    decimal detail = GetTotalDetail();
                    decimal reglement = GetTotalReg(aes);
                    // With a REMBOURSEMENT payment and no selected piece, a gap of up to 0.02 is
                    // absorbed: detail 10.00 against payments 9.98 sets "aes" to 0.02, creating it
                    // if needed, and counts as balanced.
                    if (contreMarque && !pieceSelect)
                    {
                        if (Math.Abs(detail - reglement) == 0)
                        {
                            if (aes != null)
                            {
                                aes.Rg = 0;
                                aes.TagValide = false;
                            }
                            return true;
                        }
                        // A gap above 0.02 does not return here; the loop moves on to the next
                        // payment.
                        if (Math.Abs(detail - reglement) <= 0.02m)
                        {
                            if (aes == null)
                            {
                                AddModReg("aes", detail - reglement);
                            }
                            else
                            {
                                aes.TagValide = true;
                                aes.Rg = detail - reglement;
                            }
                            return true;
                        }
                    }
                    else
                    {
                        if (aes != null)
                            aes.TagValide = false;

                        if ((detail - reglement) == 0)
                            return true;
                    }
                }
                // If no payment led to a decision, including when only discounts exist, the sale
                // is not balanced and "aes" is invalidated.
                if (aes != null)
                    aes.TagValide = false;
                return false;
            }
        }

        public bool IsVide()
        {
            var listLigVte = GetDetVtes();
            var listModReg = GetModRegs(true);
            return listModReg.Count == 0 && listLigVte.Count == 0;
        }

        /// <summary>
        /// True as soon as any payment has IsVerrouTPE set.
        /// </summary>
        public bool IsVerrouTPE()
        {
            bool res = false;
            foreach (var mr in GetModRegs(true))
            {
                res = res || mr.IsVerrouTPE;
            }
            return res;
        }

        /// <summary>
        /// Packs the product version into one long value: Major in bits 56 and up, Minor in bits 48
        /// to 55, Build in bits 40 to 47, Revision in the low bits.
        /// </summary>
        public void SetVersionProgramme()
        {
            _LigVte["version"] = ((long)LoadPack.ProductVersion.Major << 56) + ((long)LoadPack.ProductVersion.Minor << 48) + ((long)LoadPack.ProductVersion.Build << 40) + (long)LoadPack.ProductVersion.Revision;
        }

        public Version GetVersionProgramme()
        {
            if (_LigVte["version"] == null)
            {
                SetVersionProgramme();
            }
            var t = (long)_LigVte["version"];
            // Reading masks Major, Minor and Build to 8 bits, so only values up to 255 come back
            // unchanged. A missing value is first filled with the current version.
            return new Version((int)(t >> 56) & 0xFF, (int)(t >> 48) & 0xFF, (int)(t >> 40) & 0xFF, (int)(t & 0x7FFFFFFF));
        }

        /// <summary>
        /// Increments the ticket counter of the saved sale no_ligvte through the replicator. When
        /// the count read is already above zero, a signed "duplicata" row is also added with that
        /// count, the UTC time, print type 0 and the profile's no_rev_user.
        /// </summary>
        public static void CompteTicket(ContexteMetier ContexteMetier, long no_ligvte)
        {
            long no_magasin = 0;
            long ticket = 0;
            ContexteMetier.SQLReader($"SELECT no_magasin, ticket FROM magasin LEFT JOIN entvte USING(no_magasin) LEFT JOIN ligvte USING(no_entvte) WHERE no_ligvte = {no_ligvte}", data =>
            {
                no_magasin = data.DataReader.GetInt64(0);
                ticket = data.DataReader.GetInt64(1);
            });

            var reps = new RepGestionBase.Replication.Instructions();
            reps.Add(new RepGestionBase.Replication.InsUpdateMagic("ligvte", new RepGestionBase.Replication.UField("ticket", 1, "+", ""), no_ligvte.ToString()));
            // If no row matched, ticket stays 0, so no duplicata is recorded; no_magasin also
            // stays 0 and is used as the target.
            if (ticket > 0)
            {
                long no_rev_user = Convert.ToInt64(ContexteMetier.SQLReader($"SELECT no_rev_user FROM profil WHERE no_profil = {ContexteMetier.UserParams.No_Profil}"));
                var f_no_duplicata = new RepGestionBase.Replication.MagicField("no_duplicata");
                reps.Add(new RepGestionBase.Replication.InsInsertMagic("duplicata", f_no_duplicata,
                                                                                    new RepGestionBase.Replication.Field("ticket", ticket),
                                                                                    new RepGestionBase.Replication.Field("no_ligvte", no_ligvte),
                                                                                    new RepGestionBase.Replication.Field("heure", StringSQL.FormatSQLDateTime(DateTime.UtcNow)),
                                                                                    new RepGestionBase.Replication.Field("type_impression", 0),
                                                                                    new RepGestionBase.Replication.Field("no_rev_user", no_rev_user)));
                reps.Add(new RepGestionBase.Replication.InsSignerVente("duplicata", f_no_duplicata));
            }
            // The instructions are sent as one batch, targeted at the sale's store.
            ContexteMetier.SendToReplicateur(reps, RepPriorities.Normal, JobTypes.Replication, new string[] { no_magasin.ToString() }, false);
        }

        public int GetLigVteTicket()
        {
            return (int)_LigVte["ticket"];
        }

        /// <summary>
        /// In-memory counterpart of the static method: a null counter becomes 1 and any other value
        /// is incremented. GetLigVteTicket throws while the counter is still null.
        /// </summary>
        public void CompteTicket()
        {
            if (_LigVte["ticket"] == null)
                _LigVte["ticket"] = 1;
            else
                _LigVte["ticket"] = GetLigVteTicket() + 1;
        }

        /// <summary>
        /// Prepares the cancellation copy of a sale. When a card is present, eligibility is
        /// refreshed on the current lines first. Then the sale is cloned, the cancellation label is
        /// stored, and the card's gifts and loyalty points are rebuilt, with a loyalty handler
        /// chosen only if the sales day has none yet.
        /// </summary>
        public void CloneNew(ContexteMetier ContexteMetier, string libelle)
        {
            if (_MetierCarteClient != null)
            {
                Filtrage(ContexteMetier, GetDetVtes());
            }

            CloneNew();

            _LigVte["annulationlibelle"] = libelle;

            //on recalcule les carte si besoin
            if (IsCarte())
            {
                if (MetierJourneeVente._IFid == null)
                {
                    MetierJourneeVente._IFid = ChoixIFid();
                }
                MetierJourneeVente._IFid.SetCadeaux(ContexteMetier, this);
                MetierJourneeVente._IFid.AddFidelite(this);
            }
        }

        /// <summary>
        /// Copies the sale into a new one. The first clone records the source no_ligvte in
        /// autoannule_no_ligvte; later clones keep it because the field is already set. Tags and
        /// keytlr are cleared and each line is cloned. For a sale not marked as annulation, payment
        /// vouchers are cloned, credit-card values are adjusted, card counters are rolled back and
        /// loyalty is added again.
        /// </summary>
        public override void CloneNew()
        {
            if (_LigVte["autoannule_no_ligvte"] == null)
            {
                _LigVte["autoannulation"] = false;
                _LigVte["autoannule_no_ligvte"] = _LigVte["no_ligvte"];
            }

            base.CloneNew();
            _LigVte["tag"] = null;
            _LigVte["tagmeta"] = null;
            _LigVte["keytlr"] = null;

            foreach (var d in GetDetVtes())
            {
                d.Clone();
            }

            // A null annulation entry counts as false.
            if (_LigVte["annulation"] == null || !(bool)_LigVte["annulation"])
            {
                foreach (var m in GetModRegs(true))
                {
                    m.CloneBon();
                    //Modif des avoirs montant
                    if (m.MetierCPCarte != null)
                    {
                        // Adds the payment's Rg to the card value, both on the payment's own card
                        // and on every entry in LCPCarte with the same card number, so the two
                        // stay in step.
                        m.MetierCPCarte.SetCPCarteValeurAbsolue(m.MetierCPCarte.GetCPCarteValeur() + m.Rg);
                        foreach (var c in LCPCarte)
                        {
                            if (c.GetCPCarteNoCPCarte() == m.MetierCPCarte.GetCPCarteNoCPCarte())
                            {
                                c.SetCPCarteValeurAbsolue(c.GetCPCarteValeur() + m.Rg);
                            }
                        }
                    }
                }

                if (IsCarte())
                {
                    var carte = _LigVte.GetTable("carte");
                    // Removes this sale's contribution from the card's totals before AddFidelite
                    // adds it again: 500 points on the card with 40 from this sale leaves 460.
                    carte["n_point"] = (int)carte["n_point"] - (int)_LigVte["n_point"];
                    carte["n_passage"] = (int)carte["n_passage"] - (int)_LigVte["n_passage"];
                    carte["n_article"] = (int)carte["n_article"] - (int)_LigVte["n_article"];
                    carte["vente"] = (decimal)carte["vente"] - (decimal)_LigVte["vente"];
                    carte["montant_cadeaux"] = (decimal)carte["montant_cadeaux"] - (decimal)_LigVte["montant_cadeaux"];
                    carte["cptbonus"] = (int)carte["cptbonus"] - (int)_LigVte["cptbonus"];
                    AddFidelite();
                }
                // The copy gets a new UTC time.
                var heureUtc = DateTime.UtcNow;
                _LigVte["heureutc"] = heureUtc;
            }
        }

        /// <summary>
        /// Cancels this sale by passing its own no_ligvte to the general Annulation overload.
        /// </summary>
        public MetierDebit Annulation(ContexteMetier ContexteMetier, string libelle)
        {
            return Annulation(ContexteMetier, GetLigVteNoLigVte(), libelle);
        }

    }
}
