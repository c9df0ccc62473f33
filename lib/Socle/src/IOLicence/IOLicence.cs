using System;
using System.Collections.Generic;
using logger;
using SYTANIALicence;

namespace IOLicence
{
	/// <summary>
	/// Licence transmise par le service, par ex. «ID=L-0001;Nom=Magasin;PosCount=2». Sans aucun champ, la licence
	/// n'est pas installée et la lecture de ses champs échoue.
	/// </summary>
	public class IOLicence
	{
		private readonly Dictionary<string, string> _Fields;

		private IOLicence(Dictionary<string, string> Fields)
		{
			_Fields = Fields;
		}

		public static IOLicence CreateLicenceFromString(string Licence)
		{
			return new IOLicence(LicenceFields.Parse(Licence));
		}

		private string Field(string Key)
		{
			if (_Fields.Count == 0) throw new UEG_Exception(CodeExceptionUEG.LicenceNonInstallee);
			string v;
			return _Fields.TryGetValue(Key, out v) ? v : "";
		}

		public string LicenceID { get { return Field("ID"); } }
		public string Name { get { return Field("Nom"); } }

		/// <summary>Vrai si le champ «Specifiques» (noms séparés par des virgules) les contient tous.</summary>
		public bool ContainsAllSpecifics(string[] Names)
		{
			var specifiques = new List<string>(Field("Specifiques").Split(','));
			return Array.TrueForAll(Names, n => specifiques.Contains(n));
		}

		public int GetValueInt32(IOLicenceOptions Option, int Default)
		{
			int v;
			return int.TryParse(Field(Option.ToString()), out v) ? v : Default;
		}
	}
}
