/*
 * Summary control for an abstract-review task. It replaces the base control's header, product link
 * and resource links with a task heading and instructions, a single link to the material, and no
 * resource links.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.Summary
{
    public class ccReferatControl : ccSummaryControl
    {
        public ccReferatControl(IController Controller)
            : base(Controller)
        {
        }

        protected override void BuildTrainingProductLinks()
        {
            // The player must be a ReferatRecensePlayer; with any other player type the as-cast
            // yields null and this call throws.
            ReferatLinkInfo refInfo = (player as ReferatRecensePlayer).GetLinkInfo();
            Controls.Add(new LiteralControl("<a href='" + refInfo.url + "'>" + refInfo.TPCaption + "</a>"));
        }
        protected override void BuildHeader()
        {
            // Fills the lbError and lbMessage fields and adds them before the heading, so any text
            // put into them later renders above it.
            lbError = new Label() { CssClass = "ErrorMessage2", Text = "" };
            lbMessage = new Label() { CssClass = "Message", Text = "" };
            this.Controls.Add(lbError);
            this.Controls.Add(lbMessage);
            Controls.Add(new LiteralControl("<h2>Реферат-рецензия</h2>"));
            Controls.Add(new LiteralControl("<p>Ознакомьтесь с приложенным материалом. Кратко критически изложите сущность вопроса, проведите анализ, оцените проблему, а также выразите своё мнение по поводу утверждений автора и обоснуйте его.</p>"));
            Controls.Add(new LiteralControl("<p>Материал:</p>"));
        }
        protected override void BuildResourcesLinks()
        {
        }
    }
}
