using System;
using System.Text;
using System.Data;
using System.Xml;
using System.Xml.Schema;

using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common;

namespace Campus.Catalog.Converter.Scorm
{
    /// <summary>
    /// Конвертор Word-файлов со списком совпадений в формат таблиц NorlavexScormData
    /// </summary>
    public class TGlossarConverter : TOldBelronoConverter
    {
        private NorlavexScormData.NodeRow RootGroupNode; ///ГРУППА корневой
        /// <summary>
        /// Парсинг ITrainingProduct в структуру таблиц NorlavexScormData.
        /// </summary>
        /// <param name="XmlDoc">IXML-файл содержания продукта обучения.</param>
        /// <param name="SourceFileName">Исходный файл</param>
        /// <param name="TrainingProduct">Продукт обучения</param>
        /// <returns>Возвращает таблицы с данными учебного курса</returns>
        protected override NorlavexScormData ParseToScormData(XmlDocument XmlDoc, XmlNamespaceManager nmManager,
          string SourceFileName, ITrainingProduct TrainingProduct)
        {
            RootGroupNode = null;
            // The instance may be reused, so per-call state is reset here before any rows are
            // built.
            questionsHash.Clear();
            NorlavexScormData dsStorage = new NorlavexScormData();
            // получить сервис IDiscipThemeCoordinator - связь конкретной дисциплины и темы с ID объекта библиотеки
            Controller.Services.GetService<IDiscipThemeCoordinator>();
            // начитать схему
            ReadSchema(dsStorage, System.IO.Path.Combine("Data", "NorlavexMatchList.xsd"));

            // Union of paths returns matches in document order. Paragraphs containing a w:hdr are
            // excluded. Tables are picked up only directly under the body, a section, or a
            // sub-section, so deeper tables are never seen.
            string SQuery = "/w:wordDocument/w:body/w:p[not(descendant::w:hdr)]";
            SQuery += " | /w:wordDocument/w:body/wx:sect/w:p[not(descendant::w:hdr)]";
            SQuery += " | /w:wordDocument/w:body/wx:sub-section/w:p[not(descendant::w:hdr)]";
            SQuery += " | /w:wordDocument/w:body/wx:sub-section/w:tbl";
            SQuery += " | /w:wordDocument/w:body/wx:sect/wx:sub-section/w:tbl";
            SQuery += " | /w:wordDocument/w:body/wx:sect/wx:sub-section/w:p[not(descendant::w:hdr)]";
            SQuery += " | /w:wordDocument/w:body/wx:sect/w:tbl";
            SQuery += " | /w:wordDocument/w:body/w:tbl";
            // получаем все нужные параграфы
            XmlNodeList nl = XmlDoc.SelectNodes(SQuery, nmManager);
            // формируем информацию о продукте
            NorlavexScormData.ProductRow drProduct = dsStorage.Product.NewProductRow();
            // Вид продукта обучения - странно, но в Product он называется TPKindName
            drProduct.TPKindName = "Глоссарный тренинг";
            drProduct.TPCode = TrainingProduct.TPCode;
            // тут накапливаем параграфы, которые будут сохранены в Product.Description
            StringBuilder sProductDescription = new StringBuilder();
            sProductDescription.AppendFormat(rsXml.ProductDescription, DateTime.Now, SourceFileName);
            // тут накапливаем сжатые параграфы, которые будут сохранены в ProductExplain.Description
            StringBuilder sProductExplainDescription = new StringBuilder();
            // парсим заголовок
            int i = 0;
            // Question parsing resumes at the index ParseHeader returns, so the nodes it consumed
            // are never treated as questions.
            i = ParseHeader(nl, drProduct, sProductDescription, sProductExplainDescription, nmManager);
            drProduct.Description = sProductDescription.ToString();
            // добавляем инфу о продукте
            dsStorage.Product.AddProductRow(drProduct);
            // для совместимости
            drProduct.TPCode = TrainingProduct.TPCode;
            // Теперь добавляем фиктивную ноду группы, чтобы вопросы не добавлялись в корень.
            RootGroupNode = dsStorage.Node.AddNodeRow(Guid.NewGuid().ToString(), GetTypeNode(dsStorage, "группа"),
                null, -1, "Задания", 0, 0);
            int questionsCount = 0;
            DataTable dtQuestion = dsStorage.Tables["Question"];
            DataTable dtAnswer = dsStorage.Tables["Answer"];
            // парсим
            for (; i < nl.Count; i++)
            {
                XmlNode xn = nl[i];
                // Only tables become questions; paragraphs after the header are skipped. Each
                // table is one matching question.
                if (xn.Name == "w:tbl")
                {
                    // Questions are numbered from 1 in table order.
                    questionsCount++;
                    // Получаем ноду вопроса
                    NorlavexScormData.NodeRow QuestionNode = GetQuestionNode(dsStorage, questionsCount);
                    // Добавляем вопрос
                    DataRow drQuestion = dtQuestion.NewRow();
                    // Every question gets the same fixed prompt, stored as a WordprocessingML
                    // paragraph.
                    drQuestion["QuestionText"] = "<w:p><w:r><w:t>Установите соответствие</w:t></w:r></w:p>";
                    drQuestion["NodeID"] = QuestionNode.NodeID;
                    dtQuestion.Rows.Add(drQuestion);
                    XmlNodeList qSchema = xn.SelectNodes("w:tr", nmManager);
                    foreach (XmlNode strings in qSchema)
                    {
                        // Every row needs at least two cells. Cell 1 goes to AnswerText1 and cell
                        // 2 to AnswerText2, both as raw WordprocessingML inner XML. Extra cells
                        // are ignored.
                        string patt = strings.SelectSingleNode("w:tc[position()=1]", nmManager).InnerXml;
                        string answ = strings.SelectSingleNode("w:tc[position()=2]", nmManager).InnerXml;
                        DataRow drAnswer = dtAnswer.NewRow();
                        drAnswer["AnswerID"] = Guid.NewGuid();
                        drAnswer["AnswerText1"] = patt;
                        drAnswer["AnswerText2"] = answ;
                        drAnswer["NodeID"] = QuestionNode.NodeID;
                        dtAnswer.Rows.Add(drAnswer);
                    }
                }
            }
            // Equals the number of tables found after the header.
            drProduct.QuestionsCount = dtQuestion.Rows.Count;
            return dsStorage;
        }

        /// <summary>
        /// Возвращает ноду, куда добавляется вопрос. Переопределить если нужно добавлять куда-то еще, кроме RootNode
        /// Создает ноду вопроса согласно переданного ID
        /// </summary>
        /// <param name="dsStorage">Данные, конвертнутые из документа</param>
        protected override NorlavexScormData.NodeRow GetQuestionNode(NorlavexScormData dsStorage, int QuestionID)
        {
            // Each question node is a child of RootGroupNode, so ParseToScormData must create that
            // group before the first call.
            NorlavexScormData.NodeRow QuestionNode = dsStorage.Node.AddNodeRow(System.Guid.NewGuid().ToString(),
              GetTypeNode(dsStorage, "3"), RootGroupNode, -1, "", 0, 0);
            return QuestionNode;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TGlossarConverter() : base() { }
    }
}
