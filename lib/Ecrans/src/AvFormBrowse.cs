using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LienSGBDM;

namespace AvForm
{
    /// <summary>
    /// A window of the program. ShowOwned shows it over its owner, which stays disabled until it
    /// closes; ApresParentReactive then tells whoever waits for its answer (DialogResult).
    /// </summary>
    public class VForm : Form
    {
        protected ToolTip vToolTip = new ToolTip();

        public event EventHandler ApresParentReactive;

        public void ShowOwned(Form Owner)
        {
            this.Owner = Owner;
            StartPosition = FormStartPosition.CenterParent;
            if (Owner != null) Owner.Enabled = false;
            Show(Owner);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (Owner != null && !Owner.Enabled)
            {
                Owner.Enabled = true;
                Owner.Activate();
            }
            ApresParentReactive?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Closes the window (and, shown modal, ends its dialog).</summary>
        public void CloseForce()
        {
            Close();
        }
    }

    /// <summary>
    /// The window of a record that a list opens: Ouvrir opens the record numbered No_Interne
    /// (none: EnCreation) by reading it (LoadingData) then showing it (DataLoaded); Supprimer runs
    /// the record's deletion instruction (InstructionDelete).
    /// </summary>
    public abstract class BrowseForm : VForm, Listes.IFormSaisie
    {
        protected object _No_Interne;
        /// <summary>The record was saved.</summary>
        protected bool _EngOk;

        public object No_Interne { get { return _No_Interne; } set { _No_Interne = value; } }
        public bool EngOk { get { return _EngOk; } }

        public virtual void EnCreation() { }
        protected virtual object LoadingData(DesignProgress.Traitment ReadingTraitment) { return null; }
        protected virtual void DataLoaded(object LoadedData, bool Clone = false, string NamePluginsAddons = "") { }
        public virtual void SetCanGetBack(bool Value) { }
        public virtual bool GetCanGetBack() { return false; }
        public virtual void SetBrowseContext(object Data) { }
        protected virtual RepGestionBase.Replication.Instruction InstructionDelete(string reference, string Quarantaine) { return null; }

        public void Ouvrir(object No_Interne)
        {
            _No_Interne = No_Interne;
            if (No_Interne == null || Convert.ToString(No_Interne) == "")
            {
                EnCreation();
                return;
            }
            object lu = null;
            new DesignProgress.Traitment().OnDo((t, s) => lu = LoadingData(t)).OnEnd((DesignProgress.Traitment t, Exception e, ref bool traitee) =>
            {
                if (e == null) DataLoaded(lu);
            }).BeginExecute(this);
        }

        public void Supprimer()
        {
            var i = InstructionDelete(Convert.ToString(_No_Interne), "");
            if (i == null) return;
            using (var ctx = new ContexteFrontEnd(null))
                i.Executer(ctx);
        }
    }

    /// <summary>A date chosen in a calendar (not before DateMin when it is set).</summary>
    public class AvDate : DateTimePicker
    {
        public AvDate() { Format = DateTimePickerFormat.Short; }

        public DateTime? DateMin
        {
            get { return MinDate == DateTimePicker.MinimumDateTime ? (DateTime?)null : MinDate; }
            set { MinDate = value ?? DateTimePicker.MinimumDateTime; }
        }

        public DateTime Date
        {
            get { return Value.Date; }
            set { Value = value < MinDate ? MinDate : value; }
        }
    }

    /// <summary>A date that may be left out: the box ticks it in use; an empty or wrong date reads as DateTime.MinValue.</summary>
    public class AvDateNull : UserControl
    {
        private readonly CheckBox _Utilise = new CheckBox { Width = 18, Dock = DockStyle.Left };
        private readonly TextBox _Date = new TextBox { Dock = DockStyle.Fill, Enabled = false };

        public AvDateNull()
        {
            Controls.Add(_Date);
            Controls.Add(_Utilise);
            _Utilise.CheckedChanged += (s, e) => _Date.Enabled = _Utilise.Checked;
            Height = 20;
        }

        public bool IsUsed
        {
            get { return _Utilise.Checked; }
            set { _Utilise.Checked = value; }
        }

        public DateTime Date
        {
            get { return DateTime.TryParse(_Date.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime d) ? d.Date : DateTime.MinValue; }
            set { _Date.Text = value == DateTime.MinValue ? "" : value.ToShortDateString(); }
        }
    }
}
