/*
 * Compares strings in natural order, through a shared instance in Comp. Runs of digits compare by
 * numeric value, and all other characters compare one by one, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace TemplateObjet
{
	/// <summary>Ordre «naturel» : les suites de chiffres se comparent par leur valeur («4.8» avant «4.10»).</summary>
	public class NaturalComparer : IComparer<string>
	{
		public static readonly NaturalComparer Comp = new NaturalComparer();

		public int Compare(string A, string B)
		{
			// null sorts before any string, and two nulls are equal.
			if (A == null || B == null) return A == null ? (B == null ? 0 : -1) : 1;
			int i = 0, j = 0;
			while (i < A.Length && j < B.Length)
			{
				if (char.IsDigit(A[i]) && char.IsDigit(B[j]))
				{
					int si = i, sj = j;
					while (i < A.Length && char.IsDigit(A[i])) i++;
					while (j < B.Length && char.IsDigit(B[j])) j++;
					string na = A.Substring(si, i - si).TrimStart('0'), nb = B.Substring(sj, j - sj).TrimStart('0');
					// Leading zeros are dropped first, then the longer run is the bigger one,
					// otherwise the runs compare ordinally. So "10" beats "8" by length, and "007"
					// equals "7".
					int c = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
					if (c != 0) return c;
				}
				else
				{
					int c = char.ToUpperInvariant(A[i]).CompareTo(char.ToUpperInvariant(B[j]));
					if (c != 0) return c;
					i++; j++;
				}
			}
			// Once either string is used up, the one with characters left sorts after, so "a"
			// comes before "a1".
			return (A.Length - i).CompareTo(B.Length - j);
		}
	}
}
