namespace ralrifen_Clients
{
    /// <summary>Card-type options with a trigger and gifts (fidelity and points cards).</summary>
    public interface IOptionDeclancheur
    {
        Declancheur Declancheur { get; }
        bool Cadeau { get; }
    }
}
