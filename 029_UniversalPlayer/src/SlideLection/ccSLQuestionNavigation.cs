/*
 * Web control holding one answer button created in OnInit; a click raises onAnswer with this
 * control as sender and null event arguments, and does nothing when no handler is attached.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.SL
{
	public class ccSLQuestionNavigation : WebControl
	{
		private Button _buttonOk;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			_buttonOk = new Button()
			            	{
			            		ID = "btAnswer",
								CssClass = "button",
								Text = "Ответить"
			            	};
			_buttonOk.Click += ButtonOkOnClick;
			Controls.Add(_buttonOk);
		}

		public event EventHandler onAnswer;

		private void ButtonOkOnClick(object sender, EventArgs eventArgs)
		{
			if (onAnswer != null)
			{
				onAnswer(this, null);
			}
		}
	}
}
