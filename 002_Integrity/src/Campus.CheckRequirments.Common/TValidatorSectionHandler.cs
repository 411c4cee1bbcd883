/*
 * Turns a config-file section listing validators into a ValidatorSection via XmlSerializer. Each
 * Validator child element becomes a descriptor, with DocPart, Parameter and ProviderType read from
 * its attributes.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace Campus.CheckRequirements.Common
{
    public class TValidatorSectionHandler : System.Configuration.IConfigurationSectionHandler
    {
        /// <summary>
        /// parent and configContext are ignored, and XmlSerializer accepts the section only if its
        /// root element is named ValidatorSection. The reader is closed in the finally block even
        /// when deserialization throws.
        /// </summary>
        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {
            System.Xml.XmlReader reader = new System.Xml.XmlNodeReader(section);
            try
            {
                System.Xml.Serialization.XmlSerializer s =
                            new System.Xml.Serialization.XmlSerializer(typeof(ValidatorSection));
                return (ValidatorSection)s.Deserialize(reader);
            }
            finally
            {
                reader.Close();
            }
        }
    }

    [Serializable]
    public class ValidatorSection
    {
        #region Поля

        TValidatorDescriptor[] validator;

        #endregion

        #region Поля для сериализации/десериализации

        /// <summary>
        /// Validator elements sit directly under the section with no wrapping element, one array
        /// item each.
        /// </summary>
        [XmlElement(ElementName = "Validator")]
        public TValidatorDescriptor[] Validator
        {
            get { return validator; }
            set { validator = value; }
        }
        #endregion
    }

    [Serializable()]
    public class TValidatorDescriptor
    {
        #region Поля
        string doc_part;
        string parameter;
        string provider_type;
        #endregion

        #region Поля для сериализации/десериализации
        [XmlAttribute]
        public string DocPart
        {
            get { return doc_part; }
            set { doc_part = value; }
        }
        [XmlAttribute]
        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        [XmlAttribute]
        public string ProviderType
        {
            get { return provider_type; }
            set { provider_type = value; }
        }

        #endregion

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build each descriptor
        /// before it sets the attributes.
        /// </summary>
        public TValidatorDescriptor()
        {
        }

        public TValidatorDescriptor(string DocPart, string Parameter, string ProviderType)
        {
            doc_part = DocPart;
            parameter = Parameter;
            provider_type = ProviderType;
        }

    }
}
