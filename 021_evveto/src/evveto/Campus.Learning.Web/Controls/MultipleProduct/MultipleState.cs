/*
 * Holds four integer constants, 0 through 3, named for stages of selecting a product and
 * completing a required one.
 */
namespace Campus.Learning.MultipleProduct
{
    public static class MultipleState
    {
        public const int SelectProduct = 0;
        public const int ProductSelected = 1;
        public const int ProductSelectedProductRequired = 2;
        public const int ProductSelectedProductRequiredCompleted = 3;
    }
}
