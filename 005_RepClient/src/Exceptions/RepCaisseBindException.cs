using System;

namespace RepClient.Exceptions
{
	/// <summary>La caisse demandée est déjà rattachée à un autre poste, ou ce poste doit en rattacher une.</summary>
	public class RepCaisseBindException : Exception
	{
		public RepCaisseBindException() : base("Caisse déjà affectée à une autre machine, ou machine à enregistrer !") { }
	}
}
