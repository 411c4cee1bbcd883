/*
 * Base for product evaluators. It gives subclasses two per-instance caches, one of answer
 * back-converters and one of answer checkers. Both are keyed by product type and answer type. On a
 * miss, a cache resolves the IEvaluationCreator service from Controller.Services and creates the
 * plugin, then keeps it. Subclasses implement Evaluate and fetch helpers through Converters[ptype,
 * atype] and Checkers[ptype, atype].
 */
using Campus.BaseEngine.Interfaces;

using System.Collections.Generic;

namespace Campus.Learning.Evaluation {
    public abstract class ProductEvaluator : IProductEvaluator {

        protected IController Controller;

        public ProductEvaluator(IController controller) {
            Controller = controller;

            // Both caches get the same controller, so plugins are resolved through the same
            // service container.
            Converters = new AnswerConverterCache(controller);
            Checkers   = new AnswerCheckerCache(controller);
        }

        public abstract int Evaluate(IProduct product, object answers);

        protected AnswerConverterCache Converters;
        protected AnswerCheckerCache   Checkers;

       #region Selfz

        private static class Utility {
            /// <summary>
            /// Builds a single string key from two type names, with null treated as empty. ("Test",
            /// null) gives "Test|", the same key as ("Test", ""). The key is never null, so a
            /// Dictionary accepts it.
            /// </summary>
            public static string ComplexType(string ptype, string atype) {
                return string.Format("{0}|{1}", ptype ?? string.Empty, atype ?? string.Empty);
            }
        }

        protected class AnswerConverterCache {

            public AnswerConverterCache(IController controller) {
                Controller = controller;
            }

            private IController Controller;

            private Dictionary<string, IAnswerConverter> AnswerConverters = new Dictionary<string, IAnswerConverter>();

            public IAnswerConverter this[string ptype, string atype] {
                get {
                    IAnswerConverter answer;
                    var type = Utility.ComplexType(ptype, atype);

                    if(!AnswerConverters.TryGetValue(type, out answer)) {
                        // This cache resolves AnswerBackConverter entries, not AnswerConverter, so
                        // it uses a different registry action from the node converter cache.
                        answer = Controller.Services.GetService<IEvaluationCreator>().CreateAnswerBackConverter(ptype, atype);

                        AnswerConverters.Add(type, answer);
                    }

                    return answer;
                }
            }
        }

        protected class AnswerCheckerCache {
            
            public AnswerCheckerCache(IController controller) {
                Controller = controller;
            }

            private IController Controller;

            private Dictionary<string, IAnswerChecker> AnswerCheckers = new Dictionary<string, IAnswerChecker>();

            public IAnswerChecker this[string ptype, string atype] {
                get {
                    IAnswerChecker answer;
                    var type = Utility.ComplexType(ptype, atype);

                    if(!AnswerCheckers.TryGetValue(type, out answer)) {
                        // A checker is created once per product and answer type pair, then reused
                        // across all answers with that pair.
                        answer = Controller.Services.GetService<IEvaluationCreator>().CreateAnswerChecker(ptype, atype);

                        AnswerCheckers.Add(type, answer);
                    }

                    return answer;
                }
            }
        }

        #endregion
    }
}
