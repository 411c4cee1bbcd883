using System;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.UniversalPlayer.TestChecker
{
    /// <summary>
    /// Проверятель теста по умолчанию: сумма результатов узлов меню с учетом веса узла продукта
    /// (узлы с весом 0 не считаются, группы проверяются по своим подузлам).
    /// Результат каждого узла записывается в NodeResult.
    /// </summary>
    public class TSimpleTestChecker : ITestChecker
    {
        public virtual TTestCheckResult Check(IUniversalPlayer player)
        {
            if (player == null) throw new ArgumentNullException("player");
            return GetResultForData(player, player.GetMenuData());
        }

        protected TTestCheckResult GetResultForData(IUniversalPlayer player, IMenuItem[] menu)
        {
            if (player == null) throw new ArgumentNullException("player");
            if (menu == null) throw new ArgumentNullException("menu");

            var result = new TTestCheckResult();
            AddResults(player, menu, result);
            result.ProcComplite = result.MaxResult == 0 ? 100 : (int)(100 * result.UserResult / result.MaxResult);
            return result;
        }

        private void AddResults(IUniversalPlayer player, IMenuItem[] menu, TTestCheckResult result)
        {
            foreach (IMenuItem item in menu)
            {
                if (item.MenuNodeType == EMenuNodeType.Group)
                {
                    AddResults(player, item.Children, result);
                    continue;
                }
                int weight = GetWeight(player, item);
                if (weight == 0)
                    continue; // если вес равен 0 то вопрос не считаем

                INodeController controller = player.GetNodeController(item);
                if (!IsCounted(item, controller))
                    continue;
                decimal userResult = controller.GetUserResult();
                item.NodeResult = userResult;
                result.MissedCount += item.IsAnswered ? 0 : 1;
                result.UserResult += userResult * weight;
                result.MaxResult += controller.GetMaxResult() * weight;
            }
        }

        /// <summary>
        /// Считается ли узел в результате теста
        /// </summary>
        protected virtual bool IsCounted(IMenuItem item, INodeController controller)
        {
            return true;
        }

        private static int GetWeight(IUniversalPlayer player, IMenuItem item)
        {
            NorlavexScormData.NodeRow node = player.dsStorage.Node.FindByNodeID(item.NodeID.ToString());
            return node == null || node.IsWeightNull() ? 1 : node.Weight;
        }
    }
}
