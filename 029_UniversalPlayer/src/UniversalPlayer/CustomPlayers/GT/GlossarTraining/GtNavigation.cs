/*
 * Navigation bar for glossary training whose buttons depend on mode. When the current node's
 * parent has OrderNumber 1, the control group TGlossarMixer builds, it shows one finish button
 * with a client-side confirm. Otherwise it shows a control-testing button plus a hidden finish
 * button. The buttons only raise onControlMode or onFinish with null event args, and the owning
 * control decides what happens.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.GT
{
	[ToolboxData("<{0}:GtNavigation runat=server></{0}:GtNavigation>")]
	[DefaultProperty("Text")]
	public class GtNavigation : WebControl
	{
		public event EventHandler onFinish;
		public event EventHandler onControlMode;

		private readonly GlossarTrainingPlayer _player;

		private Button _checkButton;

		public GtNavigation(GlossarTrainingPlayer Player)
		{
			if (Player == null)
				throw new ArgumentNullException("Player");
			_player = Player;
		}

		/// <summary>
		/// Buttons are created in OnInit so they exist again on postback and their Click handlers
		/// fire.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (_player.Navigator.GetCurrent().ParentItem.OrderNumber == 1)
			{
				_checkButton = new Button { ID = "finishTest", Text = rsStrings.Закончить, CssClass = "button finish GTFinish finishTest" };
				_checkButton.OnClientClick = "return ConfirmFinish('finishTest');";
				_checkButton.Click += CheckButtonOnClick;
				Controls.Add(_checkButton);
				return;
			}

			_checkButton = new Button { ID = "checkButton", Text = rsStrings.Контрольное_тестирование, CssClass = "button finish GTFinish " };
			_checkButton.Click += GoToControlMode;
			Controls.Add(_checkButton);

			// Hidden, but it carries the same ID as the control-mode finish button, so a finish
			// postback is handled in training mode too.
			var finishTest = new Button {ID = "finishTest"};
			finishTest.Attributes.Add("style", "display:none");
			finishTest.Click += CheckButtonOnClick;
			Controls.Add(finishTest);
		}

		private void GoToControlMode(object sender, EventArgs e)
		{
			if (onControlMode != null) onControlMode(this, null);
		}

		private void CheckButtonOnClick(object sender, EventArgs eventArgs)
		{
			if (onFinish != null) onFinish(this, null);
		}
	}
}
