/*
 * Replaces the base movement with fixed single steps through the flattened list, chosen by whether
 * the current item's parent has OrderNumber 0. Under such a parent, MoveNext unlocks the next item
 * and then enables the run of slides from it through RefreshSlideEnabled, and neither direction
 * wraps. Under any other parent, moves go to the adjacent list index and wrap within the parent's
 * children. Items under an OrderNumber-0 parent are also never treated as skippable.
 */
using System;
using System.Linq;
using Campus.Learning.UniversalPlayer.Navigation;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.SL
{
    /// <summary>
    /// Навигатор для скоростников
    /// </summary>
    public class SLNavigation : TSimpleNavigator
    {
        public SLNavigation(NorlavexUniversal dsUniversal, NorlavexScormData dsStorage, IMenuItem[] MenuItems)
            : base(dsUniversal, dsStorage, MenuItems)
        {
        }

        public override void MoveNext(int? StartIndex = null)
        {
            var currentNode = GetCurrent();
            if (currentNode == null)
            {
                throw new ArgumentNullException("currentNode");
            }

            var CurrentIndex = AllNodes.FindIndex(i => i == currentNode);
            int NextIndex;

            // CurrentIndex is a position in the whole flattened list but is compared with the
            // parent's child count; when the test fails, nothing moves.
            if (currentNode.ParentItem.OrderNumber == 0)
            {
                if (CurrentIndex < currentNode.ParentItem.Children.Count())
                {
                    NextIndex = CurrentIndex + 1;
                    // Enabled before the move so the item reached is unlocked even if it was
                    // disabled.
                    AllNodes[NextIndex].IsEnabled = true;
                    InnerMove(NextIndex);
                    // The position passed is the new item's index among the current node's
                    // siblings.
                    RefreshSlideEnabled(Array.IndexOf(currentNode.ParentItem.Children, AllNodes[NextIndex]), currentNode);
                    return;
                }
            }
            else
            {
                NextIndex = CurrentIndex + 1;
                // At the end of the list, wrap to the first child of the current item's parent.
                if (NextIndex == AllNodes.Count)
                {
                    InnerMove(AllNodes.FindIndex(i => i == currentNode.ParentItem.Children[0]));
                }
                else
                {
                    InnerMove(NextIndex);
                }
            }
        }

        public override void MovePrev(int? StartIndex = null)
        {
            var currentNode = GetCurrent();
            if (currentNode == null)
            {
                throw new ArgumentNullException("currentNode");
            }

            var CurrentIndex = AllNodes.FindIndex(i => i == currentNode);
            int PrevIndex;

            if (currentNode.ParentItem.OrderNumber == 0)
            {
                // At list index 0 under an OrderNumber-0 parent, nothing moves.
                if (CurrentIndex > 0)
                {
                    PrevIndex = CurrentIndex - 1;
                    InnerMove(PrevIndex);
                    return;
                }
            }
            else
            {
                // From the parent's first child, wrap to its last child; otherwise step back one
                // list index.
                if (CurrentIndex == AllNodes.FindIndex(i => i == currentNode.ParentItem.Children[0]))
                {
                    InnerMove(AllNodes.FindIndex(i => i == currentNode.ParentItem.Children[currentNode.ParentItem.Children.Length - 1]));
                }
                else
                {
                    PrevIndex = CurrentIndex - 1;
                    InnerMove(PrevIndex);
                }
            }
        }

        protected override bool DoSkipAnswer(int index)
        {
            // Items under an OrderNumber-0 parent are never skipped, even when answered; items
            // without a parent use the base rule.
            if (AllNodes[index].ParentItem != null)
            {
                if (AllNodes[index].ParentItem.OrderNumber == 0)
                {
                    return false;
                }
            }
            return base.DoSkipAnswer(index);
        }
    }
}
