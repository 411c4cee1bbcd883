using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Campus.BaseEngine.Interfaces;
using System.Text.RegularExpressions;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Реализация интерфейса сервиса - Утилита очистки временных файлов
    /// </summary>
    public class TFilesCleaner :IFilesCleaner
    {
        private List<string> paths = new List<string>();
        #region обработчик сервиса очистки

        /// <summary>
        /// Добавляет путь к файловой системе, как кандидата на удаление
        /// </summary>
        /// <param name="path"></param>
        public void AddPath(string path)
        {
            // Locked because paths may be registered while ClearAll is running on a pool thread.
            lock (paths)
            {
                paths.Add(path);
            }
        }

        /// <summary>
        /// Удаляет файлы, указанные к удалению
        /// </summary>
        public void ClearAll()
        {
            // Returns at once; deletion runs on a pool thread. The list is not emptied, so a later
            // call tries the same paths again.
            ThreadPool.QueueUserWorkItem(delegate(object o) {
                lock (paths)
                {
                    foreach (string path in paths)
                    {
                        

                        try {
                            // Only paths whose last segment has the 8-4-4-4-12 shape made by
                            // CreateTempDir are deleted; anything else is skipped.
                            if (!Regex.IsMatch(path, @".{8}-.{4}-.{4}-.{4}-.{12}[\\/]?$")) continue;

                            Trace.WriteLine("Удаляю временный путь :" + path);
                            DeletePath(path);
                        }
                        catch (Exception e) {
                            // One failure is logged and the loop goes on with the remaining paths.
                            Trace.TraceWarning("При удалении временного пути '{0}' произошла ошибка.", e.ToString());
                        }

                    }
                }
            });
        }

        /// <summary>
        /// Удаление пути из файловой системы
        /// </summary>
        /// <param name="path"></param>
        public void DeletePath(string path)
        {
            // Если 'path' указывает на файл -- удаляем файл
            if (File.Exists(path))
            {
                // A path that is neither an existing file nor an existing folder is ignored;
                // folders are removed with all their contents.
                File.Delete(path);
            }
            else
                // Если 'path' указывает на каталог, то удаляем каталог рекурсивно.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
        }
        #endregion
    }
}
