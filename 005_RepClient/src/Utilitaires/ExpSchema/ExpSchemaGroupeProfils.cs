/*
 * Plain record of a group number, group name and rights, all empty strings by default.
 */
using TemplateObjet;

namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaGroupeProfils
    {
        public string no_groupe_profils = "";
        public string groupname = "";
        public string rights = "";
    }
}
