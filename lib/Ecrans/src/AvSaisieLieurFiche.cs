namespace AvSaisie.Lieur
{
    /// <summary>Link of a list of articles to the product of its selected row (_No_Critmod, "" for none).</summary>
    public class GenericLieurFiche
    {
        protected readonly Listes.ListeAvecBouton _Liste;

        public GenericLieurFiche(Listes.ListeAvecBouton Liste)
        {
            _Liste = Liste;
        }

        public virtual string _No_Critmod { get { return ""; } }
    }
}
