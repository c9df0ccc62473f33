// TEMPORARY (until lib/Socle lands on main): the user's rights as the stock card reads them.
using System.Collections.Generic;
using System.Linq;

namespace IOLicence
{
    public enum CSTRights { ViewPrix_Articles }

    /// <summary>The rights of the logged-in user: each right granted or not (Defaut for those not set).</summary>
    public class Rights
    {
        private readonly Dictionary<CSTRights, bool> _Droits = new Dictionary<CSTRights, bool>();
        private readonly bool _Defaut;

        public Rights(bool Defaut) { _Defaut = Defaut; }

        public bool this[CSTRights Droit]
        {
            get { return _Droits.TryGetValue(Droit, out bool b) ? b : _Defaut; }
            set { _Droits[Droit] = value; }
        }

        public bool ContainsAll(params CSTRights[] Droits)
        {
            return Droits.All(d => this[d]);
        }
    }
}
