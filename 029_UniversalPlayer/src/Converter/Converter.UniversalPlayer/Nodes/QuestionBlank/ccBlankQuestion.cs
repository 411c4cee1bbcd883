using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Nodes.QuestionBlank
{
    /// <summary>
    /// Бланк: образец, текст бланка и варианты для заполнения (несколько можно отметить)
    /// </summary>
    [ToolboxData("< {0}:ccBlankQuestion runat=server></{0}:ccBlankQuestion>")]
    public class ccBlankQuestion : ccBaseQuestion
    {
        private CheckBoxList _list;
        private TBlankQuestion _data;

        public ccBlankQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _data = nodeController.GetNodeData() as TBlankQuestion;
            if (_data == null) throw new TracedException("Данные бланка не получены.");
            BuildQuestionText(_data);
            if (!string.IsNullOrEmpty(_data.SampleText))
            {
                Controls.Add(new LiteralControl("<h2>Образец</h2>"));
                var sample = new Panel() { CssClass = "BlankSample" };
                sample.Controls.Add(new LiteralControl(_data.SampleText));
                Controls.Add(sample);
            }
            var block = new Panel() { CssClass = "BlankBlock" };
            block.Controls.Add(new LiteralControl(_data.BlockText));
            Controls.Add(block);

            var plAnswers = new Panel() { CssClass = "Answers", ID = "plAnswers" };
            _list = new CheckBoxList() { ID = "Answers", CssClass = "answersList" };
            foreach (var a in _data.Answers)
                _list.Items.Add(new ListItem(a.AnswerText, a.AnswerID.ToString()) { Selected = a.IsUserAnswer, Enabled = _data.IsEnabled });
            if (_data.RightAnswerChecked) ShowWriteAnswer();
            _list.SelectedIndexChanged += (sender, args) => nodeController.SetUserAnswer(UserAnswer);
            plAnswers.Controls.Add(_list);
            Controls.Add(new LiteralControl("<h2>Варианты</h2>"));
            Controls.Add(plAnswers);
        }

        protected override string GetTitle()
        {
            return "Бланк";
        }

        public override object UserAnswer
        {
            get
            {
                return new TManyManyUserAnswer()
                {
                    Items = _list.Items.Cast<ListItem>().Select(n => new TManyManyUserAnswerItem()
                    {
                        AnswerID = new Guid(n.Value),
                        IsChecked = n.Selected
                    }).ToArray()
                };
            }
        }

        public override void ShowWriteAnswer()
        {
            foreach (var a in _data.Answers.Where(i => i.IsRight))
                _list.Items.FindByValue(a.AnswerID.ToString()).Attributes.Add("class", "writeAnswer");
            _list.Enabled = false;
        }
    }
}
