using System.Collections.Generic;

namespace CustomReports
{
    /// <summary>A document laid out for printing: its title and its lines of text, page after page.</summary>
    public class CustomReportFormater
    {
        public string Titre = "";
        public readonly List<List<string>> Pages = new List<List<string>>();
    }
}
