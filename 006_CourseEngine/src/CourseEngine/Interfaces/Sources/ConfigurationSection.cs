using System;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;

namespace Campus.BaseEngine.Interfaces.Configurators
{
    /// <summary>
    /// Обработчик расширения файла конфигурации
    /// </summary>
    public class TDataBaseSectionHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// Создание объекта представления секции
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="configContext"></param>
        /// <param name="section">ХМЛ-представление секции</param>
        /// <returns></returns>
        public object Create ( object parent, object configContext, XmlNode section )
        {
            // parent and configContext are ignored. Only the section's own XML is read.
            XmlReader rdr = new XmlNodeReader ( section );
            // By default XmlSerializer expects the root element to be named after the class, so
            // the section element must be DataBaseSection.
            XmlSerializer ser = new XmlSerializer ( typeof(DataBaseSection) );

            DataBaseSection DataBaseConfiguration = ( DataBaseSection )ser.Deserialize ( rdr );

            return DataBaseConfiguration;
        }
    }

    /// <summary>
    /// Представление секции конфигурации
    /// </summary>
    [Serializable]
    public class DataBaseSection
    {
        /// <summary>
        /// Списко описаний баз данных
        /// </summary>
        [XmlElement( ElementName = "DataBase" )]
        public TDataBaseDescriptor[] DataBase
        {
            get;
            set;
        }

        /// <summary>
        /// Получение описания БД в секции
        /// </summary>
        /// <param name="dataBaseName">Id описания</param>
        /// <returns>Описание БД</returns>
        public TDataBaseDescriptor this [ string dataBaseName ]
        {
            get
            {
                // Linear search for the first exact, case-sensitive name match. Returns null when
                // no descriptor has that name.
                foreach ( TDataBaseDescriptor Descriptor in DataBase )
                    if ( Descriptor.DataBaseName == dataBaseName )
                        return Descriptor;

                return null;
            }
        }
    }

    /// <summary>
    /// Класс описания конфигурации базы данных
    /// </summary>
    [Serializable]
    public class TDataBaseDescriptor
    {
        /// <summary>
        /// Строка подключения
        /// </summary>
        [XmlAttribute]
        public string ConnectionString
        {
            get;
            set;
        }

        /// <summary>
        /// Id-Описания БД
        /// </summary>
        [XmlAttribute]
        public string DataBaseName
        {
            get;
            set;
        }

        /// <summary>
        /// Тип драйвера
        /// </summary>
        [XmlAttribute]
        public string ProviderType
        {
            get;
            set;
        }

        /// <summary>
        /// Тип драйвера
        /// </summary>
        public Campus.BaseEngine.DataAccess.Common.EProviderType eProviderType
        {
            get
            {
                // Parsed again on every read. Enum.Parse is case-sensitive and throws on a name
                // not in EProviderType, or on a null ProviderType.
                return ( Campus.BaseEngine.DataAccess.Common.EProviderType )
                       ( Enum.Parse ( typeof ( Campus.BaseEngine.DataAccess.Common.EProviderType ),
                              ProviderType ) );
            }
        }
    }
}
