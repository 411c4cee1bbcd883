/*
 * Pipeline command that copies the file named by InData into BasePath, or into a subfolder named
 * by the Prefix pipeline argument, creating the folders as needed, and returns the new path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Копирует файл в указанную директорию
    /// </summary>
    public class TFileCopier : AbstractProductConverter
    {
        private string BasePath;

        public override void Initialize(string InitializeString)
        {
            BasePath = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            if (!Directory.Exists(BasePath))
            {
                Directory.CreateDirectory(BasePath);
            }

            string Prefix = "";

            if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Prefix"))
            {
                Prefix = (string)PipeLineArguments["Prefix"];
            }

            string ProductPath = Path.Combine(BasePath, Prefix);

            if (!Directory.Exists(ProductPath))
            {
                Directory.CreateDirectory(ProductPath);
            }

            string DestFileName = Path.Combine(ProductPath, Path.GetFileName((string)InData));
            // An existing file of the same name is overwritten. The file name is kept, so BasePath
            // D:\Out, Prefix p and InData C:\t\7.zip give D:\Out\p\7.zip.
            File.Copy((string)InData, DestFileName, true);

            return DestFileName;
        }
    }
}
