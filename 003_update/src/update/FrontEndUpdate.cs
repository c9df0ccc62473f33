using System;
using System.Drawing;
using System.Windows.Forms;

namespace update
{
    /// <summary>
    /// Window of the FrontEnd mode: shows the current step and the progress of the copy. Step and
    /// Progress are set from the worker thread; the worker starts once the window is shown.
    /// </summary>
    public class FrontEndUpdate : Form
    {
        private readonly Label lStep = new Label();
        private readonly ProgressBar pbProgress = new ProgressBar();

        public FrontEndUpdate()
        {
            Text = "Mise à jour";
            ClientSize = new Size(480, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            lStep.SetBounds(12, 12, 456, 36);
            pbProgress.SetBounds(12, 54, 456, 24);
            Controls.Add(lStep);
            Controls.Add(pbProgress);
        }

        public string Step
        {
            get { return lStep.Text; }
            set { Invoke(new Action(() => lStep.Text = value)); }
        }

        public int Progress
        {
            get { return pbProgress.Value; }
            set { Invoke(new Action(() => pbProgress.Value = Math.Max(0, Math.Min(100, value)))); }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Program.GeneralSignal.Set();
        }
    }
}
