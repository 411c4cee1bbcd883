using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork;
using Campus.Learning.Web.Controls.LearningProduct;

namespace PlayerHost
{
    /// <summary>
    /// Элемент творческой работы (029 CreativeWorkPlayer; страницы серверной редакции с ним в репозитории нет): тема работы,
    /// шаблон (getblob.aspx, id=template), пороговый процент оригинальности и загрузка файла работы на нормоконтроль
    /// (ProcessDocument) с ошибкой проверки; отчеты непройденной проверки, пока плеер хранит их в сессии, - getblob.aspx (id=report_i).
    /// </summary>
    public class ccCreativeWork : ccBaseLearningPlayerControl
    {
        private CreativeWorkPlayer Player
        {
            get
            {
                return (CreativeWorkPlayer)player;
            }
        }
        private FileUpload _upload;
        private Label _lbError;

        public ccCreativeWork(IController Controller)
        {
            this.Controller = Controller;
        }

        protected override void InnerCreateControls()
        {
            ThemeModel theme = Player.GetCurrentTheme();
            decimal? percent = Player.GetOriginalityPercent();
            _lbError = new Label { CssClass = "ErrorMessage2" };
            Controls.Add(_lbError);
            AddHTML("<h2>" + HttpUtility.HtmlEncode(Player.StudySession.TrainingProduct.TPName) + "</h2>");
            AddHTML("<p>Тема работы: " + HttpUtility.HtmlEncode(theme.Name) + (string.IsNullOrEmpty(theme.ExtendedName) ? "" : " (" + HttpUtility.HtmlEncode(theme.ExtendedName) + ")") + "</p>");
            AddHTML("<p><a href='getblob.aspx?sessionid=" + Player.StudySession.StudySessionID + "&amp;id=template'>Скачать шаблон творческой работы</a></p>");
            if (percent.HasValue)
                AddHTML("<p>Пороговое значение процента оригинальности работы: " + percent.Value + "%</p>");
            AddHTML("<p>Файл работы в формате MS Word: ");
            _upload = new FileUpload { ID = "creativeWorkUpload" };
            Controls.Add(_upload);
            var but = new Button { ID = "btSave", Text = "Отправить работу на проверку" };
            but.Click += but_Click;
            Controls.Add(but);
            AddHTML("</p>");
        }

        void but_Click(object sender, EventArgs e)
        {
            try
            {
                Player.ProcessDocument(_upload.FileBytes, _upload.FileName);
            }
            catch (Exception ex)
            {
                _lbError.Text = HttpUtility.HtmlEncode(TExceptionTextBuilder.GetExceptionText(ex));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // отчет о проверке и замечания (NotCorrespondDocumentException.HTML), которые плеер хранит до завершения
            var reports = Page.Session["CreativeWorkReport"] as string[];
            for (int i = 0; reports != null && i < reports.Length; i++)
                AddHTML("<p><a href='getblob.aspx?sessionid=" + Player.StudySession.StudySessionID + "&amp;id=report_" + i + "'>" + (i == 0 ? "Отчет о проверке работы" : "Замечания к работе") + "</a></p>");
        }

        private void AddHTML(string html)
        {
            Controls.Add(new LiteralControl(html));
        }
    }
}
