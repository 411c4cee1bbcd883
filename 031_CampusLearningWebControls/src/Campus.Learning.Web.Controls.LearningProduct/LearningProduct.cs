/*
 * Abstract base for server controls that present a learning product: a subclass gets its player
 * and controller from outside and builds its child controls in InnerCreateControls, which runs
 * each time player is assigned. AddScript and AddCSS put script and stylesheet tags into the page
 * head, so the page needs a server-side head.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;

namespace Campus.Learning.Web.Controls.LearningProduct
{
    [ToolboxData("<{0}:ccBaseLearningPlayerControl runat=server></{0}:ccBaseLearningPlayerControl>")]
    [DefaultProperty("Text")]
    public abstract class ccBaseLearningPlayerControl : WebControl, ILearningProductControl
    {
        private ILearningProductPlayer _player;
        private IController _Controller;

        #region private members

        protected void AddScript(string script)
        {
            Page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + ResolveUrl(script) + "\"></script>"));
        }

        protected void AddCSS(string css)
        {
            Page.Header.Controls.Add(new LiteralControl("<link href=\"" + ResolveUrl(css) + "\" type=\"text/css\" rel=\"stylesheet\" />"));
        }
        #endregion

        public virtual ILearningProductPlayer player
        {
            get { return _player; }
            set
            {
                // The field is stored before the hook runs, so InnerCreateControls sees the new
                // player; assigning a player again runs the hook again.
                _player = value;
                InnerCreateControls();
            }
        }

        protected virtual void InnerCreateControls()
        {
        }

        public IController Controller
        {
            get
            {
                return _Controller;
            }
            set
            {
                _Controller = value;
            }
        }
    }
}
