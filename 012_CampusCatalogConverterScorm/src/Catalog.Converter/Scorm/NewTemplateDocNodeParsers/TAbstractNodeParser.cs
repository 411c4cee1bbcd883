using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.NewTemplateDocNodeParsers
{
    /// <summary>
    /// Разборщик содержимого узла документа по новому шаблону, сохраненного в WordML:
    /// читает таблицы узла и заполняет те же таблицы, что и загрузчики узлов из HTML (NodeLoaders)
    /// </summary>
    public abstract class TAbstractNodeParser
    {
        //Разборщики по типу узла (тип - в нижнем регистре, как его берет TNewDocToOldDocTemplate)
        private static readonly Dictionary<string, TAbstractNodeParser> Parsers = new Dictionary<string, TAbstractNodeParser>
        {
            { "группа", new TGroupNodeParser() },
            { "1", new TManyFromManyNodeParser() },
            { "2", new TManyFromManyNodeParser() },
            { "3", new TMatchListNodeParser() },
            { "4", new TOpenNodeParser() },
            { "5", new TOrderNodeParser() }
        };

        /// <summary>
        /// Добавляет в набор данных таблицы вопросов и ответов из схем Data\*.xsd каталога приложения
        /// </summary>
        public static void Initialize(string appBasePath, NorlavexScormData ds)
        {
            foreach (string xsd in new string[] { "NorlavexManyFromMany.xsd", "NorlavexMatchList.xsd" })
            {
                DataSet schema = new DataSet();
                schema.ReadXmlSchema(Path.Combine(appBasePath, "Data", xsd));
                ds.Merge(schema);
            }
        }

        /// <summary>
        /// Разборщик для типа узла, null - если такого нет
        /// </summary>
        public static TAbstractNodeParser GetNodeParser(string typeCaption)
        {
            TAbstractNodeParser parser;
            return Parsers.TryGetValue(typeCaption, out parser) ? parser : null;
        }

        /// <summary>
        /// Разбирает содержимое узла; tableIndex - индекс таблицы атрибутов узла, на выходе - последней разобранной таблицы
        /// </summary>
        public abstract void Parse(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlDocument doc, XmlNodeList tables, ref int tableIndex, XmlNamespaceManager nm);

        /// <summary>
        /// Содержимое ячейки в формате WordML (как parseHTML загрузчиков): если в ячейке один абзац - его содержимое без свойств абзаца
        /// </summary>
        protected static string GetCellXml(XmlNode cell, XmlNamespaceManager nm)
        {
            XmlNodeList paras = cell.SelectNodes("w:p", nm);
            XmlNode element = paras.Count == 1 ? paras[0] : cell;
            foreach (XmlNode node in element.SelectNodes("w:pPr|w:tcPr", nm))
                element.RemoveChild(node);
            return element.InnerXml;
        }
    }

    /// <summary>
    /// Группа: содержимого нет, только таблица атрибутов (как TGroupLoader)
    /// </summary>
    public class TGroupNodeParser : TAbstractNodeParser
    {
        public override void Parse(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlDocument doc, XmlNodeList tables, ref int tableIndex, XmlNamespaceManager nm) { }
    }

    /// <summary>
    /// Вопрос: таблица содержимого идет за таблицей атрибутов, первая строка - текст вопроса, остальные - ответы
    /// </summary>
    public abstract class TQuestionNodeParser : TAbstractNodeParser
    {
        public override void Parse(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlDocument doc, XmlNodeList tables, ref int tableIndex, XmlNamespaceManager nm)
        {
            //Таблица перед которой стоит заголовок - это уже следующий узел
            XmlNode table = tables[tableIndex + 1];
            if (table == null || table.PreviousSibling.SelectSingleNode("descendant::w:pStyle", nm) != null)
                throw new TracedException("Для узла '{0}' не найдена таблица с вопросом.", row.Caption);
            tableIndex++;

            XmlNodeList trs = table.SelectNodes("w:tr", nm);
            DataRow questionRow = ds.Tables["Question"].NewRow();
            questionRow["QuestionText"] = GetCellXml(trs[0].SelectSingleNode("w:tc", nm), nm);
            questionRow["NodeID"] = row.NodeID;
            ds.Tables["Question"].Rows.Add(questionRow);

            ParseAnswers(ds, row, trs, nm);
        }

        /// <summary>
        /// Разбирает строки ответов (начиная со второй строки таблицы)
        /// </summary>
        protected abstract void ParseAnswers(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlNodeList trs, XmlNamespaceManager nm);

        /// <summary>
        /// Добавляет ответ узла
        /// </summary>
        protected static DataRow AddAnswer(NorlavexScormData ds, NorlavexScormData.NodeRow row)
        {
            DataRow answer = ds.Tables["Answer"].NewRow();
            answer["AnswerID"] = Guid.NewGuid();
            answer["NodeID"] = row.NodeID;
            ds.Tables["Answer"].Rows.Add(answer);
            return answer;
        }
    }

    /// <summary>
    /// Выбор одного ("1") или нескольких ("2") ответов: признак правильности и текст ответа (как TQuestionManyFromManyLoader)
    /// </summary>
    public class TManyFromManyNodeParser : TQuestionNodeParser
    {
        protected override void ParseAnswers(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlNodeList trs, XmlNamespaceManager nm)
        {
            if (trs.Count < 3)
                throw new TracedException("таблица должна состоять из строки с вопросом и строк с двумя колонками - признак правильности и ответ. Вопрос:{0}", row.Caption);

            for (int i = 1; i < trs.Count; i++)
            {
                XmlNodeList tcs = trs[i].SelectNodes("w:tc", nm);
                if (tcs.Count != 2)
                    throw new TracedException(rsErrors.ManyFromManyError, row.Caption, new TracedException("В вопросе этого типа ответы строка ответа должна состоять из двух ячеек: признак правильности и текст ответа."));

                DataRow answer = AddAnswer(ds, row);
                answer["IsRight"] = tcs[0].InnerText.Trim() != "";
                answer["AnswerText"] = GetCellXml(tcs[1], nm);
            }
        }
    }

    /// <summary>
    /// Соответствие ("3"): пары ответов из двух ячеек (как TQuestionMatchListsLoader)
    /// </summary>
    public class TMatchListNodeParser : TQuestionNodeParser
    {
        protected override void ParseAnswers(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlNodeList trs, XmlNamespaceManager nm)
        {
            for (int i = 1; i < trs.Count; i++)
            {
                XmlNodeList tcs = trs[i].SelectNodes("w:tc", nm);
                if (tcs.Count == 1)
                    throw new TracedException("Строка № {0} имеет только одну ячейку, должно быть две.", i + 1);

                string answerText1 = GetCellXml(tcs[0], nm);
                string answerText2 = GetCellXml(tcs[1], nm);
                if (answerText1 == "" && answerText2 == "")
                    continue;

                DataRow answer = AddAnswer(ds, row);
                answer["AnswerText1"] = answerText1;
                answer["AnswerText2"] = answerText2;
            }
        }
    }

    /// <summary>
    /// Ввод слова ("4"): текст ответа и его номер (как TQuestionOpenLoader)
    /// </summary>
    public class TOpenNodeParser : TQuestionNodeParser
    {
        protected override void ParseAnswers(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlNodeList trs, XmlNamespaceManager nm)
        {
            for (int i = 1; i < trs.Count; i++)
            {
                DataRow answer = AddAnswer(ds, row);
                answer["AnswerText"] = trs[i].SelectSingleNode("w:tc", nm).InnerText.Trim().Replace("'", "\\'").Replace("\"", "\\\"");
                answer["Position"] = i - 1;
            }
        }
    }

    /// <summary>
    /// Упорядочивание ("5"): ответы в правильном порядке (как TQuestionOrderLoader)
    /// </summary>
    public class TOrderNodeParser : TQuestionNodeParser
    {
        protected override void ParseAnswers(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlNodeList trs, XmlNamespaceManager nm)
        {
            for (int i = 1; i < trs.Count; i++)
            {
                DataRow answer = AddAnswer(ds, row);
                answer["AnswerText"] = GetCellXml(trs[i].SelectSingleNode("w:tc", nm), nm);
                answer["Position"] = i - 1;
            }
        }
    }
}
