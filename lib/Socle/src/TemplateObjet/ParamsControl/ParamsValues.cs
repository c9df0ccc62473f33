using System.Collections.Generic;

namespace TemplateObjet.ParamsControl
{
	/// <summary>Comportement local de l'utilisateur (nombre de décimales affichées...).</summary>
	public class LocalComportement
	{
		public int TailleDecimal = 2;
		public Theme Theme = new Theme();
		/// <summary>Monnaie des montants par défaut (no_monnaies).</summary>
		public string MonnaieDefaut = "1";
		/// <summary>Groupe de taxe des ventes sans modèle.</summary>
		public string TaxeDefault = "16384";
		public OptionVente OptionVente = new OptionVente();
	}

	/// <summary>Paramètres de l'utilisateur, valeurs texte par clé (« 1 » ou « true » pour vrai).</summary>
	public class ParamsValues : IParamsValues
	{
		public readonly Dictionary<string, string> Valeurs = new Dictionary<string, string>();

		public LocalComportement LocalComportement { get; } = new LocalComportement();

		/// <summary>Utilisateur connecté au service</summary>
		public string Username { get; set; } = "";
		/// <summary>Magasin du service auquel l'utilisateur est connecté</summary>
		public string No_Magasin { get; set; } = "";

		public bool GetBool(string Key)
		{
			string v;
			return Valeurs.TryGetValue(Key, out v) && (v == "1" || v.ToLower() == "true");
		}

		public long No_Profil { get; set; } = 1;
		public System.DateTime LimitDate { get; set; }

		public System.DateTime GetDateTime(string Key)
		{
			string v;
			return Valeurs.TryGetValue(Key, out v) ? System.DateTime.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
		}
	}
}
