/*
 * Unzip step that extracts the archive into the archive's own directory instead of a new temporary
 * directory.
 */
using System;
using System.IO;

namespace Campus.Catalog.Converter.Common
{
    public class TInPlaceUnzipConverter : TUnzipConverter
    {
        
        protected override string GetOutPutPath(Data.ITrainingProduct TrainingProduct, string InputPath)
        {
            return Path.GetDirectoryName(InputPath);
        }

    }
}
