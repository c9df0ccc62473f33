/*
 * Read accessors of a sales line over its underlying row: VAT code, line code, magic number,
 * product code and product labels.
 */
using System.Security.Cryptography.X509Certificates;
using ralrifen_GestionStock;
using ralrifen_Systeme;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using RepMetier;
using TemplateObjet;

namespace evroBex
{
    /// <summary>
    /// Description résumée de MetierDet_Vte.
    /// </summary>
    public partial class MetierDebit
    {
        #region Detail Vente
        public partial class DetVte : MetierData
        {
            internal readonly TClassTable _DetVte;
            internal readonly MetierDebit _MetierDebit;
            /// <summary>
            /// Unboxing to int requires the column to hold a value.
            /// </summary>
            public int CodeTva => (int)_DetVte["code_tva"];
            public int CodeLigne => (int)_DetVte["code_ligne"];

            public MagicNumber MagicDetVte => _DetVte?.MagicNumber;

            /// <summary>
            /// Returns an empty string instead of null when the line has no code.
            /// </summary>
            public string Code
            {
                get
                {
                    if (_DetVte["code"] != null)
                        return (string)_DetVte["code"];
                    else
                        return "";
                }
            }

            public string FormatDescriptif()
            {
                // The label is read from the linked libelleproduit table, not from the line row.
                return (string)_DetVte.GetTable("libelleproduit")["libelle"];
            }

            public string FormatDescriptifAfficheur()
            {
                // Delegates to _FormatDescriptif with false.
                return _FormatDescriptif(false);
            }
        }
        #endregion
    }
}
