/*
 * Works on one sale's payment modes, seller and member data, and exports stored sales to a central
 * server. Payment modes come from GetModRegs(true) and are classified by the bit flags of
 * ComportementReglement. Masking with Nummasque gives the mode type, which drives the rights
 * lookup, the discount totals and lists, and the cash-drawer decision. Sellers are read from the
 * vendeur and rev_user tables once and cached in the sale day object's _DicVendeur; SetCaissier
 * then reads that cache, so SetVendeur must run first. Member vouchers, accounts and recent visits
 * sit in fields whose getters lock the instance. The nested Ticket type pages through sale lines
 * by keytlr and hands each assembled ticket to a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RepGestionSQL;
using RepGestionBase;
using Client = ralrifen_Clients.MetierClient.Client;
using TemplateObjet;
using RepCommon;
using RepMetier;
using ralrifen_Systeme;
using ralrifen_GestionStock.Metier.Vente;
using IOLicence;
using logger;
using PlugIns;
using System.Threading;
using Filters;
using System.ComponentModel;
using TemplateObjet.ParamsControl;
using static evroBex.MetierJourneeVente;

namespace evroBex
{
	public partial class MetierDebit: CMetier
    {
        /// <summary>
        /// Static, so every sale instance shares it; SemaphoreSlim(2) admits at most two holders at
        /// once.
        /// </summary>
        private static SemaphoreSlim Semaphore= new SemaphoreSlim(2);
        /// <summary>
        /// Static lock object shared by all instances in the process.
        /// </summary>
        private static object _lockobjet = new object();
        private static long? _keytlr = null;

        //--------------------------------------------------------------------------------------------------
        #region Méthodes privées

        // Regles de gestion des droit sur les réglements
        private void _DroitReglement(ModReg modreg,
                                out CSTRights DroitRc,
                                out CSTRights QuestionRc)
        {
            // Maps a payment mode's behaviour flags to two rights, returned as a pair through
            // DroitRc and QuestionRc. The ParamReg flag picks one of two tables. Inside each table
            // the type is the flags masked with Nummasque, and further flags such as Locked,
            // Modifiable or CarteJetonMulti choose between two pairs. For example, a card mode
            // without ParamReg but with CarteJetonMulti gives Vente27 and Vente28, and the same
            // card with ParamReg and Locked gives Vente41 and Vente42.
            ComportementReglement compare = modreg.ComportementReglement;

            // Both outs start at None so they count as assigned on every path; every branch below
            // then overwrites them.
            DroitRc = CSTRights.None;
            QuestionRc = CSTRights.None;

            // With ParamReg set, only the card and bon d'avoir types get their own pairs; every
            // other type falls to Vente35/Vente36.
            if ((compare & ComportementReglement.ParamReg) == ComportementReglement.ParamReg)
            {
                // Masking with Nummasque keeps only the type number, so flag bits such as Locked
                // or Modifiable do not disturb the case match.
                switch (compare & ComportementReglement.Nummasque)
                {
                    case ComportementReglement.Carte:
                    {
                        // Locked is tested as a full-mask match, so every bit of Locked must be
                        // set for the Vente41/Vente42 pair.
                        if ((compare & ComportementReglement.Locked) == ComportementReglement.Locked)
                        {
                            DroitRc = CSTRights.Vente41;
                            QuestionRc = CSTRights.Vente42;
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente39;
                            QuestionRc = CSTRights.Vente40;
                        }
                        break;
                    }
                    case ComportementReglement.BonDavoir:
                    {
                        DroitRc = CSTRights.Vente37;
                        QuestionRc = CSTRights.Vente38;
                        break;
                    }
                    default:
                    {
                        DroitRc = CSTRights.Vente35;
                        QuestionRc = CSTRights.Vente36;
                        break;
                    }
                }
            }
            else
            {
                // Without ParamReg the full table applies; types not listed fall to the default
                // case, which looks at the discount flags.
                switch (compare & ComportementReglement.Nummasque)
                {
                    case ComportementReglement.BonAvoirCon:
                    {
                        DroitRc = CSTRights.VenteAvoir3;
                        QuestionRc = CSTRights.VenteAvoir4;
                        break;
                    }
                    case ComportementReglement.BonAvoir:
                    {
                        DroitRc = CSTRights.VenteAvoir1;
                        QuestionRc = CSTRights.VenteAvoir2;
                        break;
                    }
                    case ComportementReglement.Comptant:
                    {
                        DroitRc = CSTRights.Vente15;
                        QuestionRc = CSTRights.Vente16;
                        break;
                    }
                    case ComportementReglement.BonAchat:
                    {
                        // A modifiable purchase voucher gets the code rights VenteCode1/VenteCode2
                        // unless the voucher bound to the mode already has a non-empty code, in
                        // which case both outs become VenteAutorise. A non-modifiable one gets
                        // Vente9/Vente10.
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            MetierBon MetierBon = modreg.GetMetierRetourBon();
                            // A null voucher, a null code and an empty code are handled alike.
                            if (MetierBon == null || MetierBon.GetBonCode() == null || MetierBon.GetBonCode() == "")
                            {
                                DroitRc = CSTRights.VenteCode1;
                                QuestionRc = CSTRights.VenteCode2;
                            }
                            else
                            {
                                DroitRc = CSTRights.VenteAutorise;
                                QuestionRc = CSTRights.VenteAutorise;
                            }
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente9;
                            QuestionRc = CSTRights.Vente10;
                        }
                        break;
                    }
                    case ComportementReglement.Boncadeau:
                    {
                        // Gift vouchers split on Modifiable alone, with no voucher lookup.
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            DroitRc = CSTRights.Vente11;
                            QuestionRc = CSTRights.Vente12;
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente13;
                            QuestionRc = CSTRights.Vente14;
                        }
                        break;
                    }
                    case ComportementReglement.BonDavoir:
                    {
                        DroitRc = CSTRights.Vente17;
                        QuestionRc = CSTRights.Vente18;
                        break;
                    }
                    case ComportementReglement.BonPreavoirDavoir:
                    {
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            DroitRc = CSTRights.Vente19;
                            QuestionRc = CSTRights.Vente20;
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente21;
                            QuestionRc = CSTRights.Vente22;
                        }
                        break;
                    }
                    case ComportementReglement.Carte:
                    {
                        // Multi-token cards get their own pair; other cards use Vente23/Vente24.
                        if ((compare & ComportementReglement.CarteJetonMulti) == ComportementReglement.CarteJetonMulti)
                        {
                            DroitRc = CSTRights.Vente27;
                            QuestionRc = CSTRights.Vente28;
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente23;
                            QuestionRc = CSTRights.Vente24;
                        }
                        break;
                    }
                    case ComportementReglement.Monnaies:
                    {
                        DroitRc = CSTRights.Vente7;
                        QuestionRc = CSTRights.Vente8;
                        break;
                    }
                    case ComportementReglement.AvoirAutorise:
                    {
                        DroitRc = CSTRights.Vente31;
                        QuestionRc = CSTRights.Vente32;
                        break;
                    }
                    case ComportementReglement.RemiseP:
                    {
                        DroitRc = CSTRights.Vente33;
                        QuestionRc = CSTRights.Vente34;
                        break;
                    }
                    case ComportementReglement.CIbon:
                    {
                        // Same pattern as BonAchat: modifiable with no bound code gives
                        // VenteCode5/VenteCode6, a bound code gives VenteAutorise, and a
                        // non-modifiable mode gives Vente43/Vente44.
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            MetierBon MetierBon = modreg.GetMetierRetourBon();
                            if (MetierBon == null || MetierBon.GetBonCode() == null || MetierBon.GetBonCode() == "")
                            {
                                DroitRc = CSTRights.VenteCode5;
                                QuestionRc = CSTRights.VenteCode6;
                            }
                            else
                            {
                                DroitRc = CSTRights.VenteAutorise;
                                QuestionRc = CSTRights.VenteAutorise;
                            }
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente43;
                            QuestionRc = CSTRights.Vente44;
                        }
                        break;
                    }
                    case ComportementReglement.CIbonP:
                    {
                        // Same pattern again, with VenteCode7/VenteCode8 when no code is bound and
                        // Vente45/Vente46 when not modifiable.
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            MetierBon MetierBon = modreg.GetMetierRetourBon();
                            if (MetierBon == null || MetierBon.GetBonCode() == null || MetierBon.GetBonCode() == "")
                            {
                                DroitRc = CSTRights.VenteCode7;
                                QuestionRc = CSTRights.VenteCode8;
                            }
                            else
                            {
                                DroitRc = CSTRights.VenteAutorise;
                                QuestionRc = CSTRights.VenteAutorise;
                            }
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente45;
                            QuestionRc = CSTRights.Vente46;
                        }
                        break;
                    }
                    case ComportementReglement.BonRemise:
                    {
                        // Same pattern for discount vouchers: VenteCode3/VenteCode4 without a
                        // bound code, Vente47/Vente48 when not modifiable.
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            MetierBon MetierBon = modreg.GetMetierRetourBon();
                            if (MetierBon == null || MetierBon.GetBonCode() == null || MetierBon.GetBonCode() == "")
                            {
                                DroitRc = CSTRights.VenteCode3;
                                QuestionRc = CSTRights.VenteCode4;
                            }
                            else
                            {
                                DroitRc = CSTRights.VenteAutorise;
                                QuestionRc = CSTRights.VenteAutorise;
                            }
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente47;
                            QuestionRc = CSTRights.Vente48;
                        }
                        break;
                    }
                    case ComportementReglement.BonValueDevoir:
                    {
                        // Same pattern, except that the missing-code pair here is Vente53/Vente54
                        // rather than a VenteCode pair.
                        if ((compare & ComportementReglement.Modifiable) == ComportementReglement.Modifiable)
                        {
                            MetierBon MetierBon = modreg.GetMetierRetourBon();
                            if (MetierBon == null || MetierBon.GetBonCode() == null || MetierBon.GetBonCode() == "")
                            {
                                DroitRc = CSTRights.Vente53;
                                QuestionRc = CSTRights.Vente54;
                            }
                            else
                            {
                                DroitRc = CSTRights.VenteAutorise;
                                QuestionRc = CSTRights.VenteAutorise;
                            }
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente49;
                            QuestionRc = CSTRights.Vente50;
                        }
                        break;
                    }
                    default:
                    {
                        // Discount modes are split first: a fixed discount (Remise without
                        // RemiseVariable) needs Vente1/Vente2, and a variable one gets
                        // VenteAutorise. Other modes get Vente51/Vente52 if they carry
                        // ModeDePaiementValide and Vente29/Vente30 otherwise.
                        if ((compare & ComportementReglement.Remise) == ComportementReglement.Remise)
                        {
                            if ((compare & ComportementReglement.RemiseVariable) != ComportementReglement.RemiseVariable)
                            {
                                DroitRc = CSTRights.Vente1;
                                QuestionRc = CSTRights.Vente2;
                            }
                            else
                            {
                                DroitRc = CSTRights.VenteAutorise;
                                QuestionRc = CSTRights.VenteAutorise;
                            }
                        }
                        else
                            if ((compare & ComportementReglement.ModeDePaiementValide) == ComportementReglement.ModeDePaiementValide)
                        {
                            DroitRc = CSTRights.Vente51;
                            QuestionRc = CSTRights.Vente52;
                        }
                        else
                        {
                            DroitRc = CSTRights.Vente29;
                            QuestionRc = CSTRights.Vente30;
                        }
                        break;
                    }
                }
            }
        }                                

        #endregion

        #region Fabrication d'objets de base
        /// <summary>
        /// Returns the Rg of the cash mode found by RechercherReg(Comptant, "-"), as stored and
        /// with no rounding, but only when no Monnaies mode exists. If the cash mode is missing or
        /// a Monnaies mode is already present, the result is zero.
        /// </summary>
        public decimal GetRenduMonnaies()
        {
            ModReg MRBillet = RechercherReg(ComportementReglement.Comptant, "-");
            ModReg MRMonnaie = RechercherReg(ComportementReglement.Monnaies, null);

            if (MRBillet == null || MRMonnaie != null)
            {
                return Decimal.Zero;
            }

            return MRBillet.Rg;
        }

        /// <summary>
        /// Tells whether the sale carries a fixed discount. It returns true when any mode has
        /// Remise without RemiseVariable and, when SansRB is true, also when any mode's type is
        /// BonRemise. The loop never stops early, but Utilise only ever moves from false to true,
        /// so the order of the modes does not matter. An empty list of modes gives false.
        /// </summary>
        public bool RechercherRemiseCaisse(bool SansRB)
        {
            bool Utilise = false;
            foreach (ModReg ModReg in GetModRegs(true))
            {
                if (SansRB &&
                    (((ModReg.ComportementReglement & ComportementReglement.Nummasque) == ComportementReglement.BonRemise)))
                {
                    Utilise = true;
                }
                if ((ModReg.ComportementReglement & ComportementReglement.Remise) == ComportementReglement.Remise &&
                    (ModReg.ComportementReglement & ComportementReglement.RemiseVariable) != ComportementReglement.RemiseVariable)
                {
                    Utilise = true;
                }
            }
            return Utilise;
        }

        /// <summary>
        /// Adds the Rg of every discount mode, meaning those with the Remise flag or of type
        /// BonRemise, and skips the one equal to SansLui by Equals. With discounts of 5 and 3 and
        /// SansLui set to the 3 one, the result is 5. With no discount modes it is zero.
        /// </summary>
        public decimal RechercherRemise(ModReg SansLui = null)
        {
            decimal RemisePourcentage = new decimal();
            foreach (ModReg ModReg in GetModRegs(true))
            {
                if ((ModReg.ComportementReglement & ComportementReglement.Remise) == ComportementReglement.Remise ||
                    (ModReg.ComportementReglement & ComportementReglement.Nummasque) == ComportementReglement.BonRemise)
                {
                    if (SansLui == null || ModReg.Equals(SansLui) == false)
                    {
                        RemisePourcentage += ModReg.Rg;
                    }
                }
            }
            return RemisePourcentage;
        }

        /// <summary>
        /// Retourne la part de remise qui ne prends pas les RP100 ou les bons remises en pourcentage
        /// </summary>
        /// <returns></returns>
        public decimal RechercherRemiseSansRremiseP100(ModReg SansLui = null)
        {
            // Same sum as RechercherRemise, with two exclusions. A BonRemise whose voucher reports
            // IsPourcentage is left out. A BonCarte mode counts only when TagValide is true and it
            // has no InfoCadeaux percentage. For a fixed discount of 10, a percentage BonRemise of
            // 4 and a fixed BonRemise of 2, the result is 12.
            decimal RemisePourcentage = new decimal();
            foreach (ModReg ModReg in GetModRegs(true))
            {
                if ((ModReg.ComportementReglement & ComportementReglement.Remise) == ComportementReglement.Remise ||
                    (ModReg.ComportementReglement & ComportementReglement.Nummasque) == ComportementReglement.BonRemise)
                {
                    if (SansLui == null || ModReg.Equals(SansLui) == false)
                    {
                        // A BonRemise with no bound voucher is not skipped, so its Rg is still
                        // added.
                        if ((ModReg.ComportementReglement & ComportementReglement.Nummasque) == ComportementReglement.BonRemise)
                        {
                            MetierBon MetierBon = ModReg.GetMetierRetourBon();
                            if (MetierBon != null && MetierBon.IsPourcentage())
                                continue;
                        }
                        // A BonCarte reaches this test only if it also carries the Remise flag,
                        // because the outer filter lets through only Remise flags and the
                        // BonRemise type.
                        if ((ModReg.ComportementReglement & ComportementReglement.Nummasque) != ComportementReglement.BonCarte || (
                            ModReg.TagValide && (ModReg.InfoCadeaux == null || !ModReg.InfoCadeaux.Pourcentage.HasValue)))
                        {

                            RemisePourcentage += ModReg.Rg;
                        }
                    }
                }
            }
            return RemisePourcentage;
        }

        /// <summary>
        /// Retourne la liste des remises
        /// </summary>
        /// <returns></returns>
        public List<ModReg> GetRemises()
        {
            // Filters GetModRegs(true) with the same test RechercherRemise uses. GetNotRemises
            // keeps exactly the complement, so together the two split every mode once.
            List<ModReg> Remises = new List<ModReg>();
            foreach (ModReg ModReg in GetModRegs(true).Where(a => (a.ComportementReglement & ComportementReglement.Remise) == ComportementReglement.Remise ||
                                                        (a.ComportementReglement & ComportementReglement.Nummasque) == ComportementReglement.BonRemise))
            {
                Remises.Add(ModReg);
            }
            return Remises;
        }

        /// <summary>
        /// Retourne la liste des réglements qui ne sont pas des remises
        /// </summary>
        /// <returns></returns>
        public List<ModReg> GetNotRemises()
        {
            // Exact negation of the GetRemises filter: modes with neither the Remise flag nor the
            // BonRemise type.
            List<ModReg> Remises = new List<ModReg>();
            foreach (ModReg ModReg in GetModRegs(true).Where(a => 
                (a.ComportementReglement & ComportementReglement.Remise) != ComportementReglement.Remise &&
                (a.ComportementReglement & ComportementReglement.Nummasque) != ComportementReglement.BonRemise))
            {
                Remises.Add(ModReg);
            }
            return Remises;
        }

        // repartition de remises au prorata de PVT
        private void _RepartitionRE(decimal MontantRemise, List<DetVte> Detvtes)
        {
            // Spreads MontantRemise over the lines in proportion to their PVT, adding each share
            // to the line's RemiseRE. Every line but the last gets its share rounded to
            // TailleDecimal places, and the last line takes what is left, so the shares always sum
            // exactly to MontantRemise. Example with 2 decimals: 10 over PVT 30 and 70 gives a
            // ratio of 0.1, so 3.00 and then the remainder 7.00. Likewise, 10 over three lines of
            // PVT 1 gives 3.33, 3.33 and 3.34.
            decimal totalPVT = new decimal(); 
            foreach (DetVte DetVte in Detvtes)
            {
                totalPVT += DetVte.PVT;
            }

            // A zero PVT total, including an empty list, makes this decimal division throw
            // DivideByZeroException, so callers must pass lines with a non-zero total.
            decimal Ratio = MontantRemise / totalPVT;
            decimal MontantRestanteRemise = MontantRemise;

            // This counter identifies the last line, which absorbs the rounding difference.
            int i = 0;
            foreach (DetVte DetVte in Detvtes)
            {
                if (i < (Detvtes.Count - 1))
                {
                    decimal Value = Math.Round(DetVte.PVT * Ratio, _MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
                    DetVte.RemiseRE += Value;
                    MontantRestanteRemise -= Value;
                }
                else
                {
                    DetVte.RemiseRE += MontantRestanteRemise;
                }
                i++;
            }

        }

        /// <summary>
        /// Est-ce que des règlements ouvre un tiroir caisse
        /// </summary>
        /// <returns></returns>
        public bool IsOpenTiroir()
        {
            // Returns true when the global OpenTiroir option is set. Otherwise it checks each
            // payment mode, first against the OpenTiroirES rule and then against the configured
            // list, and returns at the first match. With no modes, or no match, it returns false.
            if (_ParamsValues.LocalComportement.OptionVente.OpenTiroir)
                return true;

            // Stays an empty array when the option string is empty, so in that case only the
            // OpenTiroirES rule can open the drawer.
            string[] ReglementsOpenTiroir = new string[0];
            // The list is space separated and lowercased, and Type_Reg is lowercased and trimmed
            // before comparison, so matching ignores case. A setting of "Carte Cheque" gives carte
            // and cheque, which matches a mode whose Type_Reg is " CARTE ".
            if (_ParamsValues.LocalComportement.OptionVente.OpenTiroirListeReglement != "")
                ReglementsOpenTiroir = _ParamsValues.LocalComportement.OptionVente.OpenTiroirListeReglement.Trim().ToLower().Split(' ');

            foreach (ModReg ModReg in GetModRegs(true))
            {
                if (_ParamsValues.LocalComportement.OptionVente.OpenTiroirES)
                {
                    // TypeReglement is compared for equality with Comptant and Monnaies, while
                    // ModeDePaiementValide is tested as a flag, where any one of its bits is
                    // enough.
                    if (ModReg.TypeReglement == ComportementReglement.Comptant ||
                        ModReg.TypeReglement == ComportementReglement.Monnaies ||
                        (ModReg.ComportementReglement & ComportementReglement.ModeDePaiementValide) != 0)
                        return true;
                }

                foreach (string ReglementOpenTiroir in ReglementsOpenTiroir)
                    if (ReglementOpenTiroir == ModReg.Type_Reg.ToLower().Trim())
                        return true;
            }

            return false;
        }

        #endregion

        #region Gestion des Vendeurs
        /// <summary>
        /// Retourne le vendeur de la vente
        /// </summary>
        /// <returns></returns>
        public Vendeur GetVendeur()
        {
            return _Vendeur;
        }

        /// <summary>
        /// Affecte le vendeur de la vente
        /// </summary>
        /// <returns></returns>
        public void SetVendeur(ContexteMetier ContexteMetier, long No_Vendeur)
        {
            // Resolves the seller through the cache in _GetVendeur and stores it as the sale's
            // seller.
            _Vendeur = _GetVendeur(ContexteMetier, No_Vendeur);
        }
        
        /// <summary>
        /// Returns the seller for No_Vendeur from the day-wide _DicVendeur cache, loading it from
        /// vendeur joined with rev_user on the first request. When no row exists, nothing is added
        /// and the dictionary indexer at the end throws KeyNotFoundException.
        /// </summary>
        internal Vendeur _GetVendeur(ContexteMetier ContexteMetier, long No_Vendeur)
        {
            bool connu;
            lock (_MetierJourneeVente._DicVendeur)
            {
                connu = _MetierJourneeVente._DicVendeur.ContainsKey(No_Vendeur);
            }
            if (connu == false)
            {
                // Reader columns in order: code_user as Int32, then nom and prenom as strings,
                // then no_vendeur and no_rev_user as Int64. The Vendeur constructor takes them in
                // that order.
                ContexteMetier.SQLReader(
                        string.Format(@"SELECT ru.code_user, ru.nom ,ru.prenom ,v.no_vendeur, ru.no_rev_user FROM vendeur AS v LEFT JOIN rev_user AS ru USING(no_rev_user) WHERE v.no_vendeur = {0}",
                        No_Vendeur)
                        , data =>
                        {
                            var vendeur = new Vendeur(data.DataReader.GetInt32(0), 
                                data.DataReader.GetString(1), 
                                data.DataReader.GetString(2), 
                                data.DataReader.GetInt64(3),
                                data.DataReader.GetInt64(4));
                            
                            lock (_MetierJourneeVente._DicVendeur)
                            {
                                // Checked again under the lock, because another caller may
                                // have added the same seller between the first check and this
                                // load; Add throws on a duplicate key.
                                if (_MetierJourneeVente._DicVendeur.ContainsKey(No_Vendeur) == false)
                                {
                                    _MetierJourneeVente._DicVendeur.Add(No_Vendeur, vendeur);
                                }
                            }
                        });
            }                                                                     
            lock (_MetierJourneeVente._DicVendeur)
            {
                return _MetierJourneeVente._DicVendeur[No_Vendeur];
            }
        }

        /// <summary>
        /// Affecte le vendeur de la vente
        /// </summary>
        /// <returns></returns>
        public void SetCaissier(ContexteMetier ContexteMetier, long No_Vendeur)
        {
            // SetVendeur must come first, because it fills the cache that the lookup below reads.
            SetVendeur(ContexteMetier, No_Vendeur);

            // Writes the seller number onto the sale line and copies the user identity into its
            // rev_caissier table, so the cashier is stored with the line.
            _LigVte["no_vendeur"] = No_Vendeur;
        
            TClassTable CaissierTable = _LigVte.GetTable("rev_caissier");

            Vendeur Vendeur;
            lock (_MetierJourneeVente._DicVendeur)
            {
                Vendeur = _MetierJourneeVente._DicVendeur[No_Vendeur];
            }

            CaissierTable["no_rev_user"] = Vendeur.No_Rev_User;
            CaissierTable["code_user"] = Vendeur.Code_Vendeur;
            CaissierTable["nom"] = Vendeur.Nom;
            CaissierTable["prenom"] = Vendeur.Prenom;
        }

        /// <summary>
        /// Retourne le vendeur de la vente
        /// </summary>
        /// <returns></returns>
        public Vendeur GetCaissier()
        {
            // Builds a new Vendeur from values stored on the sale line and its rev_caissier table
            // rather than from the cache. code_user goes through Convert.ToInt32, while nom,
            // prenom and the two numbers are cast directly and must already be of those types.
            TClassTable CaissierTable = _LigVte.GetTable("rev_caissier");
            return new Vendeur(Convert.ToInt32(CaissierTable["code_user"]),
                                (string)CaissierTable["nom"],
                                (string)CaissierTable["prenom"],
                                (long)_LigVte["no_vendeur"],
                                (long)CaissierTable["no_rev_user"]);
        }
        #endregion

        #region AdherentsLiés
        /// <summary>
        /// Retourne les bons payables pour le membre principal de l'adhérent
        /// </summary>
        /// <returns></returns>
        public ListeBons LBons
        {
            get
            {
                // Locking this makes the read wait for any code that holds this instance's lock.
                lock (this)
                {
                    return _ListeBons;
                }
            }
        }

        private ListeBons LoadListeBons(ContexteMetier ContexteMetier, List<long> No_Membres)
        {
            // Loads the given members' vouchers at the day's sale date. GetNoMonnaies() must have
            // a value, since .Value on an empty nullable throws InvalidOperationException.
            return ListeBons.LoadFromMembre
                (ContexteMetier,
                No_Membres,
                _MetierJourneeVente.GetEntVteDateVte(),
                _MetierJourneeVente.GetNoMonnaies().Value);
        }

        /// <summary>
        /// Retourne les dernières visites du membre
        /// </summary>
        /// <returns></returns>
        public List<Recent> ListTicketRecent
        {
            get
            {
                // Uses the same instance lock as LBons.
                lock (this)
                {
                    return _ListRecent;
                }
            }
        }

        /// <summary>
        /// Charge les dernière visites du membre
        /// </summary>
        /// <returns></returns>
        private List<Recent> LoadTicketRecent(ContexteMetier ContexteMetier, DateTime? datevte, List<long> No_Membres)
        {
            // Returns an empty list when datevte has no value. Otherwise it reads the sale lines
            // of the members' cards from two months before datevte onwards, newest first, keeping
            // rows where annulation is false or no_ligvteann is null. It builds one Recent per row
            // with the sale date, line number and shop.
            List<Recent> liste = new List<Recent>();
            if (datevte.HasValue)
            {
                // Format arguments: {0} is the lower date bound, {1} the member numbers as an IN
                // list, {2} the shop columns ChampSqlMagasin gives for alias m. AddMonths(-2)
                // clamps the day, so the 31st gives the last day of a shorter month two months
                // earlier.
                ContexteMetier.SQLReader(string.Format(@"SELECT date_vte, no_ligvte, {2} " +
                                                            "FROM carte as c " +
                                                            "LEFT JOIN ligvte as l USING(no_carte) " +
                                                            "LEFT JOIN entvte AS e USING(no_entvte) " +
                                                            "LEFT JOIN magasin as m USING(no_magasin) " +
                                                            "WHERE (l.annulation = false or no_ligvteann is null) and e.date_vte >= '{0}'" +
                                                            "and c.no_membre IN({1}) order by date_vte desc",
                                            datevte?.AddMonths(-2).FormatSQLDate(),
                                            No_Membres.GenerationIN(),
                                            ProcedureFormatage.ChampSqlMagasin("m")), data =>
                                            {
                                                var recent = new Recent();
                                                recent.DateVte = data.DataReader.GetDateTime(0);
                                                recent.no_ligvte = data.DataReader.GetInt64(1);
                                                var colvalues = new List<object>();
                                                // Columns from index 2 onward are the shop fields.
                                                // Exactly NbSqlField_Magasin values are read in
                                                // select order and passed to PMagasin as one array.
                                                for (int i = 2; i < 2 + ProcedureFormatage.NbSqlField_Magasin; i++)
                                                {
                                                    colvalues.Add(data.DataReader.GetValue(i));
                                                }
                                                recent.Magasin = ProcedureFormatage.PMagasin(ContexteMetier.UserParams, null, colvalues.ToArray());
                                                liste.Add(recent);
                                            });
            }
            return liste;
        }

        /// <summary>
        /// Retourne les comptes du membre
        /// </summary>
        /// <returns></returns>
        public EnComptes Comptes
        {
            get
            {
                // Uses the same instance lock as LBons.
                lock (this)
                {
                    return _EnComptes;
                }
            }
        }

        private EnComptes LoadEnComptes(ContexteMetier ContexteMetier, List<long> No_Membres)
        {
            // Loads the given members' accounts at the day's sale date.
            return EnComptes.LoadFromMembre(ContexteMetier, No_Membres, _MetierJourneeVente.GetEntVteDateVte());
        }
        #endregion

        /// <summary>
        /// Compares two mode-and-voucher pairs by voucher amount. Each amount comes from
        /// GetBonMontant with a zero base, the day's discount rounding and TailleDecimal. The
        /// result is negative, zero or positive as CompareTo gives it, so a List.Sort using it
        /// orders vouchers by ascending amount. Both pairs must hold a non-null voucher.
        /// </summary>
        private int dc(KeyValuePair<ModReg, MetierBon> x, KeyValuePair<ModReg, MetierBon> y)
        {
            return x.Value.GetBonMontant(Decimal.Zero, _MetierJourneeVente.GetArrondiRemise(), _ParamsValues.LocalComportement.TailleDecimal)
                .CompareTo(y.Value.GetBonMontant(Decimal.Zero, _MetierJourneeVente.GetArrondiRemise(), _ParamsValues.LocalComportement.TailleDecimal));
        }

        #region objet de transmissions des métadonnées

        /// <summary>
        /// Transmission de ticket
        /// </summary>
        [Description("Ticket de vente")]
        public partial class Ticket
        {
            #region variables globales

            /// <summary>
            /// No du membre
            /// </summary>
            internal long? _No_Membre;

            /// <summary>
            /// No no_ligvte
            /// </summary>
            internal long _No_Ligvte;

            #endregion

            #region informations sur l'entête du ticket

            /// <summary>
            /// Code du magasin de la vente
            /// </summary>
            [Description("Code de magasin de la vente")]
            public int? CodeMagasin;

            /// <summary>
            /// Date de valeur
            /// </summary>
            [Description("Date de valeur de la vente")]
            public DateTime? DateValeur;

            /// <summary>
            /// Numéro de caisse
            /// </summary>
            [Description("Numéro de caisse")]
            public int? Caisse;

            /// <summary>
            /// TagMeta
            /// </summary>
            [Description("Tag du Méta-Central")]
            public string TagMeta;

            /// <summary>
            /// Heure de saisie
            /// </summary>
            [Description("Heure de saisie")]
            public DateTime? Heure;

            /// <summary>
            /// Description du client
            /// </summary>
            [Description("Decription total du client")]
            public Client Client;

            /// <summary>
            /// Annulation
            /// </summary>
            [Description("Annulation")]
            public bool Annulation = false;

            /// <summary>
            /// TagMeta Annulation
            /// </summary>
            [Description("Lien d'annulation entre les débits")]
            public string TagMetaLienAnnulation;

            /// <summary>
            /// TagMeta Modification
            /// </summary>
            [Description("Lien de modifications entre les débits")]
            public string TagMetaLienModification;

            #endregion

            /// <summary>
            /// exportation des ventes en base méta
            /// </summary>
            /// <param name="ContexteMetier"></param>
            /// <param name="EtatServeur"></param>
            /// <param name="action"></param>
            public static void Export(ContexteMetier ContexteMetier, MetaCentral.EtatServeur EtatServeur, Action<Ticket> action)
            {
                // Exports stored sales as Ticket objects through action, in pages of up to 100
                // sale lines. It starts from the key MetaCentral.GetKeytlr returns for TagVente
                // and the licence and reads lines whose keytlr is above it. It then fills each
                // ticket's details, payments and client and invokes the action. An empty or null
                // shop list throws ArgumentException before any read.
                if (EtatServeur.MetaComportement.Magasins == null ||
                    EtatServeur.MetaComportement.Magasins.Count == 0)
                    throw new ArgumentException("Aucun magasin de paramétré");

                // Only lines with a strictly greater keytlr are read, so the line holding this key
                // is not sent.
                long keytlr = ralrifen_Systeme.MetaCentral.GetKeytlr(EtatServeur.TagVente, ralrifen_Systeme.MetaCentral.GetLicenceID(ContexteMetier));
                ContexteMetier.Logs.Info("Exportation des ventes");
                // Reused for every page; the Clear at the top of each pass empties it before the
                // next read.
                List<Ticket> tickets = new List<Ticket>();
                // The loop stops at the first page that comes back empty, so the last pass is
                // always an empty query.
                do
                {
                    tickets.Clear();

                    // récuperer les ticket
                    ContexteMetier.SQLReader(string.Format(@"
SELECT l.keytlr, e.date_vte, m.code_magasin, e.caisse, l.no_ligvte, heure,
(SELECT ARRAY_ACCUM(cle) FROM cachemembre as cm LEFT JOIN carte as ca USING(no_membre) WHERE ca.no_carte = l.no_carte and cm.prefix = '{2}'), no_membre, annulation, (SELECT l1.keytlr FROM ligvte as l1 WHERE l1.no_ligvte = l.no_ligvteann ), (SELECT l1.keytlr FROM ligvte as l1 WHERE l1.no_ligvte = l.no_ligvtemodif) 
FROM ligvte as l
LEFT JOIN carte as C USING(no_carte)
LEFT JOIN entvte as e USING(no_entvte)
LEFT JOIN magasin as m USING(no_magasin)
WHERE l.keytlr > {0} and m.code_magasin IN({1}) 
ORDER BY l.keytlr limit 100", keytlr,
                            EtatServeur.MetaComportement.Magasins.GenerationIN(),
                            (EtatServeur.MetaComportement.PrefixClient ?? "").Replace("'", "''")), data =>
                                {
                                    // Runs once per row, reading columns by the running index i in
                                    // select order. The PrefixClient argument has its single
                                    // quotes doubled so it stays inside its SQL string literal.
                                    Ticket ticket = new Ticket();
                                    int i = 0;
                                    // Because the query orders by keytlr, this leaves keytlr at
                                    // the page's highest key, and the next page starts after it.
                                    keytlr = data.DataReader.GetInt64(i++);
                                    ticket.DateValeur = data.DataReader.GetDateTime(i++);
                                    ticket.CodeMagasin = data.DataReader.GetInt32(i++);
                                    ticket.Caisse = data.DataReader.GetInt32(i++);
                                    ticket._No_Ligvte = data.DataReader.GetInt64(i++);
                                    ticket.Heure = data.DataReader.GetDateTime(i++);
                                    // TagMeta is derived from the line's own key and the calling
                                    // licence.
                                    ticket.TagMeta = MetaCentral.GetTagKeyTlr(keytlr, EtatServeur.AppelLicenceID);
                                    // The subquery gathers the member's cachemembre keys for the
                                    // configured prefix into an array. All keys are added only
                                    // when the first one passes TagExiste, and none otherwise.
                                    string[] Cles = data.DataReader.GetValue(i++) as string[];
                                    if (Cles != null && Cles.Length != 0)
                                        if (MetaCentral.TagExiste(Cles[0]))
                                            ticket.Cles.AddRange(Cles);
                                    // Nullable columns use i++ in the test and i - 1 in the read,
                                    // so the index advances whether or not the value is null.
                                    if (!data.DataReader.IsDBNull(i++))
                                        ticket._No_Membre = data.DataReader.GetInt64(i - 1);
                                    if (!data.DataReader.IsDBNull(i++))
                                        ticket.Annulation = data.DataReader.GetBoolean(i - 1);
                                    // Links to the cancelled and modified lines become tags of
                                    // those lines' keytlr, built the same way as TagMeta.
                                    if (!data.DataReader.IsDBNull(i++))
                                        ticket.TagMetaLienAnnulation = MetaCentral.GetTagKeyTlr(data.DataReader.GetInt64(i - 1), EtatServeur.AppelLicenceID);
                                    if (!data.DataReader.IsDBNull(i++))
                                        ticket.TagMetaLienModification = MetaCentral.GetTagKeyTlr(data.DataReader.GetInt64(i - 1), EtatServeur.AppelLicenceID);
                                    tickets.Add(ticket);
                                });
                    // Logs the page size; a count of zero marks the final pass.
                    ContexteMetier.Logs.Info("Exportation des ventes : " + tickets.Count);

                    // pour chaque détails réccuperer les informations
                    foreach (Ticket ticket in tickets)
                    {
                        // Runs one query per ticket for its article lines, in no_detvte order and
                        // skipping lines with quantity zero. The bar code is the highest code of
                        // type 1 for the article's critmod and libtaille, and falls back to the
                        // line's own code when there is none.
                        ContexteMetier.SQLReader(string.Format(@"
SELECT COALESCE((SELECT MAX(c.code) FROM code as c LEFT JOIN critcode as cc USING(no_code) WHERE cc.no_critmod = a.no_critmod and cc.no_libtaille = a.no_libtaille and type = 1 ), d.code), qt_vte, pvt, taxe1, cl.t_coderef
FROM detvte as d
LEFT JOIN article AS a USING(no_article)
LEFT JOIN classification as cl USING(no_classification)
WHERE d.no_ligvte = {0} and qt_vte != 0
ORDER BY no_detvte", ticket._No_Ligvte), data =>
                                        {
                                            Detail detail = new Detail();
                                            int i = 0;
                                            detail.CodeBarre = data.DataReader.GetString(i++);
                                            detail.Qte = data.DataReader.GetInt32(i++);
                                            detail.PVT = data.DataReader.GetDecimal(i++);
                                            detail.Taxe = data.DataReader.GetDecimal(i++);
                                            detail.Classification = data.DataReader.GetString(i++);
                                            ticket.Details.Add(detail);
                                        });

                        // récuperer les réglements
                        ContexteMetier.SQLReader(string.Format(@"
SELECT type_reg, rg, date_dif, valeurdevise, mon.nom, co.code
FROM modreg as mo
LEFT JOIN monnaies as mon USING(no_monnaies)
LEFT JOIN reglement USING(no_reglement)
LEFT JOIN bon AS b USING(no_bon)
LEFT JOIN code AS co USING(no_code)
WHERE mo.no_ligvte = {0} 
ORDER BY mo.no_modreg", ticket._No_Ligvte), data =>
                                     {
                                         // Builds one Reglement per payment mode in no_modreg
                                         // order. The deferred date, currency amount, currency
                                         // name and voucher code are set only when they are not
                                         // null.
                                         Reglement reglement = new Reglement();
                                         int i = 0;
                                         reglement.Type = data.DataReader.GetString(i++);
                                         reglement.Rg = data.DataReader.GetDecimal(i++);
                                         if (!data.DataReader.IsDBNull(i++))
                                             reglement.DateValeur = data.DataReader.GetDateTime(i - 1);
                                         if (!data.DataReader.IsDBNull(i++))
                                             reglement.RgDevise = data.DataReader.GetDecimal(i - 1);
                                         if (!data.DataReader.IsDBNull(i++))
                                             reglement.Devise = data.DataReader.GetString(i - 1);
                                         if (!data.DataReader.IsDBNull(i++))
                                             reglement.CodeBarre = data.DataReader.GetString(i - 1);
                                         ticket.Reglements.Add(reglement);
                                     });
                        // Client data is loaded only for tickets that have a member, and only when
                        // GestionClient is set.
                        if (ticket._No_Membre.HasValue && EtatServeur.MetaComportement.GestionClient)
                            ticket.Client = Client.GetClient(ContexteMetier, EtatServeur.MetaComportement, null, ticket._No_Membre);
                    }
                    // Actions run only after the whole page is assembled. A ticket with neither
                    // details nor payments is skipped, but keytlr has already moved past it, so it
                    // is never read again.
                    foreach (Ticket ticket in tickets)
                    {
                        if (ticket.Details.Count > 0 || ticket.Reglements.Count > 0)
                            action.Invoke(ticket);
                    }

                } while (tickets.Count > 0);
                ContexteMetier.Logs.Info("Exportation des ventes terminées");
            }
        }

        #endregion
    }
}
