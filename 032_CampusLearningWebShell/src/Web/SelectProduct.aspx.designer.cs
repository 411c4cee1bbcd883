public partial class SelectProduct
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl SelectProductContainer;
}
