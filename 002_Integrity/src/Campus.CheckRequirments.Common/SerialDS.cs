using System;
using System.Text;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Campus.CheckRequirements.Common
{
    /// <summary>
    /// Archives DataSets and files with 7-Zip under a password, then XORs the whole archive with
    /// the password bytes. All intermediate files live in a fresh folder per call.
    /// </summary>
    public class SerialDS
    {
        /// <summary>
        /// Сериализация DataSet в файл с помощью 7-zip
        /// </summary>
		/// <param name="ds">
        /// Ссылка на DataSet
		/// </param>
		/// <param name="FileName">
        /// Полное имя файла, включая путь
		/// </param>
		public static void Serialize(DataSet ds, string FileName)
        {
            // The folder path ends with a separator, so file names are appended to it directly.
            string TempPath = CreateTmpFolder();
            string xmlFileName = ds.DataSetName + ".xml";
            try
            {
                // The XML is written without schema. DeSerialize reads it with IgnoreSchema, so
                // the target DataSet must already define the tables and columns.
                SaveToFile(ds, TempPath + xmlFileName);
                string batFileName = TempPath + "zip.bat";
                // The script uses relative names (tmp.7z and the XML file). They resolve only
                // because ExecuteProcess runs it with TempPath as the working directory.
                CreateBatFile(batFileName,
                  new string[] { "@echo off", "\"" + ZipExeFileName + "\">nul a -y -p" 
                                    + Password + " tmp.7z " + xmlFileName});
                ExecuteProcess(TempPath, "zip.bat");
                // The XOR is applied after archiving. DeSerialize and Unzip undo it with the same
                // call, because XOR with the same key twice restores every byte.
                CopyRetrance(TempPath + "tmp.7z", FileName);
            }
            finally
            {
                // Runs on failure too, so the unarchived XML never outlives the call.
                Directory.Delete(TempPath, true);
            }
        }
        /// <summary>
        /// Сериализация DataSet в файл с помощью 7-zip
        /// </summary>
		/// <param name="ds">
        /// Ссылка на DataSet
		/// </param>
		/// <param name="FileName">
        /// Полное имя файла, включая путь
		/// </param>
        /// <param name="Zip7zExePath">
        /// Путь к 7z.exe
        /// </param>
		public static void Serialize(DataSet ds, string FileName, string Zip7zExePath)
        {
            string TempPath = CreateTmpFolder();
            string xmlFileName = ds.DataSetName + ".xml";
            try
            {
                SaveToFile(ds, TempPath + xmlFileName);
                string batFileName = TempPath + "zip.bat";
                // Zip7zExePath is a directory. Null or empty falls back to 7z.exe next to this
                // assembly.
                CreateBatFile(batFileName,
                  new string[] { "@echo off", "\"" + (String.IsNullOrEmpty(Zip7zExePath) ? ZipExeFileName : Path.Combine(Zip7zExePath, "7z.exe")) + "\">nul a -y -p" 
                                    + Password + " tmp.7z " + xmlFileName});
                ExecuteProcess(TempPath, "zip.bat");
                CopyRetrance(TempPath + "tmp.7z", FileName);
            }
            finally
            {
                Directory.Delete(TempPath, true);
            }
        }
		/// <summary>
		/// Десериализация DataSet из файла с помощью 7-zip
		/// </summary>
		/// <param name="ds">
		/// Ссылка на DataSet
		/// </param>
		/// <param name="FileName">
		/// Полное имя файла, включая путь
		/// </param>
		/// <param name="Zip7zExePath">
		/// Каталог, содержащий 7z.exe
		/// </param>
		public static void DeSerialize(DataSet ds, string FileName, string Zip7zExePath = "")
        {
            string archiverPath = String.IsNullOrEmpty(Zip7zExePath) ?
                ZipExeFileName :
                Path.Combine(Zip7zExePath, "7z.exe");
            string TempPath = CreateTmpFolder();
            try
            {
                try
                {
                    // Reverses the XOR that Serialize applied before the archive is handed to
                    // 7-Zip.
                    CopyRetrance(FileName, TempPath + "tmp.7z");
                    string batFileName = TempPath + "unzip.bat";
                    // "e" extracts without stored folders, so the XML lands directly in TempPath.
                    CreateBatFile(batFileName,
                      new string[] { "@echo off", "\"" + archiverPath + "\">nul e -y -p"
                                        + Password + " tmp.7z" });
                    ExecuteProcess(TempPath, "unzip.bat");
                    string[] xmlFileNames = Directory.GetFiles(TempPath, "*.xml");
                    // Only the first file returned is read, because the loop returns after it.
                    foreach (string xmlFileName in xmlFileNames)
                    {
                        ds.ReadXml(xmlFileName, XmlReadMode.IgnoreSchema);
                        return;
                    }
                    // Reached only when extraction produced no XML file.
                    throw new FileNotFoundException("Архив не содержит xml-файла", FileName);
                }
                catch (Exception err)
                {
                    // Every failure is rethrown as a plain Exception with the message only. The
                    // original type and stack trace are not kept, so callers cannot catch
                    // FileNotFoundException here.
                    throw new Exception(err.Message);
                }
            }
            finally
            {
                Directory.Delete(TempPath, true);
            }
        }
        /// <summary>
        /// Упаковка файлов в архив с паролем
        /// </summary>
        /// <param name="FileNames">Список имён файлов для архивации</param>
        /// <param name="FileName">Файл архива</param>
        public static void Zip(string[] FileNames, string FileName)
        {
            string TempPath = CreateTmpFolder();
            try
            {
                string fns = string.Empty;
                // Files sharing a leaf name overwrite each other in the temp folder (the later one
                // wins), and the name is listed twice.
                foreach (string fn in FileNames)
                {
                    string lfn = Path.GetFileName(fn);
                    File.Copy(fn, TempPath + lfn, true);
                    // Names are quoted so spaces survive. For example, a.txt and "b c.txt" give
                    // fns = ` "a.txt" "b c.txt"`.
                    fns = fns + " \"" + lfn + "\"";
                }

                string batFileName = TempPath + "zip.bat";
                // Always uses 7z.exe next to this assembly; there is no path override here.
                CreateBatFile(batFileName,
                    new string[] { "@echo off", "\"" + ZipExeFileName + "\">nul a -y -p"
                                        + Password + " tmp.7z" + fns });
                ExecuteProcess(TempPath, "zip.bat");
                CopyRetrance(TempPath + "tmp.7z", FileName);
            }
            finally
            {
                Directory.Delete(TempPath, true);
            }
        }
        /// <summary>
        /// Распаковка архива с паролем
        /// </summary>
        /// <param name="fileName">Файл архива</param>
        /// <param name="zipExePath">Каталог, содержащий 7z.exe</param>
        /// <returns>Полные имена распакованных файлов</returns>
        public static string[] Unzip(string fileName, string zipExePath = "")
        {
            string archiverPath = String.IsNullOrEmpty(zipExePath) ?
                ZipExeFileName :
                Path.Combine(zipExePath, "7z.exe");
            string TempPath = CreateTmpFolder();
            try
            {
                CopyRetrance(fileName, TempPath + "tmp.7z");

                string batFileName = TempPath + "unzip.bat";
                CreateBatFile(batFileName,
                  new string[] { "@echo off", "\"" + archiverPath + "\">nul e -y -p"
                                    + Password + " tmp.7z" });
                ExecuteProcess(TempPath, "unzip.bat");
                // Removing the script and archive leaves only the extracted files for GetFiles.
                File.Delete(TempPath + "unzip.bat");
                File.Delete(TempPath + "tmp.7z");

                // On success the temp folder is kept, because the returned paths point into it.
                // The caller owns it and must delete it.
                string[] ret = Directory.GetFiles(TempPath);
                return ret;
            }
            catch (Exception)
            {
                // On failure the folder is removed before rethrowing.
                Directory.Delete(TempPath, true);
                throw;
            }
        }

        /// <summary>
        /// Путь к временному каталогу
        /// </summary>
        public static string TmpPath { get { return GetQualifiedPath(Path.GetTempPath()); } }
        /// <summary>
        /// Пароль сериализованного набора данных
        /// </summary>
        /// <returns>Текст пароля</returns>
        internal static string Password { get { return "ARCHIVE_PASSWORD_PLACEHOLDER"; } }
        /// <summary>
        /// Полное имя программы 7-zip
        /// </summary>
        private static string ZipExeFileName { get { return GetQualifiedPath(Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location)) + @"7z.exe"; } }
        /// <summary>
        /// Заглушка простого копирования файла до и после преобразования
        /// </summary>
        /// <param name="buff">Содержимое файла</param>
        /// <returns>Содержимое файла</returns>
        private static byte[] RetranceEmpty(byte[] buff) { return buff; }

        private delegate byte[] Retrance(byte[] buff);
        /// <summary>
        /// Побитовое сложение по модулю 2 содержимого архива с паролем
        /// </summary>
        /// <param name="buff">Содержимое файла</param>
        /// <returns>Содержимое файла</returns>
        private static byte[] RetranceXorPassword(byte[] buff)
        {
            // The key is the UTF-16 bytes of the password, two per character. It repeats
            // cyclically: byte i uses pwd[i % pwd.Length].
            byte[] pwd = Encode(Password, System.Text.Encoding.Unicode);
            byte[] ret = new byte[buff.Length];
            for (int i = 0; i < buff.Length; i++)
            {
                // XOR is its own inverse, so this one function both encodes and decodes.
                ret[i] = (byte)(buff[i] ^ pwd[i % pwd.Length]);
            }

            return ret;
        }
        /// <summary>
        /// Копирование с преобразованием
        /// </summary>
        /// <param name="SourceFileName">Исходный файл</param>
        /// <param name="TargetFileName">Конечный файл</param>
        /// <param name="retrance">Функция преобразования</param>
        private static void Copy(string SourceFileName, string TargetFileName, Retrance retrance)
        {
            using(var file0 = new FileStream(SourceFileName, FileMode.Open, FileAccess.Read))
            {
                // The whole file is held in memory, and its length must fit in an int.
                int len = (int)file0.Length;
                byte[] buff = new byte[len];
                file0.Read(buff, 0, len);
                using(var file = new FileStream(TargetFileName, FileMode.Create))
                {
                    // The output is written with the input's length, so a transform must keep the
                    // length unchanged.
                    file.Write(retrance(buff), 0, len);
                }
            }
        }
        /// <summary>
        /// Копирование с применением побитового сложения по модулю 2 с паролем {Copy(,, RetranceXorPassword)}
        /// </summary>
        /// <param name="SourceFileName">Исходный файл</param>
        /// <param name="TargetFileName">Конечный файл</param>
        internal static void CopyRetrance(string SourceFileName, string TargetFileName)
        {
            Copy(SourceFileName, TargetFileName, RetranceXorPassword);
        }
        /// <summary>
        /// Запуск консольной программы с ожиданием окончания
        /// </summary>
        /// <param name="TempPath">Начальная папка</param>
        /// <param name="FileName">Имя файла консольной программы</param>
        private static void ExecuteProcess(string TempPath, string FileName)
        {
            // Blocks until the script ends. The exit code is not read, so success shows only in
            // the files the script leaves behind.
            using (Process p = new Process())
            {
                p.StartInfo.WorkingDirectory = TempPath;
                p.StartInfo.FileName = Path.DirectorySeparatorChar == '\\' ? FileName : "sh"; // пакетный файл вне Windows выполняет sh
                p.StartInfo.Arguments = Path.DirectorySeparatorChar == '\\' ? "" : FileName;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                p.WaitForExit();
            }
        }
        /// <summary>
        /// Создание пакетного файла
        /// </summary>
        /// <param name="FileName">Имя сохраняемого файла</param>
        /// <param name="Body">Содержимое файла в строковом варианте</param>
        private static void CreateBatFile(string FileName, string[] Body)
        {
            // Lines are joined with Environment.NewLine and stored in code page 866.
            SaveToFile(Encode(string.Join(Environment.NewLine, Body), Encoding.GetEncoding(866)), FileName);
        }
        /// <summary>
        /// Перекодирует строку в массив байт
        /// </summary>
        /// <param name="Str">Исходная строка</param>
        /// <param name="encoding">Кодировка</param>
        /// <returns>Массив байт</returns>
        private static byte[] Encode(string Str, Encoding encoding)
        {
            Encoder enc1251 = encoding.GetEncoder();
            char[] s1251 = Str.ToCharArray();
            byte[] ret = new byte[enc1251.GetByteCount(s1251, 0, s1251.Length, true)];
            // flush = true makes the encoder emit everything in this one call.
            enc1251.GetBytes(s1251, 0, s1251.Length, ret, 0, true);
            return ret;
        }
        /// <summary>
        /// Возвращает путь завершённый обратным слэшем
        /// </summary>
        /// <param name="path">Путь</param>
        public static string GetQualifiedPath(string path)
        {
            // Appends the separator only when missing. On Windows "C:\Temp" gives "C:\Temp\", and
            // "C:\Temp\" is unchanged.
            return path + (path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" : Path.DirectorySeparatorChar.ToString());
        }
        /// <summary>
        /// Запись набора данных ds в файл FileName
        /// </summary>
        /// <param name="ds">ссылка на набор данных</param>
        /// <param name="FileName">имя файла</param>
        private static void SaveToFile(DataSet ds, string FileName)
        {
            ds.WriteXml(FileName, XmlWriteMode.IgnoreSchema);
        }
        /// <summary>
        /// Запись массива байтов в файл
        /// </summary>
        /// <param name="Buff">массив байтов</param>
        /// <param name="FileName">имя файла</param>
        private static void SaveToFile(byte[] Buff, string FileName)
        {
            using (FileStream file = new FileStream(FileName, FileMode.Create))
                file.Write(Buff, 0, Buff.Length);
        }
        /// <summary>
        /// Создание временного каталога
        /// </summary>
        private static string CreateTmpFolder()
        {
            // A new GUID per call, so concurrent calls never share a folder.
            string TempPath = GetQualifiedPath(TmpPath + Guid.NewGuid().ToString());
            Directory.CreateDirectory(TempPath);
            return TempPath;
        }
	}
}
