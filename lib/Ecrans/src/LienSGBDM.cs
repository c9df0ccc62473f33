using RepGestionSQL;
using RepGestionBase;
using TemplateObjet;
using VegaControl;

namespace LienSGBDM
{
    /// <summary>The program's link to its database and to the replication service, set at login.</summary>
    public static class SGBDM
    {
        public static ListeConnexions ListeConnexions;
        public static RepClient.RepStream Replicateur;
    }

    /// <summary>Business context of a window's work: the program's database connections.</summary>
    public class ContexteFrontEnd : ContexteMetier
    {
        public Traitment Traitment { get; }

        public ContexteFrontEnd(Traitment Traitment)
            : base((Traitment is SQLDirectReader r && r.Connexions != null ? r.Connexions : SGBDM.ListeConnexions).ConnectionString, Parametre.CurrentUser.Params)
        {
            this.Traitment = Traitment;
        }
    }
}

namespace LienSGBDM.UIs
{
    /// <summary>A text box bound to a column (Champs) of the record's table.</summary>
    public class SchemaTextBox : VTextBox
    {
        public string Champs { get; set; }
    }
}
