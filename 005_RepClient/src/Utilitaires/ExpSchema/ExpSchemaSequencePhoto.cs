/*
 * Plain record of a number and a name, both empty strings by default.
 */
namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaSequencePhoto
    {
        public string No_SequencePhoto = "";
        public string Nom = "";
    }
}
