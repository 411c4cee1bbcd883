/*
 * Adds a check/next workflow in training mode on top of the matching question, placing a check
 * button labelled with the remaining attempts and a hidden next button below the base lists. Check
 * spends an attempt through the GlossarController, colours the pairs, and swaps to next once
 * attempts run out or the score reaches the maximum. Next clears the colours and asks the
 * controller for the following question. Colouring works only by registering jQuery startup
 * scripts that add or remove classes on items found by their hashed data-id. In control mode the
 * colours are cleared on init and shown with the list locked once no attempts remain.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using Campus.Learning.UniversalPlayer.Nodes.DummyQuestion;
using Campus.Catalog.Converter.Scorm;

namespace Campus.Learning.UniversalPlayer.Nodes.GlossarQuestion
{
    public class ccGlossarQuestion : QuestionMatchList.ccMatchListQuestion
    {
        /// <summary>
        /// Created only in training mode; OnInit and the click handlers use both buttons whenever
        /// IsTraining is true.
        /// </summary>
        private Button _butCheck;
        private Button _butNext;

        /// <summary>
        /// Признак того, что были ошибки при ответе и нужно их выделить.
        /// </summary>
        private bool _doHiLight;

        /// <summary>
        /// Holds the two action buttons and is added after the base lists, so it renders below
        /// them.
        /// </summary>
        protected Panel _plAction;

        public ccGlossarQuestion(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
            : base (node, dataProvider)
        {
        }

        protected override string GetTitle()
        {
            // Called from BuildQuestionText after the base has assigned _data, so the cast reads
            // the current node data.
            if(!(_data as Data.TGlossarQuestion).IsTraining)
                return rsStrings.Контрольный_режим;
            return rsStrings.Тренинговый_режим;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // рисуем действия (Проверить/дальше)
            if ((_data as Data.TGlossarQuestion).IsTraining)
            {
                // Redraws the colours on init once fewer than three attempts remain, passing true
                // to DrawMatchList only while at least one attempt is left.
                if (nodeController.MenuItem.AttemptsRemaining < 3)
                    HiLightErrors(nodeController.MenuItem.AttemptsRemaining > 0);
                
                _butNext = new Button();
                _butNext.ID = "butNext";
                _butNext.CssClass = "button";
                _butNext.Text = rsStrings.Далее;
                _butNext.Visible = false;
                _butNext.Click += (sender, args) =>
                {
                    // Colours are cleared before the controller moves on, and check returns only
                    // if attempts remain; otherwise next stays the only visible button.
                    DeHiLightErrors();
                    (nodeController as GlossarController).NextQuestion();
                    if (nodeController.MenuItem.AttemptsRemaining > 0)
                    {
                        _butCheck.Visible = true;
                        _butNext.Visible = false;
                    }
                };
                // Fades the button in the browser as it posts back; its server-side visibility is
                // then set by the click handler.
                _butNext.OnClientClick = "$(this).fadeOut()";

                _butCheck = new Button();
                _butCheck.ID = "butCheck";
                _butCheck.Text = rsStrings.проверить + "(" + nodeController.MenuItem.AttemptsRemaining + ")";
                _butCheck.CssClass = "button";
                _butCheck.Click += (sender, args) =>
                {
                    (nodeController as GlossarController).DecAttemptNumber();
                    // The attempt is spent first, so the test sees the new count: with one attempt
                    // left, a wrong answer leaves 0 and the buttons swap, and a full score swaps
                    // them early.
                    if (nodeController.MenuItem.AttemptsRemaining == 0 || nodeController.GetUserResult() == nodeController.GetMaxResult())
                    {
                        _butCheck.Visible = false;
                        _butNext.Visible = true;
                        HiLightErrors(false);
                    }
                    else
                        HiLightErrors(true);
                    // The caption is rebuilt after the decrement, so its suffix goes from (3) to
                    // (2), for example.
                    _butCheck.Text = rsStrings.проверить + "("
                                                     + nodeController.MenuItem.AttemptsRemaining + ")";
                };
                _butCheck.OnClientClick = "$(this).fadeOut()";


                _plAction = new Panel() { CssClass = "block" };
                Controls.Add(_plAction);
                _plAction.Controls.Add(_butCheck);
                _plAction.Controls.Add(_butNext);
            }

            // Control mode starts every init with the colours removed; they come back only through
            // the zero-attempts branch below.
            if (!(_data as Data.TGlossarQuestion).IsTraining)
                DeHiLightErrors();

            // Sets the starting state for this request before any click handler runs: with no
            // attempts left, the list is coloured and locked, and in training mode only next is
            // shown.
            if (nodeController.MenuItem.AttemptsRemaining == 0)
            {
                if ((_data as Data.TGlossarQuestion).IsTraining)
                {
                    _butCheck.Visible = false;
                    _butNext.Visible = true;
                }

                HiLightErrors(false);
            }
            else
                if ((_data as Data.TGlossarQuestion).IsTraining)
                {
                    _butCheck.Visible = true;
                    _butNext.Visible = false;
                }
        }


        /// <summary>
        /// Each call registers a new startup script under a fresh GUID key, so several
        /// registrations in one request all run.
        /// </summary>
        private void DeHiLightErrors()
        {
            // удаляем все выделения, чтобы сбросить красный и зелёный фоны с списков
            ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), Guid.NewGuid().ToString(), "$('.match').find('li').removeClass('rightleft rightright wrongleft wrongright');", true);
        }

        // applies correct and incorrect styling to the lists
        private void HiLightErrors(bool enableList = false)
        {
            var sb = new StringBuilder();

            foreach (var ans in _data.Answers)
            {
                // A pair counts as right when both its IDs are equal. A right pair gives the left
                // item the classes static and rightleft and the right item static and rightright;
                // a wrong pair gives wrongleft and wrongright.
                string addClass = (ans.AnswerID1 == ans.AnswerID2) ? "static right" : "wrong";
                // Items are found by the same prefixed hashes that BuildAnswers wrote into
                // data-id, with prefix 1 for the left list and 2 for the right.
                sb.AppendLine("$(\"[data-id='" + GetHashFromID(1, ans.AnswerID1) + "']\").addClass('" + addClass + "left')");
                sb.AppendLine("$(\"[data-id='" + GetHashFromID(2, ans.AnswerID2) + "']\").addClass('" + addClass + "right')");
            }

            // DrawMatchList is appended after all class changes and receives enableList as a
            // literal true or false.
            sb.Append("DrawMatchList(" + ((enableList)? "true" : "false")  + ");");

            ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), Guid.NewGuid().ToString(), sb.ToString(), true);
        }
    }
}
