/*
 * The root of the language configuration; each repeated languageDescriptor XML element becomes one
 * array entry.
 */
namespace Campus.Learning.Web.Shell.Code
{
    using System;
    using System.Xml.Serialization;
    [Serializable]
    public class LanguageSection
    {
        // Methods
        public LanguageSection()
        {            
        }

        // Properties
        [XmlElement]
        public LanguageDescriptor[] languageDescriptor { get; set; }
    }
}
