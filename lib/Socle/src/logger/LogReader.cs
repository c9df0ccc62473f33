using System;
using System.Collections.Generic;
using System.IO;

namespace logger
{
	/// <summary>
	/// Lit une piste de journalisation ligne à ligne, fichier après fichier. Avant le premier ReadNext,
	/// aucune ligne n'est courante.
	/// </summary>
	public class LogReader
	{
		private readonly ULogSystem _System;
		private readonly int _NUR;
		private readonly List<int> _Indexes;
		private readonly DateTime? _To;
		private int _FilePos = -1;          // rang dans _Indexes du fichier chargé
		private string[] _Lines = new string[0];
		private int _LinePos = -1;          // rang de la ligne courante dans _Lines

		public ULogParsedLine CurrentParsedLine { get; private set; }

		public int CurrentIndex
		{
			get { return _FilePos >= 0 && _FilePos < _Indexes.Count ? _Indexes[_FilePos] : -1; }
		}

		/// <summary>«index.ligne» de la ligne courante.</summary>
		public string CurrentPosition
		{
			get { return CurrentIndex + "." + (_LinePos + 1); }
		}

		private LogReader(ULogSystem System, int NUR, int FirstIndex, DateTime? To)
		{
			_System = System;
			_NUR = NUR;
			_To = To;
			_Indexes = System.Indexes(NUR).FindAll(i => i >= FirstIndex);
		}

		/// <summary>Lecteur de la piste NUR à partir du fichier FirstIndex, placé avant la première ligne datée de From ou après, et qui s'arrête après To.</summary>
		public static LogReader CreateForNUR(ULogSystem System, int NUR, int FirstIndex, DateTime? From, DateTime? To)
		{
			var reader = new LogReader(System, NUR, FirstIndex, To);
			if (From.HasValue && reader.JumpToDateTime(From.Value)) reader._LinePos--;
			reader.CurrentParsedLine = null;
			return reader;
		}

		private bool LoadFile(int FilePos)
		{
			if (FilePos != _FilePos) _LinePos = -1;   // le même fichier relu garde sa ligne courante
			_FilePos = FilePos;
			if (FilePos >= _Indexes.Count) { _Lines = new string[0]; return false; }
			using (var s = new FileStream(_System.FileName(_NUR, _Indexes[FilePos]), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (var rd = new StreamReader(s))
			{
				var lines = new List<string>();
				string l;
				while ((l = rd.ReadLine()) != null) lines.Add(l);
				_Lines = lines.ToArray();
			}
			return true;
		}

		public bool ReadNext()
		{
			if (_FilePos < 0 && !LoadFile(0)) return false;
			// au bout du dernier fichier, il est relu : les lignes écrites depuis suivent
			if (_LinePos + 1 >= _Lines.Length && _FilePos == _Indexes.Count - 1) LoadFile(_FilePos);
			while (_LinePos + 1 >= _Lines.Length)
				if (_FilePos + 1 >= _Indexes.Count || !LoadFile(_FilePos + 1)) { CurrentParsedLine = null; return false; }
			var line = new ULogParsedLine(_Lines[++_LinePos], 1.0);
			if (_To.HasValue && line.Date > _To.Value) { _LinePos--; CurrentParsedLine = null; return false; }
			CurrentParsedLine = line;
			return true;
		}

		/// <summary>Rend courante la première ligne datée de Date ou après ; faux (et plus de ligne courante) s'il n'y en a pas.</summary>
		public bool JumpToDateTime(DateTime Date)
		{
			_FilePos = -1;
			while (ReadNext())
				if (CurrentParsedLine.Date >= Date) return true;
			return false;
		}
	}
}
