/*
 * Pipeline command that unpacks a product archive into a new unique temporary directory by running
 * an external 7zip executable, and returns that directory's path. Initialize reads the executable,
 * an argument template and an optional keep-source flag from one tab-separated string. Extract
 * builds the command line from the template, waits for the process and treats a nonzero exit code
 * as failure. Unless told otherwise, it deletes the input file afterwards through the
 * IFilesCleaner service, whether extraction succeeded or not.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils.Settings;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Распаковщик zip-архивов с помощью 7zip
    /// </summary>
    public class T7ZipUnPacker : AbstractProductConverter
    {
        private string ArgsTemplate;

        private string BaseOutPutPath;

        private string _7zipFileName;

        /// <summary>
        /// False by default, so the source archive is deleted unless the third init field is true.
        /// </summary>
        private bool SkipDelete;
        
        #region реализация интерфейса IConvensorOne

        public override void Initialize(string InitializeString)
        {
            // For example, "7z.exe<TAB>x {0} -o{1} -p{2}<TAB>True" gives 7z.exe under the
            // application folder, that template and SkipDelete true. Fewer than two fields throws,
            // and with four or more fields SkipDelete is left unchanged.
            string[] items = InitializeString.Split('\t');
            if (items.Length < 2)
            {
                throw new TracedException("Параметр инициализации команды T7ZipUnPacker должен содержать путь к программе 7zip и шаблон генерации аргументов, части должны быть разделены знаком табуляции. как опция, на последнем месте может стоять признак отмены удаления исходного файла.");
            }

            _7zipFileName = Path.Combine(Application.StartupPath, items[0]);
            ArgsTemplate = items[1];

            if (items.Length == 3)
            {
                SkipDelete = items[2].ToLower() == "true";
            }
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            // The directory is created before the argument check, so it exists, and is registered
            // for cleanup when an IFilesCleaner is available, even if TrainingProduct is null.
            BaseOutPutPath = CreateTempDir();
            
            ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");
            string sIn = (string)InData;
            string sOut = BaseOutPutPath;

            Extract(sIn, sOut, PipeLineArguments);

            return sOut;
        }


        #endregion реализация интерфейса IConvensorOne

        /// <summary>
        /// Распаковка zip-архива
        /// </summary>
        /// <param name="InputPath">Входной файл</param>
        /// <param name="OutPutPath">Выходной файл</param>
        public void Extract(string InputPath, string OutPutPath, Dictionary<string, object> PipeLineArguments)
        {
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
                string sPassword = "";
                if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Password"))
                {
                    sPassword = (string)PipeLineArguments["Password"];
                }

                if (sPassword != null)
                {
                    // Double quotes in the password are backslash-escaped so it can sit inside a
                    // quoted argument in the template.
                    sPassword = sPassword.Replace("\"", "\\\"");
                }

                // Template placeholders: {0} is the input file, {1} the output directory and {2}
                // the password.
                string sArgs = string.Format(ArgsTemplate, InputPath, OutPutPath, sPassword);
                
                Process p = new Process();
                p.StartInfo.FileName = _7zipFileName;
                p.StartInfo.Arguments = sArgs;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                p.WaitForExit();

                if (p.ExitCode != 0)
                {
                    throw new TracedException(rsErrors._7zipDecomressErrorCode, p.ExitCode);
                }
            }
            catch (Exception e)
            {
                // Every failure, including the exit-code exception thrown just above, is rewrapped
                // as UnzipException carrying both paths.
                throw new TracedException(rsErrors.UnzipException, InputPath, OutPutPath, e);
            }
            finally
            {
                if (!SkipDelete)
                {
                    Controller.Services.GetService<IFilesCleaner>().DeletePath(InputPath);
                }
            }
        }

    }
}
