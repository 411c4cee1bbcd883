/*
 * Menu that shows each item's caption unchanged, gives every item the fixed CSS class noFloat
 * whatever its index, and reports an item enabled exactly when the item says so, throwing on a
 * null item.
 */
using System;

namespace Campus.Learning.UniversalPlayer.Menu
{
    public class ccTreeMenu : Controls.ccMenu
    {
        public ccTreeMenu(IMenuItem[] menuItems, IUniversalPlayer player)
            : base(menuItems, player)
        {

        }
        protected override string GetMenuCaption(int menuItems, IMenuItem menuItem)
        {
            return menuItem.Caption;
        }

        protected override string GetMenuCssClass(IMenuItem menuItem, int index)
        {
            return "noFloat";
        }

        protected override bool GetIsEnabled(IMenuItem menuItem)
        {
            if (menuItem == null) throw new ArgumentNullException("menuItem");

            return menuItem.IsEnabled;
        }
    }
}
