/*
 * Plain record of currency fields: number, name, symbol, international code and flag, all strings
 * defaulting to empty.
 */
namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaMonnaie
    {
        public string no_monnaie = "";
        public string nom = "";
        public string symbole = "";
        public string code_int = "";
        public string flag = "";
    }
}
