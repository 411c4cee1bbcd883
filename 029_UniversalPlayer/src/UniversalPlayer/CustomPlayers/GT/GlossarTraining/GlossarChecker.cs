/*
 * Scores a glossary player only on the children of the second item of its menu data; a null player
 * throws ArgumentNullException.
 */
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.GT
{
	public class GlossarChecker : TSimpleTestChecker
	{
		public override TTestCheckResult Check(IUniversalPlayer player)
		{
			if (player == null)
				throw new System.ArgumentNullException("player");

			return GetResultForData(player, player.GetMenuData()[1].Children);
		}
	}
}
