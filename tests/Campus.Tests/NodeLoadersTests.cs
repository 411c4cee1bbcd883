using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Text;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Scorm.NodeLoaders;
using Campus.Learning.Common.Data;
using mshtml;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Загрузчики узлов конвертера Word-документов (012): Word сохраняет документ в HTML, IE отдает его элементы
    /// (здесь - заменитель mshtml), загрузчик узла читает ячейки своих таблиц в таблицы NorlavexScormData.
    /// Схемы Data/*.xsd берутся из ApplicationBasePath, как у конвертера.
    /// </summary>
    public class NodeLoadersTests : IDisposable
    {
        private static readonly ResourceManager errors = new ResourceManager("Campus.Catalog.Converter.Scorm.rsErrors", typeof(TFormLoader).Assembly);
        // замены из NodeLoadersManagerSection: пустые пометки Word <o:p> из HTML ячеек убираются
        private static readonly List<SReplaceKeyValue> replacements = new List<SReplaceKeyValue> { new SReplaceKeyValue { Key = "<o:p>(&nbsp;)?</o:p>", Value = "" } };

        private readonly TBaseController controller = new TBaseController { ApplicationBasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Converter") };
        private readonly NorlavexScormData ds = new NorlavexScormData();
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly ITrainingProduct product = new NorlavexProgressRegister().TrainingProduct.NewTrainingProductRow();

        public NodeLoadersTests()
        {
            Directory.CreateDirectory(dir);
            product.TPID = 7;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void QuestionLoadersReadTheQuestionAndAnswerCells()
        {
            var one = Load(new TQuestionManyFromManyLoader(), "1", Table("<b>Сколько будет 2+2?</b>", "+|4", "|5", "|22"));
            var several = Load(new TQuestionManyFromManyLoader(), "2", Table("Четные числа", "+|2", "+|4\nи 6", "|3"));
            var match = Load(new TQuestionMatchListsLoader(), "3", Table("Столицы", "Париж|Франция", "Рим|Италия", "|"));
            var open = Load(new TQuestionOpenLoader(), "4", Table("Кто друг Атоса?", "Д'Артаньян", "Арамис"));
            var order = Load(new TQuestionOrderLoader(), "5", Table("По порядку", "один", "два", "три"));

            Assert.Equal(new[] { "<B>Сколько будет 2+2?</B>", "Четные числа", "Столицы", "Кто друг Атоса?", "По порядку" },
                new[] { one, several, match, open, order }.Select(n => Rows("Question", n, "QuestionText")[0]));
            Assert.Equal(new[] { "4 True", "5 False", "22 False" }, Rows("Answer", one, "AnswerText", "IsRight"));
            // ячейка из нескольких абзацев остается с абзацами
            Assert.Equal(new[] { "2 True", "\r\n  <P class=MsoNormal>4</P>\r\n  <P class=MsoNormal>и 6</P>\r\n   True", "3 False" },
                Rows("Answer", several, "AnswerText", "IsRight"));
            Assert.Equal(new[] { "Париж Франция", "Рим Италия" }, Rows("Answer", match, "AnswerText1", "AnswerText2"));
            Assert.Equal(new[] { "Д\\'Артаньян 0", "Арамис 1" }, Rows("Answer", open, "AnswerText", "Position"));
            Assert.Equal(new[] { "один 0", "два 1", "три 2" }, Rows("Answer", order, "AnswerText", "Position"));
        }

        [Fact]
        public void SchemeFormPollConformityTextAndGroupLoadersReadTheirCells()
        {
            var scheme = Load(new TLogicSchemaLoader(), "логическая схема",
                Table("1|Причина", "2|Следствие", "3|Итог") + Table("|1|2|3", "1||+|", "2|||+", "3|||"));
            Assert.Equal(new[] { "Причина 1", "Следствие 2", "Итог 3" }, Rows("Answer", scheme, "AnswerText", "Position"));
            var texts = ds.Tables["Answer"].Rows.Cast<DataRow>().ToDictionary(r => r["AnswerID"], r => r["AnswerText"]);
            Assert.Equal(new[] { "Причина-Следствие", "Следствие-Итог" },
                ds.Tables["AnswerLink"].Rows.Cast<DataRow>().Select(r => texts[r["FirstAnswerID"]] + "-" + texts[r["SecondAnswerID"]]));

            // анкеты: тип 7 - число строк и ответ, тип 9 - следующий вопрос, число строк и ответ
            var poll7 = Load(new TPollLoader(), "7", Table("Как вам курс?", "|Хорошо", "3|Другое"));
            var poll9 = Load(new TPollLoader(), "9", Table("Продолжить?", "2||Да", "|1|Нет"));
            Assert.Equal(new[] { "1 Как вам курс? ", "2 Продолжить? True" }, new[] { poll7, poll9 }.Select(n => Rows("Question", n, "Number", "QuestionText", "IsSingleChoice")[0]));
            Assert.Equal(new[] { "1 Хорошо  ", "2 Другое 3 " }, Rows("Answer", poll7, "Number", "AnswerText", "LinesCount", "NextQuestion"));
            Assert.Equal(new[] { "1 Да  2", "2 Нет 1 " }, Rows("Answer", poll9, "Number", "AnswerText", "LinesCount", "NextQuestion"));
            // отдельные загрузчики типов 7 и 9: номер вопроса 7 ведется по продукту, у 9 следующий вопрос в первой ячейке, число строк во второй
            var numbered = new TPoll7Loader();
            Load(numbered, "7", Table("Первый", "|Да"));
            var second = Load(numbered, "7", Table("Второй", "2|Нет"));
            var single = Load(new TPoll9Loader(), "9", Table("Один ответ", "4|2|Да"));
            Assert.Equal(new[] { "2 Второй" }, Rows("Question", second, "Number", "QuestionText"));
            Assert.Equal(new[] { "1 Нет 2" }, Rows("Answer", second, "Number", "AnswerText", "LinesCount"));
            Assert.Equal(new[] { "1 Да 2 4" }, Rows("Answer", single, "Number", "AnswerText", "LinesCount", "NextQuestion"));

            // бланк: вопрос, образец, слева неправильные ответы, справа текст бланка с полем [...] и ответами {...}
            var form = Load(new TFormLoader(), "12", Table("Заполните заявление", "Образец",
                "Петров|Я, {<u>Иванов</u>},\nПрошу [принять {на работу}] с понедельника\nПодпись", "Сидоров", "в отпуск", "|", "уволить"));
            Assert.Equal(new[] { "Заполните заявление \r\n  <P class=MsoNormal>Образец<O:P></O:P></P>\r\n  " }, Rows("Question", form, "QuestionText", "Sample"));
            string[] blocks = Rows("Block", form, "Number", "IsShuffled", "BlockText");
            Assert.Equal(3, blocks.Length);
            Assert.StartsWith("1 False <P class=MsoNormal>Я, <span class=\"field\">", blocks[0]);
            Assert.Contains("Прошу [принять <span class=\"field\">&nbsp;", blocks[1]);
            Assert.Contains("</span>] с понедельника", blocks[1]);
            Assert.StartsWith("2 True", blocks[1]);
            Assert.StartsWith("3 False <P class=MsoNormal>Подпись", blocks[2]);
            Assert.Equal(new[] { "Иванов 1", "на работу 2", "Петров ", "Сидоров ", "в отпуск ", "уволить " }, Rows("Answer", form, "AnswerText", "Number"));
            // два поля в одном абзаце: абзац - один блок, ответы его полей - по разу
            var twoFields = Load(new TFormLoader(), "12", Table("Заполните заявление", "Образец",
                "Петров|Прошу [принять {на работу}] и [перевести {в отдел}]", "Сидоров", "в отпуск", "уволить"));
            Assert.Equal(new[] { "на работу 1", "в отдел 2", "Петров ", "Сидоров ", "в отпуск ", "уволить " }, Rows("Answer", twoFields, "AnswerText", "Number"));

            var pair = Load(new TConformityLoader(), "8", Table("Левый текст|<i>Правый</i> текст"));
            Assert.Equal(new[] { "Левый текст <I>Правый</I> текст" }, Rows("TextPair", pair, "Text1", "Text2"));
            var text = Load(new TTextLoader(), "текст", Table("Абзац 1\nАбзац 2"));
            Assert.Equal(new[] { "\r\n  <P class=MsoNormal>Абзац 1</P>\r\n  <P class=MsoNormal>Абзац 2</P>\r\n  " }, Rows("TextData", text, "HTMLText"));
            var group = Load(new TGroupLoader(), "группа", "", "Код профиля|ПР-01");
            Assert.Equal(new[] { "ПР-01" }, Rows("Profile", group, "Code"));
        }

        [Fact]
        public void MediaSemanticThesaurusAndWebinarLoadersReadTheirCells()
        {
            foreach (string file in new[] { "sound.wav", "pic.jpg", "clip.flv" })
                File.WriteAllText(Path.Combine(dir, file), "");
            var audio = Load(new TAudioWavLoader(), "аудио", Table("Имя аудио файла|sound.wav", "Изображение|pic.jpg", "<i>Прослушайте</i>"));
            var video = Load(new TVideoFlashLoader(), "видео", "", "Имя видео файла|clip.flv", "Подпись к файлу|Фильм");
            Assert.Equal(new[] { "sound.wav pic.jpg <I>Прослушайте</I>", "clip.flv  Фильм" },
                new[] { audio, video }.Select(n => Rows("AdditionalFile", n, "FileName", "ImageFileName", "HTMLText")[0]));

            var semantic = Load(new TSemanticQuestion(), "семантический вопрос",
                Table("Текст для голоса", "<b>Вопрос</b>") + "<p class=MsoNormal>Ответ:</p>\r\n" + Table("Ответ"));
            Assert.Equal(new[] { "Текст для голоса" }, Rows("Question", semantic, "VerbText"));
            Assert.Contains("<B>Вопрос</B>", Rows("Question", semantic, "QuestionText")[0]);
            Assert.Equal(new[] { "Ответ" }, Rows("Answer", semantic, "AnswerText"));

            var words = Load(new TThesauriusLoader(), "тезаурус", Table("слово", "термин"));
            Assert.Equal(new[] { "0 слово", "1 термин" }, Rows("ThesauriusWord", words, "OrderNumber", "Word"));

            // вебинар: вопросы узла заменяют вопросы продукта в БД
            var repository = new WebinarQuestions();
            controller.Services.RegisterService(typeof(IWebinarQuestionRepository), repository);
            Load(new TWebinarLoader(), "вебинар", Table("1|http://host/q1", "2|http://host/q2"));
            Assert.Equal(new[] { "clear 7", "1 http://host/q1 7", "2 http://host/q2 7" }, repository.Calls);
            Assert.Equal(2, ds.Tables["WebinarQuestion"].Rows.Count);
            var wrong = Assert.Throws<WebinarParseException>(() => Load(new TWebinarLoader(), "вебинар", Table("1|http://host/q1|лишняя")));
            Assert.EndsWith("лишняя' содержит 3 стоблцов, должно быть 2.", wrong.InnerException.Message);
            Assert.Equal(3, repository.Calls.Count); // таблица с ошибкой не удаляет вопросы продукта
        }

        [Fact]
        public void LoadersRejectWrongCellsWithTheirErrors()
        {
            // номер ответа в таблице связей логической схемы
            string answers = Table("1|Причина", "2|Следствие");
            Assert.Equal(Error("AnswerIndexIsWrong", "один"), Fails(new TLogicSchemaLoader(), "логическая схема", answers + Table("|1|2", "один||+", "2||")).Message);
            Assert.Equal(Error("AnswerIndexNotFound", 5), Fails(new TLogicSchemaLoader(), "логическая схема", answers + Table("|1|5", "1||+", "2||")).Message);
            Assert.Equal(Error("MatrixTableNotFound"), Fails(new TLogicSchemaLoader(), "логическая схема", answers).Message);

            // анкеты: число строк и номер следующего вопроса - целые больше нуля, в строке ответа свое число ячеек
            Assert.Equal(Error("WrongAnswerCellLinesType"), Fails(new TPollLoader(), "7", Table("Вопрос", "много|Ответ")).InnerException.Message);
            Assert.Equal(Error("WrongAnswerCellLinesType"), Fails(new TPollLoader(), "9", Table("Вопрос", "дальше|1|Ответ")).InnerException.Message);
            Assert.Equal(Error("WrongAnswerCellLinesType"), Fails(new TPoll7Loader(), "7", Table("Вопрос", "много|Ответ")).InnerException.Message);
            Assert.Equal(Error("WrongAnswerCellLinesType"), Fails(new TPoll9Loader(), "9", Table("Вопрос", "много||Ответ")).InnerException.Message);
            var zero = Fails(new TPollLoader(), "7", Table("Вопрос", "0|Ответ"));
            Assert.Equal(Error("NodePollError", "Вопрос") + " " + Error("WrongAnswerCellLinesValue"), zero.Message + " " + zero.InnerException.Message);
            Assert.Equal("Для вопроса анкеты типа 7 в строке ответа должно быть две ячейки: количество строк и текст ответа.",
                Fails(new TPollLoader(), "7", Table("Вопрос", "Ответ")).InnerException.Message);
            Assert.Equal("Для вопроса анкеты типа 9 в строке ответа должно быть три ячейки: номер следующего вопроса, количество строк и текст ответа.",
                Fails(new TPollLoader(), "9", Table("Вопрос", "1|Ответ")).InnerException.Message);

            // бланк: неправильных ответов должно быть не меньше чем вдвое больше правильных
            var form = Fails(new TFormLoader(), "12", Table("Заполните", "Образец", "Петров|Я, {Иванов}, прошу {принять}", "Сидоров", "уволить"));
            Assert.Equal("Недостаточное количество неправильных ответов: правильных - 2, неправильных - 3", form.InnerException.Message);

            // вопросы: строки ответов из двух ячеек
            Assert.StartsWith("таблица должна состоять из строки с вопросом", Fails(new TQuestionManyFromManyLoader(), "1", Table("Вопрос", "+|4", "5")).Message);
            Assert.Equal(Error("ManyFromManyError", "Вопрос"), Fails(new TQuestionManyFromManyLoader(), "1", Table("Вопрос", "+|4", "|5", "6")).Message);
            Assert.StartsWith("Строка № 2 имеет только одну ячейку", Fails(new TQuestionMatchListsLoader(), "3", Table("Вопрос", "Париж")).Message);

            // узел документа без атрибута "тип"
            var untyped = Assert.ThrowsAny<Exception>(() => Convert(Heading(1, "Раздел", "вес|1")));
            Assert.Contains(Error("AttributeHaveToBeDefined", "Раздел", "тип"), Messages(untyped));
        }

        [Fact]
        public void ValidatorPassesAConvertedProductAndListsTheFaultsOfAnother()
        {
            var validator = new TScormDocValidator { Controller = controller };
            Save(Convert(Heading(1, "Раздел", "тип|группа") +
                Heading(2, "Один", "тип|1", Table("Вопрос один", "+|да", "|нет")) +
                Heading(2, "Несколько", "тип|2", Table("Вопрос два", "+|а", "+|б", "|в")) +
                Heading(2, "Пары", "тип|3", Table("Вопрос три", "Париж|Франция", "Рим|Италия", "Мадрид|Испания")) +
                Heading(2, "Ввод", "тип|4", Table("Вопрос четыре", "Арамис")) +
                Heading(2, "Порядок", "тип|5", Table("Вопрос пять", "один", "два"))));
            validator.Validate(null, dir);

            Save(Convert(Heading(1, "Пустой раздел", "тип|группа") + Heading(1, "Раздел", "тип|группа") +
                Heading(2, "Один", "тип|1", Table("Вопрос один", "+|да", "+|тоже да")) +
                Heading(2, "Несколько", "тип|2", Table("Вопрос <b>два</b>", "+|а", "|б")) +
                Heading(2, "Пары", "тип|3", Table("Вопрос три")) +
                Heading(2, "Ввод", "тип|4", Table("Вопрос четыре", "Арамис", "")) +
                Heading(2, "Порядок", "тип|5", Table("Вопрос пять", "один", "один"))));
            var faults = Assert.Throws<Campus.BaseEngine.Utils.TracedException>(() => validator.Validate(null, dir));
            Assert.Equal(new[]
            {
                "Группа 'Пустой раздел' не имеет подчиненных узлов.",
                "Вопрос 'Вопрос один' содержит несколько правильных ответов.",
                "Вопрос 'Вопрос два' должен содержать не менее двух правильных ответов.",
                "Вопрос 'Вопрос три' не содержит ответов.",
                "В вопросе 'Вопрос четыре' содержится пустой ответ.",
                "В вопросе Вопрос пять повторяется ответ один.",
            }, faults.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>Таблица, как ее сохраняет Word: ячейки строки через '|', абзацы ячейки через '\n'.</summary>
        private static string Table(params string[] rows)
        {
            var sb = new StringBuilder("<table class=MsoTableGrid border=1 cellspacing=0 cellpadding=0 style='border-collapse:collapse;border:none'>\r\n");
            foreach (string row in rows)
            {
                sb.Append(" <tr>\r\n");
                foreach (string cell in row.Split('|'))
                    sb.Append("  <td valign=top style='border:solid windowtext 1.0pt;padding:0cm 5.4pt 0cm 5.4pt'>\r\n")
                        .Append(string.Concat(cell.Split('\n').Select(p => "  <p class=MsoNormal>" + (p == "" ? "<o:p>&nbsp;</o:p>" : p + "<o:p></o:p>") + "</p>\r\n")))
                        .Append("  </td>\r\n");
                sb.Append(" </tr>\r\n");
            }
            return sb.Append("</table>\r\n<p class=MsoNormal><o:p>&nbsp;</o:p></p>\r\n").ToString();
        }

        /// <summary>Заголовок узла, таблица его атрибутов и таблицы содержимого.</summary>
        private static string Heading(int level, string caption, string attributes, string tables = "")
        {
            return string.Format("<h{0}>{1}</h{0}>\r\n", level, caption) + Table(attributes) + tables;
        }

        /// <summary>Документ в IE: узлы документа Word - в его разделе (div class=Section1).</summary>
        private static HTMLDocument Document(string html)
        {
            var doc = new HTMLDocument();
            ((IHTMLDocument2)doc).write("<html><head><title>Тест</title></head><body lang=RU><div class=Section1>\r\n" + html + "</div></body></html>");
            return doc;
        }

        /// <summary>Узел типа type, прочитанный загрузчиком с таблицы его атрибутов.</summary>
        private NorlavexScormData.NodeRow Load(INodeLoader loader, string type, string tables, params string[] attributes)
        {
            var node = ds.Node.NewNodeRow();
            node.NodeID = Guid.NewGuid().ToString();
            node.Caption = type;
            node.NodeTypeRow = ds.NodeType.FindOrAddNew(type);
            ds.Node.AddNodeRow(node);
            loader.Controller = controller;
            loader.RegularReplacement = replacements;
            var section = (IHTMLElement)((IHTMLElementCollection)Document(Table(new[] { "тип|" + type }.Concat(attributes).ToArray()) + tables).body.children).item(0, 0);
            IHTMLElement[] elements = ((IHTMLElementCollection)section.children).Cast<IHTMLElement>().ToArray();
            // загрузчик возвращает номер элемента за последней своей таблицей
            Assert.Equal(Array.FindLastIndex(elements, e => e is IHTMLTable) + 1, loader.LoadNode(node, 0, elements, Path.Combine(dir, "test.htm"), product, dir));
            return node;
        }

        private Exception Fails(INodeLoader loader, string type, string tables)
        {
            return Assert.ThrowsAny<Exception>(() => Load(loader, type, tables));
        }

        /// <summary>Значения колонок строк таблицы, относящихся к узлу.</summary>
        private string[] Rows(string table, NorlavexScormData.NodeRow node, params string[] columns)
        {
            return ds.Tables[table].Rows.Cast<DataRow>().Where(r => r["NodeID"].ToString() == node.NodeID)
                .Select(r => string.Join(" ", columns.Select(c => r[c].ToString()))).ToArray();
        }

        /// <summary>Разбор документа конвертером TScormDocConverter после Word и IE (ParseTest) загрузчиками узлов по типам.</summary>
        private NorlavexScormData Convert(string nodes)
        {
            if (!controller.Services.ContainsService(typeof(INodeLoadersManager)))
            {
                var manager = new TNodeLoadersManager();
                manager.RegisterNodeLoader("группа", new TGroupLoader { Controller = controller, RegularReplacement = replacements });
                manager.RegisterNodeLoader("1", new TQuestionManyFromManyLoader { Controller = controller, RegularReplacement = replacements });
                manager.RegisterNodeLoader("2", new TQuestionManyFromManyLoader { Controller = controller, RegularReplacement = replacements });
                manager.RegisterNodeLoader("3", new TQuestionMatchListsLoader { Controller = controller, RegularReplacement = replacements });
                manager.RegisterNodeLoader("4", new TQuestionOpenLoader { Controller = controller, RegularReplacement = replacements });
                manager.RegisterNodeLoader("5", new TQuestionOrderLoader { Controller = controller, RegularReplacement = replacements });
                controller.Services.RegisterService(typeof(INodeLoadersManager), manager);
            }
            var storage = new NorlavexScormData();
            try
            {
                typeof(TScormDocConverter).GetMethod("ParseTest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new TScormDocConverter { Controller = controller },
                    new object[] { Document("<p class=MsoTitle>Тест</p>\r\n" + Table("Код продукта|Т-01", "Дисциплина|Математика") + nodes), storage, Path.Combine(dir, "test.doc"), product, dir });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return storage;
        }

        private void Save(NorlavexScormData storage)
        {
            storage.WriteXml(Path.Combine(dir, "dsStorage.xml"));
        }

        private static string Error(string key, params object[] args)
        {
            return string.Format(errors.GetString(key), args);
        }

        private static string Messages(Exception e)
        {
            var sb = new StringBuilder();
            for (; e != null; e = e.InnerException)
                sb.AppendLine(e.Message);
            return sb.ToString();
        }

        private class WebinarQuestions : IWebinarQuestionRepository
        {
            public readonly List<string> Calls = new List<string>();

            public void SaveToDB(NorlavexWebinar.WebinarQuestionDataTable webinarQuestion)
            {
                Calls.AddRange(webinarQuestion.Rows.Cast<DataRow>().Select(r => r["Number"] + " " + r["Url"] + " " + r["TPID"]));
            }

            public void ClearQuestions(int tpid)
            {
                Calls.Add("clear " + tpid);
            }
        }
    }
}
