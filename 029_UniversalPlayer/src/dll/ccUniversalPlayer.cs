/*
 * Menu for the MP player that draws, for each top-level item, a list of its children only, with no
 * button for the group itself. The first child is labelled "Видео" and made 75 pixels wide, and
 * the rest are numbered. MPMixer gives the video row OrderNumber 1 and the questions 2 onward.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.Controls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.MP
{
    public class ccMPMenu : ccMenu
    {
        public ccMPMenu(IMenuItem[] menuItems, IUniversalPlayer player) : base(menuItems, player)
        {
        }

        public override void BuildMenu(Control container, IMenuItem[] menuItems)
        {
			if (menuItems.Length != 1 || menuItems[0].Children.Length > 0)
			{
				var i = 1;
				foreach (var menuItem in menuItems)
				{
					container.Controls.Add(new LiteralControl("<ul class='MPMenugroupPanel'>"));
					var j = 0;
					foreach (var child in menuItem.Children)
					{
						// i keeps counting across all groups, while the label shown uses j, so a
						// group of four children shows Видео, 1, 2, 3.
						var btn = CreateMenuButton(container, child, i++);
						j++;
						if (j == 1)
						{
							btn.Text = "Видео";
							btn.Width = Unit.Pixel(75);
						}
						else
							btn.Text = (j - 1).ToString();
					}
					container.Controls.Add(new LiteralControl("</ul>"));
				}
			}
        }
    }
}
