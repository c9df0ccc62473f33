namespace logger
{
    /// <summary>Fonctions de l'éditeur tracées au journal d'audit NF525.</summary>
    public enum FonctionEditeurAuditNF525 { RISQUE, FORMES_CADDIE_ArticlesMisEnAttente, FORMES_Parking_ArticlesRecuperes }
}
