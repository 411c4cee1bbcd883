using System;
using System.Xml;
using System.Configuration;
using System.Xml.Serialization;

namespace Campus.BaseEngine.Utils.Settings
{
    /// <summary>
    /// Обработчик, секции конфигурации, обеспечивающий преобразование XML секции в нашу
    /// секцию.
    /// </summary>
    public class TBaseSectionHandler<SectionType> : IConfigurationSectionHandler
    {
      /// <summary>
      /// Метод, позволяющий обработать секцию.
      /// </summary>
      public object Create(object parent, object configContext, XmlNode section)
      {
        // при наследовании от ConfigurationSection прочтение секции не работает. Ошибка:
        // unrecognized attribute
        // при этом у наследников DefaultSection: ProtGroupListSection и
        // MessageTypeListSection все нормально

        XmlDocument dom = new XmlDocument();
        // замена имени секции (элемента) на имя типа секции
        dom.InnerXml = section.OuterXml.Replace("<" + section.Name,
          "<" + typeof(SectionType).Name).Replace("</" + section.Name,
          "</" + typeof(SectionType).Name);
        
        // The root element was renamed to the type name because XmlSerializer expects the root to
        // match SectionType's name. For example, <mySection> becomes <TMyList> when SectionType is
        // TMyList.
        XmlReader reader = new XmlNodeReader(dom.DocumentElement);
        // Формирование XML секции.
        XmlSerializer xmlSerialize = new XmlSerializer(typeof (SectionType));

        // Получение объекта секции.
        SectionType list = (SectionType)xmlSerialize.Deserialize(reader);
        // The deserialized object is what the configuration system returns for this section.
        return list;

      }
    }

}
