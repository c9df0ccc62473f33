/*
 * Key/value parameter row scoped by No_profil, with its own number and an int Flag; strings
 * default to empty.
 */
namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaParamProfil
    {
        public int Flag;
        public string No_params_profil = "";
        public string No_profil = "";
        public string Params_key = "";
        public string Params_value = "";
    }
}
