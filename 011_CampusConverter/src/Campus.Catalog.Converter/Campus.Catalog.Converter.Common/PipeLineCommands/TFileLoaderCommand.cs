/*
 * Pipeline command that reads a product's file from disk into a byte array; the path is the format
 * string given to Initialize, filled with the product's TPID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Campus.Catalog.Converter.Common.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Common.PipeLineCommands
{
    /// <summary>
    /// Класс - обработчик переданный команд для загрузки файлов
    /// </summary>
    public class TFileLoaderCommand : TBasePipeLineCommand
    {
        private string RootFileFormatString;

        #region Члены IPipeLineCommand

        public override object GetData(Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            
            try
            {
                // InData is not used to build the path but must be non-null. This and any other
                // failure, such as a missing file or a bad format string, is rethrown as a
                // TracedException with FileReadError.
                ParamMissedException.CheckParam(InData, "GetData", "InData");

                int id = TrainingProduct.TPID;

                // For example, the format C:\Data\{0}.zip with TPID 42 gives C:\Data\42.zip.
                string s = string.Format(RootFileFormatString, id.ToString());
                using (FileStream f = new FileStream(s, FileMode.Open))
                {
                    byte[] b = new byte[f.Length];
                    f.Read(b, 0, b.Length);
                    return b;
                }
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrorMessages.FileReadError, e);
            }

        }

        public override void Initialize(string InitializeString)
        {
            RootFileFormatString = InitializeString;
        }
        
        #endregion
    }
}
