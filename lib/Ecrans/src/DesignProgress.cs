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
    /// A piece of work of a window (reading, saving): TraitmentProc does the work, then
    /// TraitmentComplete receives its error (null when it went through). BeginExecute runs both in
    /// turn on the window's thread, under the wait cursor; an error no end handler took is shown.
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
        public void CancelCheck()
        {
            if (_Annule) throw new OperationCanceledException();
        }

        public void BeginExecute(Control Owner)
        {
            Exception erreur = null;
            Cursor ancien = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                TraitmentProc?.Invoke(this, Stats);
            }
            catch (Exception ex)
            {
                erreur = ex;
            }
            finally
            {
                Cursor.Current = ancien;
            }
            bool traitee = erreur is OperationCanceledException;
            TraitmentComplete?.Invoke(this, erreur, ref traitee);
            if (erreur != null && !traitee)
            {
                logger.ULog.AppLog.Error(erreur);
                MessageBox.Show(Owner?.FindForm(), erreur.Message, LoadPack.Translate("Erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
