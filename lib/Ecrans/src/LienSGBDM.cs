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

        /// <summary>The stores of the database.</summary>
        public static Magasins Magasins = new Magasins();

        /// <summary>Runs Travail on the database (in one business context), then Fin when it went through.</summary>
        public static void Action(System.Windows.Forms.Control Owner, System.Action<ContexteFrontEnd> Travail, System.Action<DesignProgress.Traitment> Fin)
        {
            new DesignProgress.Traitment().OnDo((t, s) =>
            {
                using (var ctx = new ContexteFrontEnd(t)) Travail(ctx);
            }).OnEnd((DesignProgress.Traitment t, System.Exception e, ref bool traitee) =>
            {
                if (e == null) Fin?.Invoke(t);
            }).BeginExecute(Owner);
        }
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

        public override TemplateObjet.Traitment ProgressTraitment { get { return Traitment; } }
        public override ListeConnexions Pool { get { return Traitment is SQLDirectReader r && r.Connexions != null ? r.Connexions : SGBDM.ListeConnexions; } }
    }
}

namespace LienSGBDM.UIs
{
    /// <summary>A text box bound to a column (Champs) of the record's table.</summary>
    public class SchemaTextBox : VTextBox
    {
        public string Champs { get; set; }
        public FileSchema FileSchema { get; set; }
    }
}
