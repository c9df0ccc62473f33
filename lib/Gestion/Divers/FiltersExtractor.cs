namespace Filters.Extractor
{
    public class Filters
    {
        /// <summary>Whether a filter also takes the rows in quarantine.</summary>
        public enum QuarantineState { None, Include, Only }
    }
}
