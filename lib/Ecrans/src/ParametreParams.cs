namespace Parametre
{
    /// <summary>Settings of the running program.</summary>
    public static class Params
    {
        /// <summary>True while a screen is built by a form designer: nothing is read from the user's settings.</summary>
        public static bool DesignMode;
    }

    /// <summary>Display comfort the user chose, passed to the screens when they update their look.</summary>
    public enum UserConfort { Standard }
}
