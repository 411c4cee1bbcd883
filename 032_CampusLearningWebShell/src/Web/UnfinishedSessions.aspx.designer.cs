public partial class UnfinishedSessions
{
    protected System.Web.UI.WebControls.GridView gvUnfinishedSessions;
    protected System.Web.UI.WebControls.Label lbNoUnfinishedSessions;
}
