using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Campus.CheckRequirements;
using Campus.CheckRequirements.Common;
using Campus.CheckRequirements.Common.DataSets;
using Campus.CheckRequirements.MSWord;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Нормоконтроль творческой работы (001-003): проверка документа по шаблону из БД и отчет, допуск версии БД,
    /// снимок шаблонов для автономной проверки, пакет автономной проверки (документ и его поле целостности).
    /// Базы MS SQL - файлы SQLite (замена System.Data.SqlClient); документ - Word 2003 XML, который замена
    /// Aspose.Words читает за проверкой лицензии (тест начинает за ней).
    /// </summary>
    public class CheckRequirementsTests : IDisposable
    {
        private const int TPKindID = 40;
        private const int LessonID = 300;
        private const int StudyContractID = 1001;

        private readonly string dir = Path.Combine(Path.GetTempPath(), "cr" + Guid.NewGuid().ToString("N"));

        public CheckRequirementsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>Строки отчета о документе, отвечающем шаблону (creative-work.sql): требование | значение | оценка</summary>
        private static readonly string[] PassedRows =
        {
            // требования, которые добавляет FullService.FillSpecialInfo
            "Вид творческой работы | Творческая работа | +",
            "Формат файла творческой работы | MS Word | +",
            "Последовательность приведения структурных частей работы | Основные данные о работе, Аннотация, Введение, Основная часть, Заключение, Список использованных источников | +",
            "Стиль структурных частей документа | оформление структурных элементов | +",
            "Соразмерность глав | различие не более чем на 5 страниц | +",
            // требования шаблона
            "Шрифт основного текста | Times New Roman | +",
            "Размер шрифта основного текста | 14 | +",
            "Межстрочный интервал | 1.5 | +",
            "Верхнее поле, см | 2 | +",
            "Нижнее поле, см | 2 | +",
            "Левое поле, см | 3 | +",
            "Правое поле, см | 1.5 | +",
            "Абзацный отступ, см | 1.25 | +",
            "Количество страниц работы | 5-40 | +",
            "Количество аннотаций | 1 | +",
            "Количество введений | 1 | +",
            "Объем введения, страниц | 1-3 | +",
            "Количество глав основной части | 2-5 | +",
            "Объем основной части, страниц | 1-30 | +",
            "Количество заключений | 1 | +",
            // для части 6 и параметра 2 валидатора нет: TRequirementEmpty выводит заданное значение и не находит нарушения
            // (в документе заключение набрано 14 пт)
            "Размер шрифта заключения | 12 | +",
            "Количество списков источников | 1 | +",
        };

        [Fact]
        public void DocumentMeetingTheTemplatePassesEveryRequirement()
        {
            // в тексте пробег из одного пробела (<w:t> </w:t>) и пробег с пустым текстом (<w:t></w:t>)
            string document = Encoding.UTF8.GetString(ReadDocument()).Replace("<w:t>Цель работы</w:t></w:r>", "<w:t>Цель работы</w:t></w:r><w:r><w:t> </w:t></w:r><w:r><w:t></w:t></w:r>");
            CheckRequirementsController.TResult result = CheckBehindLicence(CreateDatabases(), Encoding.UTF8.GetBytes(document));

            Assert.Equal(5, result.WorkTemplateID);
            string report = Assert.Single(result.HTML);
            Assert.Equal(new[]
            {
                "Дисциплина:  Экономика организации",
                "Тема:  Анализ затрат предприятия",
                "Выполнил:  Иванов Иван Иванович",
                "Филиал:  Филиал в г. Энске",
                "Учебная группа:  ЭК-21",
                "Номер договора:  K-1001",
            }, report.Replace("\r", "").Split('\n').Take(6));
            Assert.Equal(PassedRows.OrderBy(r => r), Rows(report).OrderBy(r => r));
            Assert.EndsWith(" Творческая работа допускается к аттестации", report.TrimEnd());
        }

        [Fact]
        public void DocumentWithAnotherFontSizeIsRefusedWithTheRequirementMarked()
        {
            // стиль основного текста: 12 пт вместо 14
            string document = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "creative-work.xml"));
            string changed = document.Replace("<w:sz w:val=\"28\"/>", "<w:sz w:val=\"24\"/>");
            Assert.NotEqual(document, changed);

            var error = Assert.Throws<NotCorrespondDocumentException>(() => CheckBehindLicence(CreateDatabases(), Encoding.UTF8.GetBytes(changed)));

            Assert.Equal("Структура творческой работы не соответствует шаблону", error.Message);
            Assert.Equal(2, error.HTML.Length);
            Assert.Equal(PassedRows.Select(r => r == "Размер шрифта основного текста | 14 | +" ? "Размер шрифта основного текста | 14 | -" : r).OrderBy(r => r),
                Rows(error.HTML[0]).OrderBy(r => r));
            Assert.EndsWith(" Творческая работа допускается к аттестации после устранения всех выявленных несоответствий", error.HTML[0].TrimEnd());
            // замечания (rsData.CommentTemplate): сведения о работе, затем только нарушенное требование с пояснением валидатора
            string[] comments = error.HTML[1].Replace("\r", "").Split('\n').Where(line => line.Trim().Length > 0).ToArray();
            Assert.Equal(new[] { "Замечания нормоконтроля", "Дисциплина:  Экономика организации" }, comments.Take(2));
            Assert.Equal(new[]
            {
                "5. Размер шрифта основного текста:",
                "- В тексте имеется 1072 символов с размером шрифта 12, что превышает допустимый предел;",
            }, comments.Skip(7).Select(line => line.Trim()));
        }

        [Fact]
        public void DatabaseOfAnotherVersionRefusesTheCheck()
        {
            string connectionString = CreateDatabases(withTemplate: false);
            Execute("update dbInfo set [Value] = '1.0.0.8' where [Key] = 'CheckRequirements'");

            var controller = new CheckRequirementsController();
            controller.LoadValidators();
            var error = Assert.Throws<Exception>(() => controller.Check(connectionString, TPKindID, DateTime.Now, ReadDocument(),
                "Творческая работа", ".doc", 0, LessonID, StudyContractID, "Анализ затрат предприятия", "Combat"));

            Assert.Equal("В БД данной версии не допускается исполнение ПО текущей версии", error.Message);
        }

        [Fact]
        public void TemplateSnapshotReadBackGivesTheWorkTemplateWithTheSpecialRequirements()
        {
            // снимок двух действующих шаблонов (виды работ 40 и 41)
            var snapshot = new FullDS();
            snapshot.CreateDSs.AddCreateDS(DateTime.Now);
            snapshot.Fonts.AddFont(1, "Times New Roman");
            snapshot.DataTypes.AddDataType(1, "integer");
            snapshot.DataTypes.AddDataType(4, "minmax");
            snapshot.DocParametreKinds.AddDocParametreKind(2, "Размер шрифта", snapshot.DataTypes.FindByDataTypeID(1), false);
            snapshot.DocParametreKinds.AddDocParametreKind(11, "Количество структурных частей (глав)", snapshot.DataTypes.FindByDataTypeID(4), true);
            foreach (var kind in new[] { Tuple.Create(1, "Документ"), Tuple.Create(4, "Введение"), Tuple.Create(5, "Основная часть"), Tuple.Create(6, "Заключение"), Tuple.Create(10, "Глава") })
                snapshot.DocpartKinds.AddDocpartKind(kind.Item1, kind.Item2);
            AddTemplate(snapshot, 40, "Творческая работа", 5, 500);
            AddTemplate(snapshot, 41, "Курсовая работа", 6, 600);

            string file = Path.Combine(dir, "templates.fds");
            FullService.Save(snapshot, file);
            var read = new FullDS();
            FullService.Create(read, file);
            WorkTemplateDS template = FullService.CreateWorkTemplate(read, 41);

            // требования шаблона 6 и специальные (FillSpecialInfo с видом занятия курсовой работы)
            Assert.Equal(new[] { -101, -6, -5, -4, -3, -2, -1, 601, 602, 603 }, template.Requirements.Select(r => r.DocRequirementID).OrderBy(id => id));
            Assert.Equal(new[] { "14", "1;1", "2;5" }, new[] { 601, 602, 603 }.Select(id => template.Requirements.FindByDocRequirementID(id).Value));
            Assert.Equal("Курсовая работа", template.Requirements.FindByDocRequirementID(-2).Value);
            Assert.Equal("Введение,Основная часть,Заключение|4,5,6", template.Requirements.FindByDocRequirementID(-4).Value);
            Assert.Equal(5, template.Requirements.FindByDocRequirementID(-6).Part.DocpartKindID);
            Assert.Single(template.ExtraInfos);
        }

        /// <summary>
        /// Шаблон вида работы: документ (часть id) с частями Введение, Основная часть, Заключение; требования: размер шрифта
        /// документа (id+1), одно введение (id+2), 2-5 глав основной части (id+3, у части-главы)
        /// </summary>
        private static void AddTemplate(FullDS ds, int tpKindID, string lessonSubkind, int workTemplateID, int id)
        {
            FullDS.WorkTemplate template = ds.WorkTemplates.AddWorkTemplate(workTemplateID, ds.TPKinds.AddTPKind(tpKindID, lessonSubkind + " по дисциплине", lessonSubkind), 1, new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
            FullDS.DocPart document = ds.DocParts.NewDocPart();
            document.DocPartID = id;
            document.WorkTemplateID = workTemplateID;
            document.SetParentDocPartIDNull();
            document.DocpartKindID = 1;
            document.Number = 1;
            ds.DocParts.AddDocPart(document);
            FullDS.DocPart introduction = ds.DocParts.AddDocPart(id + 10, template, id, 4, 1);
            ds.DocParts.AddDocPart(id + 20, template, id, 5, 2);
            ds.DocParts.AddDocPart(id + 30, template, id, 6, 3);
            FullDS.DocPart chapter = ds.DocParts.AddDocPart(id + 21, template, id + 20, 10, 1);
            ds.DocRequirements.AddDocRequirement(id + 1, document, 2, "14", "Размер шрифта", 1, true);
            ds.DocRequirements.AddDocRequirement(id + 2, introduction, 11, "1;1", "Количество введений", 2, true);
            ds.DocRequirements.AddDocRequirement(id + 3, chapter, 11, "2;5", "Количество глав", 3, true);
        }

        [Fact]
        public void OfflinePackageGivesTheDocumentAndItsDescriptorUnlessTheDocumentChanged()
        {
            string document = Path.Combine(dir, "work.doc");
            string descriptor = Path.Combine(dir, "work.sff");
            string package = Path.Combine(dir, "work.7z");
            File.WriteAllBytes(document, ReadDocument());
            SerialDS.Serialize(TransportService.Create(document, "1.0.0.9", 5).Save(), descriptor);

            SerialDS.Zip(new[] { document, descriptor }, package);
            Integrity.Result result = Integrity.Check(package);
            Assert.Equal(ReadDocument(), result.Document);
            Assert.Equal(new object[] { "work.doc", "1.0.0.9", 5 }, new object[] { result.Description.DocumentFileName, result.Description.DllVersion, result.Description.WorkTemlateID });

            // документ изменен после проверки: поле целостности ему не соответствует
            File.WriteAllText(document, File.ReadAllText(document).Replace("<o:Pages>6</o:Pages>", "<o:Pages>7</o:Pages>"));
            SerialDS.Zip(new[] { document, descriptor }, package);
            var error = Assert.Throws<InvalidIntegrityException>(() => Integrity.Check(package));
            Assert.Equal("Содержимое файла в хранилище отличается от содержимого проверенного файла", error.Message);
        }

        #region Помощники

        /// <summary>
        /// Проверка документа контроллером так, как ее вызывает плеер творческой работы (029), за проверкой лицензии
        /// Aspose.Words (лицензии нет: тест начинает за ней, отметив ее загруженной)
        /// </summary>
        private static CheckRequirementsController.TResult CheckBehindLicence(string connectionString, byte[] document)
        {
            FieldInfo licenseLoaded = typeof(TDocProvider).GetField("_licenseLoaded", BindingFlags.NonPublic | BindingFlags.Static);
            object loaded = licenseLoaded.GetValue(null);
            licenseLoaded.SetValue(null, true);
            try
            {
                var controller = new CheckRequirementsController();
                controller.LoadValidators();
                return controller.Check(connectionString, TPKindID, DateTime.Now, document, "Творческая работа", ".doc", 0,
                    LessonID, StudyContractID, "Анализ затрат предприятия", "Combat");
            }
            finally
            {
                licenseLoaded.SetValue(null, loaded);
            }
        }

        /// <summary>
        /// Строки требований отчета (rsData.report1page: "номер | требование | (нет поля) | значение | +/-"), как "требование | значение | +/-"
        /// </summary>
        private static IEnumerable<string> Rows(string report)
        {
            return Regex.Matches(report, @"(\d+)    \|    (.+?)    \| \(нет поля\) \| (.+?) \| ([+-])").Cast<Match>()
                .Select(m => m.Groups[2].Value + " | " + m.Groups[3].Value + " | " + m.Groups[4].Value);
        }

        /// <summary>
        /// Базы dbProgressDoc, dbDictionary и dbExtraction (файлы SQLite рядом) по скриптам схемы, с шаблоном работы и
        /// сведениями для отчета (creative-work.sql); строка подключения - к dbProgressDoc
        /// </summary>
        private string CreateDatabases(bool withTemplate = true)
        {
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema");
            foreach (string db in new[] { "dbProgressDoc", "dbDictionary", "dbExtraction" })
                LicProfile.CreateDb(Path.Combine(dir, db + ".mdb"), Path.Combine(schema, db + ".sql"));
            if (withTemplate)
                Execute("attach database '" + Path.Combine(dir, "dbDictionary.mdb") + "' as dbDictionary;" +
                    "attach database '" + Path.Combine(dir, "dbExtraction.mdb") + "' as dbExtraction;" +
                    File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "creative-work.sql")));
            return "Data Source=" + Path.Combine(dir, "dbProgressDoc.mdb");
        }

        private void Execute(string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(dir, "dbProgressDoc.mdb")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        private static byte[] ReadDocument()
        {
            return File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "creative-work.xml"));
        }


        #endregion
    }
}
