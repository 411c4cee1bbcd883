using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Вопрос на упорядочивание: у каждого варианта выбирается его место (1..N)
    /// </summary>
    [ToolboxData("< {0}:ccOrderQuestion runat=server></{0}:ccOrderQuestion>")]
    public class ccOrderQuestion : ccBaseQuestion
    {
        private TOrderQuestion _data;
        private DropDownList[] _places;

        public ccOrderQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _data = nodeController.GetNodeData() as TOrderQuestion;
            if (_data == null) throw new TracedException("Данные вопроса не получены.");
            BuildQuestionText(_data);
            BuildAnswers();
        }

        private void BuildAnswers()
        {
            var plAnswers = new Panel() { CssClass = "Answers", ID = "plAnswers" };
            var table = new Table() { CssClass = "answersList orderList" };
            _places = new DropDownList[_data.Answers.Length];
            for (int i = 0; i < _data.Answers.Length; i++)
            {
                var answer = _data.Answers[i];
                var place = new DropDownList() { ID = "place" + answer.OrderNumber, Enabled = _data.IsEnabled, AutoPostBack = false };
                place.Items.Add(new ListItem("", ""));
                for (int p = 1; p <= _data.Answers.Length; p++)
                    place.Items.Add(new ListItem(p.ToString(), p.ToString()) { Selected = answer.UserOrderNumber == p - 1 });
                place.SelectedIndexChanged += place_SelectedIndexChanged;
                _places[i] = place;

                var row = new TableRow();
                var placeCell = new TableCell() { CssClass = "orderPlace" };
                placeCell.Controls.Add(place);
                row.Cells.Add(placeCell);
                var textCell = new TableCell() { CssClass = "orderText" };
                textCell.Controls.Add(new LiteralControl(answer.AnswerText));
                row.Cells.Add(textCell);
                table.Rows.Add(row);
            }
            plAnswers.Controls.Add(table);
            if (_data.RightAnswerChecked) ShowWriteAnswer();
            Controls.Add(new LiteralControl("<h2>Расставьте ответы по порядку</h2>"));
            Controls.Add(plAnswers);
        }

        private void place_SelectedIndexChanged(object sender, EventArgs e)
        {
            var answer = UserAnswer;
            if (answer != null)
                nodeController.SetUserAnswer(answer);
        }

        /// <summary>
        /// Ответ (TOrderUserAnswer), когда каждому варианту выбрано свое место; иначе null
        /// </summary>
        public override object UserAnswer
        {
            get
            {
                var order = new int[_data.Answers.Length];
                var used = new bool[_data.Answers.Length];
                for (int i = 0; i < _places.Length; i++)
                {
                    int place;
                    if (!int.TryParse(_places[i].SelectedValue, out place) || place < 1 || place > order.Length || used[place - 1])
                        return null;
                    used[place - 1] = true;
                    order[place - 1] = _data.Answers[i].OrderNumber;
                }
                return new TOrderUserAnswer() { Answer = order };
            }
        }

        /// <summary>
        /// Ответ проверен: места больше не меняются, расстановка отмечается как проверенная
        /// </summary>
        public override void ShowWriteAnswer()
        {
            foreach (var place in _places)
            {
                place.Enabled = false;
                place.CssClass = "writeAnswer";
            }
        }
    }
}
