/*
 * Reads configuration sections of the current web application through WebConfigurationManager,
 * treating simple sections as Hashtables. Unlike the application-file variant, a missing property
 * yields null instead of an error, and nothing is saved back to a file.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Web.Configuration;

namespace Campus.BaseEngine.Utils.Settings
{
  /// <summary>
  /// Класс для получения настроек из файла конфигурации дочернего сайта.
  /// </summary>
  public class TWebConfigSettings : IConfigSettings
  {
    public TWebConfigSettings(string SiteName)
    {
    }

    public float GetFloatItem(string SectionName, string PropertyName)
    {
      throw new TracedException("The method or operation is not implemented.");
    }

    public int GetIntItem(string SectionName, string PropertyName)
    {
      throw new TracedException("The method or operation is not implemented.");
    }

    /// <summary>
    /// The section must come back as a Hashtable or the cast throws; a missing key returns null
    /// rather than throwing.
    /// </summary>
    public string GetStringItem(string SectionName, string PropertyName)
    {
      // работает всегда возвращает web.config
      Hashtable caSection = (Hashtable)
        System.Web.Configuration.WebConfigurationManager.GetWebApplicationSection(SectionName);
      object t = caSection[PropertyName];
      return t == null ? null : t.ToString();
    }

    /// <summary>
    /// Writes into the in-memory section object only; no file is changed.
    /// </summary>
    public void SetItem(string SectionName, string PropertyName, string PropertyValue)
    {
      ((Hashtable)System.Web.Configuration.WebConfigurationManager.GetWebApplicationSection(SectionName))[PropertyName] = PropertyValue;
    }

    public void SaveSection(string name, object o)
    {
      throw new NotImplementedException();
    }

    public string[] GetSections()
    {
      return null;
    }

    public Hashtable GetSectionValues(string SectionName)
    {
      return (Hashtable) System.Web.Configuration.WebConfigurationManager.GetWebApplicationSection(SectionName);
    }

    /// <summary>
    /// Reads the section as it applies at configPath, a virtual path within the site, rather than
    /// at the application root.
    /// </summary>
    public SectionType GetSection<SectionType>(string SectionName, string configPath)
    {
      object config = System.Web.Configuration.WebConfigurationManager.GetSection(SectionName, configPath);
      return (SectionType)config;
    }

    public SectionType GetSection<SectionType>(string SectionName)
    {
      object config = System.Web.Configuration.WebConfigurationManager.GetWebApplicationSection(SectionName);
      return (SectionType)config;
    }
  }
}
