/*
 * Renders an open question as a text box and saves the typed answer through the node controller.
 * OnInit takes TOpenQuestion data from nodeController, fills the box with the stored user answer
 * and wires TextChanged to SetUserAnswer. Once the right answer is marked as checked, the box
 * shows that answer instead and is disabled.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.Nodes;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.UniversalPlayer
{
    [ToolboxData("< {0}:ccOpenQuestion runat=server></{0}:ccOpenQuestion>")]
    public class ccOpenQuestion : ccBaseQuestion
    {

        #region Variables
        
        private TextBox _txtAnswer;
        private TOpenQuestion _data;

        #endregion

        #region Constructors

        public ccOpenQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        #endregion

        #region Proteced methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A result that is not a TOpenQuestion aborts setup with a TracedException.
            _data = nodeController.GetNodeData() as TOpenQuestion;
            if (_data == null) throw new TracedException("Данные вопроса не получены.");
            BuildQuestionText(_data);
            BuildAnswers(_data);
        }

        private void BuildAnswers(TOpenQuestion data)
        {
            var plAnswers = new Panel() {ID = "plAnswers", CssClass = "Answers" };
            plAnswers.Controls.Add(new Literal() {Text = "Введите свой ответ"});
            _txtAnswer = new TextBox() {ID = "txtUserAnswer", CssClass = "UserAnswer", Text = data.UserAnswer};
            _txtAnswer.TextChanged += _txtAnswer_TextChanged;
            _txtAnswer.Enabled = _data.IsEnabled;
            plAnswers.Controls.Add(_txtAnswer);
            // This runs after the box exists because ShowWriteAnswer overwrites its text and
            // disables it.
            if (_data.RightAnswerChecked) ShowWriteAnswer();
            Controls.Add(plAnswers);
        }

        private void _txtAnswer_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Blank input is never sent, so emptying the box leaves the last saved answer as
                // it was.
                if (UserAnswer == null) return;
                nodeController.SetUserAnswer(UserAnswer);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion

        #region Public methods
        
        public override void ShowWriteAnswer()
        {
            _txtAnswer.Text =  _data.RightAnswer;
            _txtAnswer.Enabled = false;
        }

        public override object UserAnswer
        {
            get {
                // Whitespace-only text counts as no answer, but non-blank text is returned
                // untrimmed.
                if (_txtAnswer.Text.Trim() == "") return null;
                return _txtAnswer.Text;
            }
        }
        #endregion

    }
}
