/*
 * Key/value parameter row with its own number, a store number and an int Flag; strings default to
 * empty.
 */
namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaParamMagasin
    {
        public int Flag;
        public string No_params_magasin = "";
        public string No_magasin = "";
        public string Params_key = "";
        public string Params_value = "";
    }
}
