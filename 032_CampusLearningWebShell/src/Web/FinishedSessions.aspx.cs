using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Web;

public interface IFinishedSessionsPage : IPage
{
    object DataSource { get; set; }
    GridView DataGrid { get; }
}
