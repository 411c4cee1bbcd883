/*
 * Reads and edits sections of the running executable's own configuration file. The configuration
 * is opened once per instance, and lookups first check that the named section is declared,
 * throwing a TracedException otherwise. Values are read from and written to the section objects
 * returned by ConfigurationSettings.GetConfig, new sections are added to the opened configuration,
 * and the finalizer saves that configuration.
 */
using System;
using System.Collections;
using System.Configuration;

namespace Campus.BaseEngine.Utils.Settings
{
  /// <summary>
  /// Класс загрузки настроек из файла конфигурации Config текущего приложения.
  /// </summary>
  public class TAppConfigSettings : IConfigSettings
  {
    /// <summary>
    /// ConfigurationUserLevel.None selects the application-level file rather than a per-user one.
    /// </summary>
    Configuration config =
      ConfigurationManager.OpenExeConfiguration((ConfigurationUserLevel.None));
                
    public float GetFloatItem(string SectionName, string PropertyName)
    {
      throw new TracedException("The method or operation is not implemented.");
    }

    public int GetIntItem(string SectionName, string PropertyName)
    {
      throw new TracedException("The method or operation is not implemented.");
    }

    public string GetStringItem(string SectionName, string PropertyName)
    {

      if (config.Sections[SectionName] == null)
      {
        TracedException TE =
          new TracedException(string.Format(rsErrorMessages.SectionNotFound,
          SectionName));
        throw TE;
      }

      // A missing key gives null from the Hashtable and so the ElementNotFound error.
      if (GetSectionValues(SectionName)[PropertyName] == null)
      {
        TracedException TE =
          new TracedException(string.Format(rsErrorMessages.ElementNotFound,
          PropertyName));
        throw TE;
      }

      return GetSectionValues(SectionName)[PropertyName].ToString();
    }

    /// <summary>
    /// The value goes into the in-memory object from ConfigurationSettings.GetConfig, not into
    /// config, so config.Save does not write it.
    /// </summary>
    public void SetItem(string SectionName, string PropertyName, 
      string PropertyValue)
    {
      if (config.Sections[SectionName] == null)
      {
        TracedException TE =
          new TracedException(string.Format(rsErrorMessages.SectionNotFound,
          SectionName));
        throw TE;
      }

      ((Hashtable)ConfigurationSettings.GetConfig(SectionName))[PropertyName] = PropertyValue;
    }


    /// <summary>
    /// An existing section of that name is left unchanged; a new one must be a ConfigurationSection
    /// and reaches disk only when config is saved.
    /// </summary>
    public void SaveSection(string name, object Section)
    {
      if(config.Sections[name] == null)
        config.Sections.Add(name, (ConfigurationSection)Section);
    }

    public string[] GetSections()
    {
      string[] Result = new string[config.Sections.Count];
      for (int i = 0; i < config.Sections.Count; i++)
      {
        Result[i] = config.Sections[i].SectionInformation.Name;
      }

      return Result;
    }

    /// <summary>
    /// A NameValueCollection is copied key by key into a new Hashtable; any other section object is
    /// cast to Hashtable directly.
    /// </summary>
    public Hashtable GetSectionValues(string SectionName)
    {
      if (config.Sections[SectionName] == null)
      {
        TracedException TE =
          new TracedException(string.Format(rsErrorMessages.SectionNotFound,
          SectionName));
        throw TE;
      }

      object o = ConfigurationSettings.GetConfig(SectionName);
      if (o is System.Collections.Specialized.NameValueCollection)
      {
        Hashtable result = new Hashtable();
        foreach (string key in ((System.Collections.Specialized.NameValueCollection)o).AllKeys)
          result.Add(key, ((System.Collections.Specialized.NameValueCollection)o)[key]);
        return result;
      }

      return (Hashtable)o;
    }

    /// <summary>
    /// Checks in order: the object config builds for the section, a warning and null when the
    /// section is undeclared, the GetConfig result for a DefaultSection, and finally the declared
    /// section object itself.
    /// </summary>
    public SectionType GetSection<SectionType>(string SectionName)
    {
      // если был установлен обработчик на секцию, то мы можем получить ее из
      // текущей конфигурации
      // получили данные из спец обработчика
      if (config.GetSection(SectionName) is SectionType)
        return (SectionType)(object)config.GetSection(SectionName);

      // не задан обработчик секции и нету в конфигурации
      if (config.Sections[SectionName] == null)
      {
        System.Diagnostics.Trace.TraceWarning(string.Format(
          rsErrorMessages.SectionNotFound, SectionName));
        return (SectionType)(object)null;
      }

      // обработчик по умолчанию
      if (config.Sections[SectionName].GetType() == typeof(DefaultSection))
        return (SectionType)ConfigurationSettings.GetConfig(SectionName);

      // обработчик, уже лежащий в конфиге
      return (SectionType)(object)config.Sections[SectionName];
    }


    /// <summary>
    /// A failed save in the finalizer is only traced as a warning.
    /// </summary>
    ~TAppConfigSettings()
    {
      try
      {
        config.Save();
      }
      catch(Exception e)
      {
        System.Diagnostics.Trace.TraceWarning(e.Message);
      }
     }
   }
}
