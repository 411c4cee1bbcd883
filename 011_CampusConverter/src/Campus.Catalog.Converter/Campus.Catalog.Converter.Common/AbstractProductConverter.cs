using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.PipeLineCommands;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using System.IO;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Базовый класс для конвертеров продуктов
    /// </summary>
    public abstract class AbstractProductConverter : IPipeLineCommand 
    {
        /// <summary>
        /// Cached full path of the shared temporary folder; read it through ProductTempPath, which
        /// recreates it when needed.
        /// </summary>
        private string _ProductTempPath;

        /// <summary>
        /// Имя папки врменных файлов
        /// </summary>
        private string ProductTempCatalog
        {
            // Falls back to the fixed name "ProductTempCatalog" when the settings service or the
            // key lookup throws, so a missing setting does not stop conversion.
            get
            {
                try
                {
                    return Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName");
                }
                catch
                {
                    return "ProductTempCatalog";
                }
            }
        }

        /// <summary>
        /// Полный путь к каталогу временных файлов
        /// </summary>
        private string ProductTempPath
        {
            get
            {
                // The cached path is rebuilt when the folder has been deleted since the last call,
                // so callers always get an existing directory.
                if (String.IsNullOrEmpty(_ProductTempPath)||!Directory.Exists(_ProductTempPath))
                {
                    _ProductTempPath = Path.Combine(Path.GetTempPath(), ProductTempCatalog);
                    Directory.CreateDirectory(_ProductTempPath); 
                }

                return _ProductTempPath;
            }
        }

        /// <summary>
        /// Создать уникальный каталог временныйх файлов
        /// </summary>
        /// <returns>Путь к созданному каталогу</returns>
        protected string CreateTempDir()
        {
            // Each call gets a fresh GUID-named folder, so separate conversions do not share
            // files. TFilesCleaner.ClearAll only deletes paths whose last segment has this shape.
            string s = Path.Combine(ProductTempPath, Guid.NewGuid().ToString());
            Directory.CreateDirectory(s);
            // Registration with the cleaner is optional; without the service the folder stays on
            // disk.
            if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
            {
                Controller.Services.GetService<IFilesCleaner>().AddPath(s);
            }
            
            return s;
        }

        public IController _Controller;

        /// <summary>
        /// Иниуиализация конвертера
        /// </summary>
        /// <param name="InitializeString"></param>
        public abstract void Initialize(string InitializeString);

        /// <summary>
        /// Итоговая подготовка продукта для использования. Перобразовывает файлы продукта в
        /// понятный Плееру формат.
        /// </summary>
        /// <param name="InData">Данные из предыдущего шага. Для первой команды содержит <see cref="System.String"/> путь к ZIP файлу с продуктом.</param>
        /// <param name="TrainingProduct">Продукт для которого выполняется файл</param>
        /// <returns><see cref="System.String"/> Возвращает путь к временому каталогу с распакованым продуктом.</returns> 
        public abstract object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments);

        public AbstractProductConverter()
        {
        }

        /// <summary>
        /// Перемещает оставшуюся часть продукта в конечный каталог
        /// </summary>
        /// <param name="InputPath">Каталог извлечённого из ZIP пакета продукта</param>
        /// <param name="OutPutPath">Конечный каталог продукта</param>
        protected void CopyNotConvertedFiles(string InputPath, string OutPutPath)
        {
            // Both folders must already exist; unlike CopyFolder, this method does not create the
            // output folder.
            if (!Directory.Exists(InputPath))
            {
                throw new TracedException(rsErrors.DirectoryNotFound, InputPath);
            }
            if (!Directory.Exists(OutPutPath))
            {
                throw new TracedException(rsErrors.DirectoryNotFound, OutPutPath);
            }

            /* Перемещаем все файлы, которые не были сообщены как обработанные в конечный каталог */
            CopyFolder(InputPath, OutPutPath);
        }

        /// <summary>
        /// Перемещает не обработанные файлы продукта в конечный каталог
        /// </summary>
        /// <param name="InputPath"></param>
        /// <param name="OutPutPath"></param>
        protected void CopyFolder(string InputPath, string OutPutPath)
        {
            if (!Directory.Exists(OutPutPath))
                Directory.CreateDirectory(OutPutPath);

            // Files are skipped when their bare file name is in ConvertedFiles; subdirectories
            // below are matched by their full path instead.
            foreach (string sFile in Directory.GetFiles(InputPath))
            {
                if (!ConvertedFiles.Contains(Path.GetFileName(sFile)))
                {
                    /* Если файл не сообщён, как обработанный - перемещаем его в конечный каталог */
                    CopyOneFile(Path.Combine(OutPutPath, Path.GetFileName(sFile)), sFile);
                }

            }

            foreach (string sDirectory in Directory.GetDirectories(InputPath))
            {
                if (!ConvertedFiles.Contains(sDirectory))
                {
                    // Subfolders are copied recursively, keeping the same relative layout under
                    // OutPutPath.
                    string sNewOutputPath = Path.Combine(OutPutPath, Path.GetFileName(sDirectory));
                    Directory.CreateDirectory(sNewOutputPath);
                    CopyFolder(sDirectory, sNewOutputPath);
                }
            }

        }

        /// <summary>
        /// Entries the conversion has already handled; CopyFolder leaves them out.
        /// </summary>
        protected List<string> ConvertedFiles = new List<string>();

        /// <summary>
        /// Обработка одного файла продукта
        /// </summary>
        /// <param name="OutPutPath"></param>
        /// <param name="FileName"></param>
        protected virtual void CopyOneFile(string OutPutPath, string FileName)
        {
            // An existing destination file is never replaced, so files already written by the
            // conversion take precedence over the originals.
            if (!File.Exists(OutPutPath))
            {
                File.Copy(FileName, OutPutPath, true);
            }
        }

        /// <summary>
        /// Контроллер
        /// </summary>
        public IController Controller
        {
            get
            {
                return _Controller;
            }
            set
            {
                _Controller = value;
            }
        }

    }
}
