/*
 * Reads a custom configuration section by deserializing its XML node into ScormSection, which
 * holds the player URL, the store directory path and the initialize service URL.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Campus.Learning.Scorm.Common
{
    [Serializable]
    public class ScormSection
    {
        private string _PlayerApplicationURL;

        public string PlayerApplicationURL
        {
            get { return _PlayerApplicationURL; }
            set { _PlayerApplicationURL = value; }
        }

        private string _StoreDirectoryPath;

        public string StoreDirectoryPath
        {
            get { return _StoreDirectoryPath; }
            set { _StoreDirectoryPath = value; }
        }

        private string _InitializeServiceURL;

        public string InitializeServiceURL
        {
            get { return _InitializeServiceURL; }
            set { _InitializeServiceURL = value; }
        }
    }

    public class TScormConfigSectionHandler : System.Configuration.IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members

        /// <summary>
        /// parent and configContext are not used. The section element must match what XmlSerializer
        /// expects for ScormSection, by default a root named ScormSection; otherwise Deserialize
        /// throws InvalidOperationException.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            XmlReader reader = new XmlNodeReader(section);
            XmlSerializer serializer = new XmlSerializer(typeof(ScormSection));
            ScormSection res = (ScormSection)serializer.Deserialize(reader);
            return res;
        }

        #endregion
    }
}
