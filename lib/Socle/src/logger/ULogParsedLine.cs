using System;
using System.Globalization;

namespace logger
{
	/// <summary>Ligne de journal lue : sa date (avant le premier «|») et son texte d'origine.</summary>
	public class ULogParsedLine
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

		public readonly string OriginalLine;
		public readonly DateTime Date;

		/// <param name="Version">version du format de ligne (1.0 : «date|niveau|opération|texte»)</param>
		public ULogParsedLine(string Line, double Version)
		{
			OriginalLine = Line;
			int i = Line.IndexOf('|');
			DateTime.TryParseExact(i < 0 ? Line : Line.Substring(0, i), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out Date);
		}
	}
}
