// TEMPORARY (until 007_evroBex builds on main): the prepaid card of a sale (cp_carte), as the
// prepaid-card dialog of 006 reads and fills it.
using System;
using System.Collections.Generic;
using System.Linq;
using ralrifen_Clients;
using RepGestionBase;

namespace evroBex
{
    public class MetierCPCarte
    {
        private long? _NoCPCarte;
        private string _Code = "";
        private string _PW = "";
        private DateTime _DateDepart = DateTime.Today;
        private DateTime? _DateFin;
        private decimal _Valeur;
        private long? _NoMembre;

        public MetierCPParam MetierCPParam { get; }

        public MetierCPCarte(MetierCPParam MetierCPParam)
        {
            this.MetierCPParam = MetierCPParam;
        }

        public long? GetCPCarteNoCPCarte() { return _NoCPCarte; }
        public DateTime GetCPCarteDateDepart() { return _DateDepart; }
        public void SetCPCarteDateDepart(DateTime Date) { _DateDepart = Date; }
        public string GetCPCartePW() { return _PW; }
        public void SetCPCartePW(string PW) { _PW = PW ?? ""; }
        public string GetCodeCode() { return _Code; }
        public void SetCodeCode(string Code) { _Code = Code ?? ""; }
        public long? GetCPCarteNoMembre() { return _NoMembre; }
        public void SetCPCarteNoMembre(long? NoMembre) { _NoMembre = NoMembre; }
        public decimal GetCPCarteValeur() { return _Valeur; }
        public void SetCPCarteValeur(decimal Valeur) { _Valeur = Valeur; }

        /// <summary>True when another card already carries this card's code.</summary>
        public bool IsCodeExsite(ContexteMetier ContexteMetier)
        {
            return ContexteMetier.Execute("SELECT 1 FROM cp_carte WHERE code = @code AND no_cp_carte <> @no LIMIT 1",
                new Dictionary<string, object> { { "code", _Code }, { "no", (int)(_NoCPCarte ?? 0) } }) != null;
        }

        /// <summary>The card carrying Code (the latest one when several do).</summary>
        public static MetierCPCarte LoadFromCPCarte(ContexteMetier ContexteMetier, string Code)
        {
            var r = ContexteMetier.SqlQueryRows("SELECT * FROM cp_carte WHERE code = @code ORDER BY no_cp_carte DESC LIMIT 1", new Dictionary<string, object> { { "code", Code } }).FirstOrDefault();
            if (r == null) return null;
            return new MetierCPCarte(new MetierCPParam())
            {
                _NoCPCarte = (int)r["no_cp_carte"],
                _Code = (string)r["code"],
                _PW = (string)r["pw"],
                _DateDepart = (DateTime)r["date_depart"],
                _DateFin = (DateTime?)r["date_fin"],
                _Valeur = (decimal)r["valeur"],
                _NoMembre = r["no_membre"] == null ? (long?)null : (int)r["no_membre"]
            };
        }

        /// <summary>A card is active from its start date until its end date (none: no end).</summary>
        public bool IsActive(DateTime Date)
        {
            return _DateDepart.Date <= Date.Date && (_DateFin == null || _DateFin.Value.Date >= Date.Date);
        }
    }
}
