/*
 * Bottom menu for the slide lecture that builds entries only from the final test's questions.
 * UpdateMenu accepts one or two top-level items and throws TracedException otherwise. With one
 * item it adds a fresh empty panel, and with two it fills the panel from the second item's
 * children.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Controls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.SL
{
	public class ccSlideLectionMenu : ccBottomMenu, IMenu
	{
		private Panel _plSlides;
		private readonly NorlavexScormData _dsScormData;

		public ccSlideLectionMenu(NorlavexScormData dsScormData, IMenuItem[] menuItems, IUniversalPlayer player) : base(menuItems, player)
		{
			if (dsScormData == null) throw new ArgumentNullException("dsScormData");

			_dsScormData = dsScormData;
		}

		public override void UpdateMenu(IMenuItem[] menuItems)
		{
			Container = new Panel();

			if (menuItems.Length == 0 || menuItems.Length > 2)
			{
				throw new TracedException("Структура меню не соответствует формату слайд лекции.");
			}
			if (menuItems.Length == 2)
			{
				BuildMenu(Container, menuItems[1].Children);
			}
			
			Controls.Add(Container);
		}
	}
}
