using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Конвертеры экзаменационных документов старого формата (012): документ WordML 2003, каким его сохраняет ворд,
    /// разбирается в NorlavexScormData (ParseToScormData - шаг сразу за вордом).
    /// </summary>
    public class OldFormatConverterTests : IDisposable
    {
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "old" + Guid.NewGuid().ToString("N"));

        public OldFormatConverterTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "рис1.png"), Convert.FromBase64String(Png));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExamDocumentBecomesQuestionsOfThemes()
        {
            var ds = new OldConverter().Parse(Doc(
                "Дисциплина: История", "Код дисциплины: 0101", "Примечание: пробный комплект",
                new[] { new[] { "Тема", "Задания" }, new[] { "Древний мир", "1-2" }, new[] { "Новое время", "3; 4" } },
                "1. Тип задания: 1 Вес: 2", "Столица России?", "1) Москва", "#2)Санкт-Петербург", "Ответ: 1", "",
                "2. Тип задания: 2 Вес: 3", "Реки [рис1]", new[] { new[] { "а", "Волга" }, new[] { "б", "Нил" }, new[] { "в", "Урал" } }, "Ответ: а, в",
                "3. Тип задания: 3 Вес: 1", "Соотнесите", new[] { new[] { "Волга", "Каспийское море" }, new[] { "Дон", "Азовское море" } },
                "4. Тип задания: 4 Вес: 1", "Столица Франции?", "Ответ: Париж; Paris"), Path.Combine(dir, "exam.doc"));

            Assert.Equal(new[] {
                "Древний мир 1 2 Столица России?: Москва+ Санкт-Петербург-",
                "Древний мир 2 3 Реки : Волга+ Нил- Урал+",
                "Новое время 3 1 Соотнесите: Волга=Каспийское море Дон=Азовское море",
                "Новое время 4 1 Столица Франции?: Париж@0 Paris@1" }, Describe(ds));
            var product = ds.Product[0];
            Assert.Equal("История|0101|4", product.DiscipName + "|" + product.DiscipCode + "|" + product.QuestionsCount);
            Assert.Contains("[примечание: пробный комплект]", product.Description);
            Assert.Contains("<v:imagedata src=\"" + Path.Combine(dir, "рис1.png") + "\"", (string)ds.Tables["Question"].Rows[1]["QuestionText"]);
        }

        [Fact]
        public void TestTrainingPutsQuestionsIntoOneGroup()
        {
            var ds = new TestTrainingConverter().Parse(Doc(
                "Дисциплина: Физика", "Автор: Петров",
                "1. Тип задания: 4", "Скорость света, км/с?", "Ответ: 300000",
                "2. Тип задания: 1 Вес: 2", "Выберите", "а) да", "б) нет", "Ответ: б"), Path.Combine(dir, "test.doc"));

            Assert.Equal(new[] { "Задания 4 -1 Скорость света, км/с?: 300000@0", "Задания 1 2 Выберите: да- нет+" }, Describe(ds));
            Assert.Equal("Тест-тренинг", ds.Product[0].TPKindName);
            Assert.Contains("[автор: Петров]", ds.Product[0].Description);
        }

        [Fact]
        public void GlossaryTableBecomesMatchQuestion()
        {
            var ds = new GlossaryConverter().Parse(Doc(
                "Дисциплина: Биология", "Раздел: Клетка",
                new[] { new[] { "ядро", "хранит ДНК" }, new[] { "рибосома", "синтез белка" } }), Path.Combine(dir, "glossary.doc"));

            Assert.Equal(new[] { "Задания 3 -1 Установите соответствие: ядро=хранит ДНК рибосома=синтез белка" }, Describe(ds));
            Assert.Contains("[раздел: Клетка]", ds.Product[0].Description);
        }

        [Theory]
        [InlineData("Ответ: 3", "Не найден ответ с номером '3'.")]
        [InlineData("Ответ: 1?", "Неверный номер ответа '1?'.")]
        [InlineData("Ответ:", null)]
        public void WrongRightAnswerGivesItsError(string rightAnswers, string inner)
        {
            var ex = Assert.Throws<TracedException>(() => new OldConverter().Parse(Doc(
                new[] { new[] { "Тема", "1" } }, "1. Тип задания: 1", "Вопрос", "1) да", "2) нет", rightAnswers), Path.Combine(dir, "exam.doc")));

            Assert.Equal("Ошибка в вопросе 'Вопрос': не удалось разобрать варианты ответа.", ex.Message);
            Assert.Equal(inner, ex.InnerException?.Message);
        }

        [Fact]
        public void QuestionHeaderWithoutTypeOrNumberGivesItsError()
        {
            var noType = Assert.Throws<TracedException>(() => new OldConverter().Parse(Doc(
                new[] { new[] { "Тема", "1" } }, "1. Вес: 2", "Вопрос", "Ответ: да"), Path.Combine(dir, "exam.doc")));
            var noNumber = Assert.Throws<TracedException>(() => new OldConverter().Parse(Doc(
                new[] { new[] { "Тема", "1" } }, "Вопрос без номера", "Ответ: да"), Path.Combine(dir, "exam.doc")));

            Assert.Equal("Не удалось определить тип вопроса '1'.", noType.Message);
            Assert.Equal("Не удалось определить номер вопроса в тексте 'Тема1Вопрос без номераОтвет: да'.", noNumber.Message);
        }

        /// <summary>
        /// Вопросы: "тема тип вес текст: ответы" (выбор: текст+/-, соответствие: текст1=текст2, открытый: текст@Position)
        /// </summary>
        internal static string[] Describe(NorlavexScormData ds)
        {
            return ds.Tables["Question"].Rows.Cast<DataRow>().Select(q =>
            {
                var node = ds.Node.FindByNodeID(q["NodeID"].ToString());
                var answers = ds.Tables["Answer"].Rows.Cast<DataRow>().Where(a => a["NodeID"].ToString() == node.NodeID).Select(a =>
                    ds.Tables["Answer"].Columns.Contains("AnswerText1") && a["AnswerText1"] != DBNull.Value ? Text(a["AnswerText1"]) + "=" + Text(a["AnswerText2"])
                    : a["Position"] != DBNull.Value ? Text(a["AnswerText"]) + "@" + a["Position"]
                    : Text(a["AnswerText"]) + ((bool)a["IsRight"] ? "+" : "-"));
                return node.NodeRowParent.Caption + " " + node.NodeTypeRow.TypeName + " " + node.Weight + " " + Text(q["QuestionText"]) + ": " + string.Join(" ", answers);
            }).ToArray();
        }

        private static string Text(object xml)
        {
            return Regex.Replace((string)xml, "<[^>]+>", "");
        }

        /// <summary>
        /// Документ WordML 2003: строка - параграф ("#а)текст" - параграф нумерованного списка с меткой "а)"), string[][] - таблица
        /// </summary>
        internal static XmlDocument Doc(params object[] body)
        {
            var sb = new StringBuilder("<w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml' xmlns:wx='http://schemas.microsoft.com/office/word/2003/auxHint' xmlns:v='urn:schemas-microsoft-com:vml'><w:body><wx:sect>");
            foreach (object item in body)
                sb.Append(item is string[][] rows
                    ? "<w:tbl>" + string.Concat(rows.Select(r => "<w:tr>" + string.Concat(r.Select(c => "<w:tc>" + Para(c) + "</w:tc>")) + "</w:tr>")) + "</w:tbl>"
                    : Para((string)item));
            var doc = new XmlDocument();
            doc.LoadXml(sb.Append("</wx:sect></w:body></w:wordDocument>").ToString());
            return doc;
        }

        private static string Para(string text)
        {
            string listPr = "";
            if (text.StartsWith("#"))
            {
                int end = text.IndexOf(')') + 1;
                listPr = "<w:pPr><w:listPr><wx:t wx:val='" + text.Substring(1, end - 1) + "'/></w:listPr></w:pPr>";
                text = text.Substring(end);
            }
            return "<w:p>" + listPr + "<w:r><w:t>" + text + "</w:t></w:r></w:p>";
        }

        private static T WithController<T>(T converter) where T : AbstractProductConverter
        {
            var controller = new TBaseController { ApplicationBasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Converter") };
            controller.Services.RegisterService(typeof(IDiscipThemeCoordinator), new TDiscipThemeCoordinator(controller));
            converter.Controller = controller;
            return converter;
        }

        private static XmlNamespaceManager Nm(XmlDocument doc)
        {
            var nm = new XmlNamespaceManager(doc.NameTable);
            nm.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
            nm.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
            return nm;
        }

        internal static ITrainingProduct Product()
        {
            var product = new NorlavexProgressRegister().TrainingProduct.NewTrainingProductRow();
            product.TPCode = "EX-1";
            return product;
        }

        internal class OldConverter : TOldBelronoConverter
        {
            public NorlavexScormData Parse(XmlDocument doc, string file) { return WithController(this).ParseToScormData(doc, Nm(doc), file, Product()); }
        }

        private class TestTrainingConverter : TTestTreningConverter
        {
            public NorlavexScormData Parse(XmlDocument doc, string file) { return WithController(this).ParseToScormData(doc, Nm(doc), file, Product()); }
        }

        private class GlossaryConverter : TGlossarConverter
        {
            public NorlavexScormData Parse(XmlDocument doc, string file) { return WithController(this).ParseToScormData(doc, Nm(doc), file, Product()); }
        }

    }
}
