using System;
using System.Threading;
using logger;

namespace TemplateObjet
{
	/// <summary>
	/// Un traitement en cours : son journal, son avancement, et son annulation (vérifiée par CancelCheck).
	/// </summary>
	public class ProgressTraitment : Traitment
	{
		public class ProgressStats
		{
			public int CurrentStep;
			public int NbToMake;
			public int CurrentNbMade;

			public void ChangeToStep(int Step, int NbToMake)
			{
				CurrentStep = Step;
				this.NbToMake = NbToMake;
				CurrentNbMade = 0;
			}
		}

		public readonly ULog Logs;
		public readonly ProgressStats Stats = new ProgressStats();
		private readonly ManualResetEvent _Canceled = new ManualResetEvent(false);

		/// <summary>Traitement d'une fenêtre (Owner) : journal du fil courant.</summary>
		public ProgressTraitment(object Owner)
			: this((ULog)null)
		{
		}

		public ProgressTraitment(ULog Logs)
		{
			this.Logs = Logs ?? ULog.ThreadLog;
		}

		private bool IsCanceled
		{
			get { return _Canceled.WaitOne(0); }
		}

		/// <summary>Annulation demandée par le programme (arrêt, libération).</summary>
		public void SystemCancel()
		{
			_Canceled.Set();
		}

		public override void CancelCheck()
		{
			if (IsCanceled) throw new CancelException();
		}

		/// <summary>Attend Milliseconds, ou moins si le traitement est annulé (CancelException).</summary>
		public void CancelableSleep(int Milliseconds)
		{
			if (_Canceled.WaitOne(Milliseconds)) throw new CancelException();
		}

		/// <summary>Entre dans le moniteur de Obj, en restant annulable pendant l'attente.</summary>
		public void CancelableEnterMonitor(object Obj)
		{
			while (!Monitor.TryEnter(Obj, 200))
				CancelCheck();
		}
	}
}
