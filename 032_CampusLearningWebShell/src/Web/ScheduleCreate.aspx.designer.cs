public partial class ScheduleCreate
{
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DateEditFrom;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DateEditTo;
    protected Controls_ucWeekSchedule UcWeekSchedule;
}
