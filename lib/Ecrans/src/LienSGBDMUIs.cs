/*
 * Reads a store and its currency from the database by number. It also provides controls bound to a
 * table's columns: FileSchema names the table, and SchemaNumericUpDown is a number box whose
 * arrows can step by a tenth of the value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LienSGBDM
{
    /// <summary>The stores of the database, with their currency.</summary>
    public class Magasins
    {
        public class Monnaies
        {
            public string NoMonnaie = "";
            public string Code = "";
        }

        public class Magasin
        {
            public string NoMagasin = "";
            public string Libelle = "";
            public Monnaies Monnaie = new Monnaies();
        }

        public Magasin GetByNo(string NoMagasin)
        {
            using (var ctx = new ContexteFrontEnd(null))
            {
                // The LEFT JOIN keeps a store that has no currency; its code is read as '' through
                // COALESCE.
                var r = ctx.SqlQueryRows("SELECT m.no_magasin, m.libelle, m.no_monnaies, COALESCE(mo.code, '') AS code FROM magasin AS m LEFT JOIN monnaies AS mo ON (mo.no_monnaies = m.no_monnaies) WHERE m.no_magasin = @no",
                    new Dictionary<string, object> { { "no", Convert.ToInt32(NoMagasin) } }).FirstOrDefault();
                // No row found means an exception naming the store number.
                if (r == null) throw new Exception(LoadResources.LoadPack.StringFormat("Magasin {0} introuvable", NoMagasin));
                return new Magasin { NoMagasin = Convert.ToString(r["no_magasin"]), Libelle = (string)r["libelle"], Monnaie = new Monnaies { NoMonnaie = Convert.ToString(r["no_monnaies"]), Code = (string)r["code"] } };
            }
        }
    }
}

namespace LienSGBDM.UIs
{
    /// <summary>The table whose columns (Champs) the controls of a window are bound to.</summary>
    public class FileSchema : Component
    {
        public string Table { get; set; }

        public FileSchema(IContainer Container)
        {
            Container?.Add(this);
        }
    }

    /// <summary>A number bound to a column (Champs) of the table of its FileSchema.</summary>
    public class SchemaNumericUpDown : NumericUpDown
    {
        public string Champs { get; set; }
        public FileSchema FileSchema { get; set; }
        /// <summary>The arrows step by a tenth of the value instead of Increment.</summary>
        public bool AutoIntervale { get; set; }

        /// <summary>
        /// Two decimals, so steps of a tenth stay visible.
        /// </summary>
        public SchemaNumericUpDown() { DecimalPlaces = 2; }

        public override void UpButton()
        {
            // E.g. Value 250 and Increment 1 step by 25 to 275, capped at Maximum. At Value 5 a
            // tenth is only 0.5, so the step stays 1.
            if (AutoIntervale) Value = Math.Min(Maximum, Value + Math.Max(Increment, Math.Abs(Value) / 10));
            else base.UpButton();
        }

        public override void DownButton()
        {
            // Same step downwards, floored at Minimum.
            if (AutoIntervale) Value = Math.Max(Minimum, Value - Math.Max(Increment, Math.Abs(Value) / 10));
            else base.DownButton();
        }
    }
}
