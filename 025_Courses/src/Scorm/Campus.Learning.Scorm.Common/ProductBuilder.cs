/*
 * Builds a product from a NorlavexScormData dataset. It reads the product code and kind from the
 * first TrainingProduct row and the optional question count from GenerateParam. It then turns
 * every Node row into a ProductNode through a node converter chosen by the product kind and node
 * type. The questions carried by the resulting nodes are gathered into the product's question
 * list, and node order follows the Node table.
 */
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Evaluation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Campus.Learning.Scorm.Common
{
    /// <summary>
    /// Сборщик продукта по результатам конвертации на основе дерева
    /// Построение основано на NorlavexScormData
    /// </summary>
    public class ProductBuilder : IProductBuilder
    {
        private IController Controller;

        public ProductBuilder(IController controller)
        {
            Controller = controller;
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
            // Rows[0] requires at least one TrainingProduct row, and TPCode must hold a string or
            // the cast throws.
            var productCode = (string)scormdata.Tables["TrainingProduct"].Rows[0]["TPCode"];
            var tpkind = scormdata.Tables["TrainingProduct"].Rows[0]["TPKindID"].ToString();

            int realCount = 0;
            try
            {
                // Any failure leaves realCount at 0 because the catch swallows every exception: a
                // missing GenerateParam table, no QuestionsCount row, or a value Convert.ToInt32
                // cannot parse.
                realCount = Convert.ToInt32(scormdata.Tables["GenerateParam"].Select("ParamCodeName = 'QuestionsCount'")[0]["ParamValue"]);
            }
            catch
            {
                
            }


            // The cache is created per Build call, so converters are reused only among the nodes
            // of one dataset.
            NodeConverterCache cache = new NodeConverterCache(Controller);
            var nodes = Array.ConvertAll(
                scormdata.Node.Select(),
                new Converter<DataRow, ProductNode>(row =>
                    {
                        NorlavexScormData.NodeRow noderow = (NorlavexScormData.NodeRow)row;
                        string ntype = scormdata.NodeType.FindByNodeTypeID(noderow.NodeTypeID).TypeName;
                        INodeConverter conv = cache[tpkind, ntype];
                        // One cached converter serves every node of the same kind and type, so its
                        // DataSource is assigned before each Convert rather than once.
                        conv.DataSource = scormdata;
                        return (ProductNode)conv.Convert(noderow.NodeID);
                    }));

            var convertQuestions = new List<IQuestion>();

            // Сбор объектов вопросов
            Array.ForEach(nodes, node => { if (node.Question != null) convertQuestions.Add(node.Question); });

            return new Product(productCode, tpkind)
            {
                RealQuestionCount = realCount,
                Questions = convertQuestions.ToArray(),
                Nodes = nodes
            };
        }
        #endregion

        #region Utils

        /// <summary>
        /// Утилиты для сборки
        /// </summary>
        private static class Utility
        {
            public static string ComplexType(string ptype, string ntype)
            {
                // Null and empty parts give the same key, so ("3", null) and ("3", "") both become
                // "3|".
                return string.Format("{0}|{1}", ptype ?? string.Empty, ntype ?? string.Empty);
            }
        }

        /// <summary>
        /// Кеширование конвертеров
        /// </summary>
        private class NodeConverterCache
        {
            IController Controller;
            public NodeConverterCache(IController controller)
            {
                Controller = controller;
            }

            Dictionary<string, INodeConverter> NodeConverters = new Dictionary<string, INodeConverter>();

            public INodeConverter this[string ptype, string ntype]
            {
                get
                {
                    INodeConverter conv;
                    // The composite key means each kind/type pair asks the IEvaluationCreator
                    // service only once per cache.
                    if (!NodeConverters.TryGetValue(Utility.ComplexType(ptype, ntype), out conv))
                    {
                        conv = Controller.Services.GetService<IEvaluationCreator>().CreateNodeConverter(ptype, ntype);
                        NodeConverters.Add(Utility.ComplexType(ptype, ntype), conv);
                    }
                    return conv;
                }
            }
        }
        #endregion
    }
}
