/*
 * Scores only the questions that sit as children of the last node, three levels down the last
 * branch of the menu tree. For each question it adds up user and maximum scores and counts
 * unanswered ones. It also writes each question's score back onto its menu item.
 */
using System;
using System.Linq;
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EPT
{
    public class TEPTChecker : ITestChecker
    {

        public virtual TTestCheckResult Check(IUniversalPlayer player)
        {
            if (player == null) throw new ArgumentNullException("player");
            return GetResultForData(player, player.GetMenuData());
        }

        protected TTestCheckResult GetResultForData(IUniversalPlayer player, IMenuItem[] menu)
        {
            TTestCheckResult result;
            int missedCount = 0;
            Decimal userResult = 0, maxResult = 0;
            // Walks Last() four times, so the menu and each node on that path must have at least
            // one child or Last() throws.
            menu.Last().Children.Last().Children.Last().Children.ToList().ForEach(m =>
            {
                INodeController nodeController = player.GetNodeController(m);
                // An unanswered question still adds its scores, and adds one to MissedCount.
                missedCount += m.IsAnswered ? 0 : 1;
                decimal res = nodeController.GetUserResult();
                userResult += res;
                maxResult += nodeController.GetMaxResult();
                m.NodeResult = res;
            });
            result = new TTestCheckResult()
            {
                ProcComplite = maxResult == 0 ? 100 : (int)(100 * userResult / maxResult),
                UserResult = userResult,
                MaxResult = maxResult,
                MissedCount = missedCount
            };

            return result;
        }
    }
}
