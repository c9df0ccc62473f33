using TemplateObjet.ParamsControl;

namespace Parametre
{
    /// <summary>The logged-in user.</summary>
    public static class CurrentUser
    {
        /// <summary>The user's settings (decimal count...).</summary>
        public static IParamsValues Params = new ParamsValues();
    }
}
