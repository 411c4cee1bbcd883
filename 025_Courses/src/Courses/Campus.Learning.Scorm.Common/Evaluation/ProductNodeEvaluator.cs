/*
 * Defines the shared scoring flow for SCORM products. Evaluate walks the attempt rows of the
 * training data set and takes each activity's scaled score. For known questions it replaces that
 * score with the result of the matching answer converter and checker. It collects one score (0 to
 * 100) per node id and hands the map to the subclass's IScoreEvaluator. That evaluator turns the
 * per-node scores into the final product score.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Evaluation;
using Microsoft.LearningComponents.Storage.DataSet;
using System.Diagnostics;


namespace Campus.Learning.Scorm.Common.Evaluation
{
    /// <summary>
    /// базовый вычислитель оценок продуктов
    /// </summary>
    public abstract class ScormProductEvaluator : ProductEvaluator
    {
        
        /// <summary>
        /// Holds one evaluation's state; Execute returns the final integer score.
        /// </summary>
        protected interface IScoreEvaluator
        {
            int Execute();
        }
        
        protected abstract IScoreEvaluator CreateScoreEvaluator(NorlavexTraining dsTraining, Product p, Dictionary<string, int> qsore);

        public ScormProductEvaluator(IController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Returns -1 for a product with no questions; otherwise it returns whatever the subclass
        /// evaluator computes. The answers argument must be the training data set, because the cast
        /// fails otherwise.
        /// </summary>
        public override int Evaluate(IProduct product, object answers)
        {
            Product p = (Product)product;

            
            if (p.Questions.Length == 0)
                return -1;

            Dictionary<string, int> qsore = new Dictionary<string, int>();
            Dictionary<string, IQuestion> questions = new Dictionary<string, IQuestion>();
            // Dictionary.Add throws if two questions share an Id.
            foreach (IQuestion q in p.Questions)
                questions.Add(q.Id, q);

            // сначала заполнить оценки за вопросы
            NorlavexTraining dsTraining = (NorlavexTraining)answers;

            // Rows without a sequencing cache, a scaled score or a learner response are skipped
            // and get no entry in the score map.
            foreach (NorlavexTraining.ActivityAttemptItemRow r in (NorlavexTraining.ActivityAttemptItemRow[])dsTraining.ActivityAttemptItem.Select())
            {
                // пропускаем все, что не требует результата
                if (r.IsSequencingDataCacheNull())
                    continue;

                XmlDocument doc = new XmlDocument();

                // The same XmlDocument is reused; the second LoadXml replaces this content with
                // the data model cache.
                doc.LoadXml(r.SequencingDataCache);
                XmlNode node = doc.SelectSingleNode("/item/score/@scaled");

                if (node == null)
                    continue;

                
                // Strips Node_ or Done_ (any case) so the activity id matches the question and
                // product node ids.
                string nodeID = Regex.Replace(r.ActivityPackageItemRow.ActivityIdFromManifest, @"(Node_|Done_)", string.Empty, RegexOptions.IgnoreCase);
                // Example: scaled "0.755" becomes 75.5, which Convert.ToInt32 rounds to even,
                // giving 76.
                int score = Convert.ToInt32(Convert.ToDecimal(node.InnerText, CultureInfo.InvariantCulture) * 100);

                doc.LoadXml(r.DataModelCache);
                //проверка условия
                XmlNode nodeScore = doc.SelectSingleNode("/item/interactions/interaction/@learnerResponse");
                if (nodeScore == null) continue;

                // Nodes that are not questions keep the scaled score from the sequencing data.
                if (questions.ContainsKey(nodeID))
                {
                    IQuestion question = questions[nodeID];
                    //проверка условия
                    if (Checkers[p.ProductType, question.QuestionType] != null && !Checkers[p.ProductType, question.QuestionType].Active) continue;

                    try
                    {
                        IAnswerConverter converter = Converters[p.ProductType, question.QuestionType];
                        if (converter == null)
                            throw new ApplicationException(string.Format("не найден конвертер ответа для узла {0}, тип вопроса {1}, тип продукта {2}", nodeID, question.QuestionType, p.ProductType));

                        // The converter turns the raw learnerResponse text into the shape the
                        // checker expects, such as a string or a string array.
                        object convertedAnswer = converter.Convert(nodeScore.InnerText);

                        IAnswerChecker checker = Checkers[p.ProductType, question.QuestionType];
                        if (checker == null)
                            throw new ApplicationException(string.Format("не найден проверяльщик ответа для узла {0}, тип вопроса {1}, тип продукта {2}", nodeID, question.QuestionType, p.ProductType));

                        Trace.TraceInformation(string.Format("проверка продукта {0}: узел {1} - ответ: \"{2}\" правильный ответ: \"{3}\"", product.Id, nodeID, convertedAnswer, question.Answer));

                        // The checker's result overrides the scaled score for this node.
                        score = checker.CheckAnswer(question, convertedAnswer);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }

                // The indexer overwrites, so a later row for the same node id replaces an earlier
                // score.
                qsore[nodeID] = score;
            }

            IScoreEvaluator Evaluator = CreateScoreEvaluator(dsTraining, p, qsore);
            int finalScore = Evaluator.Execute();
            return finalScore;
        }


    }
}
