using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Разбор документа по новому шаблону (WordML 2003) в TNewDocToOldDocTemplate - после Word, который на Mono не запускается
    /// </summary>
    public class NewTemplateConverterTests
    {
        private static string Cell(string text)
        {
            return "<w:tc><w:tcPr><w:tcW w:w=\"4000\" w:type=\"dxa\"/></w:tcPr>"
                + (text == "" ? "<w:p/>" : "<w:p><w:pPr><w:jc w:val=\"left\"/></w:pPr><w:r><w:t>" + text + "</w:t></w:r></w:p>") + "</w:tc>";
        }

        private static string Table(params string[][] rows)
        {
            return "<w:tbl>" + string.Concat(rows.Select(r => "<w:tr>" + string.Concat(r.Select(Cell)) + "</w:tr>")) + "</w:tbl><w:p/>";
        }

        private static string Heading(int level, string text)
        {
            return "<w:p><w:pPr><w:pStyle w:val=\"" + level + "\"/></w:pPr><w:r><w:t>" + text + "</w:t></w:r></w:p>";
        }

        private static string[] R(params string[] cells) { return cells; }

        internal static string Document(string countRow, string openType)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:wordDocument xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\""
                + " xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\"><w:body><wx:sect>"
                + Table(R("Вид продукта", "Электронный экзамен"), R("Дисциплина", "Высшая математика"), R(countRow, "3"))
                + "<wx:sub-section>" + Heading(1, "Тема 1") + Table(R("Тип", "группа"), R("Код темы", "12"), R("Количество замешанных подузлов", "1"))
                + Heading(3, "Вопрос 1") + Table(R("Тип", "1"), R("Вес", "2"))
                + Table(R("Сколько будет 2+2?"), R("+", "4"), R("", "5")) + "</wx:sub-section>"
                + "<wx:sub-section>" + Heading(1, "Тема 2") + Table(R("Тип", "группа"))
                + Heading(2, "Вопрос 2") + Table(R("Тип", "3"))
                + Table(R("Соотнесите"), R("Франция", "Париж"), R("", ""), R("Италия", "Рим"))
                + Heading(2, "Вопрос 3") + Table(R("Тип", openType))
                + Table(R("Столица России?"), R("Москва"), R("г. Москва")) + "</wx:sub-section>"
                + "<w:sectPr/></wx:sect></w:body></w:wordDocument>";
        }

        /// <summary>
        /// Вызывает разбор WordML (LoadXMLToDataSet) с каталогом приложения, где в Data лежат схемы 012
        /// </summary>
        internal static NorlavexScormData Load(string xml)
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            try
            {
                foreach (string xsd in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Converter", "Data"), "*.xsd"))
                    File.Copy(xsd, Path.Combine(root, "Data", Path.GetFileName(xsd)));
                string file = Path.Combine(root, "product.xml");
                File.WriteAllText(file, xml);

                var controller = new TBaseController();
                controller.ApplicationBasePath = root;
                var converter = new TNewDocToOldDocTemplate { Controller = controller };
                MethodInfo load = typeof(TNewDocToOldDocTemplate).GetMethod("LoadXMLToDataSet", BindingFlags.NonPublic | BindingFlags.Instance);
                try
                {
                    return (NorlavexScormData)load.Invoke(converter, new object[] { file });
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void GroupsAndQuestionsGiveNodeTreeAndRows()
        {
            NorlavexScormData ds = Load(Document("Количество заданий", "4"));

            Assert.Equal("Высшая математика", ds.Product[0].DiscipName);
            Assert.Equal(3, ds.Product[0].QuestionsCount);

            var nodes = ds.Node.ToDictionary(n => n.Caption);
            Assert.Equal(5, nodes.Count);
            Assert.Null(nodes["Тема 1"].NodeRowParent);
            Assert.Equal(12, nodes["Тема 1"].DiscipThemeID);
            Assert.Equal(1, nodes["Тема 1"].UsageCount);
            Assert.Same(nodes["Тема 1"], nodes["Вопрос 1"].NodeRowParent);
            Assert.Equal(2, nodes["Вопрос 1"].Weight);
            Assert.Null(nodes["Тема 2"].NodeRowParent);
            Assert.Same(nodes["Тема 2"], nodes["Вопрос 2"].NodeRowParent);
            Assert.Same(nodes["Тема 2"], nodes["Вопрос 3"].NodeRowParent);
            Assert.Equal("3", nodes["Вопрос 2"].NodeTypeRow.TypeName);

            Func<string, string> question = caption => (string)ds.Tables["Question"].Select("NodeID='" + nodes[caption].NodeID + "'").Single()["QuestionText"];
            Func<string, System.Data.DataRow[]> answers = caption => ds.Tables["Answer"].Select("NodeID='" + nodes[caption].NodeID + "'");
            Assert.Equal(3, ds.Tables["Question"].Rows.Count);
            Assert.Contains("<w:t>Сколько будет 2+2?</w:t>", question("Вопрос 1"));
            Assert.DoesNotContain("w:pPr", question("Вопрос 1"));
            Assert.Contains("<w:t>Столица России?</w:t>", question("Вопрос 3"));

            var many = answers("Вопрос 1");
            Assert.Equal(new[] { true, false }, many.Select(a => (bool)a["IsRight"]));
            Assert.Contains("<w:t>4</w:t>", (string)many[0]["AnswerText"]);

            var match = answers("Вопрос 2");
            Assert.Equal(2, match.Length);
            Assert.Contains("<w:t>Италия</w:t>", (string)match[1]["AnswerText1"]);
            Assert.Contains("<w:t>Рим</w:t>", (string)match[1]["AnswerText2"]);

            var open = answers("Вопрос 3");
            Assert.Equal(new[] { "Москва", "г. Москва" }, open.Select(a => (string)a["AnswerText"]));
            Assert.Equal(new[] { 0, 1 }, open.Select(a => (int)a["Position"]));
        }

        [Fact]
        public void UnknownNodeTypeHasNoParser()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => Load(Document("Количество заданий", "99")));
            Assert.Contains("Для типа '99' не найден разборщик", ex.Message);
        }

        [Fact]
        public void QuestionsCountIsRequired()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => Load(Document("Число заданий", "4")));
            Assert.Contains("Элемент 'Количество заданий' не найден", ex.Message);
        }
    }
}
