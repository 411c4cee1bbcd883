/*
 * Scores a product as the share of questions answered correctly, ignoring any weighting. The
 * shared Evaluate flow builds per-node scores of 0 to 100 and passes them here. Each leaf counts
 * as its score divided by 100. Group nodes add up their children, and the root total is turned
 * into a percentage of the product's question count.
 */
using System;
using System.Collections.Generic;
using Campus.Learning.Evaluation;
using Microsoft.LearningComponents.Storage.DataSet;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Campus.Learning.Scorm.Common.Evaluation
{

    public class FlatProductEvaluator : ScormProductEvaluator
    {
        public FlatProductEvaluator(Campus.BaseEngine.Interfaces.IController controller)
            : base(controller)
        {
        }

        protected override IScoreEvaluator CreateScoreEvaluator(NorlavexTraining dsTraining, Product p, Dictionary<string, int> qsore)
        {
            return new ScoreEvaluator(dsTraining, p, qsore);
        }

        public class ScoreEvaluator : IScoreEvaluator
        {
            Product product;

            NorlavexTraining dsTraining;
            ProductNode[] Nodes;
            Dictionary<string, int> nodesScore;

            public ScoreEvaluator(NorlavexTraining dsTraining, Product p, Dictionary<string, int> qscore)
            {
                this.product = p;
                this.dsTraining = dsTraining;
                this.Nodes = new List<ProductNode>(p.Nodes).ToArray();
                this.nodesScore = qscore;
            }

            /// <summary>
            /// The divisor is RealQuestionCount when positive, otherwise the number of questions,
            /// but at least 1. Example: leaf scores 100, 50 and 0 sum to 1.5; with 4 questions that
            /// is 37.5, which Math.Round (banker's rounding) makes 38.
            /// </summary>
            public int Execute()
            {
                // Roots are the nodes with no ParentNodeID; every other node is reached by
                // recursion from them.
                ProductNode[] parent = Array.FindAll<ProductNode>(this.Nodes,node => String.IsNullOrEmpty(node.ParentNodeID));
                double score = 0;

                Array.ForEach(parent, pn => score += this.EvaluateNodeScore(pn));
                Trace.TraceInformation(string.Format("оценка продукта {0}: правильные ответы {1}, число вопросов {2}", this.product.Id, score, this.product.RealQuestionCount));
                return (int)(Math.Round(score * 100 / (this.product.RealQuestionCount > 0 ? this.product.RealQuestionCount : Math.Max(1, this.product.Questions.Length))));
            }

            private int? SearchCount(string nodeId)
            {
                int? count = null;
                try
                {
                    var r = (NorlavexTraining.ActivityPackageItemRow[])dsTraining.ActivityPackageItem.Select(string.Format("ActivityIdFromManifest = 'Node_{0}'", nodeId.Replace("'", "''")));
                    string dmCache = r[0].DataModelCache;
                    Match m = Regex.Match(dmCache, @"selectCount=""[0-9]+""");
                    string scount = m.Value;
                    string s = Regex.Replace(scount, @"(^selectCount=""|""$)", string.Empty);
                    count = Convert.ToInt32(s);
                }
                catch
                {
                }
                return count;
            }


            /// <summary>
            /// Any node whose NodeType is not the group literal counts as a leaf. A leaf with no
            /// recorded score yields 0, and only recorded scores are traced.
            /// </summary>
            private double EvaluateNodeScore(ProductNode n)
            {
                if (n.NodeType != "группа")
                {
                    int nodeScore = 0;
                    if (this.nodesScore.TryGetValue(n.NodeID, out nodeScore))
                        Trace.TraceInformation(string.Format("продукт TPID = {0} оценка узла {1}; результат = {2}", this.product.Id, n.NodeID, nodeScore));
                    return (double)nodeScore /100;
                }
                // блок на 'group', уходит в рекурсию
                ProductNode[] child = Array.FindAll<ProductNode>(this.Nodes, pn => { return n.NodeID == pn.ParentNodeID; });

                double gscore = 0;
                Array.ForEach(child, pn => gscore += this.EvaluateNodeScore(pn));

                return gscore;
            }
        }
    }
}
