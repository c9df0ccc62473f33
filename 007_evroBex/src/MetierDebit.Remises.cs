/*
 * Computes sale discounts over the debit's detail lines and reports them as a percentage.
 * Calcule_Remise_Article first loads payment-driven RE discounts onto lines through
 * _RepartitionRE. It then spreads the remaining global TTC discount in proportion to each line's
 * PVT. PourcentageRemiseTotal reads the RemiseArtTTC and RemiseTTC values that the lines hold
 * afterwards.
 */
using System;
using System.Collections.Generic;
using RepMetier;

namespace evroBex
{
    /// <summary>
    /// Métier portant sur un débit.
    /// </summary>
    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// Calcule et répartit les remises article.
        /// </summary>
        public void Calcule_Remise_Article()
        {
            // Runs only while the debit is being created and is not cancelled; otherwise the line
            // discounts stay as they are.
            if (!IsCreation() || _Annulation)
                return;
            int tailleDec = 0;
            tailleDec = _MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal;
            decimal remiseTTC = RechercherRemise((ModReg)null);
            // Initialisation des remises RE
            foreach (DetVte detVte in GetDetVtes())
                detVte.RemiseRE = 0;
            // Mise à jour des remises RE (issues des paiements)
            foreach (ModReg modReg in GetModRegs(true, null)) {
                if (modReg.IsRemiseManuel && modReg.DetVtes != null) {
                    // Only payments flagged as manual discounts that have lines attached put their
                    // entered amount onto those lines.
                    _RepartitionRE(modReg.RgSaisie, modReg.DetVtes);
                }
            }
            if (remiseTTC == 0) {
                foreach (DetVte detVte in GetDetVtes()) {
                    detVte.RemiseTTC = 0;
                    detVte.RemiseAutoRu = 0;
                }
            } else {
                decimal totalPVT = 0;
                decimal totalLigne = 0;
                List<DetVte> L_DetVte = new List<DetVte>();
                foreach (DetVte detVte in GetDetVtes()) {
                    if (detVte.PVT == 0) {
                        detVte.RemiseAutoRu = 0;
                        detVte.RemiseTTC = 0;
                        detVte.RemiseRE = 0;
                    } else {
                        totalPVT += detVte.PVT;
                        // Per-line automatic and RE discounts already count toward the total
                        // discount, so only the remainder is shared out.
                        totalLigne += detVte.RemiseAutoRu + detVte.RemiseRE;
                        L_DetVte.Add(detVte);
                    }
                }
                remiseTTC -= totalLigne;
                decimal coeff;
                if (totalPVT != 0)
                    coeff = remiseTTC / totalPVT;
                else
                    coeff = 0;
                decimal totalDispatch = 0;
                // Tri de L_DetVte par valeur absolue de PVT croissante
                L_DetVte.Sort(delegate (DetVte x1, DetVte x2) { return Math.Abs(x1.PVT).CompareTo(Math.Abs(x2.PVT)); });
                foreach (DetVte detVte in L_DetVte) {
                    if (detVte != L_DetVte[L_DetVte.Count - 1]) {
                        // The rounded share equals PVT times coeff; e.g. a remainder of 10 over
                        // three lines of PVT 10 with two decimals gives 3.33 and 3.33.
                        detVte.RemiseTTC = Math.Round(detVte.PVT * coeff, tailleDec);
                        totalDispatch += detVte.RemiseTTC;
                        detVte.RemiseTTC += detVte.RemiseAutoRu + detVte.RemiseRE;
                    } else {
                        // The last line takes the exact remainder (3.34 in that example), so the
                        // shares add up to remiseTTC.
                        detVte.RemiseTTC = remiseTTC - totalDispatch;
                        detVte.RemiseTTC += detVte.RemiseAutoRu + detVte.RemiseRE;
                    }
                }
            }
        }
        #region Remises

        public decimal PourcentageRemiseTotal() {
            decimal totalPV_QT = 0;
            decimal totalRemise = 0;
            foreach (DetVte detVte in GetDetVtes()) {
                totalPV_QT += detVte.PV * detVte.QT_Vte;
                totalRemise += detVte.RemiseArtTTC + detVte.RemiseTTC;
            }
            if (totalPV_QT != 0)
                return totalRemise / totalPV_QT * 100;
            else
                return 0;
        }

        #endregion
    }
}
