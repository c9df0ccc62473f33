/*
 * Key/value parameter row scoped by both No_magasin and No_profil, with its own number and an int
 * Flag; strings default to empty.
 */
using TemplateObjet;

namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaParamMagasinProfil
    {
        public int Flag;
        public string No_params_magasin_profil = "";
        public string No_magasin = "";
        public string No_profil = "";
        public string Params_key = "";
        public string Params_value = "";
    }
}
