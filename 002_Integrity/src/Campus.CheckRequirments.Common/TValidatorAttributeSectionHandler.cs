/*
 * Reads a config-file section of name/value attributes into one process-wide object. The handler
 * turns the section's XML node into a ValidatorAttributeSection with XmlSerializer. Instance
 * fetches that object through the configuration system and caches it, and Set can fill the cache
 * by hand instead. GetValue looks names up in whichever object was cached first, so Instance or
 * Set must run before it.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace Campus.CheckRequirements.Common
{
    public class TValidatorAttributeSectionHandler : System.Configuration.IConfigurationSectionHandler
    {
        /// <summary>
        /// parent and configContext are ignored. XmlSerializer expects the root element to be named
        /// ValidatorAttributeSection, and each child Attribute element to carry Name and Value
        /// attributes.
        /// </summary>
        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {
            System.Xml.XmlReader reader = new System.Xml.XmlNodeReader(section);
            try
            {
                System.Xml.Serialization.XmlSerializer s =
                            new System.Xml.Serialization.XmlSerializer(typeof(ValidatorAttributeSection));
                return (ValidatorAttributeSection)s.Deserialize(reader);
            }
            finally
            {
                reader.Close();
            }
        }
    }

    [Serializable]
    public class ValidatorAttributeSection	
    {
        #region Поля

        TValidatorAttributeDescriptor[] validator_attribute;
        private static ValidatorAttributeSection instance;
        #endregion

        #region Поля для сериализации/десериализации

        /// <summary>
        /// With XmlElement on an array, the Attribute elements sit directly under the section
        /// element with no wrapping element, one array item per element.
        /// </summary>
        [XmlElement(ElementName = "Attribute")]
        public TValidatorAttributeDescriptor[] ValidatorAttribute
        {
            get { return validator_attribute; }
            set { validator_attribute = value; }
        }

        /// <summary>
        /// Объект раздела конфигурации для использования через
        /// синглтон
        /// </summary>
        public static ValidatorAttributeSection Instance
        {
            get
            {
                // A null from GetConfig is not cached, so the next access asks the configuration
                // system again. That happens when the section is missing or the as-cast rejects
                // another type.
                if (instance == null)
                {
                    instance = System.Configuration.ConfigurationSettings
                                   .GetConfig("ValidatorAttributeSection") as ValidatorAttributeSection;
                }
                return instance;

            }
        }
        
        /// <summary>
        /// Установка атрибутов
        /// </summary>
        public static void Set(params TValidatorAttributeDescriptor[] ValidatorAttribute)
        {
            // Set only fills an empty cache: once Instance has loaded the section or Set has run,
            // later calls change nothing.
            if (instance == null)
            { 
                instance = new ValidatorAttributeSection();
                instance.validator_attribute = ValidatorAttribute;
            }
            
        }
        /// <summary>
        /// Получение значения атрибута по имени
        /// </summary>
        public string GetValue(string Name)
        {
            // This reads the shared instance rather than this object, so it fails when neither
            // Instance nor Set has produced one. An empty string comes back both when no name
            // matches and when the stored value is empty.
            if (instance.validator_attribute == null)
                return String.Empty;

            foreach (TValidatorAttributeDescriptor attr in instance.validator_attribute)
            {
                // Names are compared case-sensitively, and the first matching descriptor wins.
                if (attr.Name == Name)
                {
                    return attr.Value;
                }
            }

            return String.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Класс для хранения глобальных переменных-атрибутов указанных в config-файле
    /// в разделе валидатора
    /// </summary>
    [Serializable()]
    public class TValidatorAttributeDescriptor
    {
        #region Поля
        string attribute_name;
        string attribute_value;
        #endregion

        #region Поля для сериализации/десериализации

        [XmlAttribute]
        public string Name
        {
            get { return attribute_name; }
            set { attribute_name = value; }
        }

        [XmlAttribute]
        public string Value
        {
            get { return attribute_value; }
            set { attribute_value = value; }
        }
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        public TValidatorAttributeDescriptor()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TValidatorAttributeDescriptor(string Name, string Value)
        {
            attribute_name = Name;
            attribute_value = Value;
        }

    }
}
