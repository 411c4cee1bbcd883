/*
 * Unpacks a norm-control package and returns the document inside it, together with a
 * TransportService built from the .sff file that comes with it. That service has already checked
 * the document before the result is returned. The byte-array overload writes the bytes to a
 * temporary file and passes that file to the file overload. The file overload checks the archive's
 * entry names first, then extracts it and finds the .sff and .doc* files. It removes the
 * extraction folder whether the check succeeds or throws.
 */
namespace Campus.CheckRequirements.Common {
	using System.IO;

	/// <summary>
	/// Check whether integrity of document
	/// </summary>
	public class Integrity {
        public struct Result
        {
            public byte[] Document;
            public TransportService Description;
            public Result(byte[] Document, TransportService Description)
            {
                this.Document = Document;
                this.Description = Description;
            }
        }

        /// <summary>
        /// The temporary file is deleted in finally, even when the check throws.
        /// </summary>
        public static Result Check(byte[] fileBytes, string zipExePath = "")
        {
	        string tmpFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".7z");
	        try
	        {
	            using (var stream = new FileStream(tmpFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
	            {
	                stream.Write(fileBytes, 0, fileBytes.Length);
	            }
	            return Check(tmpFileName, zipExePath);
	        }
	        finally
	        {
	            File.Delete(tmpFileName);
	        }
	    }

        public static Result Check(string FileName, string zipExePath = "")
        {
            string plainFileName = SerialDS.TmpPath + Path.GetRandomFileName();
            SerialDS.CopyRetrance(FileName, plainFileName); // пакет - архив 7z, сложенный по модулю 2 с паролем
            var extractor = new SevenZip.SevenZipExtractor(plainFileName, SerialDS.Password);
            string extractDir = SerialDS.TmpPath;
            // Each entry path is resolved against the extraction folder. Any entry that lands
            // outside it, such as one starting with ..\, rejects the package before anything is
            // extracted.
            string extractRoot = Path.GetFullPath(extractDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var entry in extractor.ArchiveFileData)
            {
                string target = Path.GetFullPath(Path.Combine(extractDir, entry.FileName));
                if (!target.StartsWith(extractRoot, System.StringComparison.OrdinalIgnoreCase))
                    throw new InvalidSFFIntegrityException("Нарушена целостность файла Нормоконтроля ");
            }
            // The decoded copy is used only for this listing. Extraction below works from the
            // original file through SerialDS.Unzip.
            File.Delete(plainFileName);
            string[] Files = SerialDS.Unzip(FileName, zipExePath);
            if (Files.Length == 0)
                throw new InvalidSFFIntegrityException("Нарушена целостность файла Нормоконтроля ");

            // Only the folder of the first extracted file is searched, and only the first match of
            // each pattern is used. That whole folder is deleted recursively in finally.
            string Dir = Path.GetDirectoryName(Files[0]);
            try
            {
                string FileSFF = string.Empty;
                string[] Sffs = Directory.GetFiles(Dir, "*.sff");
                if (Sffs.Length > 0)
                    FileSFF = Sffs[0];
                if (FileSFF.Length == 0)
                    throw new InvalidIntegrityException("В файле нормоконтроля отсутствует поле целостности");

                string DocFile = string.Empty;
                Sffs = Directory.GetFiles(Dir, "*.doc*");
                if (Sffs.Length > 0)
                    DocFile = Sffs[0];

                if (DocFile.Length == 0)
                    throw new InvalidIntegrityException("В файле нормоконтроля отсутствует поле документа");

                TransportService SFF = new TransportService(FileSFF, zipExePath);
                SFF.Check(DocFile);
                byte[] Doc = null;
                using (FileStream Fs = new FileStream(DocFile, FileMode.Open, FileAccess.Read))
                {
                    Doc = new byte[Fs.Length];
                    Fs.Read(Doc, 0, Doc.Length);
                }

                return new Result(Doc, SFF);
            }
            finally
            {
               Directory.Delete(Dir, true);
            }
        }
    }
}
