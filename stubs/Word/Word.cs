// Stand-in for MS Word (the COM object Word.Application), as the catalog converters (012, 013) call it through 010's
// late-bound wrappers TWordApplication and TWordDoсument: Documents.Open(FileName), the document's SaveAs(FileName,
// FileFormat, ...) with 0 (a Word 97 .doc), 10 (HTML) or 11 (Word 2003 XML), RemoveSmartTags, Close, and the
// application's Quit. The work is handed on to LibreOffice (Debian's libreoffice-writer-nogui):
// `soffice --headless --convert-to <format> --outdir <temporary folder> <file>`, with a profile of its own in that folder;
// the result is moved to the name asked for, the pictures of an HTML beside it (where its links point). HTML is
// written as Word writes a Russian document, in windows-1251 (characters outside it as numeric references), its body's
// content in the section <div class="WordSection1">, which the converters read the document's elements from. In Word 2003
// XML a paragraph's style is written as Word writes it, which the converters read (a heading's level, a paragraph with
// no style): LibreOffice gives every paragraph an automatic style (P1, P2, ...) over its own (Heading_20_1, Standard, ...);
// Word names a heading's style (Heading1) and writes no w:pStyle for a Normal paragraph. A Word 2003 XML document
// (Word opens it by its root; LibreOffice without an XML declaration only with its filter named) goes through a flat ODT
// where its headings (paragraphs of an outline level) get LibreOffice's heading styles, so that they stay headings
// (<hN> in HTML) as in Word; LibreOffice's Word 2003 XML import gives them styles of their own (w<styleId>).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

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
            string filter;
            switch (Convert.ToInt32(FileFormat))
            {
                case 0: filter = "doc:MS Word 97"; break;
                case 10: filter = "html:HTML (StarWriter)"; break;
                case 11: filter = "xml:MS Word 2003 XML"; break;
                default: throw new NotSupportedException("Формат сохранения " + FileFormat + " не поддерживается.");
            }

            string temp = Path.Combine(Path.GetTempPath(), "word" + Guid.NewGuid().ToString("N"));
            string output = Path.Combine(temp, "out");
            try
            {
                string source = fileName;
                // документ WordML ворд узнает по корню, LibreOffice без объявления xml - только по фильтру; его заголовки
                // (абзацы уровня структуры) ворд сохраняет заголовками (h1 в HTML), LibreOffice - только абзацы своих
                // стилей заголовков: документ - через плоский ODT, где заголовкам дан стиль Heading N
                if (File.ReadAllText(fileName).Contains("<w:wordDocument"))
                {
                    source = Soffice(fileName, "--infilter=\"MS Word 2003 XML\" ", "fodt", Path.Combine(temp, "flat"), temp);
                    string flat = Regex.Replace(File.ReadAllText(source), "<text:h text:style-name=\"[^\"]*\" text:outline-level=\"(\\d)\"",
                        "<text:h text:style-name=\"Heading_20_$1\" text:outline-level=\"$1\"");
                    for (int level = 1; level <= 9; level++)
                        flat = flat.Replace("<office:styles>", "<office:styles><style:style style:name=\"Heading_20_" + level
                            + "\" style:display-name=\"Heading " + level + "\" style:family=\"paragraph\" style:default-outline-level=\"" + level + "\"/>");
                    File.WriteAllText(source, flat);
                }
                string result = Soffice(source, "", filter, output, temp);

                if (filter.StartsWith("xml"))
                    WriteParagraphStylesAsWord(result);
                if (filter.StartsWith("html"))
                {
                    // ссылки на файлы вне временной папки результата (не картинки рядом с ним) LibreOffice пишет относительно нее: полным адресом
                    string html = Regex.Replace(File.ReadAllText(result, Encoding.UTF8), "(href|src)=\"([^\"#:]+)\"", link =>
                        Path.GetDirectoryName(Path.GetFullPath(Path.Combine(output, Uri.UnescapeDataString(link.Groups[2].Value)))) == output ? link.Value
                            : link.Groups[1].Value + "=\"" + new Uri(new Uri(output + "/"), link.Groups[2].Value).AbsoluteUri + "\"");
                    // ворд пишет содержимое тела в раздел <div class=WordSection1>, по нему идет разбор (TScormDocConverter.ParseTest)
                    File.WriteAllText(result, ToWindows1251(Regex.Replace(html, "<body[^>]*>", "$0<div class=\"WordSection1\">")
                        .Replace("</body>", "</div></body>")), Encoding.GetEncoding(1251));
                }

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
        /// soffice --convert-to: файл результата в папке output (имя - как у источника, расширение - формата)
        /// </summary>
        private static string Soffice(string source, string input, string filter, string output, string temp)
        {
            var start = new ProcessStartInfo("soffice", string.Format(
                "-env:UserInstallation=\"{0}\" --headless {1}--convert-to \"{2}\" --outdir \"{3}\" \"{4}\"",
                new Uri(Path.Combine(temp, "profile")).AbsoluteUri, input, filter, output, source))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            string messages;
            using (Process soffice = Process.Start(start))
            {
                messages = soffice.StandardOutput.ReadToEnd() + soffice.StandardError.ReadToEnd();
                soffice.WaitForExit();
            }
            string result = Path.Combine(output, Path.GetFileNameWithoutExtension(source) + "." + filter.Split(':')[0]);
            if (!File.Exists(result))
                throw new IOException("Документ '" + source + "' не сохранен: " + messages.Trim());
            return result;
        }

        /// <summary>
        /// Стили абзацев WordML, как их пишет ворд: у заголовка - HeadingN, у остальных абзацев w:pStyle нет
        /// </summary>
        private static void WriteParagraphStylesAsWord(string file)
        {
            const string w = "http://schemas.microsoft.com/office/word/2003/wordml";
            var doc = new XmlDocument();
            doc.Load(file);
            var nm = new XmlNamespaceManager(doc.NameTable);
            nm.AddNamespace("w", w);
            foreach (XmlElement pStyle in doc.SelectNodes("//w:p/w:pPr/w:pStyle", nm))
            {
                // автоматический стиль LibreOffice (скрытый) - над своим стилем
                string style = pStyle.GetAttribute("val", w);
                var basedOn = (XmlElement)doc.SelectSingleNode("//w:styles/w:style[@w:styleId='" + style + "' and w:hidden]/w:basedOn", nm);
                Match heading = Regex.Match(basedOn != null ? basedOn.GetAttribute("val", w) : style, @"^Heading_20_(\d)$");
                if (heading.Success)
                    pStyle.SetAttribute("val", w, "Heading" + heading.Groups[1].Value);
                else
                    pStyle.ParentNode.RemoveChild(pStyle);
            }
            doc.Save(file);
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
