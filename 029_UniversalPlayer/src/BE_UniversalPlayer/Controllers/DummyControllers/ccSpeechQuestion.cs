using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.UniversalPlayer.Bussines;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
    /// <summary>
    /// Речевой вопрос: текст вопроса, запись ответа (файл WAV отправляется на сервер, TSpeechQuestionController "postAudio")
    /// и прослушивание сохраненного ответа (getblob.aspx?id=getAudio).
    /// </summary>
    [ToolboxData("< {0}:ccSpeechQuestion runat=server></{0}:ccSpeechQuestion>")]
    public class ccSpeechQuestion : ccBaseQuestion
    {
        private FileUpload _audio;
        private Button _send;

        public ccSpeechQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(new LiteralControl("<h1>" + GetTitle() + "</h1>"));
            var text = new Panel() { CssClass = "QuestionText" };
            text.Controls.Add(new LiteralControl((string)nodeController.GetNodeData()));
            Controls.Add(text);

            var plAnswer = new Panel() { CssClass = "Answers SpeechAnswer", ID = "plAnswers" };
            if (_node.IsAnswered)
            {
                plAnswer.Controls.Add(new LiteralControl("<audio controls=\"controls\" src=\"" +
                    ResolveUrl("~/getblob.aspx?id=getAudio&sessionid=" + _node.StudySessionID) + "\"></audio>"));
            }
            _audio = new FileUpload() { ID = "audio", Enabled = _node.IsEnabled };
            _audio.Attributes["accept"] = "audio/wav";
            _send = new Button() { ID = "sendAudio", Text = "Отправить ответ", CssClass = "button", Enabled = _node.IsEnabled };
            _send.Click += send_Click;
            plAnswer.Controls.Add(_audio);
            plAnswer.Controls.Add(_send);
            Controls.Add(plAnswer);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // файл не передается асинхронной отправкой UpdatePanel: кнопка делает полную отправку страницы
            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager != null)
                scriptManager.RegisterPostBackControl(_send);
        }

        private void send_Click(object sender, EventArgs e)
        {
            if (!_audio.HasFile)
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "noAudio", "showModal('Необходимо записать ответ');", true);
                return;
            }
            var controller = nodeController as IAdditionalDataController;
            if (controller != null)
                controller.GetAdditionalData("postAudio");
            nodeController.Refresh();
        }

        protected override string GetTitle()
        {
            return "Устный ответ";
        }

        public override object UserAnswer
        {
            get { return _audio != null && _audio.HasFile ? _audio.FileName : null; }
        }

        public override void ShowWriteAnswer()
        {
        }
    }
}
