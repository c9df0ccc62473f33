using System;
using System.Threading;

namespace TemplateObjet
{
	/// <summary>Exécutions différées sur le pool de fils.</summary>
	public static class ExecutionPlan
	{
		/// <summary>Lance Action une fois, Milliseconds plus tard.</summary>
		public static void Delay(int Milliseconds, Action Action)
		{
			Timer timer = null;
			timer = new Timer(_ =>
			{
				timer.Dispose();
				Action();
			}, null, Timeout.Infinite, Timeout.Infinite);
			timer.Change(Math.Max(0, Milliseconds), Timeout.Infinite);
		}
	}
}
