/*
 * Flattens a tree of menu items into a pre-order list and moves one active marker through it,
 * skipping group nodes and, in MoveNext and MovePrev, answered items and also disabled ones when
 * SkipDisabled is set. The current position is not kept as an index; it is read back each time
 * from whichever item has IsActiveNode set, falling back to the item with the lowest OrderNumber.
 * Every move ends in InnerMove, which clears all active flags before setting one and raises
 * onMenuStateChanged. MoveNext and MovePrev wrap around the list when nothing suitable lies ahead
 * or behind.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;
using System.Linq;
using Campus.Catalog.Converter.Common;
namespace Campus.Learning.UniversalPlayer.Navigation
{
    public class TSimpleNavigator : IQuestionNavigator
    {
        /// <summary>
        /// Raised with null event args after a move that activates an item and after
        /// RefreshSlideEnabled.
        /// </summary>
        public event EventHandler onMenuStateChanged;
        private readonly NorlavexUniversal _dsUniversal;
        private readonly NorlavexScormData _dsStorage;
        protected IMenuItem[] _menuItems;
        public void UpdateMenuItems(IMenuItem[] menuItems)
        {
            // Clearing first stops the old tree staying in the list beside the new one; active
            // flags are not reset, so GetCurrent reads whatever the new items carry.
            AllNodes.Clear();
            _menuItems = menuItems;
            FillAllNodes(_menuItems);
        }
        /// <summary>
        /// Flattened pre-order view of the menu tree, in which each parent directly precedes its
        /// descendants; every index in this class and its subclasses refers to this list.
        /// </summary>
        protected List<IMenuItem> AllNodes = new List<IMenuItem>();
        public TSimpleNavigator(NorlavexUniversal dsUniversal, NorlavexScormData dsStorage, IMenuItem[] MenuItems)
        {
            if (dsUniversal == null)
            {
                throw new ArgumentNullException("dsUniversal");
            }
            if (dsStorage == null)
            {
               throw new ArgumentNullException("dsStorage"); 
            }
            if (MenuItems == null)
            {
                throw new ArgumentNullException("MenuItems"); 
            }
            _dsUniversal = dsUniversal;
            _dsStorage = dsStorage;
            _menuItems = MenuItems;
            FillAllNodes(_menuItems);
        }
        /// <summary>
        /// Пропускать или нет недоступные пункты меню
        /// </summary>
        public bool SkipDisabled { get; set; }
        /// <summary>
        /// Children is iterated directly, so each item needs a non-null, possibly empty, Children
        /// array.
        /// </summary>
        private void FillAllNodes(IMenuItem[] menuItems)
        {
            foreach (var menuItem in menuItems)
            {
                AllNodes.Add(menuItem);
                FillAllNodes(menuItem.Children);
            }
        }
        public virtual void MoveNext(int? StartIndex = null)
        {
            var currentNode = GetCurrent();

            // If the current item is not in the list, FindIndex gives -1 and the scan starts at 0.
            var currentIndex = AllNodes.FindIndex(i => i == currentNode) + 1;
            for (var i = StartIndex ?? currentIndex; i < AllNodes.Count; i++)
            {
                if (!IsAllowSelect(AllNodes[i]))
                    continue;
                if (DoSkipAnswer(i))
                    continue;
                InnerMove(i);
                return;
            }
            // Nothing suitable lies after the current item, so the list is rescanned once from the
            // start; that call has StartIndex set and cannot recurse again.
            if (!StartIndex.HasValue)
            {
                MoveNext(StartIndex = 0);
                return;
            }
            // Every item was skipped, so fall back to the item after the current one, wrapping:
            // with 5 items and the current at 4, currentIndex is 5 and 5 % 5 = 0, so
            // MoveItem(AllNodes[0]) runs and still passes over groups.
            var nextIndex = currentIndex % AllNodes.Count;
            MoveItem(AllNodes[nextIndex]);
        }
        protected virtual bool DoSkipAnswer(int index)
        {
            return (AllNodes[index].IsAnswered || (SkipDisabled && !AllNodes[index].IsEnabled));
        }
        public virtual void MovePrev(int? StartIndex = null)
        {
            var currentNode = GetCurrent();
            var currentIndex = AllNodes.FindIndex(i => i == currentNode) - 1;

            for (var i = StartIndex ?? currentIndex; i >= 0; i--)
            {
                if (!IsAllowSelect(AllNodes[i]))
                    continue;
                if (DoSkipAnswer(i))
                    continue;
                InnerMove(i);
                return;            
            }
            if (!StartIndex.HasValue)
            {
                MovePrev(StartIndex = AllNodes.Count - 1);
                return;
            }
            // With 5 items and the current at 0, currentIndex is -1 and (5 + -1) % 5 = 4, the last
            // item; MoveItem then searches only forward for a selectable item.
            var nextIndex = (AllNodes.Count + currentIndex) % AllNodes.Count;
            MoveItem(AllNodes[nextIndex]);
        }
        public void MoveItem(IMenuItem item)
        {
            // Items are matched by reference, so the argument must be the same instance held in
            // AllNodes or the exception below is thrown.
            var currentIndex = AllNodes.FindIndex(i => i == item);
            if (currentIndex == -1)
                throw new Exception("Пункт меню не найден");
            // Steps forward past groups; if none remains before the end, the active item stays
            // unchanged.
            while (currentIndex < AllNodes.Count && !IsAllowSelect(AllNodes[currentIndex]))
                currentIndex++;
            if (currentIndex < AllNodes.Count)
                InnerMove(currentIndex);
        }
        /// <summary>
        /// Перемещается к указанному по индексу положению
        /// </summary>
        protected virtual void InnerMove(int index)
        {
            DeActiveAll();
            // Flags are cleared before the range check, so an out-of-range index leaves no item
            // active and raises no event, and GetCurrent then falls back to the lowest
            // OrderNumber.
            if (AllNodes.Count <= index) return;
            AllNodes[index].IsActiveNode = true;
            if (onMenuStateChanged != null)
                onMenuStateChanged(this, null);
        }
        protected virtual void RefreshSlideEnabled(int currentIndex, IMenuItem currentNode)
        {
            bool isF = false;
            // Enables the run of Slide siblings from currentIndex, a position in the parent's
            // Children, up to the first non-Slide; later siblings keep their state, so children
            // Slide, Slide, Test, Slide from 0 enable only the first two.
            for (var j = currentIndex; j < currentNode.ParentItem.Children.Length; j++)
            {
                var currentSubject = currentNode.ParentItem.Children[j];

                if (currentSubject.MenuNodeType != EMenuNodeType.Slide)
                {
                    isF = true;
                }
                if (!isF) currentSubject.IsEnabled = true;
            }

            if (onMenuStateChanged != null)
                onMenuStateChanged(this, null);
        }
        private void DeActiveAll()
        {
            AllNodes.Where(x => x.IsActiveNode).ToList().ForEach(x => x.IsActiveNode = false);
        }

        #region Implementation of INavigator
        protected virtual bool IsAllowSelect(IMenuItem item)
        {
            return item.MenuNodeType != EMenuNodeType.Group;
        }
        public IMenuItem GetCurrent()
        {
            // Returns null only when AllNodes is empty.
            return AllNodes.Where(node => node.IsActiveNode).FirstOrDefault() ??
                   AllNodes.OrderBy( node => node.OrderNumber).FirstOrDefault();
        }
        public void MoveItem(Guid value)
        {
            // The item found for the id is compared by reference in the overload, so it must be
            // the very instance held in AllNodes.
            MoveItem(_dsUniversal.MenuNode.FindByMenuNodeID(value));
        }

        #endregion
    }
}
