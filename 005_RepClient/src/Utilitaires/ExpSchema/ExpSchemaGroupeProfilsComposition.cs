/*
 * Plain record of a group name, a profils string and an actif flag; strings start null.
 */
namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaGroupeProfilsComposition
    {
        public string groupname;
        public string profils;
        public bool actif;
    }
}
