using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Campus.Catalog.PasswordGenerator;
using Campus.Learning.Common.Data;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Конвертер каталога (011-013) с его старта: Campus.Catalog.Converter.exe с поставляемым App.config во временной папке
    /// с каталогом catalog.sga (схема 015 и продукты примера examples/CatalogConverter/products.sql).
    /// </summary>
    public class CatalogConverterTests : IDisposable
    {
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "cc" + Guid.NewGuid().ToString("N"));
        private readonly string Examples;

        public CatalogConverterTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, root = bin;
            while (!Directory.Exists(Path.Combine(root, "examples")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            Examples = Path.Combine(root, "examples", "CatalogConverter");
            Directory.CreateDirectory(Path.Combine(Dir, "tmp"));
            LicProfile.CreateDb(Path.Combine(Dir, "catalog.sga"), Path.Combine(bin, "Schema", "catalog.sql"), Path.Combine(Examples, "products.sql"));
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        private string Run(int tpid, string input, int exitCode = 0)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Campus.Catalog.Converter.exe") + "\" " + tpid + " \"" + input + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Dir, StandardOutputEncoding = Encoding.UTF8 };
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(Dir, "tmp"); // временные папки команд
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == exitCode, output);
                return output;
            }
        }

        /// <summary>
        /// Архив результата, распакованный паролем продукта; скрипт продукта хранит тот же пароль
        /// </summary>
        private string Unzip(string output, int tpid)
        {
            var product = new NorlavexProgressRegister().TrainingProduct.NewTrainingProductRow();
            product.TPID = tpid;
            product.TPCode = "TP" + tpid;
            string password = new TPasswordGenerator(null).Generate(product, "internal");
            string zip = Regex.Match(output, "Результат: (.*)").Groups[1].Value.Trim(), dir = Path.Combine(Dir, "out" + tpid);
            Assert.Contains("ZipSize: " + new FileInfo(zip).Length, output);
            new FastZip { Password = password }.ExtractZip(zip, dir, "");
            Assert.Equal("var ZipPassword = '" + Convert.ToBase64String(Encoding.Unicode.GetBytes(password)) + "'",
                File.ReadAllText(Path.Combine(dir, "ProductScript.js"), Encoding.Unicode));
            return dir;
        }

        private string CopyLecture()
        {
            string dir = Path.Combine(Dir, "lecture");
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(Path.Combine(Examples, "lecture")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            return dir;
        }

        [Fact]
        public void SlideLectureBecomesSlidesInTimeOrder()
        {
            string lecture = CopyLecture();
            var random = new Random(1);
            using (var bitmap = new Bitmap(500, 400)) // слайд больше 70 КБ сжимается
            {
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                bitmap.Save(Path.Combine(lecture, "s4.jpg"), ImageFormat.Jpeg);
            }
            File.AppendAllText(Path.Combine(lecture, "lection.USSF"), "s4.jpg||30\r\n");

            string product = Unzip(Run(102, lecture), 102);
            XDocument storage = XDocument.Load(Path.Combine(product, "dsStorage.xml"));
            var slides = storage.Root.Elements("Slide").ToDictionary(s => s.Element("NodeID").Value);
            Assert.Equal(new[] { "s1.jpg:0", "s4.jpg:30", "s2.jpg:60", "s3.jpg:120" }, storage.Root.Elements("Node")
                .Where(n => slides.ContainsKey(n.Element("NodeID").Value)).OrderBy(n => (int)n.Element("OrderNumber"))
                .Select(n => slides[n.Element("NodeID").Value]).Select(s => s.Element("SlideFileName").Value + ":" + s.Element("SlideSecond").Value));
            Assert.True(new FileInfo(Path.Combine(product, "s4.jpg")).Length < new FileInfo(Path.Combine(lecture, "s4.jpg")).Length);
            Assert.False(File.Exists(Path.Combine(product, "lection.USSF")));
        }

        [Theory]
        [InlineData("Lection\r\ns1.jpg|0\r\n", null, "Неверное представление данных в файле " + "{0}lection.USSF")]
        [InlineData("Lection\r\ns1.jpg||0\r\n", "<USST><Q><QN>1</QN><BTM>100</BTM></Q></USST>", "Неверное представление тайминга в файле {0}lection.USST: 100")]
        [InlineData("Lection\r\ns1.jpg||0\r\n", "<USST />", "Неверное представление данных в файле {0}lection.USST")]
        [InlineData("Lection\r\ns1.jpg||0\r\n", "<USST><Q><QN>x</QN><BTM>1:00</BTM></Q></USST>", "Неверное значение Qnumber x")]
        [InlineData("Lection\r\ns1.jpg||0\r\n", "<USST><Q><QN>3</QN><BTM>1:00</BTM></Q></USST>", "Индекс 3 вне диапазона 1 - 0 для итоговых вопросов")]
        public void WrongTimingFileGivesItsError(string ussf, string usst, string error)
        {
            string lecture = CopyLecture();
            File.WriteAllText(Path.Combine(lecture, "lection.USSF"), ussf);
            if (usst != null)
                File.WriteAllText(Path.Combine(lecture, "lection.USST"), usst);
            Assert.Contains(string.Format(error, lecture + "/"), Run(102, lecture, 1));
        }

        /// <summary>
        /// Документ Word из текста примера examples/CatalogConverter/test, как в README (soffice); замена - тип узла
        /// </summary>
        private string WordDocument(string type = "5")
        {
            string html = Path.Combine(Dir, "тест.html"), doc = Path.Combine(Dir, "test");
            File.WriteAllText(html, File.ReadAllText(Path.Combine(Examples, "test", "тест.html")).Replace("<td>тип</td><td>5</td>", "<td>тип</td><td>" + type + "</td>")
                .Replace("href=\"звук/", "href=\"" + new Uri(Path.Combine(Examples, "test", "звук")).AbsoluteUri + "/")); // звук примера
            using (Process soffice = Process.Start(new ProcessStartInfo("soffice", "-env:UserInstallation=" + new Uri(Path.Combine(Dir, "lo")).AbsoluteUri
                + " --headless --convert-to doc:\"MS Word 97\" --outdir \"" + doc + "\" \"" + html + "\"") { UseShellExecute = false }))
                soffice.WaitForExit();
            return doc;
        }

        [Fact]
        public void WordTestBecomesProductWithItsPictureAndSound()
        {
            string product = Unzip(Run(101, WordDocument()), 101);
            XElement storage = XDocument.Load(Path.Combine(product, "dsStorage.xml")).Root;
            var types = storage.Elements("NodeType").ToDictionary(t => t.Element("NodeTypeID").Value, t => t.Element("TypeName").Value);
            var nodes = storage.Elements("Node").ToDictionary(n => n.Element("NodeID").Value, n => n.Element("Caption").Value);
            Assert.Equal(new[] { "группа Алгебра ", "1 Сложение Алгебра", "2 Четные числа Алгебра", "группа Геометрия ", "3 Фигуры и углы Геометрия",
                "4 Название фигуры Геометрия", "5 По числу сторон Геометрия", "htmltext Треугольник Геометрия" },
                storage.Elements("Node").Select(n => types[n.Element("NodeTypeID").Value] + " " + n.Element("Caption").Value + " " + (n.Element("ParentNodeID") == null ? "" : nodes[n.Element("ParentNodeID").Value])));
            Assert.Equal("TP101 Математика true", string.Join(" ", new[] { "TPCode", "DiscipName", "IsPT1" }.Select(c => storage.Element("Product").Element(c).Value)));
            Assert.Equal(new[] { "Сложение: 4 true", "Сложение: 5 false", "Сложение: 22 false", "Четные числа: 2 true", "Четные числа: 4 true", "Четные числа: 3 false",
                "Фигуры и углы: Треугольник 3", "Фигуры и углы: Квадрат 4", "Название фигуры: треугольник 0",
                "По числу сторон: треугольник 0", "По числу сторон: квадрат 1", "По числу сторон: пятиугольник 2" },
                storage.Elements("Answer").Select(a => nodes[a.Element("NodeID").Value] + ": " + string.Join(" ",
                    a.Elements().Where(e => e.Name != "AnswerID" && e.Name != "NodeID").Select(e => e.Value.Trim()))));
            // картинка документа - в images/, звук по ссылке - mp3 (lame) в папке своего имени
            string text = storage.Element("TextData").Element("HTMLText").Value;
            string picture = Regex.Match(text, "src=\"(images/[^\"]+)\"").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(product, picture)), text);
            Assert.Contains("href=\"звук\\сигнал.mp3\"", text);
            byte[] mp3 = File.ReadAllBytes(Path.Combine(product, "звук", "сигнал.mp3"));
            Assert.True(mp3[0] == 0xFF || Encoding.ASCII.GetString(mp3, 0, 3) == "ID3");
        }

        [Fact]
        public void WordTestNodeOfUnknownTypeEndsTheRun()
        {
            Assert.Contains("Для узлов типа '6' не задан загрузчик", Run(101, WordDocument("6"), 1));
        }

        [Fact]
        public void BrokenSlideEndsTheRunWithItsError()
        {
            string lecture = CopyLecture();
            File.WriteAllBytes(Path.Combine(lecture, "broken.jpg"), Enumerable.Repeat((byte)1, 80 * 1024).ToArray()); // не JPEG
            File.AppendAllText(Path.Combine(lecture, "lection.USSF"), "broken.jpg||30\r\n");
            Assert.Contains("При конвертации картинки '" + Path.Combine(lecture, "broken.jpg") + "' произошла ошибка.", Run(102, lecture, 1));
        }

        /// <summary>
        /// Документ Word из HTML примера examples/CatalogConverter, как в README (soffice), в папке folder под именем name
        /// </summary>
        private string ExampleDocument(string example, string folder, string name, string text = null, string newText = null)
        {
            string html = Path.Combine(Examples, example + ".html");
            if (text != null) // пример с измененным текстом
                File.WriteAllText(html = Path.Combine(Dir, example + ".html"), File.ReadAllText(Path.Combine(Examples, example + ".html")).Replace(text, newText));
            using (Process soffice = Process.Start(new ProcessStartInfo("soffice", "-env:UserInstallation=" + new Uri(Path.Combine(Dir, "lo")).AbsoluteUri
                + " --headless --convert-to doc:\"MS Word 97\" --outdir \"" + folder + "\" \"" + html + "\"") { UseShellExecute = false }))
                soffice.WaitForExit();
            File.Move(Path.Combine(folder, example + ".doc"), Path.Combine(folder, name));
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// Вопросы продукта: "группа/узел: текст ответы" (выбор: текст+/-, соответствие: текст1=текст2, открытый: текст@Position)
        /// </summary>
        private static string[] Questions(string product)
        {
            XElement storage = XDocument.Load(Path.Combine(product, "dsStorage.xml")).Root;
            var nodes = storage.Elements("Node").ToDictionary(n => n.Element("NodeID").Value);
            Func<XElement, string, string> text = (e, name) => Regex.Replace(Regex.Replace((string)e.Element(name) ?? "", "<[^>]+>", ""), @"\s+", " ").Trim();
            return storage.Elements("Question").Select(q =>
            {
                XElement node = nodes[q.Element("NodeID").Value];
                return text(nodes[node.Element("ParentNodeID").Value], "Caption") + "/" + text(node, "Caption") + ": " + text(q, "QuestionText") + " "
                    + string.Join(" ", storage.Elements("Answer").Where(a => a.Element("NodeID").Value == node.Element("NodeID").Value).Select(a =>
                        a.Element("AnswerText1") != null ? text(a, "AnswerText1") + "=" + text(a, "AnswerText2")
                        : a.Element("Position") != null ? text(a, "AnswerText") + "@" + text(a, "Position")
                        : text(a, "AnswerText") + ((bool)a.Element("IsRight") ? "+" : "-")));
            }).ToArray();
        }

        [Fact]
        public void OldExamInSubfolderOfRelativeFolderBecomesProduct()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "in", "k7", "экзамены"));
            ExampleDocument("exam", Path.Combine(Dir, "in", "k7", "экзамены"), "экзамен.doc", "<td>Геометрия</td>", "<td>Геометрия &amp; фигуры</td>");
            Assert.Equal(new[] {
                "Алгебра/Задание 1: Сколько будет 2+2? 4+ 5-",
                "Алгебра/Задание 2: Какие числа четные? 2+ 3- 4+",
                "Геометрия &amp; фигуры/Задание 3: Соотнесите фигуру и число углов Треугольник=3 Квадрат=4",
                "Геометрия &amp; фигуры/Задание 4: Как называется фигура из точек, равноудаленных от центра? окружность@0 круг@1" },
                Questions(Unzip(Run(107, "in/k7"), 107)));
        }

        [Fact]
        public void OldTestsBecomeQuestionDocumentWithQuestionsBetweenSlides()
        {
            string[] lecture = { "Слайды/Вопрос 1: Сколько будет 2 + 2? 4+ 5- 22-", "Слайды/Вопрос 2: Какие числа чётные? 2+ 3- 4+",
                "Итоговое тестирование/Вопрос 1: Сколько будет 10 - 3? 7+ 3- 13-", "Итоговое тестирование/Вопрос 2: Какие числа нечётные? 1+ 2- 5+" };
            string product = Unzip(Run(103, Path.Combine(Examples, "old")), 103);
            Assert.Equal(lecture, Questions(product));
            // слайды и промежуточные вопросы по времени: вопрос 1 - после первого слайда, вопрос 2 - после второго
            XElement storage = XDocument.Load(Path.Combine(product, "dsStorage.xml")).Root;
            string slides = storage.Elements("Node").Single(n => n.Element("Caption").Value == "Слайды").Element("NodeID").Value;
            Assert.Equal(new[] { "Слайд 1", "Вопрос 1", "Слайд 2", "Вопрос 2" }, storage.Elements("Node").Where(n => (string)n.Element("ParentNodeID") == slides)
                .OrderBy(n => (int)n.Element("OrderNumber")).Select(n => n.Element("Caption").Value));

            // документы вопросов вида 3 со слайдами и таймингом - папка слайд-лекции (вид 2)
            string folder = Path.GetDirectoryName(Directory.GetFiles(Path.Combine(Dir, "tmp", "ProductTempCatalog"), "промежуточные вопросы.doc", SearchOption.AllDirectories).Single());
            Assert.Equal(lecture, Questions(Unzip(Run(102, folder), 102)));
        }

        [Fact]
        public void NewTemplateDocumentBecomesOldTemplateDocumentInCurrentFolder()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "in"));
            Run(110, ExampleDocument("template", Path.Combine(Dir, "in"), "курс.doc", "<td>Математика</td>", "<td>Математика &lt;и&gt; логика</td>"));
            string text;
            using (Process soffice = Process.Start(new ProcessStartInfo("soffice", "-env:UserInstallation=" + new Uri(Path.Combine(Dir, "lo")).AbsoluteUri
                + " --headless --cat \"" + Path.Combine(Dir, "TP110.doc") + "\"") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 }))
            {
                text = soffice.StandardOutput.ReadToEnd();
                soffice.WaitForExit();
            }
            Assert.Equal(new[] { "Дисциплина: Математика <и> логика", "Тема", "Задания", "Алгебра", "1, 2", "Геометрия", "3",
                "1. Тип задания: 1 Вес: 2", "Сколько будет 2+2?", "1)", "4", "2)", "5", "Ответ: 1",
                "2. Тип задания: 4 Вес: 0", "Столица России?", "Ответ: Москва; г. Москва",
                "3. Тип задания: 3 Вес: 0", "Соотнесите фигуру и число углов", "Треугольник", "3", "Квадрат", "4" },
                text.Split('\n').Select(l => l.Trim().Trim('\uFEFF')).Where(l => l != ""));
        }

        [Fact]
        public void WorkbookFileGetsXmlDescription()
        {
            string book = Path.Combine(Dir, "учебник.pdf");
            File.WriteAllText(book, "%PDF-1.4");
            string product = Unzip(Run(104, book), 104);
            XDocument storage = XDocument.Load(Path.Combine(product, "dsStorage.xml"));
            Assert.Equal("Бинарные данные", storage.Root.Element("NodeType").Element("TypeName").Value);
            Assert.Equal("учебник.pdf", storage.Root.Element("AdditionalFile").Element("FileName").Value);
            Assert.Equal("Математика", storage.Root.Element("Product").Element("DiscipName").Value);
            Assert.True(File.Exists(Path.Combine(product, "учебник.pdf")));
        }

        [Fact]
        public void LogicSchemeGoesToOldXmlAndPreview()
        {
            string output = Run(105, Path.Combine(Examples, "course"));
            Assert.Contains("TemplateVersion: 2.1", output);
            XElement course = XDocument.Load(Path.Combine(Dir, "TP105.xml")).Root;
            Assert.Equal("TP105", (string)course.Attribute("code"));
            Assert.Equal("010001000", course.Element("Scheme").Element("mask").Value);
            string preview = File.ReadAllText(Regex.Match(output, "Результат: (.*)").Groups[1].Value.Trim());
            Assert.Contains("<h2>Площадь фигуры (логическая схема)</h2>", preview);
            Assert.Contains("<p>Сколько будет 2 + 2?</p><ol><li>+ 4</li><li>5</li></ol>", preview);
        }

        [Fact]
        public void GroupsGetThemesOfCatalog()
        {
            string zip = Path.Combine(Dir, "106.zip");
            new FastZip().CreateZip(zip, Path.Combine(Examples, "course"), false, "");
            string output = Run(106, zip);
            Assert.Contains("TemplateVersion: 2.1", output);
            XDocument storage = XDocument.Load(Path.Combine(Unzip(output, 106), "dsStorage.xml"));
            Assert.Equal(new[] { "Алгебра:11", "Геометрия:12" }, storage.Root.Elements("Node").Where(n => n.Element("DiscipThemeID") != null)
                .Select(n => n.Element("Caption").Value + ":" + n.Element("DiscipThemeID").Value));
        }
    }
}
