/*
 * Gives a score for one answer against a question, and exposes an Active flag.
 */
namespace Campus.Learning.Evaluation {
    public interface IAnswerChecker {
        int CheckAnswer(IQuestion question, object answer);

        bool Active {
            get;
        }
    }
}
