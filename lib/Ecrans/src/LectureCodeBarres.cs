using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using ralrifen_GestionStock;
using ralrifen_GestionStock.QueVeuxTu;

namespace LectureCodeBarres
{
    /// <summary>What a code typed is looked for as: a bar code only, or any code given to an article.</summary>
    public enum TypeRecherche { CodeBarres, AvecCodeLibre }

    /// <summary>
    /// Entry of an article's code (typed or scanned, ended by Enter): the code is looked for among
    /// the articles' codes and EvRechercheTerminee receives the product and size found
    /// (QueVeuxTu.RetourArticle); an unknown code is marked on the box.
    /// </summary>
    public class ControlCode : VegaControl.VTextBox
    {
        public string Champs { get; set; }
        public LienSGBDM.UIs.FileSchema FileSchema { get; set; }
        /// <summary>The code stays written once found.</summary>
        public bool KeepDisplay { get; set; }
        public TypeRecherche TypeRecherche { get; set; }

        public event EventHandler<EventArgsSelect> EvRechercheTerminee;

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && Text.Trim() != "")
            {
                e.SuppressKeyPress = true;
                RechercheParCode(Text);
            }
        }

        public void RechercheParCode(string Code)
        {
            Code = (Code ?? "").Trim();
            Dictionary<string, object> r;
            using (var ctx = new ContexteFrontEnd(null))
                r = ctx.SqlQueryRows("SELECT cc.no_critmod, cc.no_libtaille FROM code AS c JOIN critcode AS cc ON (cc.no_code = c.no_code) WHERE upper(c.code) = upper(@code) LIMIT 1",
                    new Dictionary<string, object> { { "code", Code } }).FirstOrDefault();
            if (r == null)
            {
                new AvForm.VCtrlHotSpot(this, new TemplateObjet.API.UEG_Error(150994960, LoadResources.LoadPack.StringFormat("Code {0} inconnu", Code)));
                SelectAll();
                return;
            }
            if (!KeepDisplay) Text = "";
            EvRechercheTerminee?.Invoke(this, new EventArgsSelect(new RetourArticle { No_CritMod = Convert.ToInt64(r["no_critmod"]), No_LibTaille = Convert.ToInt64(r["no_libtaille"]), Code = Code }));
        }
    }
}
