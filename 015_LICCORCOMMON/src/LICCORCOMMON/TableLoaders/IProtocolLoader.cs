/*
 * Loader that returns the last document number as an integer.
 */
namespace Campus.Learning.Common.TableLoaders
{
    public interface IProtocolLoader
    {
        int GetLastDocNumber();
    }
}
