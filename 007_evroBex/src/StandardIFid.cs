using System;
using System.Collections.Generic;
using RepGestionBase;
using RepGestionBase.Replication;
using ralrifen_Clients;

namespace evroBex
{
    public partial class MetierDebit
    {
        /// <summary>Moteur de fidélité standard : cumuls de la carte (passages, articles, vente).</summary>
        internal partial class StandardIFid
        {
            /// <summary>Cadeaux que la carte permet pour ce débit.</summary>
            List<MetierCarteClient.InfoCadeaux> LoadCadeaux(ContexteMetier ContexteMetier, MetierDebit MetierDebit)
            {
                return _LoadCadeaux(ContexteMetier, MetierDebit);
            }

            /// <summary>
            /// Cumuls du débit pour sa carte : articles, passage (1 pour un achat, -1 pour un
            /// retour), montant, et pour une carte à points les points du palier atteint par la
            /// mesure du déclencheur (répété sur le dernier palier avec Repeat, négatif pour un retour).
            /// </summary>
            public void AddFidelite(MetierDebit MetierDebit)
            {
                if (!MetierDebit.IsCarte())
                    return;
                // A card past its end date, or whose type is not open in the store, earns nothing (as in FidCarteProgressive).
                if (!MetierDebit.IsCarteValide()) { MetierDebit.AnnuleBonnusCarte(); return; }
                decimal Montant = 0;
                int Qte = 0;
                CalculTotalCarte(MetierDebit, ref Montant, ref Qte, MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte());
                MetierDebit.N_Article = Qte;
                MetierDebit.Vente = Montant;
                MetierDebit.N_Passage = Qte > 0 && Montant > 0 ? 1 : Qte < 0 && Montant < 0 ? -1 : 0;
                TPoint OPoint = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                int Point = 0;
                if (OPoint != null && OPoint.ActionCarte == TypeCarte.Point)
                {
                    decimal Mesure = OPoint.Declancheur == Declancheur.Article ? Qte : OPoint.Declancheur == Declancheur.Passage ? MetierDebit.N_Passage : Montant;
                    int Palier = OPoint.ReturnPalier(Math.Abs(Mesure));
                    if (Palier >= 0)
                    {
                        int Mult = Mesure < 0 ? -1 : 1;
                        if (Palier == OPoint.Paliers.Count - 1 && OPoint.Repeat && OPoint.Paliers[Palier][0] > 0)
                            Mult = Convert.ToInt32(Math.Truncate(Mesure / OPoint.Paliers[Palier][0]));
                        Point = Convert.ToInt32(OPoint.Paliers[Palier][1] * Mult);
                    }
                }
                MetierDebit.SetNPoint(Point);
                // Points the card may spend on this sale: its own, with this sale's unless NoDebitEncours.
                MetierDebit._Totalpoint = MetierDebit.MetierCarteClient.GetMetaCarteNPoint() + (OPoint != null && OPoint.NoDebitEncours ? 0 : Point);
                CalCulMinPoint(MetierDebit);
            }

            /// <summary>
            /// Mise à jour de la carte par ce débit : ses cumuls s'ajoutent à ceux de la carte et
            /// ses points (moins ceux dépensés en cadeaux) au solde ; une annulation, aux cumuls
            /// négatifs, les retire.
            /// </summary>
            public Instructions FinFidelite(MetierDebit MetierDebit)
            {
                var Instructions = new Instructions();
                if (!MetierDebit.IsCarte() || MetierDebit.MetierCarteClient.GetCarteClientNoCarte() == null)
                    return Instructions;
                var Carte = MetierDebit.MetierCarteClient;
                var InstCarte = new InstMajCarte(Carte.GetCarteClientNoCarte().ToString());
                InstCarte.TotalArticle = MetierDebit.N_Article;
                InstCarte.TotalPassage = MetierDebit.N_Passage;
                InstCarte.TotalVente = MetierDebit.Vente;
                // The copy that cancels a sale already took the sale's points off the card (CloneNew).
                bool Annulation = MetierDebit._LigVte["autoannulation"] != null && (bool)MetierDebit._LigVte["autoannulation"];
                InstCarte.N_Point = Carte.GetMetaCarteNPoint() + (Annulation ? 0 : MetierDebit.N_PointFull - MetierDebit.GetTotalPointUse());
                InstCarte.CptBonus = Carte.GetCarteClientCptBonus();
                InstCarte.MontantCadeaux = MetierDebit.MontantCadeaux;
                InstCarte.Date_Vte = MetierDebit._MetierJourneeVente.GetEntVteDateVte();
                MetierDebit._LigVte["soldepoint"] = InstCarte.N_Point;
                Instructions.Add(InstCarte);
                return Instructions;
            }
        }
    }
}
