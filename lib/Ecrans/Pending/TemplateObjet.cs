// TEMPORARY (until lib/Socle lands on main): the TemplateObjet types the screens use.
namespace TemplateObjet
{
    /// <summary>A piece of work run for a window (reading, saving), which may report its progress.</summary>
    public class Traitment
    {
    }

    public class ProgressTraitment : Traitment
    {
        public ProgressTraitment(object Owner) { }
    }
}

namespace TemplateObjet.ParamsControl
{
    public interface IParamsValues
    {
        LocalComportement LocalComportement { get; }
        string Username { get; }
        /// <summary>The user's store.</summary>
        string No_Magasin { get; }
    }

    public class LocalComportement
    {
        public int TailleDecimal = 2;
        /// <summary>Number of the currency amounts are in by default.</summary>
        public string MonnaieDefaut = "1";
    }

    public class ParamsValues : IParamsValues
    {
        public LocalComportement LocalComportement { get; } = new LocalComportement();
        public string Username { get; set; } = "";
        public string No_Magasin { get; set; } = "";
    }
}
