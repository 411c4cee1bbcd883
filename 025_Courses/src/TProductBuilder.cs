/*
 * Turns the generated data set into an IProduct. Code and kind come from the first TrainingProduct
 * row, and RealQuestionCount from the QuestionsCount parameter. Each Question row becomes a
 * Question whose answers are converted by a converter chosen by node type, and each Node row
 * becomes a ProductNode linked to its question if it has one. Converters come from
 * IEvaluationCreator and are cached per node type for the life of the builder.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Evaluation;

namespace Campus.Learning.Scorm.Common
{
    public class TProductBuilder : IProductBuilder
    {
        private IController Controller;

        public TProductBuilder(IController controller)
        {
            Controller = controller;
            Converters = new AnswerConverterCache(controller);
        }

        /// <summary>
        /// Creates a converter on the first request for a type and returns the same instance on
        /// later requests.
        /// </summary>
        private class AnswerConverterCache
        {
            private Dictionary<string, IAnswerConverter> AnswerConverters = new Dictionary<string, IAnswerConverter>();
            private IController Controller;
            public AnswerConverterCache(IController controller)
            {
                Controller = controller;
            }

            public IAnswerConverter this[string type]
            {
                get
                {
                    IAnswerConverter converter;
                    if (!AnswerConverters.TryGetValue(type, out converter))
                    {
                        converter = Controller.Services.GetService<IEvaluationCreator>().CreateAnswerConverter(type);
                        AnswerConverters.Add(type, converter);

                    }
                    return converter;
                }
            }
        }

        private AnswerConverterCache Converters;

        public IProduct Build(object data)
        {
            NorlavexScormData dsScormData = (NorlavexScormData)data;

            var code = (string)dsScormData.Tables["TrainingProduct"].Rows[0]["TPCode"];
            var productType = dsScormData.Tables["TrainingProduct"].Rows[0]["TPKindID"].ToString();

            // reqCount stays 0 when the parameter row is missing or its value cannot be converted,
            // because the catch discards every error.
            int reqCount = 0;
            try
            {
                reqCount = Convert.ToInt32(dsScormData.Tables["GenerateParam"].Select("ParamCodeName = 'QuestionsCount'")[0]["ParamValue"]);
            }
            catch { }

            var nodeQuestion = new Dictionary<string, IQuestion>();
            var questions = new List<IQuestion>();

            var question = dsScormData.Tables["Question"];
            if (question != null)
            {
                foreach (var questionRow in question.Select())
                {
                    // Each Question row must reference an existing Node, otherwise nodeRow is null
                    // and the next line throws. Two rows with the same NodeID make
                    // nodeQuestion.Add throw.
                    string nodeId = (string)questionRow["NodeID"];

                    NorlavexScormData.NodeRow nodeRow = dsScormData.Node.FindByNodeID(nodeId);
                    string nodeType = dsScormData.NodeType.FindByNodeTypeID(nodeRow.NodeTypeID).TypeName;
                    var _question = new Question(nodeId) { QuestionType = nodeType };
                    nodeQuestion.Add(nodeId, _question);

                    var answers = dsScormData.Tables["Answer"].Select(String.Format("NodeID = '{0}'", nodeRow.NodeID));
                    IAnswerConverter cnv = Converters[nodeType];
                    _question.Answer = cnv.Convert(answers);

                    questions.Add(_question);
                }
            }

            // Every Node row becomes a ProductNode, whether it is a question or not. A null parent
            // yields a null ParentNodeID, a null weight defaults to 1, and Question is null when
            // no Question row exists for the node.
            var nodes = Array.ConvertAll(dsScormData.Node.Select(), dataRow =>
            {

                NorlavexScormData.NodeRow nodeRow = (NorlavexScormData.NodeRow)dataRow;
                string nodeType = dsScormData.NodeType.FindByNodeTypeID(nodeRow.NodeTypeID).TypeName;

                IQuestion quest;
                nodeQuestion.TryGetValue(nodeRow.NodeID, out quest);
                var res = new ProductNode()
                {
                    NodeID = nodeRow.NodeID,
                    ParentNodeID = nodeRow.IsParentNodeIDNull() ? null : nodeRow.ParentNodeID,
                    Weight = nodeRow.IsWeightNull() ? 1 : nodeRow.Weight,
                    NodeType = nodeType,
                    Question = quest,
                };
                return res;
            });
            return new Product(code, productType) { RealQuestionCount = reqCount, Questions = questions.ToArray(), Nodes = nodes };

        }

    }
}
