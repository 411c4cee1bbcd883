/*
 * Contract for moving through menu items forward, back, or straight to an item or a Guid, with an
 * optional start index for stepping, a current-item query and a state-change event.
 */
using System;

namespace Campus.Learning.UniversalPlayer.Navigation
{
    public interface IQuestionNavigator
    {
        void MoveNext(int? StartIndex = null);
        void MovePrev(int? StartIndex = null);
        void MoveItem(IMenuItem item);
        IMenuItem GetCurrent();
        void MoveItem(Guid value);
        event EventHandler onMenuStateChanged;
        void UpdateMenuItems(IMenuItem[] menuItems);
    }
}
