/*
 * Provides the base for pages that pair with a presenter. Each page instance keeps a Guid in
 * ViewState, and the presenter itself lives in Application state behind a WeakReference under that
 * Guid. This lets the same presenter be found again on postbacks until it is garbage-collected,
 * after which a new one is created. Load and LoadComplete forward to the presenter, and any
 * exception is turned into an error message on the page.
 */
using System;
using System.Web.Security;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Web
{
    public abstract class BasePage<PresenterType> : System.Web.UI.Page, IPage
        where PresenterType : IBasePresenter, new()
    {
        private TSessionData _SessionData;

        public abstract void AddErrorMessage(string Message);

        /// <summary>
        /// A new Guid is issued only on a page's first request, and that is also when collected
        /// presenters are purged. Every access rebinds the presenter to the current page object,
        /// because the cached presenter outlives individual page instances.
        /// </summary>
        public virtual PresenterType Presenter
        {
            get
            {
                if (ViewState["PresenterID"] == null)
                {
                    RemoveDeadPresenters();
                    ViewState["PresenterID"] = Guid.NewGuid();
                }

                string presenterKey = ViewState["PresenterID"].ToString();
                if (Application[presenterKey] == null || !((WeakReference)Application[presenterKey]).IsAlive)
                    Application[presenterKey] = new WeakReference(new PresenterType());

                WeakReference reference = (WeakReference)Application[presenterKey];
                ((IBasePresenter)reference.Target).SetPageObject(this);
                return (PresenterType)reference.Target;
            }
        }

        private void RemoveDeadPresenters()
        {
            Application.Lock();
            try
            {
                // Only entries whose key parses as a Guid and whose WeakReference is dead are
                // removed, so other Application data is left alone. The lock keeps the key set
                // stable during enumeration.
                foreach (string key in Application.AllKeys)
                {
                    Guid id;
                    WeakReference reference = Application[key] as WeakReference;
                    if (reference != null && !reference.IsAlive && Guid.TryParse(key, out id))
                        Application.Remove(key);
                }
            }
            finally
            {
                Application.UnLock();
            }
        }

        public TSessionData SessionData
        {
            get
            {
                if (_SessionData == null)
                    _SessionData = new TSessionData(Session, Application);
                return _SessionData;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // Requests without a current study contract are redirected to the forms login URL,
                // except for the login page itself and any path containing "admin/".
                if (!Request.FilePath.Contains("Login.aspx")
                    && new TSessionData(Session, Application).CurrentStudyContract == null
                    && !Request.FilePath.Contains("admin/"))
                {
                    Response.Redirect(FormsAuthentication.LoginUrl);
                }

                base.OnLoad(e);
                Presenter.Load();
            }
            catch (Exception ex)
            {
                AddErrorMessage(TExceptionTextBuilder.GetExceptionText(ex));
            }
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            try
            {
                base.OnLoadComplete(e);
                Presenter.LoadComplete();
            }
            catch (Exception ex)
            {
                AddErrorMessage(TExceptionTextBuilder.GetExceptionText(ex));
            }
        }
    }
}
