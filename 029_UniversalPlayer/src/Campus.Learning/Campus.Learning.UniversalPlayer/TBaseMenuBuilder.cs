using System.Linq;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Строитель меню по умолчанию: корневой пункт меню сессии (первый пункт верхнего уровня)
    /// </summary>
    public class TBaseMenuBuilder : IMenuBuilder
    {
        public TBaseMenuBuilder()
        {
        }

        public TBaseMenuBuilder(NorlavexUniversal.MenuNodeDataTable menuData)
        {
            MenuData = menuData;
        }

        /// <summary>
        /// Пункты меню сессии
        /// </summary>
        public NorlavexUniversal.MenuNodeDataTable MenuData { get; set; }

        public IMenuItem BuildMenu()
        {
            if (MenuData == null)
                return null;
            MenuData.ClearCache();
            return MenuData.RootMenuItems.FirstOrDefault();
        }
    }
}
