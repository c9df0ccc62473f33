using System;
using System.Drawing;
using System.Windows.Forms;
using LoadResources;

namespace AvForm
{
    /// <summary>
    /// Marker of an entry error: a red note laid under the control it names, with the message of the
    /// error code, until Close.
    /// </summary>
    public class VCtrlHotSpot : Label
    {
        public Control Cible { get; }
        public bool Closed { get; private set; }
        public int Code { get; }

        public VCtrlHotSpot(Control Cible) : this(Cible, 150994945) { }

        public VCtrlHotSpot(Control Cible, int Code)
        {
            this.Cible = Cible;
            this.Code = Code;
            Text = Message(Code);
            AutoSize = true;
            BackColor = Color.Firebrick;
            ForeColor = Color.White;
            Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            Click += (s, e) => Close();
            MontreOnglets(Cible);
            // The mark goes once the user changes the control, or comes back to it to mend it (once
            // the program waits for the user: bringing a tab to the front gives its tab control the focus).
            Cible.TextChanged += Entre;
            Application.Idle += Attend;
            Control hote = Cible.Parent ?? Cible;
            Location = hote == Cible ? new Point(0, 0) : new Point(Cible.Left, Math.Min(Cible.Bottom, Math.Max(0, hote.ClientSize.Height - 16)));
            hote.Controls.Add(this);
            BringToFront();
        }

        /// <summary>Brings to the front the tabs that hold the control, so that its mark is seen.</summary>
        public static void MontreOnglets(Control Cible)
        {
            for (Control c = Cible; c.Parent != null; c = c.Parent)
                if (c is TabPage p && c.Parent is TabControl t) t.SelectedTab = p;
        }

        public static string Message(int Code)
        {
            switch (Code)
            {
                case 150994945: return LoadPack.Translate("Saisie obligatoire ou incorrecte");
                case 150994977: return LoadPack.Translate("Valeur incorrecte dans la liste");
                default: return LoadPack.Translate("Saisie incorrecte");
            }
        }

        void Entre(object sender, EventArgs e) { Close(); }

        void Attend(object sender, EventArgs e)
        {
            Application.Idle -= Attend;
            if (!Closed) Cible.Enter += Entre;
        }

        public void Close()
        {
            if (Closed) return;
            Closed = true;
            Application.Idle -= Attend;
            Cible.Enter -= Entre;
            Cible.TextChanged -= Entre;
            Parent?.Controls.Remove(this);
            Dispose();
        }

        /// <summary>Marks the control with an error that carries its own message.</summary>
        public VCtrlHotSpot(Control Cible, TemplateObjet.API.UEG_Error Erreur) : this(Cible, Erreur.Code)
        {
            Text = Erreur.Message;
        }
    }

    /// <summary>A window holding a record, as its owner reads it back once closed.</summary>
    public interface IBrowseRecordFormTemplateContainer
    {
        TemplateRecord.RecordMetier GetContain();
    }
}

namespace AvForm.VirtualForms
{
    /// <summary>
    /// The window of a record: the record above, Valider / Annuler below. Valider checks, prepares
    /// and saves the record, then closes; ApresParentReactive tells the owner once it is closed.
    /// </summary>
    public class VirtualRecordForm : Form, IBrowseRecordFormTemplateContainer
    {
        private readonly TemplateRecord.RecordMetier _Record;

        public event EventHandler ApresParentReactive;

        public Button BValider { get; } = new Button();
        public Button BAnnuler { get; } = new Button();

        public VirtualRecordForm(TemplateRecord.RecordMetier Record)
        {
            _Record = Record;
            var bas = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            BValider.Text = LoadPack.Translate("Valider");
            BAnnuler.Text = LoadPack.Translate("Annuler");
            BValider.Click += (s, e) => { if (_Record.Valider()) { DialogResult = DialogResult.OK; Close(); } };
            BAnnuler.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            bas.Controls.Add(BAnnuler);
            bas.Controls.Add(BValider);
            ClientSize = new Size(Record.Width, Record.Height + bas.Height);
            Record.Dock = DockStyle.Fill;
            Controls.Add(Record);
            Controls.Add(bas);
            StartPosition = FormStartPosition.CenterParent;
        }

        public TemplateRecord.RecordMetier GetContain() { return _Record; }

        /// <summary>Centred on a small owner near the screen's edge, the window is kept on the screen.</summary>
        protected override void OnShown(EventArgs e)
        {
            Rectangle z = Screen.FromControl(this).WorkingArea;
            Location = new Point(Math.Max(z.Left, Math.Min(Left, z.Right - Width)), Math.Max(z.Top, Math.Min(Top, z.Bottom - Height)));
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            ApresParentReactive?.Invoke(this, EventArgs.Empty);
        }
    }
}
