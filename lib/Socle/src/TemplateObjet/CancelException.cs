/*
 * Thrown when a ProgressTraitment is found cancelled; its message is fixed.
 */
using System;

namespace TemplateObjet
{
	[Serializable]
	public class CancelException : Exception
	{
		public CancelException() : base("L'opération a été annulée") { }
	}
}
