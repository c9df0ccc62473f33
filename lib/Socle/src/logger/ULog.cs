using System;
using System.Diagnostics;

namespace logger
{
	/// <summary>
	/// Journal d'une opération : chaque ligne part dans la piste NUR du système de journalisation.
	/// Ligne : «date|niveau|opération|texte».
	/// </summary>
	public class ULog
	{
		/// <summary>Journal de l'application (piste 0, rien n'est gardé tant qu'aucun dossier n'est donné).</summary>
		public static ULog AppLog = new ULog(new ULogSystem(null), 0, "app");

		[ThreadStatic]
		private static ULog _ThreadLog;
		/// <summary>Journal du fil courant, celui de l'application à défaut.</summary>
		public static ULog ThreadLog
		{
			get { return _ThreadLog ?? AppLog; }
			set { _ThreadLog = value; }
		}

		public readonly ULogSystem LogSystem;
		public readonly int NUR;
		public readonly string Operation;

		private LogNF525 _NF525;
		/// <summary>Événements du journal d'audit NF525 de l'opération.</summary>
		public LogNF525 NF525 { get { return _NF525 ?? (_NF525 = new LogNF525(this)); } }

		public ULog(ULogSystem LogSystem, int NUR, string Operation)
		{
			this.LogSystem = LogSystem;
			this.NUR = NUR;
			this.Operation = Operation;
		}

		public ULog CreateLogOperation(string Operation)
		{
			return new ULog(LogSystem, NUR, Operation);
		}

		private void Write(string Level, Exception Exp, string Format, object[] Args)
		{
			string text = Format == null ? "" : (Args == null || Args.Length == 0 ? Format : string.Format(Format, Args));
			if (Exp != null) text = (text == "" ? "" : text + " : ") + Exp.GetType().Name + " " + Exp.Message;
			LogSystem.Write(NUR, string.Format("{0}|{1}|{2}|{3}", DateTime.Now.ToString(ULogParsedLine.DateFormat, System.Globalization.CultureInfo.InvariantCulture),
				Level, Operation, text.Replace("\r", "").Replace("\n", " ")));
		}

		public void Debug(string Format, params object[] Args) { Write("DEBUG", null, Format, Args); }
		public void Info(string Format, params object[] Args) { Write("INFO", null, Format, Args); }
		public void Warning(string Format, params object[] Args) { Write("WARN", null, Format, Args); }
		public void Warning(Exception Exp, string Format, params object[] Args) { Write("WARN", Exp, Format, Args); }
		public void Error(Exception Exp) { Write("ERROR", Exp, null, null); }
		public void Error(Exception Exp, string Format, params object[] Args) { Write("ERROR", Exp, Format, Args); }
		public void DoStep(string Format, params object[] Args) { Write("STEP", null, Format, Args); }

		/// <summary>Journalise le début d'une action, et sa fin avec sa durée quand l'objet rendu est libéré.</summary>
		public IDisposable Do(string Format, params object[] Args)
		{
			string action = Args == null || Args.Length == 0 ? Format : string.Format(Format, Args);
			Write("BEGIN", null, action, null);
			return new Action(this, action);
		}

		private class Action : IDisposable
		{
			private readonly ULog _Log;
			private readonly string _Name;
			private readonly Stopwatch _Watch = Stopwatch.StartNew();
			public Action(ULog Log, string Name) { _Log = Log; _Name = Name; }
			public void Dispose() { _Log.Write("END", null, "{0} ({1} ms)", new object[] { _Name, _Watch.ElapsedMilliseconds }); }
		}
	}
}
