using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace logger
{
	/// <summary>
	/// Fichiers de journalisation d'un dossier, une piste par NUR : «NUR.index.log». Un fichier qui dépasse
	/// MaxFileSize est fermé et le suivant (index + 1) ouvert. Sans dossier, les lignes ne sont pas gardées.
	/// </summary>
	public class ULogSystem
	{
		public class OpenedLogFileEventArgs : EventArgs
		{
			public int NUR;
			public int Index;
			public bool IsNewFile;
		}
		public delegate void OpenedLogFileEventHandler(ULogSystem logSystem, OpenedLogFileEventArgs args);
		public event OpenedLogFileEventHandler LogFileOpened;

		public readonly string Directory;
		public long MaxFileSize = 4 * 1024 * 1024;

		private class OpenFile
		{
			public int Index;
			public StreamWriter Writer;
		}
		private readonly Dictionary<int, OpenFile> _Files = new Dictionary<int, OpenFile>();

		public ULogSystem(string Directory)
		{
			this.Directory = Directory;
			if (Directory != null) System.IO.Directory.CreateDirectory(Directory);
		}

		internal string FileName(int NUR, int Index)
		{
			return Path.Combine(Directory, NUR + "." + Index + ".log");
		}

		/// <summary>Index des fichiers de la piste, dans l'ordre.</summary>
		internal List<int> Indexes(int NUR)
		{
			var ret = new List<int>();
			if (Directory == null) return ret;
			foreach (string f in System.IO.Directory.GetFiles(Directory, NUR + ".*.log"))
			{
				string[] parts = Path.GetFileName(f).Split('.');
				int index;
				if (parts.Length == 3 && int.TryParse(parts[1], out index)) ret.Add(index);
			}
			ret.Sort();
			return ret;
		}

		public IEnumerable<int> ListLogNURs()
		{
			var nurs = new SortedSet<int>();
			if (Directory != null)
				foreach (string f in System.IO.Directory.GetFiles(Directory, "*.log"))
				{
					int nur;
					if (int.TryParse(Path.GetFileName(f).Split('.')[0], out nur)) nurs.Add(nur);
				}
			return nurs;
		}

		public void Write(int NUR, string Line)
		{
			if (Directory == null) return;
			OpenedLogFileEventArgs opened = null;
			lock (_Files)
			{
				OpenFile file;
				if (!_Files.TryGetValue(NUR, out file) || file.Writer.BaseStream.Length > MaxFileSize)
				{
					int index = 0;
					if (file != null)
					{
						file.Writer.Close();
						index = file.Index + 1;
					}
					else
					{
						var existing = Indexes(NUR);
						if (existing.Count > 0) index = existing.Last();
					}
					string name = FileName(NUR, index);
					if (File.Exists(name) && new FileInfo(name).Length > MaxFileSize) name = FileName(NUR, ++index);
					opened = new OpenedLogFileEventArgs { NUR = NUR, Index = index, IsNewFile = !File.Exists(name) };
					var stream = new FileStream(name, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
					file = new OpenFile { Index = index, Writer = new StreamWriter(stream) { AutoFlush = true } };
					_Files[NUR] = file;
				}
				file.Writer.WriteLine(Line);
			}
			if (opened != null && LogFileOpened != null) LogFileOpened(this, opened);
		}

		public void Flush()
		{
			lock (_Files)
				foreach (var f in _Files.Values) f.Writer.Flush();
		}
	}
}
