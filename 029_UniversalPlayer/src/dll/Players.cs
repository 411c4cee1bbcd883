/*
 * Renders menu data as nested ul/li markup of LinkButtons and moves the player's navigator to the
 * clicked item. The tree is built in OnInit from the constructor's items and can be rebuilt with
 * Refresh. Subclasses change the layout through BuildMenu or through the caption, CSS and enabled
 * hooks.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.UniversalPlayer.Controls
{
	[ToolboxData("<{0}:ccMenu runat=server></{0}:ccMenu>")]
	[DefaultProperty("Text")]
	public class ccMenu : WebControl,
		IMenu
	{
		protected readonly IMenuItem[] _menuItems;
		protected readonly IUniversalPlayer _player;

		protected Panel Container;
		private TreeView MenuTree;

		public ccMenu(IMenuItem[] menuItems, IUniversalPlayer player)
		{
			if (menuItems == null)
				throw new ArgumentNullException("menuItems");
			if (player == null)
				throw new ArgumentNullException("player");

			_menuItems = menuItems;
			_player = player;
		}

		/// <summary>
		/// Needs OnInit to have run first, since Container is only created in UpdateMenu.
		/// </summary>
		public virtual void Refresh(IMenuItem[] MenuData)
		{
			Container.Controls.Clear();
			UpdateMenu(MenuData);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			UpdateMenu(_menuItems);
		}

		#region MenuBuilding
		public virtual void UpdateMenu(IMenuItem[] menuItems)
		{
			Container = new Panel();
			BuildMenu(Container, menuItems);
			Controls.Add(Container);
		}

		public virtual void BuildMenu(Control container, IMenuItem[] menuItems)
		{
			// A single item with no children renders nothing; an empty array still writes an empty
			// list.
			if (menuItems.Length != 1 || menuItems[0].Children.Length > 0)
			{
				container.Controls.Add(new LiteralControl("<ul>"));
				var i = 1;
				foreach (var menuItem in menuItems)
				{
					CreateMenuButton(container, menuItem, i);
					i++;
				}
				container.Controls.Add(new LiteralControl("</ul>"));
			}
		}
		protected virtual LinkButton CreateMenuButton(Control container, IMenuItem menuItem, int index)
		{
			// Classes build up with leading spaces, so an active, answered item with NodeResult 1
			// gets " selected answered right floatLeft".
			var cssClass = "";
			if (menuItem.IsActiveNode)
				cssClass += " selected";
			if (menuItem.IsAnswered)
				cssClass += " answered";
			if (menuItem.IsChecked)
				cssClass += " checked";
			if (!menuItem.IsEnabled)
				cssClass += " disabled";
			// Right or wrong is shown only for answered items that have a result, and a result of
			// 0 or below counts as wrong.
			if (!menuItem.IsNodeResultNull() && menuItem.IsAnswered)
				cssClass += " " + (menuItem.NodeResult > 0 ? "right" : "wrong");
			cssClass += " " + GetMenuCssClass(menuItem, index);
			container.Controls.Add(new LiteralControl("<li class =\"" + cssClass + "\">"));
			var linkButton = new LinkButton { Text = GetMenuCaption(index, menuItem) };
			// The GUID follows an underscore so link_Click can recover it, which relies on this
			// control's own ID having no underscore.
			linkButton.ID = ID + "_" + menuItem.MenuNodeID.ToString();
			linkButton.Click += link_Click;
			linkButton.OnClientClick = "ChangeCurrentNode()";
			linkButton.Enabled = GetIsEnabled(menuItem);
			container.Controls.Add(linkButton);
			// Children are drawn through the virtual BuildMenu, so an override applies at every
			// level.
			if (menuItem.Children.Length > 0)
			{
				var panel = new Panel();
				container.Controls.Add(panel);
				BuildMenu(panel, menuItem.Children);
			}
			container.Controls.Add(new LiteralControl("</li>"));
			index++;
			return linkButton;
		}

		protected virtual bool GetIsEnabled(IMenuItem menuItem)
		{
			return true;
		}

		protected virtual string GetMenuCssClass(IMenuItem menuItem, int index)
		{
			return "floatLeft";
		}

		protected virtual string GetMenuCaption(int menuItems, IMenuItem menuItem)
		{
			return menuItem.Caption;
		}

		#endregion


		private void link_Click(object sender, EventArgs e)
		{
			// Takes the text after the first underscore in the sender's ID as the menu node GUID;
			// a malformed value makes the Guid constructor throw.
			_player.Navigator.MoveItem(new Guid(((LinkButton)sender).ID.Substring(((LinkButton)sender).ID.IndexOf("_") + 1)));
		}
	}


}
