using System;
using System.IO;
using System.Xml;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Документы Word из шаблона в шаблон (012) через GetData конвертеров с XSLT старта (Transformations/): старый формат -
    /// в новый шаблон (виды 7-9), новый шаблон - в старый (вид 10); ворд - замена, у которой документ - его WordML,
    /// результат читают разборщики другого шаблона.
    /// </summary>
    public class WordTemplateTransformTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tpl" + Guid.NewGuid().ToString("N"));

        public WordTemplateTransformTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void OldFormatExamBecomesNewTemplateDocument()
        {
            XmlDocument exam = OldFormatConverterTests.Doc(
                "Дисциплина: История", "Код дисциплины: 0101",
                new[] { new[] { "Тема", "Задания" }, new[] { "Древний мир", "1-2" }, new[] { "Новое время", "3; 4" } },
                "1. Тип задания: 1 Вес: 2", "Столица России?", "1) Москва", "#2)Санкт-Петербург", "Ответ: 1",
                "2. Тип задания: 2 Вес: 3", "Реки", new[] { new[] { "а", "Волга" }, new[] { "б", "Нил" }, new[] { "в", "Урал" } }, "Ответ: а, в",
                "3. Тип задания: 3", "Соотнесите", new[] { new[] { "Волга", "Каспийское море" }, new[] { "Дон", "Азовское море" } },
                "4. Тип задания: 4 Вес: 1", "Столица Франции?", "Ответ: Париж; Paris");
            // ворд сохраняет и стили документа
            exam.DocumentElement.PrependChild(exam.CreateElement("w", "styles", exam.DocumentElement.NamespaceURI));
            exam.Save(Path.Combine(dir, "exam.doc"));

            var converter = new TOldBelronoConverter { Controller = Controller() };
            converter.Initialize("Transformations/ConvertToNewDocTemplate.xslt");
            string folder = (string)converter.GetData(OldFormatConverterTests.Product(), Path.Combine(dir, "exam.doc"), null);
            NorlavexScormData ds = NewTemplateConverterTests.Load(File.ReadAllText(Path.Combine(folder, "exam.doc")));
            Directory.Delete(folder, true);

            Assert.Equal(new[] {
                "Древний мир 1 2 Столица России?: Москва+ Санкт-Петербург-",
                "Древний мир 2 3 Реки: Волга+ Нил- Урал+",
                "Новое время 3 -1 Соотнесите: Волга=Каспийское море Дон=Азовское море",
                "Новое время 4 1 Столица Франции?: Париж@0 Paris@1" }, OldFormatConverterTests.Describe(ds));
            Assert.Equal("История|0101|4", ds.Product[0].DiscipName + "|" + ds.Product[0].DiscipCode + "|" + ds.Product[0].QuestionsCount);
        }

        [Fact]
        public void NewTemplateDocumentBecomesOldFormatDocument()
        {
            File.WriteAllText(Path.Combine(dir, "course.doc"), NewTemplateConverterTests.Document("Количество заданий", "4"));

            var converter = new TNewDocToOldDocTemplate { Controller = Controller() };
            converter.Initialize(dir + "\r\nTransformations/ConvertToOldDocTemplate.xslt");
            converter.GetData(OldFormatConverterTests.Product(), Path.Combine(dir, "course.doc"), null);
            var doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "EX-1.doc"));
            NorlavexScormData ds = new OldFormatConverterTests.OldConverter().Parse(doc, Path.Combine(dir, "EX-1.doc"));

            Assert.Equal(new[] {
                "Тема 1 1 2 Сколько будет 2+2?: 4+ 5-",
                "Тема 2 3 0 Соотнесите: Франция=Париж Италия=Рим",
                "Тема 2 4 0 Столица России?: Москва@0 г. Москва@1" }, OldFormatConverterTests.Describe(ds));
            Assert.Equal("Высшая математика", ds.Product[0].DiscipName);
        }

        /// <summary>
        /// Контроллер с каталогом приложения старта (Transformations/, Data/*.xsd рядом с exe) и вордом - заменой
        /// </summary>
        private static TBaseController Controller()
        {
            var controller = new TBaseController { ApplicationBasePath = AppDomain.CurrentDomain.BaseDirectory };
            controller.Services.RegisterService(typeof(IDiscipThemeCoordinator), new TDiscipThemeCoordinator(controller));
            controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication(new XmlWord()));
            return controller;
        }

        /// <summary>
        /// Ворд, у которого документ - его WordML: Open читает текст файла, SaveAs пишет его в файл (в любом формате)
        /// </summary>
        private class XmlWord
        {
            public object Documents { get { return this; } }
            public XmlWordDocument Open(object FileName) { return new XmlWordDocument { Xml = File.ReadAllText((string)FileName) }; }
            public void Quit(params object[] args) { }
        }

        private class XmlWordDocument
        {
            public string Xml;
            public void RemoveSmartTags() { }
            public void SaveAs(object FileName, params object[] args) { File.WriteAllText((string)FileName, Xml); }
            public void Close(params object[] args) { }
        }
    }
}
