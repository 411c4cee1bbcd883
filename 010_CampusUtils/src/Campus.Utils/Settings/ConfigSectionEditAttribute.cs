using System;

namespace Campus.FivePlus.Module.Configurators
{
    /// <summary>
    /// Атрибут, который указывает, что с секцией конфигурации есть возможность работать
    /// через конфигуратор.
    /// </summary>
    public class ConfigSectionEditAttribute: Attribute
    {
        /// <summary>
        /// Имя секции, с которой можно работать.
        /// </summary>
        public string SectionName { get; private set; }
        /// <param name="SectionName">Имя секции, с которой можно работать.</param>
        public ConfigSectionEditAttribute(string SectionName)
        {
            // The name is stored as given; null or a name with no matching section is not
            // rejected.
            this.SectionName = SectionName;
        }
    }
}
