/*
 * Runs a course whose root menu item has theory sections, then a test section second to last, then
 * a final section last. Visiting theory nodes marks them answered. When every theory node is
 * answered, the test section is enabled. On each UI update while the final section is still
 * disabled, the test is scored against a minimum percent. A pass enables everything and moves to
 * the final section. A fail with every question answered resets the test and sends the learner
 * back to the first section. Menu state changes are saved through _dataProvider.Update on the
 * MenuNode table.
 */
#region using
using System;
using System.Linq;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.UniversalPlayer.Services;
using Campus.Learning.UniversalPlayer.TestChecker;
using Campus.Learning.UniversalPlayer.TestMixers;
using Helpers = Campus.Learning.UniversalPlayer.Helpers;
using rsStrings = Campus.Learning.UniversalPlayer.Helpers.rsStrings;
#endregion
namespace Campus.Learning.UniversalPlayer.CustomPlayers.EPT
{
	public class TEPTPlayer : TUniversalPlayer
    {

        /// <summary>
        /// Minimum passing percentage for the test section, compared against userResult / maxResult
        /// * 100 in UpdateUI.
        /// </summary>
        private int _minMark;
	    /// <summary>
        /// 
        /// </summary>
        /// <param name="StudySession">учебная сессия</param>
        /// <param name="Controller">контроллер</param>
        public TEPTPlayer(IStudySession StudySession, BaseEngine.Interfaces.IController Controller)
            : base(StudySession, Controller)
        {
            // Read once per player instance from the mark evaluator for this study session.
            _minMark = Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(StudySession);
        }


        protected override ITestMixer CreateMixer()
        {
            return new TEPTMixer();
        }

        protected override ITestChecker CreateChecker()
        {
            return new TEPTChecker();
        }

        protected override Navigation.TSimpleNavigator CreateNavigator()
        {
            Navigation.TSimpleNavigator result = base.CreateNavigator();
            // Turns SkipDisabled on for this player's navigator; the test and final sections are
            // toggled via IsEnabled through SetEnableTree.
            result.SkipDisabled = true;
            return result;
           
        }

        protected override void Navigator_onNodeChanged(object sender, EventArgs e)
        {
            // oldChild keeps the node the user actually landed on, while child is climbed up to
            // its top-level section.
            IMenuItem child = Navigator.GetCurrent();
            IMenuItem oldChild = child;
            IMenuItem[] menu = GetMenuData()[0].Children;
            // Stops at the item whose grandparent is null, which is a direct child of the root
            // item GetMenuData()[0].
            while (child.ParentItem != null && child.ParentItem.ParentItem != null)
            {
                child = child.ParentItem;
            }
            // Applies only to theory sections (index below Length - 2) while the test is still
            // disabled. With 5 sections, indices 0–2 qualify, 3 is the test and 4 is the final.
            if (menu.ToList().IndexOf(child) < menu.Length - 2 && !menu[menu.Length - 2].IsEnabled)
            {
                if (!oldChild.IsAnswered)
                {
                    // Opening a theory node counts as answering it; the change is persisted
                    // immediately.
                    oldChild.IsAnswered = true;
                    _dataProvider.Update(_dsUniversal.MenuNode);
                }
                // Every theory section must have all children answered before the test section and
                // its whole subtree are enabled.
                if (menu.Take(menu.Length - 2).All(i => i.IsAllChildAnswered()))
                {
                    SetEnableTree(menu[menu.Length - 2], true);
                    showMessage("Вы изучили теоритическую часть, теперь для Вас доступно предварительное тестирование.");
                }
            }
            base.Navigator_onNodeChanged(sender, e);
        }

        public override void UpdateUI()
        {
            IMenuItem[] menu = GetMenuData()[0].Children;
            IMenuItem wrongMenu = menu.Last();
            // Scoring only happens while the final section is still disabled, so a passed test is
            // not re-evaluated.
            if (!wrongMenu.IsEnabled)
            {
                // Same item as menu[menu.Length - 2], the test section.
                IMenuItem workMenu = GetMenuData()[0].Children[GetMenuData()[0].Children.Length - 2];
                decimal userResult = 0, maxResult = 0;
                bool missedExists = false;
                workMenu.Children.ToList().ForEach(m =>
                                     {
                                         INodeController nodeController = GetNodeController(m);
                                         userResult += nodeController.GetUserResult();
                                         maxResult += nodeController.GetMaxResult();
                                         missedExists |= !m.IsAnswered;
                                     });
                // && binds before ||, so a zero maximum passes even with unanswered questions.
                // Otherwise both conditions must hold: e.g. 8 of 10 is 80, which passes a 70
                // minimum only if no question is unanswered.
                if (maxResult == 0 || (userResult / maxResult) * 100 >= _minMark && !missedExists)
                {
                    // Enables the final section, re-enables theory sections, moves there and lets
                    // test questions show their right answers.
                    SetEnableTree(wrongMenu, true);
                    _dataProvider.Update(_dsUniversal.MenuNode);
                    menu.Take(menu.Length - 2).ToList().ForEach(i => SetEnableTree(i, true));
                    Navigator.MoveItem(wrongMenu);
                    showMessage("Тестирование успешно пройдено, теперь Вы можете перейти к самостоятельной работе.");
                    workMenu.Children.ToList().ForEach(m=> m.DoShowRightAnswer = true);
                }
                else if(!missedExists)
                {
                    workMenu.Children.ToList().ForEach(m =>
                                                           {
                                                               m.IsAnswered = false;
                                                               m.AttemptsRemaining = 3;
                                                               m.DoShowRightAnswer = false;
                                                           });
                    Navigator.MoveItem(menu[0]);
                    menu.Take(menu.Length - 1).ToList().ForEach(i => SetEnableTree(i, true));
                    showMessage("Тестирование непройдено, повторите теоритический материал и попробуйте пройти тестирование заново.");
                    _dataProvider.Update(_dsUniversal.MenuNode);
                }
            }
            base.UpdateUI();
		}

		protected override string htmlProcess(string indata, int width = 0, bool skipImageConvert = false)
		{
			// Ignores the width argument and always processes HTML at a width of 700.
			return Controller.Services.GetService<IHTMLUrlParser>().ProcessHTMLText(indata, StudySession, 700, skipImageConvert);
		}

        /// <summary>
        /// Sets IsEnabled on the item and, recursively, on every descendant.
        /// </summary>
        private void SetEnableTree(IMenuItem workMenu, bool value)
        {
            workMenu.IsEnabled = value;
            workMenu.Children.ToList().ForEach(i => SetEnableTree(i, value));
        }

    }
}
