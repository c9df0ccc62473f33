using System;
using System.Windows.Forms;
using AvForm.VirtualForms;
using LienSGBDM;
using RepGestionSQL;
using RepMetier;
using RepGestionBase;

namespace TemplateRecord
{
    /// <summary>
    /// Template of a record window backed by a business object. LoadData opens a record in
    /// creation (empty reference: CreationMetier, OnOpeningCreation) or in modification
    /// (ModificationMetier on a reader of the record's table, DataLoaded). Valider copies the screen
    /// into the business object (PrepareData), checks it (CheckData), then saves it in one transaction.
    /// </summary>
    public abstract class RecordMetier : UserControl
    {
        protected ToolTip vToolTip = new ToolTip();
        protected object _Reference;
        private CMetier _Metier;
        private bool _Validated;
        private VirtualRecordForm _Window;

        public bool IsInCreation { get; private set; }

        protected abstract string GetSQLTableName();
        protected abstract CMetier ModificationMetier(SQLDirectReader LoadingTraitment);
        protected abstract CMetier CreationMetier();
        protected virtual string GetTitleOnCreate() { return ""; }
        protected virtual string GetTitleOnUpdate() { return ""; }
        protected virtual void OnOpeningCreation() { }
        protected virtual void DataLoaded(object LoadedData) { }
        protected virtual bool CheckData() { return true; }
        protected virtual void PrepareData() { }

        /// <summary>The window that shows this record, owned by Owner.</summary>
        public VirtualRecordForm CreateRecordWindow(Form Owner)
        {
            _Window = new VirtualRecordForm(this) { Owner = Owner };
            return _Window;
        }

        /// <summary>Loads the record named by Reference (empty: a new one) and shows its window.</summary>
        public void LoadData(object Reference, bool Clone, string NamePluginsAddons)
        {
            IsInCreation = Reference == null || Convert.ToString(Reference) == "";
            _Reference = IsInCreation ? null : Reference;
            string titre;
            if (IsInCreation)
            {
                _Metier = CreationMetier();
                OnOpeningCreation();
                titre = GetTitleOnCreate();
            }
            else
            {
                string table = GetSQLTableName();
                _Metier = ModificationMetier(new SQLDirectReader(SGBDM.ListeConnexions, "SELECT * FROM " + table + " WHERE no_" + table + " = @p0", Reference));
                DataLoaded(_Metier);
                titre = GetTitleOnUpdate();
            }
            if (_Window != null)
            {
                _Window.Text = titre;
                if (!_Window.Visible) _Window.Show();
            }
        }

        /// <summary>Prepares, checks and saves the record; false when the check refuses it.</summary>
        public bool Valider()
        {
            PrepareData();
            if (!CheckData()) return false;
            using (var ctx = new ContexteFrontEnd(new TemplateObjet.ProgressTraitment(this)))
                _Metier.Sauvegarde(ctx);
            _Reference = _Metier.GetReference();
            IsInCreation = false;
            _Validated = true;
            return true;
        }

        public bool GetIfRecordValidated() { return _Validated; }
        public object GetActiveReference() { return _Reference; }
    }
}
