using System;
using System.Web.UI;
using Campus.Learning.UniversalPlayer.Bussines;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Слайд: картинка слайда; показанный слайд отмечается просмотренным
    /// </summary>
    [ToolboxData("< {0}:ccSlideQuestion runat=server></{0}:ccSlideQuestion>")]
    public class ccSlideQuestion : ccBaseQuestion
    {
        public ccSlideQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(new LiteralControl("<div class=\"Slide\">" + (string)nodeController.GetNodeData() + "</div>"));
            if (_node.IsEnabled)
                nodeController.SetUserAnswer(UserAnswer);
        }

        protected override string GetTitle()
        {
            return "Слайд";
        }

        public override object UserAnswer
        {
            get { return true; }
        }

        public override void ShowWriteAnswer()
        {
        }
    }
}
