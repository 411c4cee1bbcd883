using System;
using System.IO;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// Временный файл: имя во временной папке, удаление при освобождении
    /// </summary>
    public class FileHolder : IDisposable
    {
        public FileHolder(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        /// <summary>
        /// Уникальное имя временного файла с расширением (".doc", ".xml")
        /// </summary>
        public static string GetFileName(string extension)
        {
            return Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), extension);
        }

        public void Dispose()
        {
            if (File.Exists(FileName))
                File.Delete(FileName);
        }
    }
}
