using System;
using System.Collections.Generic;

namespace SYTANIALicence
{
	/// <summary>Texte de licence : champs «Clé=Valeur» séparés par des points-virgules ou des retours à la ligne.</summary>
	public static class LicenceFields
	{
		public static Dictionary<string, string> Parse(string Text)
		{
			var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (Text == null) return fields;
			foreach (string part in Text.Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int i = part.IndexOf('=');
				if (i > 0) fields[part.Substring(0, i).Trim()] = part.Substring(i + 1).Trim();
			}
			return fields;
		}
	}
}
