using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.TestMixers
{
    /// <summary>
    /// Склеивальщик теста по умолчанию: строит пункты меню сессии (MenuNode) по дереву узлов продукта.
    /// Если задано количество вопросов - это случайная выборка вопросов продукта в случайном порядке,
    /// иначе в меню копируется все дерево продукта в его порядке.
    /// </summary>
    public class TBaseTestMixer : ITestMixer
    {
        /// <summary>
        /// Количество попыток ответа, которое получают вопросы (-1 - без ограничения)
        /// </summary>
        protected int DefaultAttemptsRemaining = -1;

        private readonly Random _random = new Random();

        public virtual void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
        {
            if (StudySession == null) throw new ArgumentNullException("StudySession");
            if (dsStorage == null) throw new ArgumentNullException("dsStorage");
            if (dsUniversal == null) throw new ArgumentNullException("dsUniversal");

            if (QuestionsCount > 0)
            {
                // тест: случайные вопросы продукта, каждый - отдельный пункт меню
                int orderNumber = 0;
                foreach (var node in Shuffle(GetQuestionNodes(dsStorage)).Take(QuestionsCount))
                {
                    var row = dsUniversal.MenuNode.NewMenuNodeRow();
                    InitMenuNode(StudySession, row, node, orderNumber++);
                    row.AttemptsRemaining = DefaultAttemptsRemaining;
                    dsUniversal.MenuNode.AddMenuNodeRow(row);
                }
            }
            else
            {
                // курс: все дерево продукта; корневую группу продукта меню не показывает
                var roots = GetOrdered(dsStorage.Node.Where(n => n.IsParentNodeIDNull())).ToList();
                var topNodes = roots.Count == 1 && IsGroup(roots[0]) ? GetOrdered(roots[0].GetNodeRows()).ToList() : roots;
                int orderNumber = 0;
                foreach (var node in topNodes)
                    CopyNodeToMenu(node, null, dsUniversal, StudySession, orderNumber++, DefaultAttemptsRemaining, false);
            }
        }

        /// <summary>
        /// Заполняет пункт меню по узлу продукта. Родителя, доступность и активность задает вызывающий.
        /// </summary>
        protected void InitMenuNode(IStudySession StudySession, NorlavexUniversal.MenuNodeRow row, NorlavexScormData.NodeRow node, int orderNumber)
        {
            if (StudySession == null) throw new ArgumentNullException("StudySession");
            if (row == null) throw new ArgumentNullException("row");
            if (node == null) throw new ArgumentNullException("node");

            row.StudySessionID = StudySession.StudySessionID;
            row.MenuNodeID = Guid.NewGuid();
            row.NodeID = new Guid(node.NodeID);
            row.Caption = node.IsNull("Caption") ? "" : node.Caption;
            row.NodeType = node.NodeTypeRow.TypeName;
            row.OrderNumber = orderNumber;
            if (row.IsNull("AttemptsRemaining") || row.AttemptsRemaining == -1)
                row.AttemptsRemaining = DefaultAttemptsRemaining;
        }

        /// <summary>
        /// Копирует узел продукта со всеми подузлами в меню сессии.
        /// </summary>
        /// <param name="node">узел продукта</param>
        /// <param name="parent">родительский пункт меню (null - пункт верхнего уровня)</param>
        /// <param name="orderNumber">порядковый номер пункта среди соседей</param>
        /// <param name="attemptsRemaining">попытки ответа на вопросы ветви (0 - без ограничения)</param>
        /// <param name="isDisabled">ветвь закрыта до тех пор, пока плеер ее не откроет</param>
        protected NorlavexUniversal.MenuNodeRow CopyNodeToMenu(NorlavexScormData.NodeRow node, NorlavexUniversal.MenuNodeRow parent, NorlavexUniversal dsUniversal, IStudySession StudySession, int orderNumber, int attemptsRemaining, bool isDisabled)
        {
            if (node == null) throw new ArgumentNullException("node");
            if (dsUniversal == null) throw new ArgumentNullException("dsUniversal");

            var row = dsUniversal.MenuNode.NewMenuNodeRow();
            if (parent != null)
                row.ParentID = parent.MenuNodeID;
            InitMenuNode(StudySession, row, node, orderNumber);
            row.IsEnabled = !isDisabled;
            row.IsActiveNode = false;
            row.AttemptsRemaining = IsGroup(node) || attemptsRemaining <= 0 ? DefaultAttemptsRemaining : attemptsRemaining;
            dsUniversal.MenuNode.AddMenuNodeRow(row);

            int childOrder = 0;
            foreach (var child in GetOrdered(node.GetNodeRows()))
                CopyNodeToMenu(child, row, dsUniversal, StudySession, childOrder++, attemptsRemaining, isDisabled);
            return row;
        }

        /// <summary>
        /// Узлы продукта, на которые отвечает учащийся (все, кроме групп)
        /// </summary>
        protected List<NorlavexScormData.NodeRow> GetQuestionNodes(NorlavexScormData dsStorage)
        {
            return GetOrdered(dsStorage.Node.Where(n => !IsGroup(n))).ToList();
        }

        protected static bool IsGroup(NorlavexScormData.NodeRow node)
        {
            return string.Equals(node.NodeTypeRow.TypeName, "группа", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Узлы в порядке продукта (OrderNumber, при равных - порядок строк)
        /// </summary>
        protected static IEnumerable<NorlavexScormData.NodeRow> GetOrdered(IEnumerable<NorlavexScormData.NodeRow> nodes)
        {
            return nodes.OrderBy(n => n.Table.Columns.Contains("OrderNumber") && !n.IsNull("OrderNumber") ? Convert.ToInt32(n["OrderNumber"]) : 0);
        }

        protected IEnumerable<T> Shuffle<T>(IEnumerable<T> items)
        {
            var list = items.ToList();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = _random.Next(i + 1);
                var tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
            return list;
        }
    }
}
