/*
 * Builds a product from a NorlavexScormData dataset by assembling questions directly instead of
 * through node converters. Rows of the Question table become questions whose answers are converted
 * from their Answer rows. Nodes of the 'логическая схема' type become questions built from the
 * AnswerLink rows tied to their answers. Both stages fill a NodeID-to-question map that is read
 * afterwards when every Node row becomes a ProductNode, so the question stages must run first.
 */
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Evaluation;
using System;
using System.Collections.Generic;
using System.Data;

namespace Campus.Learning.Scorm.Common
{
    /// <summary>
    /// Сборщик продукта по результатам конвертации на основе дерева
    /// Построение основано на NorlavexScormData
    /// </summary>
    public class TLSProductBuilder : IProductBuilder
    {
        private IController Controller;
        /// <summary>
        /// Created once in the constructor, so answer converters persist across every Build call on
        /// this instance.
        /// </summary>
        private AnswerConverterCache Converters;

        public TLSProductBuilder(IController controller)
        {
            Controller = controller;
            Converters = new AnswerConverterCache(controller);
        }

        #region IProductBuilder members
        /// <summary>
        /// Сборка из данных таблицы DataSet
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IProduct Build(object data)
        {
            NorlavexScormData scormdata = (NorlavexScormData)data;
            var productCode = (string)scormdata.Tables["TrainingProduct"].Rows[0]["TPCode"];
            var tpkind = scormdata.Tables["TrainingProduct"].Rows[0]["TPKindID"].ToString();

            int realCount = 0;
            try
            {
                // realCount stays 0 if the table, the QuestionsCount row or a convertible value is
                // missing, since the catch swallows every exception.
                realCount = Convert.ToInt32(scormdata.Tables["GenerateParam"].Select("ParamCodeName = 'QuestionsCount'")[0]["ParamValue"]);
            }
            catch
            {

            }

            // Dictionary.Add throws on a repeated NodeID, for example when a logic-scheme node
            // also has a row in the Question table.
            var nodeQuestion = new Dictionary<string, IQuestion>();
            var questions = new List<IQuestion>();
            if (scormdata.Tables["Question"] != null)//В разделе 1 шлюза LS в обеих вариантах и в "Тестах" в варианте Статистики не формируется таблица вопросов. Поэтому нужно добавлять в таблицу вопросов только существующие вопросы.
            {
                foreach (var questionRow in scormdata.Tables["Question"].Select())
                {
                    var nodeID = (string)questionRow["NodeID"];
                    // Each Question row's NodeID must exist in Node; otherwise FindByNodeID yields
                    // null and reading NodeTypeID fails.
                    var node = scormdata.Node.FindByNodeID(nodeID);
                    var type = scormdata.NodeType.FindByNodeTypeID(node.NodeTypeID).TypeName;
                    var question = new Question(nodeID) { QuestionType = type };
                    nodeQuestion.Add(nodeID, question);

                    //  Сборка ответа на вопрос
                    var answerRows = scormdata.Tables["Answer"].Select(
                        string.Format("NodeID = '{0}'", EscapeFilterValue(node.NodeID)));
                    // Converters are looked up by the node's type name, so all questions of one
                    // type share a converter instance.
                    var converter = Converters[type];
                    // The converter receives every Answer row of this node, possibly none, and its
                    // result becomes the question's answer.
                    question.Answer = converter.Convert(answerRows);

                    questions.Add(question);
                }
            }
            //Добавим обработку логических схем
            var lsTypes =
                (NorlavexScormData.NodeTypeRow[])
                    scormdata.NodeType.Select("TypeName = 'логическая схема'");
            // Only the first node type named 'логическая схема' is used; with none, no
            // logic-scheme questions are built.
            if (lsTypes.Length > 0)
            {
                //построим вопросы по узлам
                var lsNodes = lsTypes[0].GetNodeRows();
                var questionConvertor = new Converter<NorlavexScormData.NodeRow, Question>((nodeRow) =>
                {
                    var question = new Question(nodeRow.NodeID) {QuestionType = lsTypes[0].TypeName};
                    nodeQuestion.Add(nodeRow.NodeID, question);
                    // For a node with answers A1 and A2 this yields "FirstAnswerID = 'A1' or
                    // FirstAnswerID = 'A2'"; with no answers it is an empty string.
                    var conditions = string.Join(" or ",
                        Array.ConvertAll(scormdata.Tables["Answer"].Select(
                            string.Format("NodeID = '{0}'", EscapeFilterValue(nodeRow.NodeID))),
                            new Converter<DataRow, string>((answerRow) =>
                                string.Format("FirstAnswerID = '{0}'",
                                    EscapeFilterValue((string) answerRow["AnswerID"])))));
                    var converter = Converters[lsTypes[0].TypeName];
                    var answerLinkTable = scormdata.Tables["AnswerLink"];
                    // DataTable.Select with an empty filter returns every row, so a node without
                    // answers is given an empty array instead of all links.
                    var answerLinks = conditions.Length == 0 ? new DataRow[0] : answerLinkTable.Select(conditions);
                    question.Answer = converter.Convert(answerLinks);
                    return question;
                });
                // Logic-scheme questions are appended after the Question-table ones, following
                // GetNodeRows order.
                var questionsList = Array.ConvertAll(lsNodes, questionConvertor);
                questions.AddRange(questionsList);
            }
            var nodes = Array.ConvertAll(
                scormdata.Node.Select(),
                new Converter<DataRow, ProductNode>(row =>
                {
                    NorlavexScormData.NodeRow noderow = (NorlavexScormData.NodeRow)row;
                    string ntype = scormdata.NodeType.FindByNodeTypeID(noderow.NodeTypeID).TypeName;
                    IQuestion question;
                    // Nodes without a built question keep a null Question, because TryGetValue
                    // leaves the out value null.
                    nodeQuestion.TryGetValue(noderow.NodeID, out question);
                    return new ProductNode()
                    {
                        NodeID = noderow.NodeID,
                        ParentNodeID = (noderow.IsParentNodeIDNull()) ? null : noderow.ParentNodeID,
                        Weight = noderow.IsWeightNull() ? (double?)1 : (double)noderow.Weight,
                        NodeType = ntype,
                        Question = question
                    };
                }));


            return new Product(productCode, tpkind)
            {
                RealQuestionCount = realCount,
                Questions = questions.ToArray(),
                Nodes = nodes
            };
        }
        #endregion

        /// <summary>
        /// Экранирование значения для выражения фильтра DataTable
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // DataTable filter literals escape a single quote by doubling it, so "O'Brien" becomes
            // "O''Brien" and cannot end the quoted value early.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Кеширование конвертеров вопросов
        /// </summary>
        private class AnswerConverterCache
        {
            IController Controller;
            public AnswerConverterCache(IController controller)
            {
                Controller = controller;
            }

            Dictionary<string, IAnswerConverter> AnswerConverters = new Dictionary<string, IAnswerConverter>();

            public IAnswerConverter this[string type]
            {
                get
                {
                    IAnswerConverter conv;
                    if (!AnswerConverters.TryGetValue(type, out conv))
                    {
                        // A type seen for the first time costs one service lookup; later calls
                        // return the stored converter.
                        conv = Controller.Services.GetService<IEvaluationCreator>().CreateAnswerConverter(type);
                        AnswerConverters.Add(type, conv);
                    }
                    return conv;
                }
            }
        }
    }

}
