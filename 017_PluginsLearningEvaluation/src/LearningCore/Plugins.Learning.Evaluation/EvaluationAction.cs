/*
 * A serializable, settable implementation of IEvaluationAction. Each instance is one registry
 * entry that InternalCreator matches by ActionName, TPKindID and NodeTypeName before it loads
 * ClassName from AssemblyName.
 */
using System;

namespace Campus.Learning.Evaluation {
    [Serializable]
    public class EvaluationAction : IEvaluationAction {

       #region IEvaluationAction members

        public string TPKindID {
            get;
            set;
        }

        public string NodeTypeName {
            get;
            set;
        }

        public string ActionName {
            get;
            set;
        }

        public string AssemblyName {
            get;
            set;
        }

        public string ClassName {
            get;
            set;
        }

       #endregion
    }
}
