/*
 * Scores a test by walking the player's menu tree. Each question's user and maximum results are
 * multiplied by its stored node weight and summed, group nodes are recursed into, and unanswered
 * questions are counted. Check starts from the top-level menu, and InnerCheck handles each level.
 */
using System.Linq;
using Campus.Learning.Common;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.UniversalPlayer.TestChecker
{
    public class TTestCheckResult
    {
        /// <summary>
        /// Percentage of the maximum score achieved, truncated to an integer.
        /// </summary>
        public int ProcComplite { get; set; }
        public decimal UserResult { get; set; }
        public decimal MaxResult { get; set; }
        public int MissedCount { get; set; }
        public string Comment { get; set; }
    }

    public class TTreeTestChecker : ITestChecker
    {
        public TTestCheckResult Check(IUniversalPlayer player)
        {
            return InnerCheck(player, player.GetMenuData());
        }

        /// <summary>
        /// Recursive per level; totals from child levels are added into the caller's sums.
        /// </summary>
        private TTestCheckResult InnerCheck(IUniversalPlayer player, IMenuItem[] menu)
        {
            int missedCount = 0;
            decimal userResult = 0;
            decimal maxResult = 0;
           
            menu.ToList().ForEach(m =>
            {
                NorlavexScormData.NodeRow nodeRow = player.dsStorage.Node.FindByNodeID(m.NodeID.ToString());
                // A node without a stored weight counts with weight 1.
                int weight = (nodeRow.IsWeightNull() ? 1 : nodeRow.Weight);
                if (weight == 0) return; // если вес равен 0 то вопрос не считаем

                INodeController nc = player.GetNodeController(m);
                // Because the zero-weight check runs first, a zero-weight group skips all its
                // questions; otherwise the group's own weight is not applied to its children's
                // totals.
                if (nc is TGroupController) // группы не считаем, считаем их вопросы
                {
                    TTestCheckResult groupResult = InnerCheck(player, m.Children);
                    missedCount += groupResult.MissedCount;
                    userResult += groupResult.UserResult;
                    maxResult += groupResult.MaxResult;
                    return;
                }

                missedCount += m.IsAnswered ? 0 : 1;
                decimal nodeResult = nc.GetUserResult();
                userResult += nodeResult * weight;
                maxResult += nc.GetMaxResult() * weight;

                // Stores the unweighted score on the menu item.
                m.NodeResult = nodeResult;
            });
          
            // Example: user 3, max 4 gives 75; 2 of 3 gives 66. No maximum counts as 100.
            return new TTestCheckResult
            {
                ProcComplite = maxResult == 0 ? 100 : (int)(100 * userResult / maxResult),
                UserResult = userResult,
                MaxResult = maxResult,
                MissedCount = missedCount
            };
        }
    }

}
