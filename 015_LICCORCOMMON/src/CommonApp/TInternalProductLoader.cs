/*
 * Unpacks a training product into its own folder under the system temp directory and reuses that
 * folder on later calls. LoadProduct builds the folder path and asks ProductLoadNeeded whether the
 * folder's contents are current. Only if they are not does it run the loader pipeline chosen by
 * product kind, then record the load date and loader version in loaddate.bin through SaveLoadDate.
 * ProductLoadNeeded reads that same two-line file, and both methods treat product.Content as the
 * folder path string.
 */
using System;
using System.Collections.Generic;

using System.IO;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common.Data;
using System.Threading;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Класс для распаковки учебного продукта
    /// </summary>
    public class TInternalProductLoader
    {
        /// <summary>
        /// Интерфейс контроллера
        /// </summary>
        IController Controller;

        /// <summary>
        /// Инициализирует новый экземпляр класса TInternalProductLoader
        /// </summary>
        /// <param name="Controller">Интерфейс контроллера</param>
        public TInternalProductLoader(IController Controller)
        {
            ParamMissedException.CheckParam(Controller, "Controller");
            this.Controller = Controller;
        }

        /// <summary>
        /// Распаковка учебного продукта в папку Temp
        /// </summary>
        /// <param name="personalLesson">Данные учебного занятия</param>
        /// <param name="product">Данные учебного продукта</param>
        public void LoadProduct(IPersonalLesson personalLesson, Campus.Catalog.Converter.Common.Data.ITrainingProduct product)
        {
            // поскольку PersonalLesson_Special может обрабатывать один и тот же учебный
            // ресурс в паралельных потоках, то возможна ситуация когда данные
            // одновременно будут записываться в Temp и читаться оттуда,
            // что приведет к ошибкам работы PersonalLesson_Special.
            lock (product)
            {
                // The folder is the temp path, then the configured TempDirectoryName, then the
                // product TPID, e.g. <temp>\<name>\42 for TPID 42, so each product gets its own
                // folder.
                string tempPath = Path.Combine(Path.GetTempPath(),
                    Controller.Services.GetService<IConfigSettings>().GetStringItem(
                    "GlobalSettings", "TempDirectoryName"));
                tempPath = Path.Combine(tempPath, product.TPID.ToString());

                Catalog.Converter.Common.PipeLine.IPipeLine productLoader = 
                    Controller.Services.GetService<IAbstractFactory>().GetProductLoader(product.TPKindID);
                // A reload happens when the folder is missing or empty, or when its loaddate.bin
                // differs from the product's load date or the loader's version.
                if(ProductLoadNeeded(product, tempPath, productLoader.Version))
                {
                    // The cleaner reaches the pipeline through the settings and is cleared in
                    // finally, so this happens even when GetProduct throws.
                    var fCleaner = new Catalog.Converter.Common.TFilesCleaner();
                    try
                    {
                        var settings = new Dictionary<string, object>();
                        settings.Add("Prefix", "internal");
                        settings.Add("LessonSubKindID", personalLesson.LessonSubkindID);
                        settings.Add("personalLesson", personalLesson);
                        // personalLesson must be a PersonalLessonRow or this cast throws; the
                        // discipline code is reached through the module, discipline version and
                        // discipline rows.
                        settings.Add("DiscipCode", ((NorlavexProgressRegister.PersonalLessonRow)personalLesson).lst_ModuleRow.lst_ModDiscipVersionRow.lst_ModDiscipRow.Code);
                        settings.Add("ProductResultPath", tempPath);
                        settings.Add("Cleaner", fCleaner);
                        product.Content = productLoader.GetProduct(product, null, settings);
                        if (product.Content != null)
                        {
                            SaveLoadDate(Path.Combine((string)product.Content, "loaddate.bin"), product.GetLoadDate(), productLoader.Version);
                        }

                    }
                    finally
                    {
                        fCleaner.ClearAll();
                    }
                }
            }
            
        }

        private bool ProductLoadNeeded(Catalog.Converter.Common.Data.ITrainingProduct product, string tempPath, string version)
        {
            // In some cases(using multiple applications), different instances of TInternalProductLoader may try to load the same
            // product simultaniously and we can get this condition.
            // Here we try to wait for about 5 seconds to allow load to complete.
            if (Directory.Exists(tempPath))
            {
                // Waits while the folder exists but is still empty. The check sees values 50 down
                // to -1, so there are at most 52 sleeps of 100 ms, about 5.2 seconds.
                int attempts = 50;
                while (0 == Directory.GetFiles(tempPath).Length)
                {
                    Thread.Sleep(100);
                    if (attempts-- < 0)
                        break;
                }
                // Only a non-empty folder is taken as the product content; an empty one leaves
                // Content as it was.
                if (Directory.GetFiles(tempPath).Length > 0)
                    product.Content = tempPath;
            }
            if (product.Content == null || !Directory.Exists((string)product.Content)) return true;

            DateTime localLoadDate = product.GetLoadDate();
            try
            {
                string loadDateFileName = Path.Combine((string)product.Content, "loaddate.bin");
                if (File.Exists(loadDateFileName))
                {
                    string[] lines = File.ReadAllLines(loadDateFileName);
                    // The first line holds the load date as a UTC file time, and any difference
                    // from the product's date forces a reload.
                    long localLoadDateLong = localLoadDate.ToFileTimeUtc();
                    long loadDateLong = long.Parse(lines[0]);
                    if (localLoadDateLong != loadDateLong)
                        return true;
                    else
                    {
                        // With equal dates the version decides: a one-line file is stale if the
                        // loader has a version, and a longer file is stale if its second line
                        // differs.
                        if ((lines.Length==1 && !string.IsNullOrEmpty(version)) 
                            || (lines.Length>1 && lines[1] != version))
                            return true;
                    }
                }
                else
                {
                    // Existing content without loaddate.bin is kept and stamped with the current
                    // date and version, so later calls have something to compare.
                    SaveLoadDate(loadDateFileName, localLoadDate, version);
                }

            }
            catch (Exception ex)
            {
                // Read or parse errors are only traced, and the existing content is then reused.
                System.Diagnostics.Trace.TraceError($"При сравнении даты загрузки для продукта {product.TPID} произошла ошибка: {ex}");
            }

            return false;
        }

        private static void SaveLoadDate(string fileName, DateTime loadDate, string version)
        {
            // Writes the format ProductLoadNeeded reads: the file time on the first line, and the
            // version on a second line only when it is non-empty.
            string lines = loadDate.ToFileTimeUtc().ToString();
            if (!string.IsNullOrEmpty(version))
            {
                lines += "\n" + version;
            }
            string folder = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(fileName, lines);
        }
    }
}
