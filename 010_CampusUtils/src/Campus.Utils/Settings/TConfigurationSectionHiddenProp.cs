/*
 * Base configuration section that stays editable and hides the inherited locking and information
 * properties from property browsers. Each hidden member is redeclared with new and marked
 * Browsable(false) while passing straight through to the base implementation.
 */
namespace Campus.BaseEngine.Utils.Settings
{
  using System.Configuration;
  using System.ComponentModel;

  /// <summary>
  /// Базовый класс-секция конфигурации, скрывающий часть свойств.
  /// </summary>
  public class TConfigurationSectionHiddenProp : ConfigurationSection
  {
    /// <summary>
    /// Разрешает изменение секции конфигурации.
    /// </summary>
    /// <returns>Всегда false.</returns>
    public override bool IsReadOnly()
    {
      // Returning false lets the section be changed in place.
      return false;
    }

    #region Скрываем свойства : LockItem, ElementInformation, LockAllAttributesExcept, LockAllElementsExcept, LockAttributes, LockElements, SectionInformation

    /// <summary>
    /// Because these members use new rather than override, code holding the object as a
    /// ConfigurationSection still reaches the base members directly.
    /// </summary>
    [Browsable(false)]
    new public bool LockItem
    {
      get
      {
        return base.LockItem;
      }
      set
      {
        base.LockItem = value;
      }
    }

    [Browsable(false)]
    new public ElementInformation ElementInformation
    {
      get
      {
        return base.ElementInformation;
      }
    }

    [Browsable(false)]
    new public ConfigurationLockCollection LockAllAttributesExcept
    {
      get
      {
        return base.LockAllAttributesExcept;
      }
    }

    [Browsable(false)]
    new public ConfigurationLockCollection LockAllElementsExcept
    {
      get
      {
        return base.LockAllElementsExcept;
      }
    }
    [Browsable(false)]
    new public ConfigurationLockCollection LockAttributes
    {
      get
      {
        return base.LockAttributes;
      }
    }
    [Browsable(false)]
    new public ConfigurationLockCollection LockElements
    {
      get
      {
        return base.LockElements;
      }
    }

    [Browsable(false)]
    new public SectionInformation SectionInformation
    {
      get
      {
        return base.SectionInformation;
      }
    }

    #endregion

  }
}
