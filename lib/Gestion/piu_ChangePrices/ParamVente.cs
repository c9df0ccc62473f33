// the sale settings of piu_ChangePrices the article picker is opened with.
namespace piu_ChangePrices
{
    /// <summary>What the article picker shows: the stock of every store, and the quantities on customer orders.</summary>
    public class OptionsVente
    {
        public bool ListeDesMagasin;
        public bool LigneCommande = true;
        public bool LigneDateCommande;
        public bool LigneVente;
    }

    public static class ParamVente
    {
        public static OptionsVente OptionVente = new OptionsVente();
    }
}
