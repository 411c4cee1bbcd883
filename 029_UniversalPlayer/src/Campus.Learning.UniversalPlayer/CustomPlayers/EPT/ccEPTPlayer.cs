/*
 * Web control for the course player above. It shows a tree menu next to the question and builds no
 * bottom menu. In sections other than the last top-level one, navigation includes a Check button.
 * Checking grades the answer, spends one attempt, reports the result in a modal, and reveals the
 * right answer on success or when attempts run out. In the last section right answers stay hidden
 * and plain navigation is used.
 */
#region using

using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.UniversalPlayer.Controls;
using Campus.Learning.UniversalPlayer.CustomPlayers.TT;
using Campus.Learning.UniversalPlayer.Menu;
using rsStrings = Campus.Learning.UniversalPlayer.Helpers.rsStrings;

#endregion

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EPT
{
    /// <summary>
    /// БЭКП
    /// </summary>
    public class ccEPTPlayer : ccUniversalPlayer
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="Controller"></param>
        public ccEPTPlayer(Common.TController Controller)
        {
            // The implicit parameterless base constructor still runs, so view state is disabled as
            // in the base class.
            this.Controller = Controller;
        }

		/// <summary>
		/// custom player
		/// </summary>
	    public override Common.ILearningProductPlayer player
	    {
		    get
		    {
			    return base.player;
		    }
		    // The base setter subscribes to player events, calls PrepareData and then
		    // CreateControls, so assigning the player builds the whole UI.
		    set
		    {
			    base.player = value;
		    }
	    }

	    protected override IMenu GetMenuControl()
        {
            return new ccTreeMenu(Player.GetMenuData(), Player);
        }

        /// <summary>
        /// дополнительное формирование UI элементов
        /// </summary>
        protected override void CreateControls()
        {
            // Unlike the base, adds the menu and omits the bottom menu. Navigation is built before
            // RunPostScripts, because scripts need _navigateUpdate to exist.
            _mainPanel = new Panel { CssClass = "UniversalTest" };
            Controls.Add(_mainPanel);
            BuildHeaders();
            BuildMenu();
            BuildQuestion();
            BuildNavigateControls();
            RunPostScripts();
        }

        /// <summary>
        /// дополнительная установка контроллера
        /// </summary>
        /// <param name="node"></param>
        protected override void CreateNodeController(IMenuItem node)
        {
            base.CreateNodeController(node);
            IMenuItem root = GetRootNode();
            // The current node belongs to the last top-level section, so its right answers are
            // never shown.
            if (root == root.ParentItem.Children.Last())
            {
                _nodeController.ShowRightAnswer = false;
            }

        }

        protected override string GetQuestionPanelCssClass()
        {
            return base.GetQuestionPanelCssClass() + " marginFromMenu";
        }

        /// <summary>
        /// дополнительная установка контрола перехода
        /// </summary>
        protected override WebControl CreateNavigateControl()
        {
            // Same last-section test as CreateNodeController; there the ordinary navigate control
            // is used with no Check button.
            IMenuItem root = GetRootNode();
            if (root == root.ParentItem.Children.Last())
            {
                _nodeController.ShowRightAnswer = false;
                return base.CreateNavigateControl();
            }
            var result = new ccNavigateControlWithCheck(Player);
            result.onCheck += ResultOnOnCheck;
            // Finish goes straight to the player without checking the current answer.
            result.onFinishClicked += (sender, args) => { player.Finish(); };
            return result;
        }

        protected override void BuildNavigateControls()
        {
            base.BuildNavigateControls();
            _navigatePanel.CssClass += " marginFromMenu";
        }

        private IMenuItem GetRootNode()
        {
            IMenuItem root = Player.Navigator.GetCurrent();
            while (root.ParentItem != null && root.ParentItem.ParentItem != null)
            {
                root = root.ParentItem;
            }
            return root;
        }

        /// <summary>
        /// при нажатии на кнопку Проверить
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ResultOnOnCheck(object sender, System.EventArgs eventArgs)
        {
            object userAnswer = _nodeControl.UserAnswer;
            // A missing answer shows a modal and returns before any attempt is spent.
            if (userAnswer == null)
            {
                RunScriptHelper("showModal('Необходимо ответить на вопрос');");
                return;
            }
            decimal result = _nodeController.CheckQuestion(userAnswer);
            // Spends one attempt, e.g. 3 remaining becomes 2, which the message below then
            // reports.
            Player.SetCurrentAttemptCount((byte)(Player.Navigator.GetCurrent().AttemptsRemaining - 1));
            if (result == 0)
            {
                string message = "Неправильно!" + (Player.Navigator.GetCurrent().AttemptsRemaining > 0 ? (" Осталось попыток - " + Player.Navigator.GetCurrent().AttemptsRemaining + ".") : " Попытки исчерпаны!");
                RunScriptHelper("showModal('" + message + "');");
            }
            else
            {
                Player.CurrentMenuSetShowAnswer();
                RunScriptHelper("showModal('Правильно!');MoveNext();");
            }
            // Reveals the right answer when the answer scored or the attempts are used up, e.g. a
            // wrong answer going from 1 to 0 attempts.
            if (result != 0 || Player.Navigator.GetCurrent().AttemptsRemaining <= 0)
            {
                Player.CurrentMenuSetShowAnswer();
                _nodeControl.ShowWriteAnswer();
            }
            // Refreshes the tree so answered or revealed states show without a full page reload.
            _menuControl.Refresh(GetMenuData());
        }
    }
}
