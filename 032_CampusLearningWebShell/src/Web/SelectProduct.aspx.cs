/*
 * Lets the user select a product through a control whose type is read from session data. In OnInit
 * the control is created with the presenter's controller as its constructor argument and added to
 * the container before base initialisation runs. If any of these steps throws, the error text is
 * appended to the master's message and base.OnInit is not called.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Campus.BaseEngine.Utils;
using Campus.Learning.Web;
using Campus.Learning.Web.Controls;

public interface ISelectProductPage : IPage
{
    ISelectProductView selectProduct { get; set; }
    HtmlGenericControl SelectProductContainer { get; }
}

public partial class SelectProduct : BasePage<SelectProductPresenter>, ISelectProductPage
{
    ISelectProductView _selectProduct;

    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Caption = Resources.rsStrings.SelectProduct_Title;
        Master.Description = Resources.rsStrings.SelectProduct_Description;
    }

    public ISelectProductView selectProduct
    {
        get { return _selectProduct; }
        set { _selectProduct = value; }
    }

    public bool IsProductChecking
    {
        get
        {
            return false;
        }
    }

    protected override void OnInit(EventArgs e)
    {
        try
        {
            // The type needs a public constructor taking the controller and must implement
            // ISelectProductView and derive from WebControl; otherwise creation or a cast throws
            // into the catch below.
            selectProduct = (ISelectProductView)Activator.CreateInstance(SessionData.SelectProductControlType, Presenter.Controller);
            SelectProductContainer.Controls.Add((WebControl)selectProduct);
            base.OnInit(e);
        }
        catch (Exception ex)
        {
            AddErrorMessage(TExceptionTextBuilder.GetExceptionText(ex));
        }
    }

    /// <summary>
    /// Appends to the existing error text, so several failures accumulate, unlike the pages that
    /// overwrite it.
    /// </summary>
    public override void AddErrorMessage(string Message)
    {
        Master.ErrorMessage += Message;
    }

    #region ISelectProductPage Members

    /// <summary>
    /// Gives callers that hold the page as ISelectProductPage access to the container control.
    /// </summary>
    HtmlGenericControl ISelectProductPage.SelectProductContainer
    {
        get { return SelectProductContainer; }
    }

    public new BaseDesingPage Master
    {
        get { return (BaseDesingPage)base.Master; }
    }
    #endregion
}
