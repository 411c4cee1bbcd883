/*
 * Pipeline command that ignores InData and returns the configured base address joined with the
 * product's TPID and a .zip extension.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common;
using Campus.BaseEngine.Utils;

    
namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Класс генератора пути к файлу
    /// </summary>
    public class TFileNameGenerator : AbstractProductConverter
    {
        private string BaseFTPAddress;
        
        #region Члены IPipeLineCommand

        public override void Initialize(string InitializeString)
        {
            BaseFTPAddress = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            // No slash trimming happens here, so base root with TPID 7 gives root/7.zip, and base
            // root/ gives root//7.zip.
            string s = BaseFTPAddress + "/" + TrainingProduct.TPID.ToString() + ".zip";

            return s;
        }
        #endregion
    }
}
