/*
 * Presenter for the IUP gate page. Every IBasePresenter member is empty, and Controller is never
 * assigned here, so it stays null.
 */
namespace Campus.Learning.Web.Shell
{
    public class IUPRequaredPresenter :IBasePresenter
    {
        #region IBasePresenter Members

        public Campus.Learning.Common.TController Controller { get; private set; }

        public void SetPageObject(object Page)
        {
        }

        public void Load()
        {
        }

        public void LoadComplete()
        {
        }

        public void Init()
        {
        }

        #endregion
    }
}
