/*
 * A serializable question: Id is fixed at construction, while QuestionType and Answer can change
 * later.
 */
using System;

namespace Campus.Learning.Evaluation {
    [Serializable]
    public class Question : IQuestion {
        public Question(string id) {
            Id = id;
        }

        public string Id {
            get;
            private set;
        }

        public string QuestionType {
            get;
            set;
        }

        public object Answer {
            get;
            set;
        }
    }
}
