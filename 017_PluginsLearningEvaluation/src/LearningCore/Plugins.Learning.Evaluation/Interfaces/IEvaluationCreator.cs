/*
 * A factory that resolves plugin implementations from a product type and a node or question type.
 * Actions supplies the registry entries that every Create method chooses among.
 */
using System.Collections.Generic;

namespace Campus.Learning.Evaluation {
    public interface IEvaluationCreator {
        IProductBuilder CreateProductBuilder(string type);

        IProductEvaluator CreateProductEvaluator(string type);

        INodeConverter CreateNodeConverter(string ptype, string type);

        IAnswerConverter CreateAnswerConverter(string type);

        IAnswerConverter CreateAnswerBackConverter(string ptype, string type);

        IAnswerChecker CreateAnswerChecker(string ptype, string ntype);

        IEnumerable<IEvaluationAction> Actions {
            get;
            set;
        }
    }
}
