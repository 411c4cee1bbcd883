using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Exchange.Common.Intrerfaces;
using System;
using System.Collections;
using System.IO;

namespace Campus.Learning.Exchange.Common.Configurators
{
    /// <summary>
    /// Конфигуратор, настройващ услугите на TController от секция GlobalSettings на конфигурационния файл
    /// </summary>
    public class TExchangeConfigurator : IConfigurator
    {
        private TController controller = null;

        ///<summary>
        ///Конструктор на TExchangeConfigurator
        ///</summary>
        public TExchangeConfigurator(TController ctrl)
        {
            controller = ctrl;
        }

        /// <summary>
        /// Метод, осъществяващ конфигурацията на мениджъра за обмен на данни.
        /// Изчита параметрите от конфигурационния файл и извиква съответните интерфейси
        /// </summary>
        public void Configure()
        {
            IExchangeManager __mgr = controller.Services.GetService<IExchangeManager>();
            IConfigSettings __config = controller.Services.GetService<IConfigSettings>();
            Hashtable __table = __config.GetSectionValues("GlobalSettings");
            if (__table == null)
                throw new TracedException(rsErrorMessages.ConfigSectionMissing, "GlobalSettings");
            // DBPath ignores the config section and is built from APPDATA plus two fixed
            // subfolders. If APPDATA is unset, Path.Combine receives null and throws.
            __mgr.DBPath = Path.Combine(Path.Combine(System.Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR"), "LIC");
            // A key missing from the section yields null from the Hashtable, so ToString throws
            // NullReferenceException here and below.
            __mgr.BasicConnectionString = __table["BasicConnectionString"].ToString();
            __mgr.ArchiverPath = __table["ArchiverPath"].ToString();
            __mgr.CompressorPath = __table["CompressorPath"].ToString();
            
            // Конфигуриране на Updater
            IProductPathUpdater __updatr = controller.Services.GetService<IProductPathUpdater>();
            // The updater takes the section's DBPath key, not the APPDATA-based path given to the
            // manager.
            __updatr.ConfigPath = __table["DBPath"].ToString();
            
        }

    }
}
