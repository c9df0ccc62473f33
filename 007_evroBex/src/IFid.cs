/*
 * Defines what a day's loyalty engine provides for a debit: a minimum point count, card totals
 * adjusted through ref parameters, point accrual, gift setting, and a closing step that returns
 * Instructions.
 */
using RepGestionBase;
using RepGestionBase.Replication;
using ralrifen_Clients;

namespace evroBex
{
    /// <summary>Moteur de fidélité d'une journée : standard ou progressif.</summary>
    public interface IFid
    {
        int MinPoint { get; }
        void CalculTotalCarte(MetierDebit MetierDebit, ref decimal MontantDeb, ref int QteDeb, TOptionCarte OptionCarte);
        void AddFidelite(MetierDebit MetierDebit);
        Instructions FinFidelite(MetierDebit MetierDebit);
        void SetCadeaux(ContexteMetier ContexteMetier, MetierDebit MetierDebit);
    }
}
