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
    }

    public class LocalComportement
    {
        public int TailleDecimal = 2;
        public Theme Theme = new Theme();
    }

    public class ParamsValues : IParamsValues
    {
        public LocalComportement LocalComportement { get; } = new LocalComportement();
    }
}
