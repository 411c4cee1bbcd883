/*
 * Contract for a presenter bound to a page object, exposing a controller and Init, Load and
 * LoadComplete hooks.
 */
using System.Web;

namespace Campus.Learning.Web
{
    public interface IBasePresenter
    {
        Common.TController Controller { get; }
        void SetPageObject(object Page);
        void Load();
        void LoadComplete();
        void Init();
    }
}
