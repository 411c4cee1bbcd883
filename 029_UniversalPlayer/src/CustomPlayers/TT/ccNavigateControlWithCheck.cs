/*
 * Navigation bar that adds a Check button and an attempts-used message to the base buttons. Clicks
 * on Check and Finish are raised as onCheck and onFinishClicked events for the hosting control to
 * handle. OnPreRender sets the button's caption and visibility after postback handlers have run,
 * so they reflect the attempt just used. In review mode the finish button skips the client-side
 * confirmation.
 */
using System;
using Campus.Learning.UniversalPlayer.Menu;
using System.Web.UI.WebControls;
using System.Web.UI;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TT
{
    /// <summary>
    /// Представляет навигационные кнопки для тестирования с проверкой
    /// </summary>
    public class ccNavigateControlWithCheck : ccNavigateControl
    {
        private Button _butCheck;
        private Control _message;
        private Label _usedCount;

        /// <summary>
        /// Raising this event replaces the base behaviour of calling the player's Finish.
        /// </summary>
        public event EventHandler onFinishClicked;
        public event EventHandler onCheck;

        public ccNavigateControlWithCheck(IUniversalPlayer player)
            :base (player)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            // The base OnInit creates the buttons, so _butFinish exists only after this call.
            base.OnInit(e);

            // Если в режиме просмотра, то разрешаем финишировать
            if (_player is TTestTrainingPlayer &&
                (_player as TTestTrainingPlayer).IsTestReview())
                _butFinish.OnClientClick = "";
        }

        protected override void AddNonStandartButtons()
        {
            // Created before the finish button, because the base adds the finish button after
            // calling this method.
            _butCheck = new Button() { ID = "checkQuestion", CssClass = "checkQuestion button", Text = "Проверить" };

            _butCheck.Click += new EventHandler(_butCheck_Click);

            Controls.Add(_butCheck);

            // Stays hidden until the current question shows its right answer.
            _message = new Label() { Visible = false };
            _message.Controls.Add(new LiteralControl("<span id='attemptsUsed'>Использовано попыток:"));
            // Used attempts are 3 minus those remaining; with 1 remaining the label reads 2.
            _usedCount = new Label() { Text = (3 - _player.Navigator.GetCurrent().AttemptsRemaining).ToString() };
            _message.Controls.Add(_usedCount);
            _message.Controls.Add(new LiteralControl("</span>"));
            Controls.Add(_message);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var currentQuestion = _player.Navigator.GetCurrent();

            // With 2 attempts left and the answer not yet revealed, the caption shows the count 2
            // in brackets. Once attempts run out, the button hides, and the message appears only
            // if the right answer is shown.
            if (currentQuestion.AttemptsRemaining > 0 && !currentQuestion.DoShowRightAnswer)
                _butCheck.Text = string.Format("Проверить ({0})", _player.Navigator.GetCurrent().AttemptsRemaining);
            else
            {
                _butCheck.Visible = false;
                if (currentQuestion.DoShowRightAnswer)
                    _message.Visible = true;
            }
        }

        void _butCheck_Click(object sender, EventArgs e)
        {
            // Throws if no attempts remain when Check is posted.
            if (_player.Navigator.GetCurrent().AttemptsRemaining <= 0)
                throw new TracedException("Попытки исчерпаны!");

            invokeOnCheck();

            // Refreshed after the handlers, because the check may have used an attempt.
            _usedCount.Text = (3 - _player.Navigator.GetCurrent().AttemptsRemaining).ToString();
        }

        private void invokeOnCheck()
        {
            if (onCheck != null)
                onCheck(this, null);
        }

        /// <summary>
        /// Without a subscriber, clicking Finish does nothing.
        /// </summary>
        protected override void _butFinish_Click(object sender, EventArgs e)
        {
            if (onFinishClicked != null)
                onFinishClicked(this, null);
        }

        public void HideCheck()
        {
            _butCheck.Visible = false;
        }

        /// <summary>
        /// Shows the next button again after a subclass has hidden it.
        /// </summary>
        public void ShowNextButton()
        {
            _butNext.Visible = true;
        }
    }
}
