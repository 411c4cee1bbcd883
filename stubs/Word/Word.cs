// Stand-in for MS Word (the COM object Word.Application), as the catalog converters (012, 013) call it through 010's
// late-bound wrappers TWordApplication and TWordDoсument: Documents.Open(FileName), the document's SaveAs(FileName,
// FileFormat, ...) with 0 (a Word 97 .doc), 10 (HTML) or 11 (Word 2003 XML), RemoveSmartTags, Close, and the
// application's Quit. The work is handed on to LibreOffice (Debian's libreoffice-writer-nogui):
// `soffice --headless --convert-to <format> --outdir <temporary folder> <file>`, with a profile of its own in that folder;
// the result is moved to the name asked for, the pictures of an HTML beside it (where its links point). HTML is
// written as Word writes a Russian document, in windows-1251 (characters outside it as numeric references).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Word
{
    /// <summary>
    /// Приложение ворд
    /// </summary>
    public class Application
    {
        public Documents Documents { get; } = new Documents();

        public void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
        }
    }

    /// <summary>
    /// Коллекция документов: открытый документ - его файл, который читает LibreOffice при сохранении
    /// </summary>
    public class Documents
    {
        public Document Open(object FileName)
        {
            return new Document((string)FileName);
        }
    }

    public class Document
    {
        private readonly string fileName;

        public Document(string FileName)
        {
            fileName = Path.GetFullPath(FileName);
        }

        // LibreOffice не пишет умных тегов
        public void RemoveSmartTags()
        {
        }

        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
        }

        /// <summary>
        /// Сохранение в формате FileFormat ворда (wdFormatDocument 0, wdFormatFilteredHTML 10, wdFormatXML 11)
        /// </summary>
        public void SaveAs(object FileName, object FileFormat, params object[] Others)
        {
            string target = Path.GetFullPath((string)FileName);
            string extension, filter;
            switch (Convert.ToInt32(FileFormat))
            {
                case 0: extension = "doc"; filter = "doc:MS Word 97"; break;
                case 10: extension = "html"; filter = "html:HTML (StarWriter)"; break;
                case 11: extension = "xml"; filter = "xml:MS Word 2003 XML"; break;
                default: throw new NotSupportedException("Формат сохранения " + FileFormat + " не поддерживается.");
            }

            string temp = Path.Combine(Path.GetTempPath(), "word" + Guid.NewGuid().ToString("N"));
            string output = Path.Combine(temp, "out");
            try
            {
                var start = new ProcessStartInfo("soffice", string.Format(
                    "-env:UserInstallation=\"{0}\" --headless --convert-to \"{1}\" --outdir \"{2}\" \"{3}\"",
                    new Uri(Path.Combine(temp, "profile")).AbsoluteUri, filter, output, fileName))
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                string messages;
                using (Process soffice = Process.Start(start))
                {
                    messages = soffice.StandardOutput.ReadToEnd() + soffice.StandardError.ReadToEnd();
                    soffice.WaitForExit();
                }
                string result = Path.Combine(output, Path.GetFileNameWithoutExtension(fileName) + "." + extension);
                if (!File.Exists(result))
                    throw new IOException("Документ '" + fileName + "' не сохранен: " + messages.Trim());

                if (extension == "html")
                    File.WriteAllText(result, ToWindows1251(File.ReadAllText(result, Encoding.UTF8)), Encoding.GetEncoding(1251));
                // текст документа ворд пишет в раздел <div class=WordSection1> (его элементы разбирает 012 TScormDocConverter.ParseTest)
                if (extension == "html")
                    File.WriteAllText(result, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(result, Encoding.GetEncoding(1251)),
                        @"(<body[^>]*>)([\s\S]*)(</body>)", "$1<div class=WordSection1>$2</div>$3"), Encoding.GetEncoding(1251));

                // картинки HTML - рядом с ним, как на них ссылается документ
                foreach (string file in Directory.GetFiles(output))
                {
                    string to = file == result ? target : Path.Combine(Path.GetDirectoryName(target), Path.GetFileName(file));
                    File.Delete(to);
                    File.Move(file, to);
                }
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }

        /// <summary>
        /// Текст HTML в кодировке windows-1251: символы вне нее - числовыми ссылками
        /// </summary>
        private static string ToWindows1251(string html)
        {
            Encoding cp1251 = Encoding.GetEncoding(1251);
            var sb = new StringBuilder(html.Length);
            foreach (char c in html.Replace("charset=utf-8", "charset=windows-1251"))
                if (c < 128 || cp1251.GetString(cp1251.GetBytes(new[] { c }))[0] == c)
                    sb.Append(c);
                else
                    sb.Append("&#" + (int)c + ";");
            return sb.ToString();
        }
    }
}
