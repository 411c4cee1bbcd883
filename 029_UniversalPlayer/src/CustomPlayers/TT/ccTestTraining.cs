using System;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.Controls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TT
{
    /// <summary>
    /// Тест-тренинг: вопросы с проверкой ответа (несколько попыток), по кнопке "Закончить" - просмотр теста
    /// с результатами, повторное нажатие завершает занятие.
    /// </summary>
    public class ccTestTraining : ccUniversalPlayer
    {
        /// <summary>
        /// Кнопки навигации с кнопкой "Проверить"
        /// </summary>
        protected ccNavigateControlWithCheck _navigateControl;

        /// <summary>
        /// Результаты теста (в режиме просмотра)
        /// </summary>
        protected ccTestResults _testResults;

        public ccTestTraining(TController Controller)
            : base(Controller)
        {
        }

        private TTestTrainingPlayer TestTrainingPlayer
        {
            get { return player as TTestTrainingPlayer; }
        }

        protected override WebControl CreateNavigateControl()
        {
            _navigateControl = new ccNavigateControlWithCheck(Player);
            _navigateControl.onCheck += ResultOnOnCheck;
            _navigateControl.onFinishClicked += OnFinishClicked;
            return _navigateControl;
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            _testResults = new ccTestResults(Player.StudySession, Player.GetNeededPercent()) { ID = "TestResults" };
            _mainPanel.Controls.AddAt(0, _testResults);
            if (TestTrainingPlayer != null && TestTrainingPlayer.IsTestReview())
                ShowResults();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (_navigateControl != null && TestTrainingPlayer != null && TestTrainingPlayer.IsTestReview())
                _navigateControl.HideCheck();
        }

        /// <summary>
        /// Показывает результаты теста
        /// </summary>
        protected void ShowResults()
        {
            if (TestTrainingPlayer == null || _testResults == null)
                return;
            _testResults.TestCheckResult = TestTrainingPlayer.GetTestResult();
        }

        /// <summary>
        /// "Закончить": первый раз - просмотр теста с результатами, в режиме просмотра - завершение занятия
        /// </summary>
        private void OnFinishClicked(object sender, EventArgs e)
        {
            if (TestTrainingPlayer == null)
            {
                player.Finish();
                return;
            }
            if (TestTrainingPlayer.DoShowResultOrFinish())
            {
                ShowResults();
                Player.UpdateUI();
            }
        }

        /// <summary>
        /// При нажатии на кнопку "Проверить": проверка ответа, уменьшение попыток, показ правильного ответа
        /// </summary>
        protected void ResultOnOnCheck(object sender, EventArgs eventArgs)
        {
            object userAnswer = _nodeControl.UserAnswer;
            if (userAnswer == null)
            {
                RunScriptHelper("showModal('Необходимо ответить на вопрос');");
                return;
            }
            _nodeController.SetUserAnswer(userAnswer);
            decimal result = _nodeController.CheckQuestion(userAnswer);
            IMenuItem current = Player.Navigator.GetCurrent();
            Player.SetCurrentAttemptCount((byte)Math.Max(current.AttemptsRemaining - 1, 0));
            if (result == 0)
            {
                string message = "Неправильно!" + (current.AttemptsRemaining > 0 ? (" Осталось попыток - " + current.AttemptsRemaining + ".") : " Попытки исчерпаны!");
                RunScriptHelper("showModal('" + message + "');");
            }
            else
            {
                RunScriptHelper("showModal('Правильно!');MoveNext();");
            }
            if (result != 0 || current.AttemptsRemaining <= 0)
            {
                Player.CurrentMenuSetShowAnswer();
                _nodeControl.ShowWriteAnswer();
                _navigateControl.ShowNextButton();
            }
            if (_menuControl != null)
                _menuControl.Refresh(GetMenuData());
            if (_bottomMenuControl != null)
                _bottomMenuControl.Refresh(GetMenuData());
        }
    }
}
