namespace RepClient
{
    /// <summary>
    /// Error codes that MetierTypeCarteClient's check reports on a card type; the card-type screen
    /// marks the control that each one names.
    /// </summary>
    public enum TypeCarteError
    {
        NomVide = 1,
        MagasinsVide,
        ToutLesMag,
        PaliersNegatif,
        PaliersPointNegatif,
        SeuilNegatif,
        PointSeuilNegatif,
        PointMinNegative,
        MontantNegatif,
        PourcentageNegatif,
        TailleMessageMagasin,
        MontantPointNegatif,
        MontantPointNull,
        PourcentagePointNegatif,
        PourcentagePointNull,
        NbCadeauxErrue,
        NbCadeauxPointErrue,
        MontantOrCadeaux,
        PalierNullOrNegatif,
        PalierNullOrNegatif2,
        ListCadeauEmpty
    }
}
