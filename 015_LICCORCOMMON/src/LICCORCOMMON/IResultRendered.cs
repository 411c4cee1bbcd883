/*
 * Produces a result as an HTML string through one method.
 */
namespace Campus.Learning.Common
{
    public interface IResultRendered
    {
        string GetResultHTML();
    }
}
