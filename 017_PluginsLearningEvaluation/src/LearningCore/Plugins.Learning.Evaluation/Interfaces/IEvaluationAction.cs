/*
 * Describes one plugin entry: the keys it is chosen by, and the assembly and class that get
 * instantiated.
 */
namespace Campus.Learning.Evaluation {
    public interface IEvaluationAction {
        string TPKindID {
            get;
        }

        string NodeTypeName {
            get;
        }

        string ActionName {
            get;
        }

        string AssemblyName {
            get;
        }

        string ClassName {
            get;
        }
    }
}
