/*
 * Pipeline step that uploads the local file from the previous step to the FTP base address given
 * to Initialize, under a Prefix subfolder from the pipeline arguments, and returns the remote URL.
 * It creates the remote folder first, and it always asks the IFilesCleaner service to delete the
 * local file afterwards.
 */
using System;
using System.IO;
using Campus.BaseEngine.Utils;

using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    public class TFTPUpLoader : AbstractProductConverter
    {
        private string BaseFTPAddress;
        public override void Initialize(string InitializeString)
        {
            BaseFTPAddress = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {
            string Prefix = "";
            if ((PipeLineArguments != null) && (PipeLineArguments.ContainsKey("Prefix")))
            {
                Prefix = (string)PipeLineArguments["Prefix"];
            }
            try
            {
                string Path = System.Text.RegularExpressions.Regex.Replace(BaseFTPAddress, "/$", "") + '/' + Prefix + '/' + System.IO.Path.GetFileName((string)InData);
                var Passwords = this.Controller.Services.GetService<TPasswordManager>();
                string uri = "";
                Uri u = new Uri(Path);
                uri = u.Scheme + "://" + u.Host;
                var PassDescriptior = Passwords.GetDescriptor(uri);
                if(PassDescriptior==null)
                {
                    throw new TracedException("Невозможно найти пароль для ftp. Возможно в конфигурационном файле указан не тот серевр");
                }
                u = new Uri(Path);
                // The folder URL keeps the port and takes the directory of the local path with
                // forward slashes, so /base/p1/42.zip gives /base/p1.
                TFTPHelper.CreateFolder(u.Scheme + "://" +
                   u.Host + (u.Port > 0 ? ":" + u.Port : "") + 
                    System.IO.Path.GetDirectoryName(u.LocalPath).Replace("\\", "/"), PassDescriptior.Login, PassDescriptior.Password);
                TFTPHelper.UpLoadFile(Path, (string)InData, PassDescriptior.Login, PassDescriptior.Password);

                return Path;
            }
            finally
            {
                // Runs whether or not the upload succeeded, so the local file reaches DeletePath
                // in both cases.
                Controller.Services.GetService<IFilesCleaner>().DeletePath((string)InData);
            }
        }
    }
}
