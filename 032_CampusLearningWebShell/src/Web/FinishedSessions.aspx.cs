/*
 * Page listing finished sessions in a paged grid. Assigning DataSource binds the grid at once and
 * shows the notice label only when binding yields no rows.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Web;

public interface IFinishedSessionsPage : IPage
{
    object DataSource { get; set; }
    GridView DataGrid { get; }
}

public class FinishedSessions : BasePage<FinishedSessionsPresenter>, IFinishedSessionsPage
{
    protected GridView gvFinishedSessions;
    protected Label lbNoFinishedSessions;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Master.Caption = "Список законченных занятий";
    }

    /// <summary>
    /// Replaces any earlier error text on the master rather than appending to it.
    /// </summary>
    public override void AddErrorMessage(string Message)
    {
        Master.ErrorMessage = Message;
    }

    public object DataSource
    {
        get { return gvFinishedSessions.DataSource; }
        set
        {
            gvFinishedSessions.DataSource = value;
            gvFinishedSessions.DataBind();
            // After DataBind, Rows holds only the rows of the current page, so the label appears
            // exactly when binding produced zero rows.
            lbNoFinishedSessions.Visible = gvFinishedSessions.Rows.Count == 0;
        }
    }

    /// <summary>
    /// Switches the grid that raised the event to the requested page and rebinds it with the
    /// DataSource it currently holds.
    /// </summary>
    protected void gvFinishedSessions_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        ((GridView)sender).PageIndex = e.NewPageIndex;
        ((GridView)sender).DataBind();
    }

    public GridView DataGrid
    {
        get { return gvFinishedSessions; }
    }

    /// <summary>
    /// Hides Page.Master with the site's master type so Caption and ErrorMessage can be set; the
    /// cast throws if another master is used.
    /// </summary>
    public new BaseDesingPage Master
    {
        get { return (BaseDesingPage)base.Master; }
    }
}
