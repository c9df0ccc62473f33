/*
 * Plain record of a group number, a label and an int list Magasins that starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace RepClient.Utilitaires.ExpSchema
{
    public class ExpSchemaGroupeMagasins
    {
        public string No_Groupe_Magasins = "";
        public string Libelle = "";
        public List<int> Magasins = new List<int>();
    }
}
