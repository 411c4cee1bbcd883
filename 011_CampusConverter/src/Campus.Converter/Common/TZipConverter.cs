/*
 * Pipeline step that packs the previous step's directory, or a single file, into TPID.zip in a new
 * temporary directory and returns the archive path. The archive gets the IPasswordGenerator
 * password for the Prefix argument when that service is registered. Its size goes into ZipSize in
 * the pipeline arguments, and the temporary directory is registered with IFilesCleaner. Progress
 * is reported through the start, process and finish events, fed by FastZip's directory and file
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common.Data;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Campus.Catalog.Converter.Common
{
    public class TZipConverter : AbstractProductConverter, IProcessEvent
    {
        private FastZipEvents _EventsObject;
        /// <summary>
        /// Created on first use and reused across calls, so the FastZip callbacks are attached once
        /// per converter instance.
        /// </summary>
        private FastZipEvents EventsObject
        {
            get
            {
                if (_EventsObject == null)
                {
                    _EventsObject = new FastZipEvents();
                    EventsObject.ProcessDirectory += _ProcessDirectoryHandler;
                    EventsObject.ProcessFile = new ProcessFileHandler(_ProcessFileHandler);
                }
                return _EventsObject;
            }
        }
        /// <summary>
        /// Files processed in the current run; reset at the start of each GetData and used as the
        /// progress position.
        /// </summary>
        private int counter;
        private string BaseOutPutPath;
        public override void Initialize(string InitializeString)
        {
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            string Prefix = "";
            if ((PipeLineArguments != null) && (PipeLineArguments.ContainsKey("Prefix")))
            {
                Prefix = (string)PipeLineArguments["Prefix"];
            }
            ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");


            string strInPutFile = ((string)InData);
            BaseOutPutPath = base.CreateTempDir();
            string strOutPutFile = Path.Combine(BaseOutPutPath, TrainingProduct.TPID.ToString() + ".zip");
            // Accepts an existing directory or an existing file; anything else is reported as
            // DirectoryNotFound before any event fires.
            if((!Directory.Exists(strInPutFile))
                &&(!File.Exists(strInPutFile)))
            {
                throw new TracedException(rsErrors.DirectoryNotFound, strInPutFile);
            }

            if (onStart != null)
                onStart(this, null);

            try
            {
                counter = 0;
                string Password = "";
                // Without a registered IPasswordGenerator the password stays empty.
                if (Controller.Services.ContainsService(typeof(IPasswordGenerator)))
                {
                    IPasswordGenerator passGenerator = Controller.Services.GetService<IPasswordGenerator>();
                    Password = passGenerator.Generate(TrainingProduct, Prefix);
                }
                string filter = "";
                bool Recurse = true;

                // CreateZip packs a directory, so a single input file is first copied into its own
                // temporary directory, which is zipped instead.
                if (!Directory.Exists(strInPutFile))
                {
                    string ZipDir = CreateTempDir();
                    File.Copy(strInPutFile, Path.Combine(ZipDir, Path.GetFileName(strInPutFile)));
                    strInPutFile = ZipDir;
                }

                FastZip fz = new FastZip(EventsObject);
                fz.Password = Password;
                ((ZipEntryFactory)fz.EntryFactory).IsUnicodeText = true;
                // Recurse is true and the filter empty, so subfolders are included; entry names
                // are marked as Unicode text by the factory setting above.
                fz.CreateZip(strOutPutFile, strInPutFile, Recurse, filter);

                int zipsize = 0;
                using (FileStream fStream = new FileStream(strOutPutFile, FileMode.Open))
                {
                    // The size is cast to int, so an archive over int.MaxValue bytes would not
                    // fit.
                    zipsize = (int)(fStream.Length);
                }
                if (PipeLineArguments != null)
                {
                    PipeLineArguments["ZipSize"] = zipsize;
                }
            }
            catch (Exception e)
            {
                // Errors are rewrapped as ZipException with the input path and message; onFinish
                // still fires through finally, but the cleaner registration below is skipped.
                throw new TracedException(rsErrors.ZipException, strInPutFile, e.Message, e);
            }
            finally
            {
                if (onFinish != null)
                    onFinish(this, null);
            }
            if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
            {
                Controller.Services.GetService<IFilesCleaner>().AddPath(BaseOutPutPath);
            }
            return strOutPutFile;
        }

        #region Event Handlers
        void _ProcessDirectoryHandler(object sender, DirectoryEventArgs e)
        {
            if (onProcess != null)
                onProcess(this, new TProcessMessageArgs("Сжатие в архив", counter, counter + 10));
        }

        /// <summary>
        /// Each file reports progress from counter to counter + 10 and then advances counter;
        /// directories report the same range without advancing it.
        /// </summary>
        void _ProcessFileHandler(object sender, ScanEventArgs e)
        {
            if (onProcess != null)
                onProcess(this, new TProcessMessageArgs("Сжатие в архив", counter, counter + 10));
            counter++;
        }
        #endregion
        #region IProcessEvent Members

        public event EventHandler onStart;
        public event EventHandler onFinish;
        public event EventHandler<TProcessMessageArgs> onProcess;

        #endregion
    }
}
