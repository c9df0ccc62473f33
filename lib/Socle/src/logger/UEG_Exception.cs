using System;
using TemplateObjet;

namespace logger
{
	/// <summary>
	/// Erreur applicative portant un code (CodeExceptionUEG) dont la description, formatée avec les arguments, fait le message.
	/// </summary>
	[Serializable]
	public class UEG_Exception : Exception
	{
		public readonly int Code;
		public readonly object[] Args;

		public UEG_Exception(int Code, params object[] Args) : this(null, Code, Args) { }
		/// <summary>Code d'une autre énumération de codes d'erreur.</summary>
		public UEG_Exception(Enum Code, params object[] Args) : this(null, Convert.ToInt32(Code), Args) { }
		public UEG_Exception(CodeExceptionUEG Code, params object[] Args) : this(null, (int)Code, Args) { }
		public UEG_Exception(Exception Inner, CodeExceptionUEG Code, params object[] Args) : this(Inner, (int)Code, Args) { }

		public UEG_Exception(Exception Inner, int Code, params object[] Args) : base(FormatMessage(Code, Args), Inner)
		{
			this.Code = Code;
			this.Args = Args ?? new object[0];
		}

		private static string FormatMessage(int Code, object[] Args)
		{
			string format = Enum.IsDefined(typeof(CodeExceptionUEG), Code)
				? EnumDescription.ReturnDescription((CodeExceptionUEG)Code)
				: string.Format("Erreur 0x{0:X}", Code);
			try { return string.Format(format, Args ?? new object[0]); }
			catch (FormatException) { return format; }
		}
	}
}
