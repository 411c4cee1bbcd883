/*
 * Lists unfinished sessions in a paged grid. Assigning DataSource binds the grid and shows a
 * notice label when binding yields no rows. Error messages replace the master's current text,
 * whether they arrive through the public override or through the explicit IPage implementation.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Web;

public interface IUnfinishedSessionsPage : IPage
{
    GridView DataGrid { get; }
    object DataSource { get; set; }
}

public partial class UnfinishedSessions : BasePage<UnfinishedSessionsPresenter>, IUnfinishedSessionsPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Caption = "Список незаконченных занятий";
    }
    public override void AddErrorMessage(string Message)
    {
        Master.ErrorMessage = Message;
    }

    #region IPage Members

    /// <summary>
    /// Callers holding the page as IPage reach this explicit implementation rather than the
    /// override above; both have the same effect.
    /// </summary>
    void IPage.AddErrorMessage(string Message)
    {
        Master.ErrorMessage = Message;
    }


    public object DataSource
    {
        get { return gvUnfinishedSessions.DataSource; }
        set
        {
            gvUnfinishedSessions.DataSource = value;
            gvUnfinishedSessions.DataBind();
            // After binding, Rows counts only the rows of the current page.
            if (gvUnfinishedSessions.Rows.Count > 0)
            {
                lbNoUnfinishedSessions.Visible = false;
            }
            else
            {
                lbNoUnfinishedSessions.Visible = true;
            }
        }
    }

    /// <summary>
    /// Switches the grid that raised the event to the requested page and rebinds it.
    /// </summary>
    protected void gvUnfinishedSessions_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        ((GridView)sender).PageIndex = e.NewPageIndex;
        ((GridView)sender).DataBind();
    }

    public GridView DataGrid
    {
        get { return gvUnfinishedSessions; }
    }

    #endregion

    #region IUnfinishedSessionsPage Members


    /// <summary>
    /// Casts to the site's master type; the cast throws if another master is used.
    /// </summary>
    public new BaseDesingPage Master
    {
        get { return (BaseDesingPage)base.Master; }
    }

    #endregion
}
