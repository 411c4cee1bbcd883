/*
 * Builds a ProtocolSection from a configuration section by wrapping its inner XML in a
 * ProtocolSection root element, so XmlSerializer's default root matches, and deserializing it.
 * Child elements map by name to the four properties; a missing element leaves its default of 0 or
 * null.
 */
using System;
using System.Configuration;
using System.Xml;

namespace Campus.Learning.Common.Protocol
{
    public class TProtocolSectionHandler :IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var x = new XmlDocument();
            // Keeps the document from resolving external resources while parsing.
            x.XmlResolver = null;
            x.InnerXml = string.Format("<{0}>{1}</{0}>", typeof(ProtocolSection).Name, section.InnerXml);
            var nr = new System.Xml.XmlNodeReader(x.DocumentElement);


            var ser = new System.Xml.Serialization.XmlSerializer(typeof(ProtocolSection));
            var protocol = (ProtocolSection)ser.Deserialize(nr);
            return protocol;
        }
    }

    [Serializable]
    public class ProtocolSection
    {
        /// <summary>
        /// Element text must parse as an Int32, or deserialization throws; the same holds for
        /// MarkSource.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public Int32 ProtocolTypeID {get; set;}
        [System.Xml.Serialization.XmlElement]
        public String Technolog {get; set;}
        [System.Xml.Serialization.XmlElement]
        public Int32 MarkSource {get; set;}
        [System.Xml.Serialization.XmlElement]
        public String Auditorium { get; set; }
    }
}
