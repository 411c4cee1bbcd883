/*
 * Pipeline step that makes a temporary folder for the training product under the path passed in
 * the pipeline arguments. When the input carries a load directory, it copies that directory's tree
 * into the folder, without its .xml and .zip files. The step returns the folder path either way.
 */
using System;
using System.Linq;
using Campus.Catalog.Converter.Common.PipeLineCommands;
using Campus.Catalog.Converter.Common.Data;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Campus.Learning.Summary
{
    public class LoadFinalCommand : IPipeLineCommand
    {
        public BaseEngine.Interfaces.IController Controller {get;set;}

        public void Initialize(string InitializeString)
        {
        }
        public object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            object patheObj;
            // The argument must be present and a string. A missing entry and a non-string value
            // both raise the same ArgumentException.
            if (!PipeLineArguments.TryGetValue(SummaryLoader.SUMMARY_TEMPPATH_KEY, out patheObj) || !(patheObj is string))
                throw new ArgumentException("отсутствует значение для временной директории", "PipeLineArguments");
            var summaryTempPath = Path.Combine((string)patheObj, TrainingProduct.TPID.ToString());
            // CreateDirectory does not fail when the folder already exists, so repeated runs for
            // one TPID reuse it.
            Directory.CreateDirectory(summaryTempPath);
            // With no input directory, only the empty per-product folder is prepared.
            if (InData == null)
                return summaryTempPath;
            var curIDLoadPath = (string)InData;
            // Matching .xml and .zip files are deleted from the source before the copy, so they
            // never reach the destination. The regex tests the full path's ending, and it is
            // case-sensitive.
            Array.ForEach(Directory.GetFiles(curIDLoadPath).Where(nm => Regex.IsMatch(nm, @"(\.xml|\.zip)$")).ToArray(), fileName => File.Delete(fileName));
            Array.ForEach(Directory.GetFiles(curIDLoadPath)
                .ToArray(), fileName =>
            {
                // File.Copy is called without overwrite, so a file of the same name already in the
                // destination makes this throw.
                File.Copy(fileName, Path.Combine(summaryTempPath, Path.GetFileName(fileName)));
            });
            var curDir = new DirectoryInfo(curIDLoadPath);
            foreach (var curSubDir in curDir.GetDirectories("*", SearchOption.AllDirectories))
            {
                // The subfolder's path relative to the source root is rebuilt under the
                // destination, so the nested layout is kept.
                var dest = new DirectoryInfo(Path.Combine(summaryTempPath, curSubDir.FullName.Substring(curDir.FullName.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
                if (!dest.Exists)
                    dest.Create();
                Array.ForEach(Directory.GetFiles(curSubDir.FullName).Where(nm => Regex.IsMatch(nm, @"(\.xml|\.zip)$")).ToArray(), fileName => File.Delete(fileName));
                Array.ForEach(Directory.GetFiles(curSubDir.FullName).ToArray(), fileName =>
                    {
                        File.Copy(fileName, Path.Combine(dest.FullName, Path.GetFileName(fileName)));
                    });
            }
            // The source directory is removed recursively after the copy.
            Directory.Delete(curIDLoadPath, true);
            return summaryTempPath;
        }
    }
}
