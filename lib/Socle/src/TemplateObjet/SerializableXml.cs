/*
 * Base for records saved to and read from XML with XmlSerializer, where T is the derived type
 * itself. One serializer per T is created on first use and then reused. Writes leave out the XML
 * declaration. Reads give null for empty text or for content the serializer rejects, while file
 * errors still throw.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TemplateObjet
{
	/// <summary>
	/// Enregistrement (dé)sérialisé en XML par XmlSerializer. Les lectures rendent null quand le texte est vide
	/// ou n'est pas un T.
	/// </summary>
	[Serializable]
	public abstract class SerializableXml<T> where T : SerializableXml<T>
	{
		private static XmlSerializer _Serializer;
		private static XmlSerializer Serializer
		{
			get { return _Serializer ?? (_Serializer = new XmlSerializer(typeof(T))); }
		}

		public string ToXml()
		{
			var sw = new StringWriter();
			SaveAsXML(sw);
			return sw.ToString();
		}

		public void SaveAsXML(TextWriter Writer)
		{
			using (var xw = XmlWriter.Create(Writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
				Serializer.Serialize(xw, this);
		}

		public void SaveToXmlFile(string Filename)
		{
			// false overwrites any existing file.
			using (var sw = new StreamWriter(Filename, false))
				SaveAsXML(sw);
		}

		public static T LoadFromXML(TextReader Reader)
		{
			try
			{
				return (T)Serializer.Deserialize(Reader);
			}
			catch (InvalidOperationException)
			{
				// XmlSerializer reports malformed or unexpected XML as InvalidOperationException,
				// which is turned into null here.
				return null;
			}
		}

		public static T LoadFromXML(string Xml)
		{
			// Null or empty text gives null without any parsing.
			if (string.IsNullOrEmpty(Xml)) return null;
			return LoadFromXML(new StringReader(Xml));
		}

		public static T LoadFromXmlFile(string Filename)
		{
			using (var sr = new StreamReader(Filename))
				return LoadFromXML(sr);
		}
	}
}
