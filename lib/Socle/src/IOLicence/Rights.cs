/*
 * Keeps a user's rights as a grant-all flag plus explicit grant and denial sets, which the indexer
 * combines with denial winning; FromString builds one from text.
 */
using System;
using System.Collections.Generic;

namespace IOLicence
{
	/// <summary>
	/// Droits d'un utilisateur. Texte : noms (ou numéros) de CSTRights séparés par des virgules, «*» pour tous.
	/// </summary>
	public class Rights
	{
		private bool _All;
		private readonly HashSet<CSTRights> _Granted = new HashSet<CSTRights>();
		private readonly HashSet<CSTRights> _Denied = new HashSet<CSTRights>();

		public Rights(bool All)
		{
			_All = All;
		}

		public bool this[CSTRights Right]
		{
			// With _All set and VenteCode1 denied, VenteCode1 reads false.
			get { return !_Denied.Contains(Right) && (_All || _Granted.Contains(Right)); }
			set
			{
				if (value) { _Granted.Add(Right); _Denied.Remove(Right); }
				else { _Granted.Remove(Right); _Denied.Add(Right); }
			}
		}

		public bool ContainsAll(params CSTRights[] Rights)
		{
			// An empty list gives true.
			return Array.TrueForAll(Rights, r => this[r]);
		}

		public static Rights FromString(string Text)
		{
			var r = new Rights(false);
			// Null text gives no rights; unknown names are skipped, and names match
			// case-insensitively.
			foreach (string t in (Text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				CSTRights right;
				if (t == "*") r._All = true;
				else if (Enum.TryParse(t, true, out right)) r[right] = true;
			}
			return r;
		}
	}
}
