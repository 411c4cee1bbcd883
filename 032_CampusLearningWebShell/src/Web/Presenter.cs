/*
 * Defines the base presenter that pages bind to. The page reference is set through the constructor
 * or through SetPageObject. The controller is taken from the page's session data on each access.
 */
using System.Web;
using Campus.Learning.Common;
using System.Web.SessionState;
using Campus.Utils.Core;

namespace Campus.Learning.Web
{
    public class Presenter<PageType> : IPresenter<PageType>, IBasePresenter
        where PageType : IPage
    {
        private PageType _page;
        public PageType Page
        {
            get
            {
                return _page;
            }
            set
            {
                _page = value;
            }
        }
        public TController Controller
        {
            get
            {
                // Throws when the session holds no controller, so any presenter code using
                // Controller fails before session setup.
                if (Page.SessionData.Controller == null)
                    throw new BaseEngine.Utils.TracedException("В сессии не задан базовый контроллер.");
                return Page.SessionData.Controller;
            }
        }
        public virtual void Init()
        { }

        public Presenter(PageType page)
        {
            _page=page;
        }
        /// <summary>
        /// BasePage's new() constraint needs this constructor. A presenter created this way has no
        /// page until SetPageObject is called.
        /// </summary>
        public Presenter()
        { }
        #region IBasePresenter Members

        public void SetPageObject(object Page)
        {
            // The cast throws InvalidCastException if the object is not the presenter's page type.
            _page=(PageType)Page;
        }
        public virtual void Load()
        { }
        public virtual void LoadComplete()
        { }

        #endregion
    }
}
