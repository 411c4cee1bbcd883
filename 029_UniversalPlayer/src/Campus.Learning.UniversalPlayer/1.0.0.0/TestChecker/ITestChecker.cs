/*
 * Contract that checks a player and returns a TTestCheckResult.
 */
namespace Campus.Learning.UniversalPlayer.TestChecker
{
    public interface ITestChecker
    {
        TTestCheckResult Check(IUniversalPlayer player);
    }
}
