/*
 * Chains converters in the order they were added, feeding each one's output path to the next and
 * sending the last one's output to the caller's OutPutPath.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;
using System.IO;

namespace Campus.Catalog.Converter.Common
{
    public class TProductConverterManager : IProductConverterManager
    {
        private List<IProductConverter> ProductConverters;
        public TProductConverterManager()
        {
            ProductConverters = new List<IProductConverter>();
        }
        #region IProductConverterManager Members

        public void AddPipeLineConverter(IProductConverter ProductConverter)
        {
            ParamMissedException.CheckParam(ProductConverter, "AddPipeLineConverter", "ProductConverter");
            ProductConverters.Add(ProductConverter);
        }

        public void ConvertProduct(string InputPath, string OutPutPath)
        {
            for (int i = 0; i < ProductConverters.Count; i++)
            {
                // Intermediate steps get a fresh directory: GetTempFileName reserves a unique name
                // by creating an empty file, which is deleted so a directory of that name can be
                // made. With converters A, B and C, A writes temp1, B reads temp1 and writes
                // temp2, and C reads temp2 and writes OutPutPath; with none, nothing is written.
                string TempPath = Path.GetTempFileName();
                if (i == ProductConverters.Count - 1)
                {
                    TempPath = OutPutPath;
                }
                else
                {
                    try
                    {
                        File.Delete(TempPath);
                    }
                    catch
                    {
                    }
                    Directory.CreateDirectory(TempPath);
                }
                ProductConverters[i].ConvertProduct(InputPath, TempPath);
                InputPath = TempPath;
            }
        }
        #endregion
    }
}
