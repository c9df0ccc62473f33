/*
 * Edits a client record in the membre table through the RecordMetier cycle. CreationMetier or
 * ModificationMetier supplies the MetierMembre kept in _Membre, DataLoaded copies it into the
 * three boxes, PrepareData copies the boxes back, and CheckData has MetierMembre check it. Each of
 * these steps works on that one _Membre, so a creation or load has to run first.
 */
using System.Drawing;
using System.Windows.Forms;
using AvForm;
using LienSGBDM;
using LoadResources;
using ralrifen_Clients;
using RepGestionSQL;
using RepMetier;
using TemplateRecord;
using VegaControl;

namespace Clients
{
    /// <summary>
    /// The record of a client (membre): name, first name, phone. Opened by LoadData("" for a new
    /// client) in the window CreateRecordWindow gives; Valider saves it and keeps its number
    /// (GetActiveReference).
    /// </summary>
    public class ClientsModif : RecordMetier
    {
        /// <summary>
        /// Set by CreationMetier or ModificationMetier; the other overrides read and write it.
        /// </summary>
        private MetierMembre _Membre;
        private readonly VTextBox vNom = new VTextBox { Bounds = new Rectangle(110, 12, 220, 20) };
        private readonly VTextBox vPrenom = new VTextBox { Bounds = new Rectangle(110, 40, 220, 20) };
        private readonly VTextBox vTelephone = new VTextBox { Bounds = new Rectangle(110, 68, 220, 20) };

        public ClientsModif()
        {
            Size = new Size(350, 100);
            Controls.Add(new VLabel { Text = LoadPack.Translate("&Nom"), Bounds = new Rectangle(8, 14, 100, 18) });
            Controls.Add(vNom);
            Controls.Add(new VLabel { Text = LoadPack.Translate("&Prénom"), Bounds = new Rectangle(8, 42, 100, 18) });
            Controls.Add(vPrenom);
            Controls.Add(new VLabel { Text = LoadPack.Translate("&Téléphone"), Bounds = new Rectangle(8, 70, 100, 18) });
            Controls.Add(vTelephone);
        }

        protected override string GetSQLTableName() { return "membre"; }
        protected override string GetTitleOnCreate() { return LoadPack.Translate("Création d'un client"); }
        protected override string GetTitleOnUpdate() { return LoadPack.Translate("Modification d'un client"); }

        protected override CMetier CreationMetier()
        {
            // Assigns and returns in one step, so the later overrides work on the object handed to
            // the base class.
            return _Membre = new MetierMembre();
        }

        protected override CMetier ModificationMetier(SQLDirectReader LoadingTraitment)
        {
            // The context uses the loader's reader, and the client is looked up by _Reference
            // turned into a string.
            using (var ctx = new ContexteFrontEnd(LoadingTraitment))
                return _Membre = MetierMembre.LoadFromMembre(ctx, System.Convert.ToString(_Reference));
        }

        protected override void DataLoaded(object LoadedData)
        {
            // Reads _Membre rather than LoadedData.
            vNom.Text = _Membre.Nom;
            vPrenom.Text = _Membre.Prenom;
            vTelephone.Text = _Membre.Telephone;
        }

        protected override void PrepareData()
        {
            // Copies the boxes without checking them; checks are left to CheckData.
            _Membre.Nom = vNom.Text;
            _Membre.Prenom = vPrenom.Text;
            _Membre.Telephone = vTelephone.Text;
        }

        protected override bool CheckData()
        {
            // Returns MetierMembre's result, and each error it reports is shown on vNom, whatever
            // field it concerns.
            using (var ctx = new ContexteFrontEnd(null))
                return _Membre.CheckData(ctx, (s, e) => new VCtrlHotSpot(vNom, e.Erreur));
        }
    }
}
