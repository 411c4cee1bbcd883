/*
 * Pipeline step that downloads the FTP file named by the previous step's output into a temporary
 * directory and returns the local path. Credentials come from TPasswordManager by scheme and host,
 * and the file or its directory is handed to a files cleaner for later removal.
 */
using System;
using System.IO;
using Campus.BaseEngine.Utils;

using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    public class TFTPLoader : AbstractProductConverter
    {
        private string BaseFTPAddress;
        public override void Initialize(string InitializeString)
        {
            BaseFTPAddress = InitializeString;
        }
        public override object GetData(ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {
            string Path = ((string)InData).Replace("\r\n", "");

            string ResultFileName = System.IO.Path.Combine(CreateTempDir(), System.IO.Path.GetFileName(Path));
            File.Delete(ResultFileName);

            var Passwords = this.Controller.Services.GetService<TPasswordManager>();
            string uri = "";
            Uri u = new Uri(Path);
            uri = u.Scheme + "://" + u.Host;
            var PassDescriptior = Passwords.GetDescriptor(uri);

            TFTPHelper.LoadFile(Path, ResultFileName, PassDescriptior.Login, PassDescriptior.Password);

            IFilesCleaner cleaner = null;
            if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
            {
                cleaner = Controller.Services.GetService<IFilesCleaner>();
            }
            // A Cleaner passed in the pipeline arguments takes precedence over the registered
            // IFilesCleaner service.
            if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Cleaner"))
            {
                cleaner = (IFilesCleaner)PipeLineArguments["Cleaner"];
            }
            if (cleaner != null)
            {
                // If the temporary directory holds only the downloaded file, the whole directory
                // is registered; otherwise only the file is.
                if (System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(ResultFileName)).Length == 1)
                {
                    cleaner.AddPath(System.IO.Path.GetDirectoryName(ResultFileName));
                }
                else
                {
                    cleaner.AddPath(ResultFileName);
                }
            }

            return ResultFileName;
        }
    }
}
