/*
 * A question with an Id, a QuestionType and a stored Answer.
 */
namespace Campus.Learning.Evaluation {
    public interface IQuestion {

        string Id {
            get;
        }

        object Answer {
            get;
        }

        string QuestionType {
            get;
        }
    }
}
