using System.ComponentModel;

namespace RepCommon
{
    /// <summary>
    /// Nature d'un sélecteur de cadeaux d'un type de carte. (Here rather than in lib/Socle while
    /// lib/Ecrans/Pending still holds its own copy.)
    /// </summary>
    public enum TypeSelecteur
    {
        [Description("Article offert")] Ok,
        [Description("Bon de remise")] Remise,
        [Description("Montant")] MontantMonnaie,
        [Description("Pourcentage")] Pourcentage,
        [Description("Cellule éditable")] CelluleEditable
    }
}
