/*
 * Base web control for question nodes that stores the menu item and data provider. It offers
 * helpers that add the title and question text, register startup scripts, and put script or
 * stylesheet links in the page head. Reading the answer and showing the right answer are left to
 * subclasses. nodeController must be set before initialisation, since subclasses read it in
 * OnInit.
 */
using System;

using System.Web.UI.WebControls;
using System.Web.UI;

namespace Campus.Learning.UniversalPlayer
{   public abstract class ccBaseQuestion : WebControl, INodeControl
    {
        protected readonly IMenuItem _node;
        protected readonly Bussines.TUniversalDataProvider _dataProvider;

        public ccBaseQuestion(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
            : base ()
        {
            _node = node;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Adds the heading from GetTitle, then the question text as raw markup, to this control's
        /// children.
        /// </summary>
        protected void BuildQuestionText(Data.TBaseQuestion data)
        {
            Panel lb = new Panel(){CssClass = "QuestionText"};
            lb.Controls.Add(new LiteralControl(data.QuestionText));

            Controls.Add(new LiteralControl("<h1>" + GetTitle() + "</h1>"));
            Controls.Add(lb);
        }

        protected virtual string GetTitle()
        {
            return "Вопрос";
        }

        protected void RunScriptHelper(String script)
        {
            // The key is a fresh GUID without hyphens, so every call registers a separate script.
            ScriptManager.RegisterStartupScript(this, this.GetType(), Guid.NewGuid().ToString().Replace("-", ""), script, true);
        }

        protected void AddScript(string script)
        {
            // Needs a page head that runs on the server, since Page.Header is used; the path is
            // resolved relative to this control.
            Page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + ResolveUrl(script) + "\"></script>"));
        }

        protected void AddCSS(string css)
        {
            Page.Header.Controls.Add(new LiteralControl("<link href=\"" + ResolveUrl(css) + "\" type=\"text/css\" rel=\"stylesheet\" />"));
        }

        public INodeController nodeController
        {
            get;
            set;
        }

        public abstract object UserAnswer
        {
            get;
        }

        public abstract void ShowWriteAnswer();
    }
}
