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

            /// <summary>Recalcule le plus petit seuil de points de la carte du débit.</summary>
            public void AddFidelite(MetierDebit MetierDebit)
            {
                if (MetierDebit.IsCarte())
                    CalCulMinPoint(MetierDebit);
            }

            /// <summary>Mise à jour des cumuls de la carte par ce débit (une annulation les retire).</summary>
            public Instructions FinFidelite(MetierDebit MetierDebit)
            {
                var Instructions = new Instructions();
                if (!MetierDebit.IsCarte() || MetierDebit.MetierCarteClient.GetCarteClientNoCarte() == null)
                    return Instructions;
                decimal Montant = 0;
                int Qte = 0;
                CalculTotalCarte(MetierDebit, ref Montant, ref Qte, MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte());
                var InstCarte = new InstMajCarte(MetierDebit.MetierCarteClient.GetCarteClientNoCarte().ToString());
                bool Annulation = MetierDebit._LigVte["autoannulation"] != null && (bool)MetierDebit._LigVte["autoannulation"];
                InstCarte.TotalArticle = Qte;
                InstCarte.TotalPassage = Annulation ? -1 : 1;
                InstCarte.TotalVente = Montant;
                InstCarte.Date_Vte = MetierDebit._MetierJourneeVente.GetEntVteDateVte();
                Instructions.Add(InstCarte);
                return Instructions;
            }
        }
    }
}
