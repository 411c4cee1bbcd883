/*
 * Renders the slide-lecture page around SlideLectionPlayer. The header gets the player's slide
 * data as script variables plus the slide scripts and styles. The slide player panel is added
 * before the base navigation. The current item's parent decides the layout. Inside the final test
 * group (OrderNumber 1), the base navigation and question menu show, with a button back to the
 * slides. In the slide group the menu is hidden, an answer button feeds ProcessMiddleAnswer, and a
 * questions button appears once the test group is enabled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.Controls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.SL
{
    public class ccSlideLection: ccUniversalPlayer
    {
		private Panel _plSlidePlayer;
		private Button _btMoveToSlides;
		private Button _btMoveToQuestions;

		protected SlideLectionPlayer Player
		{
			get { return (SlideLectionPlayer) player; }
		}

	    public ccSlideLection(TController Controller):base(Controller)
        {
        }

        protected override IMenu CreateBottomMenuControl()
        {
            return new ccSlideLectionMenu(Player.dsStorage, Player.GetMenuData(), Player);
        }

        protected override void BuildHeaders()
        {
            base.BuildHeaders();

		    string dataAsJson = "";
            foreach (var kvp in Player.GetProductVars())
            {
                // Each pair becomes a global assignment such as URL='x.zip';, relying on
                // GetProductVars to have quoted the values.
                dataAsJson += kvp.Key + "=" + kvp.Value + ";\n";
            }
            Controls.Add(new LiteralControl("<script>" + dataAsJson + "</script>"));

			AddCSS("~/css/slidelection.css");
			AddScript("~/scripts/slidelection.js");
			AddScript("~/scripts/soundmanager2.js");
			Page.Controls.Add(new LiteralControl("<div class='splash' style='display:none'></div>"));
        }

        protected override void onUpdateUI(object sender, EventArgs e)
        {
            base.onUpdateUI(sender, e);

			AddSlideQuestionButtons();
        }

	    private void AddSlideQuestionButtons()
	    {
		    IMenuItem item = Player.Navigator.GetCurrent();

		    // Buttons from an earlier update are removed first so they do not pile up across UI
		    // updates.
		    if (_btMoveToQuestions != null)
		    {
			    BottomMenuUpdate.ContentTemplateContainer.Controls.Remove(_btMoveToQuestions);
		    }
		    if (_btMoveToSlides != null)
		    {
			    BottomMenuUpdate.ContentTemplateContainer.Controls.Remove(_btMoveToSlides);
		    }

		    if (item.ParentItem.OrderNumber == 1)
		    {
			    (_bottomMenuControl as WebControl).Visible = true;
				_btMoveToSlides = new Button()
				                  	{
				                  		ID = "btMoveToSlides",
				                  		CssClass = "btMoveToSlides",
				                  		Text = "Слайды"
				                  	};
				_btMoveToSlides.Click += btMoveToSlides_Click;
				BottomMenuUpdate.ContentTemplateContainer.Controls.Add(_btMoveToSlides);
		    }
			else
		    {
				(_bottomMenuControl as WebControl).Visible = false;
			    var menuData = Player.GetMenuData();
				if (menuData.Length == 2 && menuData[1].IsEnabled)
			    {
				    _btMoveToQuestions = new Button()
				    {
					    ID = "btMoveToQuestions",
					    CssClass = "btMoveToQuestions",
					    Text = "Вопросы"
				    };
				    _btMoveToQuestions.Click += btMoveToQuestions_Click;
				    BottomMenuUpdate.ContentTemplateContainer.Controls.Add(_btMoveToQuestions);
			    }
		    }
	    }

        protected override void BuildNavigateControls()
        {
			_plSlidePlayer = new Panel()
			                 	{
			                 		ID = "plSlidePlayer",
			                 		CssClass = "plSlidePlayer hidden"
			                 	};
			_plSlidePlayer.Controls.Add(new LiteralControl(rsHtmlTempaltes.slidePlayer));
			_mainPanel.Controls.Add(_plSlidePlayer);

	        base.BuildNavigateControls();
        }

		protected override void BuildBottomMenu()
		{
			IMenuItem node = Player.Navigator.GetCurrent();
			if (node == null) throw new ArgumentNullException("node");

			base.BuildBottomMenu();

			AddSlideQuestionButtons();
		}

		protected override void RunPostScripts()
		{
			base.RunPostScripts();
			// UrlEncode writes spaces as +, which decodeURIComponent leaves unchanged, hence the
			// swap to %20.
			RunScriptHelper("var BaseURL = decodeURIComponent('" + HttpUtility.UrlEncode(Player.GetContentPath()).Replace("+", "%20") + "');");
			RunScriptHelper("var SoundName = decodeURIComponent('" + HttpUtility.UrlEncode(Player.GetSoundFileName()).Replace("+", "%20") + "');");

			string modalKeyFirstStart = string.Format("SlideLectionStartModal{0}", Player.StudySession.StudySessionID.ToString());

			// The start warning shows only within 30 seconds of the session's StartTime and once
			// per ASP.NET session, keyed by the study session ID. E.g. a reload 10 s after start,
			// after the warning was shown, finds the key and skips it.
			bool firstRun = DateTime.Now - Player.StudySession.StartTime < TimeSpan.FromSeconds(30) && Page.Session[modalKeyFirstStart] == null;

			if (firstRun)
			{
				RunScriptHelper("showModal('" + rsAddionalData.startSliderLectionWarning + "');");
				Page.Session.Add(modalKeyFirstStart, true);
			}
		}

		private void btMoveToQuestions_Click(object sender, EventArgs e)
		{
			Player.MoveToItog();
		}

	    private void btMoveToSlides_Click(object sender, EventArgs e)
	    {
		    Player.MoveToSlides();
	    }

	    protected override WebControl CreateNavigateControl()
		{
			IMenuItem node = Player.Navigator.GetCurrent();
			if (node == null) throw new ArgumentNullException("node");

			// Test-group items keep the base navigation; slide-group items, including middle
			// questions, get the answer button, whose click checks the answer and passes the score
			// to ProcessMiddleAnswer.
			if (node.ParentItem.OrderNumber == 1)
			{
				return base.CreateNavigateControl();
			}
			else
			{
				ccSLQuestionNavigation navigationControl = new ccSLQuestionNavigation();
				navigationControl.onAnswer += ResultOnOnAnswer;
				return navigationControl;
			}
			
		}

	    private void ResultOnOnAnswer(object sender, EventArgs eventArgs)
		{
			Player.ProcessMiddleAnswer(_nodeController.CheckQuestion(_nodeControl.UserAnswer), _nodeController.GetMaxResult());
		}
    }
}

namespace Campus.Learning.UniversalPlayer
{
	public class ccBottomMenu : ccMenu
	{
		public ccBottomMenu(IMenuItem[] menuItems, IUniversalPlayer player):base(menuItems, player)
		{
		}

		/// <summary>
		/// Bottom menu entries are captioned by their position only.
		/// </summary>
		protected override string GetMenuCaption(int index, IMenuItem menuItem)
		{
			return index.ToString();
		}
	}
}
