/*
 * One configured language read from XML attributes; TLanguageModule compares its Code
 * case-insensitively and uses it as the culture name.
 */
namespace Campus.Learning.Web.Shell.Code
{
    using System.Xml.Serialization;

    public class LanguageDescriptor
    {
        // Methods
        public LanguageDescriptor()
        {
        }

        // Properties
        [XmlAttribute]
        public string Image { get; set; }

        [XmlAttribute]
        public string Code { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
