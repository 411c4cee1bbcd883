/*
 * Shows the student's individual schedule in a DevExpress scheduler. The schedule rows live in a
 * BindingList kept in Session["ScheduleSource"], which Page_Load rebuilds through the presenter
 * and both object data sources wrap in a TScheduleContainer. The scheduler handlers empty the
 * popup menu and clear the work time. They also replace the appointment menu command with
 * GoToLessonCallbackCommand, which, like the link button, opens the selected lesson through the
 * presenter's SelectProduct.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.XtraScheduler;
using DevExpress.Web.ASPxScheduler;
using Campus.Learning.Scheduler.Common.Services;
using Campus.Learning.Web;
using Campus.BaseEngine.MetaData;
using Campus.Learning.Common.Data;
using System.ComponentModel;
using DevExpress.Web.ASPxScheduler.Internal;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using Campus.BaseEngine.Utils;





public class Schedule : Campus.Learning.Web.BasePage<SchedulePresenter>
{
    #region Page
    /// <summary>
    /// A new page instance handles each request, so inner starts false every time; the handlers
    /// below set it to true.
    /// </summary>
    bool inner; int z;
    protected LinkButton LinkButtonProduct;
    protected ASPxScheduler SchedulerOne;
    protected ObjectDataSource OneDS;

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Master.Caption = "Индивидуальный график";
        // The list is rebuilt when none exists yet or when inner is false. A fresh BindingList is
        // stored in the session before LoadSchedule is called.
        if (Session["ScheduleSource"] == null || !inner)
        {
            Session["ScheduleSource"] = new BindingList<TSchedule>();
            Presenter.LoadSchedule();
            inner = false;
        }
        z = 0;
    }
    #endregion

    #region IPage Members

    public override void AddErrorMessage(string Message)
    {
        Master.ErrorMessage = Message;
    }

    #endregion

    protected void ScheduleDS_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
    {
        // Both data sources wrap the same session list instead of building their own.
        TScheduleContainer container = new TScheduleContainer((BindingList<TSchedule>)Session["ScheduleSource"]);
        e.ObjectInstance = container;
        inner = true;
    }

    protected void Scheduler_PreparePopupMenu(object sender, PreparePopupMenuEventArgs e)
    {
        // Removing every item leaves the scheduler's popup menu without its built-in entries.
        e.Menu.Items.Clear();
        inner = true;
    }

    protected void Scheduler_BeforeExecuteCallbackCommand(object sender, SchedulerCallbackCommandEventArgs e)
    {
        // The "MNUAPT" callback is replaced by the custom command, which acts on the menu item id
        // it receives as its parameter.
        if (e.CommandId == "MNUAPT")
            e.Command = new GoToLessonCallbackCommand(this.SchedulerOne, this);
        inner = true;
    }
    protected void LinkButtonProduct_Click(object sender, EventArgs e)
    {
        // Only the first selected appointment is used; with none selected, nothing is opened.
        // Errors from SelectProduct go to the master page.
        if (SchedulerOne.SelectedAppointments.Count > 0)
        {
            Appointment appointment = SchedulerOne.SelectedAppointments[0];
            // GetRow returns the data row bound to the appointment, here a TSchedule from the
            // shared session list.
            TSchedule transParentRow = (TSchedule)appointment.GetRow(SchedulerOne.Storage);
            try
            {
                Presenter.SelectProduct(transParentRow.PeronalLessonID, transParentRow.TPID, transParentRow.LessonID);
            }
            catch (Exception ex)
            {
                AddErrorMessage(ex.Message);
            }
        }
        inner = true;
    }

    protected void Scheduler_QueryWorkTime(object sender, QueryWorkTimeEventArgs e)
    {
        new TWorkTime();
        e.WorkTime = null;
        inner = true;
    }

    protected void OneDS_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
    {
        TScheduleContainer container = new TScheduleContainer((BindingList<TSchedule>)Session["ScheduleSource"]);
        e.ObjectInstance = container;
        inner = true;
    }

    protected void SchedulerOne_AllowAppointmentConflicts(object sender, AppointmentConflictEventArgs e)
    {

    }

    protected void SchedulerOne_PreRender(object sender, EventArgs e)
    {

    }

    protected void SchedulerOne_InitAppointmentDisplayText(object sender, AppointmentDisplayTextEventArgs e)
    {

    }

    public BaseDesingPage Master
    {
        get { return (BaseDesingPage)base.Master; }
    }
}

/// <summary>
/// Scheduler callback command used in place of the built-in appointment menu command; only the
/// "GoToLesson" menu item opens the selected appointment's lesson.
/// </summary>
public class GoToLessonCallbackCommand : SchedulerCallbackCommand
{
    private BasePage<SchedulePresenter> page;

    public GoToLessonCallbackCommand(ASPxScheduler control, BasePage<SchedulePresenter> page)
        : base(control)
    {
        this.page = page;
    }

    #region Overrides of CommandBase

    public override string Id
    {
        // Its id is "USRAPTMENU", though the page creates it for the "MNUAPT" command id.
        get { return "USRAPTMENU"; }
    }

    #endregion

    string menuItemId = string.Empty;
    public string MenuItemId
    {
        get { return menuItemId; }
    }

    /// <summary>
    /// The whole raw callback parameter string is kept as the menu item id.
    /// </summary>
    protected override void ParseParameters(string parameters)
    {
        menuItemId = parameters;
    }

    protected override void ExecuteCore()
    {
        // Expects at least one selected appointment; SelectedAppointments[0] throws on an empty
        // selection, whatever the menu item.
        Appointment appointment = Control.SelectedAppointments[0];
        if (MenuItemId == "GoToLesson")
        {
            TSchedule transParentRow = (TSchedule)appointment.GetRow(Control.Storage);
            page.Presenter.SelectProduct(transParentRow.PeronalLessonID,
                transParentRow.TPID, transParentRow.LessonID);
        }
    }
}
