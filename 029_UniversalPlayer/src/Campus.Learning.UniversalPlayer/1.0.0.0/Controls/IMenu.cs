/*
 * Contract for a menu that can be shown or hidden and is filled from arrays of menu items.
 */
namespace Campus.Learning.UniversalPlayer.Controls
{
    public interface IMenu
    {
        void Refresh(IMenuItem[] getMenuData);
        void UpdateMenu(IMenuItem[] menuItems);
        bool Visible { get; set; }
    }
}
