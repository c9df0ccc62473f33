// TEMPORARY (until lib/Socle lands on main): the licence as the screens read it.
using System.Collections.Generic;
using System.Linq;

namespace IOLicence
{
    public class IOLicence
    {
        public List<string> Specifics = new List<string>();

        public bool ContainsAllSpecifics(string[] Names)
        {
            return Names.All(n => Specifics.Contains(n));
        }
    }
}
