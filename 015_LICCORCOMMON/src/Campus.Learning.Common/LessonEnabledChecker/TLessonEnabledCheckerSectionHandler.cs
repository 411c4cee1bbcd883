/*
 * Builds a LessonEnabledCheckerSection from a configuration section. The section's inner XML is
 * rewrapped in an element named after that class, so it matches XmlSerializer's default root, and
 * is then deserialized. Each LessonSubKindDescriptor child element becomes a descriptor whose
 * LessonSubKindID and politic come from attributes.
 */
using System;
using System.Configuration;
using System.Xml;

namespace Campus.Learning.Common.PipeLine
{
    public class TLessonEnabledCheckerSectionHandler :IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var x = new XmlDocument();
            // Keeps the document from resolving external resources while parsing.
            x.XmlResolver = null;
            x.InnerXml = string.Format("<{0}>{1}</{0}>", typeof(LessonEnabledCheckerSection).Name, section.InnerXml);
            var nr = new System.Xml.XmlNodeReader(x.DocumentElement);


            var ser = new System.Xml.Serialization.XmlSerializer(typeof(LessonEnabledCheckerSection));
            var protocol = (LessonEnabledCheckerSection)ser.Deserialize(nr);
            return protocol;
        }
    }

    [Serializable]
    public class LessonEnabledCheckerSection
    {
        [System.Xml.Serialization.XmlElement]
        public LessonEnabledCheckerSectionDescriptor[] LessonSubKindDescriptor {get; set;}
    }

    [Serializable]
    public class LessonEnabledCheckerSectionDescriptor
    {
        /// <summary>
        /// Attribute text must parse as an Int32, and politic must name an ELessonProcessPolitic
        /// member, or deserialization throws.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public Int32 LessonSubKindID {get; set;}

        [System.Xml.Serialization.XmlAttribute]
        public ELessonProcessPolitic politic {get; set;}
    }
}
