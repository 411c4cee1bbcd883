/*
 * Builds an IProduct from data whose shape is left to the implementation.
 */
namespace Campus.Learning.Evaluation {
    public interface IProductBuilder {
        IProduct Build(object data);
    }
}
