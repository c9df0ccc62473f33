/*
 * Name/value pairs written to XML with the name as attribute "N" and the value as element "V",
 * grouped in DataFields.
 */
using System;
using TemplateObjet;
using System.Xml.Serialization;

namespace RepClient.RepMessaging
{
    [Serializable]
    public class DataField
    {
        [XmlAttribute("N")]
        public string Name = "";
        [XmlElement("V")]
        public string Value = "";
    }

    [Serializable]
    public class DataFields : SerializableXml<DataFields>
    {
        public DataField[] Fields;
    }
}
