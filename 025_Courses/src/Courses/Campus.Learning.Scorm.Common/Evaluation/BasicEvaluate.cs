/*
 * Computes a product's score as a weighted rollup over its node tree. BasicProductEvaluator plugs
 * ScoreEvaluator into the shared Evaluate flow, which supplies the training data set, the product
 * and a map from node id to a score of 0 to 100. The constructor links the nodes into a tree
 * through their Childs lists. Execute reads each node's weight from its activity's DataModelCache,
 * then normalizes the weights level by level, scaling by the parent's selectCount where one
 * exists. Finally it sums weight times score from the roots down. Weights are written into the
 * product's own ProductNode objects, so they change in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Evaluation;
using Microsoft.LearningComponents.Storage.DataSet;
using System.Diagnostics;
using System.Globalization;

namespace Campus.Learning.Scorm.Common.Evaluation
{
    public class BasicProductEvaluator : ScormProductEvaluator
    {
        public BasicProductEvaluator(IController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Gives the shared Evaluate flow the tree-weighting evaluator used by this product type.
        /// </summary>
        protected override IScoreEvaluator CreateScoreEvaluator(NorlavexTraining dsTraining, Product p, Dictionary<string, int> qsore)
        {
            return new ScoreEvaluator(dsTraining, p, qsore);
        }

        // класса для структуры вершин (из БД)
        public class ScoreEvaluator : IScoreEvaluator
        {

            NorlavexTraining dsTraining;
            Product product;
            ProductNode[] Nodes;
            Dictionary<string, int> nodesScore;

            struct NodeMeasure
            {
                public double Score;
                public double Weight;
                public NodeMeasure(double s, double w)
                {
                    this.Score = s;
                    this.Weight = w;
                }
            }


            /// <summary>
            /// Builds the tree by appending each node to its parent's Childs list. Duplicate
            /// NodeIDs make ToDictionary throw. A ParentNodeID that matches no node of the product
            /// makes the dictionary indexer throw.
            /// </summary>
            public ScoreEvaluator(NorlavexTraining dsTraining, Product p, Dictionary<string, int> qscore)
            {
                this.dsTraining = dsTraining;
                this.product = p;
                // Only the array is new; the ProductNode objects are the product's own, so Childs
                // and Weight changes show on the product.
                this.Nodes = new List<ProductNode>(p.Nodes).ToArray();
                this.nodesScore = qscore;

                // составить дерево
                var AllNodes = Nodes.ToDictionary(n => n.NodeID, n => n);
                List<ProductNode> Parents = new List<ProductNode>();

                Array.ForEach(Nodes, n =>
                {
                    if (!String.IsNullOrEmpty(n.ParentNodeID))
                    {
                        if (AllNodes[n.ParentNodeID].Childs == null)
                            AllNodes[n.ParentNodeID].Childs = new List<ProductNode>();
                        AllNodes[n.ParentNodeID].Childs.Add(n);
                    }
                    else
                    {
                        Parents.Add(n);
                    }
                });
            }

            /// <summary>
            /// Order matters: raw weights must be loaded from the manifest before CalcWeights
            /// normalizes them, and CalcResult needs the normalized weights.
            /// </summary>
            public int Execute()
            {
                var Parents = (from n in Nodes where String.IsNullOrEmpty(n.ParentNodeID) select n).ToList();
                Array.ForEach(Nodes, n =>
                    {
                        // Overwrites every node's Weight with its manifest value, or with null
                        // when none can be read.
                        n.Weight = SearchWeight(n.NodeID);
                    });
                // The roots have no parent, so no selectCount scaling applies at the top level.
                CalcWeights(null, Parents);
                int result = CalcResult(Parents);
                return result;
            }

            private int CalcResult(List<ProductNode> parents)
            {
                // A node with a null weight contributes nothing. After CalcWeights runs, every
                // node reached from the roots has a weight.
                double result = parents.Sum(n => (n.Weight ?? 0) * CalcNodeResult(n));
                Trace.TraceInformation(string.Format("оценка продукта {0}: результат {1}", this.product.Id, result));
                // The cast truncates, so 87.9 becomes 87.
                return (int)result;
            }

            private double CalcNodeResult(ProductNode productNode)
            {
                // A node's own recorded score takes precedence; its children are then ignored.
                if (this.nodesScore.ContainsKey(productNode.NodeID))
                {
                    var score = this.nodesScore[productNode.NodeID];
                    Trace.TraceInformation(string.Format("продукт TPID = {0} оценка узла {1}; результат = {2}; вес узла = {3}", this.product.Id, productNode.NodeID, score, productNode.Weight != null ? (double)productNode.Weight : double.NaN));
                    return (double)score;
                }
                else if (productNode.Childs != null)
                    return CalcResult(productNode.Childs);

                // A node with no recorded score and no children, such as an unanswered question,
                // counts as 0.
                return 0;
            }

            /// <summary>
            /// Normalizes the weights of one sibling list, then recurses into each child list.
            /// Example: weights 2 and 6 give sum 8, so they become 0.25 and 0.75. Three unweighted
            /// siblings first all become 1, then each becomes 1/3.
            /// </summary>
            private void CalcWeights(ProductNode parent, List<ProductNode> parents)
            {
                double sum = parents.Sum(n => n.Weight ?? 0);
                if (sum == 0)
                {
                    // This runs only when no sibling has a positive weight. Null weights become 1,
                    // while explicit zeros stay 0.
                    parents.ForEach(n => n.Weight = n.Weight ?? 1);
                }
                
                sum = parents.Sum(n => n.Weight ?? 0);
                // Every sibling weighed 0, so the divisor is set to 1 to keep the weights at 0
                // instead of dividing by zero.
                if (sum == 0) sum = 1;
                int count = parents.Count();

                // The select count is read only for a real parent; null means the group does not
                // declare one.
                int? c = parent != null ? SearchCount(parent.NodeID) : null;
                if (c != null)
                {
                    // Rescales the divisor as if only c of the siblings were taken. Example: three
                    // siblings of weight 1 and c = 2 give sum 3/3*2 = 2, so each weight is 0.5.
                    // Siblings that were not scored add 0.
                    sum = (double)((sum / count) * c);
                    count = (int)c;
                }

                parents.ForEach(n =>
                    {
                        // The 1/count fallback covers a sibling left null when others already had
                        // weights.
                        n.Weight = (n.Weight ?? (1 / (double)count)) / sum;
                        if (n.Childs != null)
                            CalcWeights(n, n.Childs);
                    });
            }


            /// <summary>
            /// Reads the selectCount attribute from the node's activity DataModelCache. It returns
            /// null when there is no matching row (index out of range), no attribute (an empty
            /// string fails conversion) or any other failure.
            /// </summary>
            private int? SearchCount(string nodeId)
            {
                int? count = null;
                try
                {
                    // Activity ids in the manifest carry a Node_ prefix. Single quotes are
                    // doubled, as DataTable filter syntax requires.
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
            /// Like SearchCount, any failure (no row, no match, unparsable number) leaves the
            /// result null.
            /// </summary>
            private double? SearchWeight(string nodeId)
            {
                double? weight = null;
                try
                {
                    var r = (NorlavexTraining.ActivityPackageItemRow[])dsTraining.ActivityPackageItem.Select(string.Format("ActivityIdFromManifest = 'Node_{0}'", nodeId.Replace("'", "''")));
                    // Takes the objectiveMeasureWeight attribute of the first imsss:rollupRules
                    // element and parses it with invariant culture, so "0.5" reads the same on any
                    // locale.
                    return Convert.ToDouble(Regex.Match(r[0].DataModelCache, @"<imsss:rollupRules[^>]+?objectiveMeasureWeight=""([^""]+)""[^>]*?>").Groups[1].Value, CultureInfo.InvariantCulture);
                }
                catch
                {
                }


                return weight;
            }

            private double EvaluateNodeScore(ProductNode n, out double? weight)
            {
                if (n.NodeType != "группа")
                {
                    weight = null;
                    int nodeScore = 0;
                    if (this.nodesScore.TryGetValue(n.NodeID, out nodeScore))
                        Trace.TraceInformation(string.Format("продукт TPID = {0} оценка узла {1}; результат = {2}", this.product.Id, n.NodeID, nodeScore));
                    return (double)nodeScore / 100;
                }

                // блок на 'group', уходит в рекурсию
                // вычислить количество потомков
                var count = SearchCount(n.NodeID);

                // вытащить вес
                var nWeight = SearchWeight(n.NodeID);

                var ns = Array.FindAll(Nodes, pn => n.NodeID == pn.ParentNodeID);
                var nslen = count != null ? (int)count : ns.Length;
                weight = nWeight != null ? nWeight : n.Weight;
                double? weightsum = 0;

                var measures = Array.ConvertAll(ns, pn =>
                {
                    double? w;
                    var s = EvaluateNodeScore(pn, out w);
                    weightsum += (weightsum != null && w != null) ? w : null;
                    return new NodeMeasure(s, w != null ? (double)w : 0);
                });

                double score = 0;

                for (int i = 0; i < measures.Length; i++)
                    score += measures[i].Score * (weightsum == null ? (double)1 / nslen : measures[i].Weight);

                return score;
            }




        }

    }
}
