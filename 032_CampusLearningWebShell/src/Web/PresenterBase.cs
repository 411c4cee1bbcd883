/*
 * Generic presenter contract that ties a controller to a typed page, which must implement IPage.
 */
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataManage;

namespace Campus.Learning.Web
{
    interface IPresenter<PageType> where PageType:IPage
    {
        Campus.Learning.Common.TController Controller { get; }
        PageType Page { get; set; }
    }

}
