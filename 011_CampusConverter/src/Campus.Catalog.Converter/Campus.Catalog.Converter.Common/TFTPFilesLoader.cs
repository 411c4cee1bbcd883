/*
 * Pipeline command that ignores InData and builds an archive path from the configured base
 * address, an optional Prefix argument and the product's TPID.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Campus.Catalog.Converter.Common.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Класс - генератор мени выходного файла
    /// </summary>
    public class TFTPFileNameGenerator : AbstractProductConverter
    {
        private string BaseFTPAddress;
        #region Члены IPipeLineCommand

        public override void Initialize(string InitializeString)
        {
            BaseFTPAddress = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            string Prefix = "";

            if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Prefix"))
            {
                Prefix = (string)PipeLineArguments["Prefix"];
            }

            // One trailing slash is stripped before joining, so base root/ with Prefix p and TPID
            // 7 gives root/p/7.zip, and without a Prefix it gives root//7.zip.
            string s = Regex.Replace(BaseFTPAddress, "/$", "") + "/" + Prefix + "/" + TrainingProduct.TPID.ToString() + ".zip";

            return s;
        }
        #endregion
    }
}
