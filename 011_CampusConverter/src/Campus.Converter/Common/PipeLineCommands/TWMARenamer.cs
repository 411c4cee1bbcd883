/*
 * Pipeline command that renames the first .wma file in a directory to lection.wma, so that later
 * steps can rely on that fixed name.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.Data;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;

namespace Campus.Catalog.Converter.Common.PipeLineCommands
{
    class TWMARenamer: IPipeLineCommand
    {
        string basePath;
        IController controller;
        #region IPipeLineCommand Members

        public object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            // The previous step's output is used as the directory; when it is null, the directory
            // given to Initialize is used.
            string dir = InData != null ? (string)InData : this.basePath;
            string[] Files = Directory.GetFiles(dir, "*.wma");
            if (Files.Length < 1)
            {
                throw new TracedException("В директории отсутствуют файлы Windows Media Audio");
            }
            string resultFile = Path.Combine(dir, "lection.wma");
            // Only the first match from Directory.GetFiles is renamed, and File.Move throws if
            // lection.wma already exists; the input is returned unchanged, so the next step sees
            // the same value, null included.
            File.Move(Files[0], resultFile);
            return InData;
        }

        public void Initialize(string InitializeString)
        {
            this.basePath = InitializeString;
        }

        public IController Controller
        {
            get
            {
                return controller;
            }
            set
            {
                controller = value;
            }
        }

        #endregion
    }
}
