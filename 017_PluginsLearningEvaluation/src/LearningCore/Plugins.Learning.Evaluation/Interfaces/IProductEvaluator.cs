/*
 * Scores the given answers against a product and returns an integer result.
 */
namespace Campus.Learning.Evaluation {
    public interface IProductEvaluator {
        int Evaluate(IProduct product, object answers);
    }
}
