using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;
using System.Collections.Generic;
using System.IO;

namespace Campus.Learning.Scorm.Common
{
    public class TCopierToCacheDir : AbstractProductConverter
    {

        #region ----------- Реализация абстрактных методов и свойств -----------

        /// <summary>
        /// Реализация переопределяемого абстрактного метода
        /// </summary>
        /// <param name="InitializeString"></param>
        public override void Initialize(string InitializeString)
        {
            // Ничего не делает
        }

        /// <summary>
        /// Реализация переопределяемого абстрактного метода
        /// </summary>
        /// <param name="TrainingProduct"></param>
        /// <param name="InData"></param>
        /// <param name="PipeLineArguments"></param>
        /// <returns>Путь к директории с контентом учебного продукта</returns>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            string targetPath = "";

            // This is checked before any file operation, so a missing path leaves the disk
            // untouched.
            if (!PipeLineArguments.ContainsKey("ProductResultPath"))
            {
                throw new TracedException("Не передан обязательный параметр ProductResultPath, который задает расположение генерации учебного продукта.");
            }

            targetPath = (string)PipeLineArguments["ProductResultPath"];

            // Если директория с именем targetPath существует, то удаляем её, вместе со всем содержимым.
            if (Directory.Exists(targetPath))
            { Directory.Delete(targetPath, true); }

            // InData must be a directory path. Any existing target was deleted above because
            // Directory.Move fails when the destination exists. The source is moved, not copied,
            // so it is gone afterwards.
            Directory.Move((string)InData, targetPath);

            return targetPath;
        }

        #endregion
    }
}
