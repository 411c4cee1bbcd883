using System;
using System.Text;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Web;

namespace Campus.Learning.WorkBook
{
    public class ccWorkBook : ccBaseLearningPlayerControl
    {
        public override ILearningProductPlayer player
        {
            get
            {
                return base.player;
            }
            set
            {
                base.player = value;
                CreateControls();
            }
        }
        private TWorkBookPlayer Player
        {
            get
            {
                return (TWorkBookPlayer)player;
            }
        }
        private Panel _panel;

        public ccWorkBook(IController Controller)
        {
            this.Controller = Controller;               
        }
        private Button _but;
        private void CreateControls()
        {
            AddCSS("~/css/workBook.css");
            AddScript("~/scripts/workBook.js");
            WorkBookModel model = Player.GetData();
            _panel = new Panel { CssClass = "workBook ui-state-highlight ui-corner-all" };
            this.Controls.Add(_panel);
            AddHTML("<div class='Caption'><h2>" + HttpUtility.HtmlEncode(model.Caption) + "</h2></div>");
            AddHTML("<div class='subCaption'>" + rsStrings.Documents + "</div>");  
            AddHTML("<ul class = 'documents'>");  
            foreach (var document in model.Documents)
            {
                AddHTML("<li><a class ='file' data-fileName='"+HttpUtility.HtmlEncode(document.FileName)+"' href='getblob.aspx?sessionid=" + Player.StudySession.StudySessionID + "&id=" + HttpUtility.UrlEncode(document.FileName) + "' title='"+rsStrings.Download+"'>" + HttpUtility.HtmlEncode(document.Caption) + "</a></li>");
            }

            AddHTML("</ul>");

            string p = Player.GetPassword();

            byte[] b = Encoding.Unicode.GetBytes(p);
            String t = "";
            for (int i = 0; i < b.Length; i = i + 2)
            {
                t += @"\u" + b[i + 1].ToString("X2") + b[i].ToString("X2");
            }

            AddHTML(string.Format("<script>var pass=decodeURI('{0}');tpFileName='{1}'</script>", t.Replace("'", "''"), Player.StudySession.TPID + ".zip"));               

            _but = new Button { ID = "finishTest", Text = rsStrings.ccWorkBook_CreateControls_Закончить, CssClass="button middle"};
            Page.ClientScript.GetPostBackClientHyperlink(_but, "");
            _but.OnClientClick = "return ConfirmFinish();";
            _but.Click += but_Click;
            _panel.Controls.Add(_but);  
        }
        void but_Click(object sender, EventArgs e)
        {
            Player.Finish();
        }
        private void AddHTML(string html)
        {
            _panel.Controls.Add(new LiteralControl(html));
        }
    }
}
