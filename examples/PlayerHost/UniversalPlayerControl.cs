using System.Web.UI;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer;

namespace PlayerHost
{
    /// <summary>
    /// Элемент универсального плеера (029 ccUniversalPlayer) для Mono: в System.Web.Extensions Mono нет
    /// ScriptManager.EnableHistory, и JIT не компилирует BuildHeaders, который создает ScriptManager с историей, когда
    /// его нет на странице. Здесь те же заголовки без него: ScriptManager держит страница сайта (Default.aspx).
    /// </summary>
    public class UniversalPlayerControl : ccUniversalPlayer
    {
        public UniversalPlayerControl(TController controller) : base(controller)
        {
        }

        protected override void BuildHeaders()
        {
            AddCSS("~/css/universal.css");
            AddCSS("~/css/jquery.countdown.css");
            AddScript("~/scripts/universal.js");
            AddScript("~/scripts/keymaster.min.js");
            AddScript("~/scripts/jquery.countdown.js");
            if (Player.GetRemainingTime() > 0)
                _mainPanel.Controls.Add(new LiteralControl("<div ID= 'timerPanel'>Осталось времени<div ID= 'timer' data-StartTime='" + Player.GetRemainingTime() + "'></div></div>"));
            string helpPath = Player.GetHelpPath();
            if (!string.IsNullOrEmpty(helpPath))
                _mainPanel.Controls.Add(new LiteralControl("<a id='helpButton' class='button' title='Помощь' href='" + helpPath + "'>?</a>"));
            string cpath = Player.GetCommunicatePath();
            if (!string.IsNullOrEmpty(cpath))
                _mainPanel.Controls.Add(new LiteralControl("<a id='communicateButton' target='_blank' class='button' title='Общение' href='" + cpath + "'>Общение</a>"));
        }
    }
}
