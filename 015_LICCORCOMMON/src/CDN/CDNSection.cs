/*
 * Maps a configuration section to an array of setting entries, each carrying a path and a user
 * type ID as XML attributes, which the generic section handler reads.
 */
using Campus.BaseEngine.Utils.Settings;
using System.Xml.Serialization;

namespace Campus.Learning.Common.CDN
{
    public class TCDNSectionHandler : TBaseSectionHandler<CDNSection>
    {
    }

     [System.Serializable()]
    public class CDNSection
    {
        [XmlElement]
        public CDNSetting[] cdnSetting { get; set; }
    }

    public  class CDNSetting
    {
        [XmlAttribute]
        public string CDNPath { get; set; }
        [XmlAttribute]
        public string UserTypeID { get; set; }

    }
}
