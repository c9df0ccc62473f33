/*
 * Settings object for a web catalog service; each field carries a Description attribute with its
 * explanation, readable through System.ComponentModel. The class holds only values and defaults
 * and enforces none of the rules those texts state. The filters on rayon, RFS, brand, store, size,
 * season, collection and photo default to true, the level and category filters are nullable and
 * start as null, and every pre-filter array starts as null.
 */
using System.ComponentModel;

namespace RepClient.Utilitaires
{ 
    public class WebCatalogConfiguration
    {
        /// <summary>
        /// listenAddress and name have no initializer and start null.
        /// </summary>
        [Description("Adresse IP sur laquelle le service écoutera")]
        public string listenAddress;
        /// <summary>
        /// Without an initializer this starts at 0, the value the description ties to automatic
        /// numbering.
        /// </summary>
        [Description("Port sur lequel le service écoutera, laissez 0 pour une numérotation automatique à partir de 8090")]
        public int listenPort;
        /// <summary>
        /// Nullable, so null and 0 stay distinct values, the two cases the description separates.
        /// </summary>
        [Description("Numéro interne du site IPS qui sera utilisé pour enrichir les photos, les noms et descriptions des rubriques ou des modèles. Laissez null pour utiliser le premier site disponible, ou 0 pour n'en n'utiliser aucun.")]
        public long? noSite;
        [Description("Si un site est activé et que cette option est activé, seuls les produits publiés sur ce site seront affichés sur le catalogue Web")]
        public bool restrictCatalogToSite;
        [Description("Titre du service, qui sera affiché dans le haut du bandeau (supporte le codage HTML)")]
        public string name;
        /// <summary>
        /// Nullable like noSite; null is the value the description ties to the hosting replication
        /// service's store.
        /// </summary>
        [Description("Numéro interne du magasin pour afficher le stock et les prix. Si ce numéro n'est pas renseigné, le magasin utilisé sera celui du service de réplication qui héberge la webapp")]
        public long? noMagasin;
        /// <summary>
        /// Starts false, keeping the normal column count.
        /// </summary>
        [Description("Diminue le nombre de colonnes à l'écran pour permettre l'affichage de photo plus grande")]
        public bool bigShow;
        /// <summary>
        /// locale and currency start null, the values the description ties to detection.
        /// </summary>
        [Description("Locale d'affichage (fr-FR pour le français métropolitain), null pour détecter celle du navigateur")]
        public string locale;
        [Description("Numéro interne de la monnaie, null pour détecter la monnaie du magasin")]
        public string currency;
        /// <summary>
        /// Stored as a float with a default of 2.75.
        /// </summary>
        [Description("Ratio des images déployées dans les cartes représentant les rayons dans la page d'accueil, 1 signifiant une image carré, 2.75 un rognage élégant en paysage")]
        public float homeImgRatio = 2.75f;
        /// <summary>
        /// Starts empty, which the description treats like null.
        /// </summary>
        [Description("Symbole monétaire à utiliser, null ou vide pour détecter celui de la monnaie")]
        public string currencySymbol = "";
        /// <summary>
        /// The three theme colours have no initializer and start null.
        /// </summary>
        [Description("Couleur principale du thème")]
        public string themePrimaryColor;
        [Description("Couleur secondaire du thème")]
        public string themeSecondaryColor;
        [Description("Couleur d'accentuation du thème")]
        public string themeAccentColor;
        [Description("Proposer le filtre sur les rayons")]
        public bool filterRayon = true;
        [Description("Proposer le filtre sur les RFS")]
        public bool filterRFS = true;
        [Description("Proposer le filtre sur les marques")]
        public bool filterMarque = true;
        [Description("Proposer le filtre sur les magasins")]
        public bool filterMagasin = true;
        [Description("Proposer le filtre sur les tailles")]
        public bool filterTaille = true;
        [Description("Proposer le filtre sur les saisons")]
        public bool filterSaison = true;
        [Description("Proposer le filtre sur les collections")]
        public bool filterCollection = true;
        /// <summary>
        /// Unlike the filters above, the level and category filters are nullable and start null, a
        /// third state besides true and false.
        /// </summary>
        [Description("Proposer le filtre sur les niveaux de type 1")]
        public bool? filterNiveau1;
        [Description("Proposer le filtre sur les niveaux de type 2")]
        public bool? filterNiveau2;
        [Description("Proposer le filtre sur les niveaux de type 3")]
        public bool? filterNiveau3;
        [Description("Proposer le filtre sur les niveaux de type 4")]
        public bool? filterNiveau4;
        [Description("Proposer le filtre sur les catégories de type 1")]
        public bool? filterCategory1;
        [Description("Proposer le filtre sur les catégories de type 2")]
        public bool? filterCategory2;
        [Description("Proposer le filtre sur les catégories de type 3")]
        public bool? filterCategory3;
        [Description("Proposer le filtre sur les catégories de type 4")]
        public bool? filterCategory4;
        /// <summary>
        /// Defaults to true, so by default only products with a photo are shown.
        /// </summary>
        [Description("N'afficher que les produits qui ont une photo")]
        public bool filterPhoto = true;
        /// <summary>
        /// The pre-filter arrays have no initializer and start null.
        /// </summary>
        [Description("N'exposer que les produits de ces magasins")]
        public long[] preFilterNoMagasins;
        [Description("N'exposer que les produits de ces catégories de type 1")]
        public long[] preFilterNoCategories1;
        [Description("N'exposer que les produits de ces catégories de type 2")]
        public long[] preFilterNoCategories2;
        [Description("N'exposer que les produits de ces catégories de type 3")]
        public long[] preFilterNoCategories3;
        [Description("N'exposer que les produits de ces catégories de type 4")]
        public long[] preFilterNoCategories4;
        [Description("N'exposer que les produits de ces marques")]
        public long[] preFilterNoMarques;
        [Description("N'exposer que les produits de ces sites Internet")]
        public long[] preFilterNoSites;
        [Description("N'exposer que les produits de ces rayons")]
        public long[] preFilterNoRayons;
    }
}
