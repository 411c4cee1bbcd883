/*
 * Implements IEvaluationCreator by mapping each factory method to a fixed action name. Each call
 * passes a product type and a node or question type to InternalCreator.CreateEvaluationAction,
 * which picks the best-matching registry entry and instantiates its class. The Actions setter
 * fills the registry. It must run before any Create call, because the lookup reads that array.
 */
using System.Collections.Generic;

using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.Evaluation {
    public class EvaluationCreator : InternalCreator, IEvaluationCreator{
        
        public EvaluationCreator(IController controller) : base(controller) {}

        public IProductBuilder CreateProductBuilder(string type) {
            return CreateEvaluationAction<IProductBuilder>("ProductBuilder", type, null);
        }

        public IProductEvaluator CreateProductEvaluator(string type) {
            return CreateEvaluationAction<IProductEvaluator>("ProductEvaluator", type, null);
        }

        public IAnswerChecker CreateAnswerChecker(string ptype, string qtype) {
            return CreateEvaluationAction<IAnswerChecker>("AnswerChecker", ptype, qtype);
        }

        public IAnswerConverter CreateAnswerConverter(string type) {
            // A null product type makes entries with an empty TPKindID score 10 on the product
            // key, so product-neutral converters win.
            return CreateEvaluationAction<IAnswerConverter>("AnswerConverter", null, type);
        }

        public IAnswerConverter CreateAnswerBackConverter(string ptype, string qtype) {
            return CreateEvaluationAction<IAnswerConverter>("AnswerBackConverter", ptype, qtype);
        }

        public IEnumerable<IEvaluationAction> Actions {
            get {
                return EvaluationActions;
            }
            set {
                // The sequence is copied into a new array, so later changes to the caller's
                // collection do not affect lookups.
                EvaluationActions = new List<IEvaluationAction>(value).ToArray();
            }
        }
        
        public INodeConverter CreateNodeConverter(string ptype, string qtype) {
            return CreateEvaluationAction<INodeConverter>("NodeConverter", ptype, qtype);
        }
     }
}
