/*
 * Pipeline step that names a local zip for the product: BaseAddress itself if it is an existing
 * file, otherwise a TPID-named zip inside BaseAddress.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.Data;
using System.IO;

namespace Campus.Catalog.Converter.Common
{
    public class TLocalDiskFileNameGenerator : AbstractProductConverter
    {
        string BaseAddress;
        public override void Initialize(string InitializeString)
        {
            BaseAddress = InitializeString;
        }
        public override object GetData(ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {

            string Prefix = "";
            if ((PipeLineArguments != null) && (PipeLineArguments.ContainsKey("Prefix")))
            {
                Prefix = (string)PipeLineArguments["Prefix"];
            }

            if (File.Exists(BaseAddress)) return BaseAddress;

            // For BaseAddress C:\out and TPID 42 the result is C:\out\42.zip; the path is only
            // built and no file is created.
            string FileName = Path.Combine(BaseAddress, TrainingProduct.TPID.ToString() + ".zip");

            return FileName;

        }
    }
}
