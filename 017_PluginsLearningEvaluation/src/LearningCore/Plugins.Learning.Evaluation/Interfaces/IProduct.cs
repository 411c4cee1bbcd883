/*
 * A product identified by Id and typed by ProductType.
 */
namespace Campus.Learning.Evaluation {
    public interface IProduct {

        string Id {
            get;
        }

        string ProductType {
            get;
        }
    }
}
