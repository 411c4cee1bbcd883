/*
 * Pipeline command that copies the file named by InData into a new unique temporary directory,
 * registers the copy for later cleanup and returns the copy's path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Campus.Catalog.Converter.Common.Data;
using Campus.BaseEngine.Interfaces;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// копирует файл во временный каталог
    /// </summary>
    public class TCopierIntoTempDir : AbstractProductConverter
    {
        private string BaseAddress;

        #region Члены IPipeLineCommand

        public override void Initialize(string InitializeString)
        {
            BaseAddress = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            string SourceFileName = (string)InData;
            string DestFileName =Path.Combine(CreateTempDir(),Path.GetFileName(SourceFileName)) ;
            
            File.Copy(SourceFileName, DestFileName, true);
            

            IFilesCleaner FileCleaner=null;
            if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
            {
                FileCleaner = Controller.Services.GetService<IFilesCleaner>();
            }
            // A Cleaner pipeline argument takes precedence over the controller's IFilesCleaner
            // service; with neither, nothing is registered here.
            if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Cleaner"))
            {
                FileCleaner = (IFilesCleaner)PipeLineArguments["Cleaner"];
            }

            if (FileCleaner != null)
            {
                // The temp directory is freshly created, so normally the copy is its only file and
                // the whole directory is registered; otherwise only the file is.
                if (Directory.GetFiles(Path.GetDirectoryName(DestFileName)).Length == 1)
                {
                    FileCleaner.AddPath(Path.GetDirectoryName(DestFileName));
                }
                else
                {
                    FileCleaner.AddPath(DestFileName);
                }
            }

            return DestFileName;
        }

        #endregion
    }
}
