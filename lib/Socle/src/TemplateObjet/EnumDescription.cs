using System;
using System.ComponentModel;

namespace TemplateObjet
{
	public static class EnumDescription
	{
		/// <summary>Texte de l'attribut Description de la valeur, son nom à défaut.</summary>
		public static string ReturnDescription(Enum Value)
		{
			string name = Value.ToString();
			var field = Value.GetType().GetField(name);
			if (field != null)
			{
				var attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attrs.Length > 0) return attrs[0].Description;
			}
			return name;
		}
	}
}
