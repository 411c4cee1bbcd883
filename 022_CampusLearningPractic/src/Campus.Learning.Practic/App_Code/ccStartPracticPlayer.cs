/*
 * Renders the start-of-practice page for a study session once a player is assigned to it. It adds
 * a script and a heading. If the practice is allowed, it generates the stored task text and adds a
 * download button tagged with the session ID. Otherwise it shows a notice that the document set
 * was not formed.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.Learning.Common;
 
namespace Campus.Learning.Practic
{
    public class ccStartPracticPlayer : Campus.Learning.Web.Controls.LearningProduct.ccBaseLearningPlayerControl
    {
        public ccStartPracticPlayer(TController Controller)
        {
            this.Controller = Controller;
        }

        /// <summary>
        /// Получить и установить плеер
        /// </summary>
        public override ILearningProductPlayer player
        {
            get { return base.player; }
            set
            {
                base.player = value;
                CreateControls();
            }
        }

        protected virtual void CreateControls()
        {
            AddScript("~/scripts/startPractic.js");

            this.Controls.Add(new LiteralControl("<h1>Формирование комплекта документов на практику.</h1>"));
            var p = player as StartPracticPlayer;
            if (p.AllowPractic)
            {
                // Stores the task HTML for the contract record, if needed, before the download is
                // offered.
                p.GenerateTaskImage();
                // data-sid holds the study session ID, the same value StartPracticHandler parses
                // from its sid query parameter.
                var button = new LiteralControl(string.Format("<div style='width: 270px;'><button id='btnStartPracticDownload' data-sid='{0}' class='btn btn-primary' type='button' style='width:auto'>Скачать комплект документов</button><div id='startPracticLoading' style='display:none;padding-left:15px;float:right;'><img src='images/ajax-loader.gif'/></div></div>",
                    player.StudySession.StudySessionID));
                this.Controls.Add(button);
            }
            else
            {
                this.Controls.Add(new LiteralControl("<h3>Комплект документов не сформирован.</h3>"));
            }
        }
    }
}
