/*
 * Page control for glossary training. It plugs in GtNavigation, routes its control-mode event to
 * GoToControlMode and its finish event to Finish, and shows menu items only in control mode.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.GT
{
	/// <summary>
	/// контрол для формирования и отображения содержимого урока
	/// </summary>
	public class ccGlossarTraining : ccUniversalPlayer
	{
		public ccGlossarTraining(TController Controller)
			: base(Controller)
		{

		}

		protected override WebControl CreateNavigateControl()
		{
			// The player must be a GlossarTrainingPlayer; otherwise the as-cast yields null and
			// GtNavigation's constructor throws.
			var navControl = new GtNavigation(player as GlossarTrainingPlayer);
			navControl.onFinish += navControl_onFinish;
			navControl.onControlMode += navControl_onControlMode;
			return navControl;
		}

		private void navControl_onControlMode(object sender, System.EventArgs e)
		{
			(Player as GlossarTrainingPlayer).GoToControlMode();
		}

		private void navControl_onFinish(object sender, System.EventArgs e)
		{
			player.Finish();
		}

		protected override void CreateControls()
		{
			base.CreateControls();

		}

		protected override IMenuItem[] GetMenuData()
		{
			// In training mode an empty array is returned, so no menu items are drawn.
			if (Player.Navigator.GetCurrent().ParentItem.OrderNumber == 1)
				return Player.GetMenuData()[1].Children;
			return new IMenuItem[0];
		}
	}
}
