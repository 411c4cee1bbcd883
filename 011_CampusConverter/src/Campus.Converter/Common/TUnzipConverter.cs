/*
 * Pipeline step that extracts a product zip into an output directory and returns that directory,
 * taking the archive path from the previous step. The output directory comes from the virtual
 * GetOutPutPath: a temporary directory here, the archive's own directory in
 * TInPlaceUnzipConverter. The password comes from IPasswordGenerator with the Prefix argument, as
 * TZipConverter uses, and extraction is repeated until a non-empty file appears. Whatever the
 * outcome, the output location is registered with a files cleaner.
 */
using System.Threading;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.Data;
using System;
using Campus.BaseEngine.Utils;
using System.IO;
using ICSharpCode.SharpZipLib;
using System.Globalization;
using ICSharpCode.SharpZipLib.Zip;

namespace Campus.Catalog.Converter.Common
{
    public class TUnzipConverter : AbstractProductConverter
    {
        private string BaseOutPutPath;
        private string Filter;

        public TUnzipConverter()
            : base()
        {
        }

        #region IProductConverter Members

        public override void Initialize(string InitializeString)
        {
            // Filter is passed to FastZip.ExtractZip to choose which entries are extracted.
            Filter = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");

            string InputPath = (string)InData;
            string OutPutPath = GetOutPutPath(TrainingProduct, InputPath);

            // These checks run before the try block, so a missing archive or output directory is
            // reported directly and not as UnzipException.
            if (!File.Exists(InputPath))
            {
                throw new TracedException(rsErrors.FileNotFound, InputPath);
            }
            if (!Directory.Exists(OutPutPath))
            {
                throw new TracedException(rsErrors.DirectoryNotFound, OutPutPath);
            }

            try
            {
                // A non-.zip input is not extracted; the step returns the file's directory, and
                // the finally block below still runs.
                if (Path.GetExtension((string)InData).ToLower() != ".zip")
                {
                    return Path.GetDirectoryName((string)InData);
                }
                ICSharpCode.SharpZipLib.Zip.FastZip fs = new ICSharpCode.SharpZipLib.Zip.FastZip();
                var passGenerator = this.Controller.Services.GetService<IPasswordGenerator>();
                // The password is set only when a Prefix argument exists and a generator was
                // obtained; otherwise the archive is read without one.
                if ((PipeLineArguments != null)
                    && (PipeLineArguments.ContainsKey("Prefix"))
                    && passGenerator != null)
                {
                    fs.Password = passGenerator.Generate(TrainingProduct, (string)PipeLineArguments["Prefix"]);
                }
                int i = 0;
                bool extracted = false;
                do
                {
                    // The thread culture is switched to ru-RU only for ExtractZip and restored in
                    // finally, so an exception cannot leave the thread with the changed culture.
                    CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                    CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
                        fs.ExtractZip(InputPath, OutPutPath, Filter);
                    }
                    finally
                    {
                        Thread.CurrentThread.CurrentCulture = currentCulture;
                        Thread.CurrentThread.CurrentUICulture = currentUICulture;
                    }
                    // Extraction counts as done once any file of non-zero length exists anywhere
                    // under the output directory.
                    if (IsNotEmptyFileExists(OutPutPath))
                    {
                        extracted = true;
                        break;
                    }

                } while (i++ <= 5);
                if (!extracted)
                {
                    throw new TracedException("Не удалось распаковать архив продукта. Возможно пароль архива не подходит.");
                }
            }
            catch (Exception e)
            {
                // Every failure inside the try, the failed-extraction error above included, is
                // rewrapped as UnzipException with both paths.
                throw new TracedException(rsErrors.UnzipException, InputPath, OutPutPath, e);
            }
            finally
            {
                IFilesCleaner cleaner = null;
                if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
                {
                    cleaner = Controller.Services.GetService<IFilesCleaner>();
                }
                if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Cleaner"))
                {
                    cleaner = (IFilesCleaner)PipeLineArguments["Cleaner"];
                }
                if (cleaner != null)
                {
                    // Files are counted in the parent of the output directory: if it holds exactly
                    // one file, the parent is registered, otherwise the output directory itself.
                    if (Directory.GetFiles(Path.GetDirectoryName(OutPutPath)).Length == 1)
                    {
                        cleaner.AddPath(Path.GetDirectoryName(OutPutPath));
                    }
                    else
                    {
                        cleaner.AddPath(OutPutPath);
                    }
                }
            }

            return OutPutPath;
        }
        #endregion

        protected virtual string GetOutPutPath(ITrainingProduct TrainingProduct, string InputPath)
        {
            return CreateTempDir();
        }

        /// <summary>
        /// Depth-first search that returns true at the first file with non-zero length, checking
        /// subdirectories before the directory's own files; an empty tree gives false.
        /// </summary>
        private bool IsNotEmptyFileExists(string OutPutPath)
        {
            foreach (string dir in Directory.GetDirectories(OutPutPath))
                if (IsNotEmptyFileExists(dir))
                    return true;
            foreach (string cFile in Directory.GetFiles(OutPutPath))
                if (new System.IO.FileInfo(cFile).Length > 0)
                    return true;
            return false;
        }

    }
}
