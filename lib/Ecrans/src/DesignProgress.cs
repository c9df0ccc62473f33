using System;
using System.Windows.Forms;
using LoadResources;

namespace DesignProgress
{
    /// <summary>Progress of a piece of work (steps done out of steps to do).</summary>
    public class ProgressStats
    {
        public int Fait;
        public int AFaire;
    }

    public delegate void TraitmentProcHandler(Traitment Source, ProgressStats Stats);
    public delegate void TraitmentCompleteHandler(Traitment Source, Exception Error, ref bool ExceptionHandled);

    /// <summary>
    /// A piece of work of a window (reading, saving): TraitmentProc does the work on a thread of
    /// its own, then TraitmentComplete receives its error (null when it went through) on the
    /// window's thread, once the caller of BeginExecute has gone on. The window shows the wait
    /// cursor meanwhile; an error no end handler took is shown.
    /// </summary>
    public class Traitment : TemplateObjet.Traitment
    {
        private bool _Annule;

        public event TraitmentProcHandler TraitmentProc;
        public event TraitmentCompleteHandler TraitmentComplete;

        public ProgressStats Stats { get; } = new ProgressStats();

        public Traitment OnDo(TraitmentProcHandler Proc)
        {
            TraitmentProc += Proc;
            return this;
        }

        public Traitment OnEnd(TraitmentCompleteHandler Complete)
        {
            TraitmentComplete += Complete;
            return this;
        }

        public void Cancel() { _Annule = true; }

        /// <summary>Stops the work (OperationCanceledException) once it has been cancelled.</summary>
        public override void CancelCheck()
        {
            if (_Annule) throw new OperationCanceledException();
        }

        public void BeginExecute(Control Owner)
        {
            Form fenetre = Owner?.FindForm() ?? Owner as Form;
            Control retour = Retour;
            if (fenetre != null) fenetre.UseWaitCursor = true;
            Action<Exception> fin = erreur =>
            {
                if (fenetre != null) fenetre.UseWaitCursor = false;
                bool traitee = erreur is OperationCanceledException;
                TraitmentComplete?.Invoke(this, erreur, ref traitee);
                if (erreur != null && !traitee)
                {
                    logger.ULog.AppLog.Error(erreur);
                    MessageBox.Show(fenetre, erreur.Message, LoadPack.Translate("Erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            Func<Exception> travail = () =>
            {
                try { TraitmentProc?.Invoke(this, Stats); return null; }
                catch (Exception ex) { return ex; }
            };
            new System.Threading.Thread(() =>
            {
                Exception e = travail();
                retour.BeginInvoke(fin, e);
            }) { IsBackground = true }.Start();
        }

        [ThreadStatic] private static Control _Retour;

        /// <summary>The control through which the end of the work comes back to the thread of the window that began it.</summary>
        private static Control Retour
        {
            get
            {
                if (_Retour == null)
                {
                    _Retour = new Control();
                    _Retour.CreateControl();
                    IntPtr h = _Retour.Handle;
                }
                return _Retour;
            }
        }
    }
}
