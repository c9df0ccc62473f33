namespace TemplateObjet.ParamsControl
{
    /// <summary>Options de vente du poste.</summary>
    public class OptionVente
    {
        public Arrondi ArrondiRemise = new Arrondi();
        public Arrondi ArrondiSolde = new Arrondi();
        public bool DetaxeFlottant, DetaxeSup, DeviseSup, OpenTiroir, OpenTiroirES, Promotion;
        public string OpenTiroirListeReglement = "";
        public decimal SeuilRb;
        /// <summary>Plafonds de solde et de remise (en %) au-delà desquels un droit est demandé.</summary>
        public bool BP100Solde, BP100Remise;
        public decimal P100Solde, P100Remise;
        public int TypeAffichageVte;
    }
}
