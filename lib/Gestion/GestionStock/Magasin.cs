/*
 * Reads one store row and exposes a few of its columns, and turns a currency row into a parity
 * used to convert amounts between currencies. MetierMagasin is only built through LoadFromMagasin,
 * which throws a UEG_Exception when the number matches no row. It keeps the whole row and casts
 * each column again on every call. Parite reads the currency number, label and rate once, at
 * construction.
 */
using logger;
using TemplateObjet;
using System;
using System.Collections.Generic;
using RepGestionBase;

namespace ralrifen_GestionStock.Metier.StockMagasin
{
    /// <summary>Magasin (magasin) : prix HT ou TTC, pays, monnaies.</summary>
    public class MetierMagasin
    {
        readonly Dictionary<string, object> _Magasin;
        MetierMagasin(Dictionary<string, object> Magasin) { _Magasin = Magasin; }

        public static MetierMagasin LoadFromMagasin(ContexteMetier ContexteMetier, long No_Magasin)
        {
            var r = ContexteMetier.SqlQueryRows("SELECT * FROM magasin WHERE no_magasin = @no", new Dictionary<string, object> { { "no", No_Magasin } });
            if (r.Count == 0) throw new UEG_Exception(RALRIFENContexutel.Saisi_Code_Vide);
            // Only the first row is kept, whole, so any column of magasin can be read later
            // through _Magasin.
            return new MetierMagasin(r[0]);
        }

        public int CodeMagasin => Convert.ToInt32(_Magasin["code_magasin"]);
        /// <summary>
        /// Unboxing needs the column to come back as a boxed long or null; any other numeric type
        /// throws InvalidCastException.
        /// </summary>
        public long? NoMonnaies => (long?)_Magasin["no_monnaies"];
        public long? NoMonnaiesSD => (long?)_Magasin["no_monnaies_sd"];
        /// <summary>
        /// A null enpvht counts as false.
        /// </summary>
        public bool GetMagasinEnPvht() => _Magasin["enpvht"] != null && (bool)_Magasin["enpvht"];
        public bool IsCanada() => (string)_Magasin["pays"] == "CA";
    }
}

namespace ralrifen_GestionStock.Common.Paiement
{
    /// <summary>Monnaie et sa parité (unités de cette monnaie pour une unité de référence).</summary>
    public class Parite
    {
        public Parite(Dictionary<string, object> Monnaie)
        {
            NoMonnaies = Convert.ToInt64(Monnaie["no_monnaies"]);
            Libelle = (string)Monnaie["libelle"];
            // A null parite counts as 1. In ToConvert, 100 in a currency of rate 2 becomes 100 / 2
            // * 1.5 = 75 in a currency of rate 1.5.
            Taux = Convert.ToDecimal(Monnaie["parite"] ?? 1m);
        }
        public long NoMonnaies { get; }
        public string Libelle { get; }
        public decimal Taux { get; }
        public long GetPariteNoMonnaies() => NoMonnaies;

        /// <summary>Montant exprimé dans la monnaie De, converti dans celle-ci et arrondi.</summary>
        public decimal ToConvert(decimal Montant, Parite De, int TailleDecimal) => Math.Round(Montant / De.Taux * Taux, TailleDecimal);
    }
}
