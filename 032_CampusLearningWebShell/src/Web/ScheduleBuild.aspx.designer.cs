public partial class ScheduleBuild
{
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DateEditFrom;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DateEditTo;
    protected DevExpress.Web.ASPxEditors.ASPxCalendar CalendarWT;
    protected System.Web.UI.WebControls.ObjectDataSource WorkTimeDS;
}
