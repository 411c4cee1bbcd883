/*
 * Builds an individual schedule from a pool of work-time intervals kept in session state.
 * Page_Load seeds the session with a default period of about three months, a default pool trimmed
 * to the current time, and an empty schedule list, then marks the start day of each pool interval
 * on the calendar. The date editors and the calendar pass new ranges or selections to the
 * presenter and then redraw the calendar from the session pool. The Build button asks the
 * presenter to build and redirects to the schedule page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Campus.Learning.Scheduler.Common.Services;
using Campus.Learning.Web;

public partial class ScheduleBuild : BasePage<ScheduleBuildPresenter>, IScheduleBuildPage
{
    /// <summary>
    /// Snapshot of the calendar selection posted by the user, taken in Page_Load before SetWorkDays
    /// overwrites it; ButtonDatesChange_Click, which runs after Page_Load, hands it to the
    /// presenter.
    /// </summary>
    private List<DateTime> prevSelectedDays = new List<DateTime>();

    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Caption = "Построение индивидуального графика";
        // Called before the session keys below are filled in.
        Presenter.Load();

        if (Session["WorkTimeDayFrom"] == null)
        {
            this.Session["WorkTimeDayFrom"] = DateTime.Today;
        }
        if (Session["WorkTimeDayTo"] == null)
        {
            // Default end is the day before the same date three months on, e.g. a period starting
            // on the 10th ends on the 9th three months later.
            this.Session["WorkTimeDayTo"] = DateTime.Today.AddMonths(3).AddDays(-1);
        }
        // The pool is built only while the session has none; later loads reuse the stored pool.
        if (Session["WorkTimePool"] == null)
        {
            DateEditFrom.Value = (DateTime)Session["WorkTimeDayFrom"];
            DateEditTo.Value = (DateTime)Session["WorkTimeDayTo"];

            TWorkTimePool pool = TWorkTimePool.CreateDefaultPool(DateEditFrom.Date, DateEditTo.Date);
            // If the first interval falls today, it is dropped when it has already ended or starts
            // from now when it is under way; e.g. 10:00–18:00 at 12:30 becomes 12:30–18:00, and at
            // 19:00 it is removed.
            if (pool[0].Begin.Date.CompareTo(DateTime.Today) == 0)
            {
                if (DateTime.Now > pool[0].End)
                {
                    pool.Remove(pool[0]);
                }
                else if (DateTime.Now > pool[0].Begin)
                {
                    pool[0].Begin = DateTime.Now;
                }
            }
            Session["WorkTimePool"] = pool;
        }
        else if (DateEditFrom.Date < DateTime.Today.AddYears(-5))
        {
            DateEditFrom.Value = (DateTime)Session["WorkTimeDayFrom"];
            DateEditTo.Value = (DateTime)Session["WorkTimeDayTo"];
        }
        if (Session["ScheduleSource"] == null)
        {
            Session["ScheduleSource"] = new BindingList<TSchedule>();
        }
        // Must be taken before SetWorkDays clears the selection.
        prevSelectedDays = new List<DateTime>(CalendarWT.SelectedDates);
        SetWorkDays();
    }

    protected void ButtonBuild_Click(object sender, EventArgs e)
    {
        // Builds from the session state prepared above; Response.Redirect then ends this response.
        Presenter.Build();
        Response.Redirect("Schedule.aspx");
    }

    /// <summary>
    /// Replaces the calendar selection with the begin date of every interval in the session pool;
    /// it relies on Page_Load having stored WorkTimePool.
    /// </summary>
    private void SetWorkDays()
    { 
        TWorkTimePool pool = (TWorkTimePool)Session["WorkTimePool"];
        CalendarWT.SelectedDates.Clear();
        foreach (TWorkTime wt in pool)
        {
            CalendarWT.SelectedDates.Add(wt.Begin);
        }
    }

    public override void AddErrorMessage(string Message)
    {
        Master.ErrorMessage = Message;
    }

    protected void ButtonDatesChange_Click(object sender, EventArgs e)
    {
        // Passes the user's selection, captured before it was overwritten, to the presenter.
        Presenter.SetDateSelection(prevSelectedDays);
        SetWorkDays();
        // Rebinding makes WorkTimeDS obtain a new container over the updated pool through
        // WorkTimeDS_ObjectCreating.
        WorkTimeDS.DataBind();
    }

    /// <summary>
    /// Shared handler that only forwards the current range; unlike the two handlers below, it
    /// neither orders the dates nor saves them to session.
    /// </summary>
    protected void DateEdit_DateChanged(object sender, EventArgs e)
    {
        Presenter.SetGlobalInterval(DateEditFrom.Date, DateEditTo.Date);
        SetWorkDays();
    }

    protected void DateEditFrom_DateChanged(object sender, EventArgs e)
    {
        //если изменить значения двух DateEdit элементов одновременно, то 
        //пользователь получит сообщение об ошибке диапазона
        //поэтому временно устанавливается корректное значение конца периода
        if (DateEditFrom.Date > DateEditTo.Date)
        {
            DateEditTo.Date = DateEditFrom.Date;
        }
        // Stores the period so that later requests restore the editors from it.
        Session["WorkTimeDayFrom"] = (DateTime)DateEditFrom.Value;
        Session["WorkTimeDayTo"] = (DateTime)DateEditTo.Value;
        Presenter.SetGlobalInterval(DateEditFrom.Date, DateEditTo.Date);
        SetWorkDays();
    }

    protected void DateEditTo_DateChanged(object sender, EventArgs e)
    {
        // Mirror of the From handler: a To date before From pulls From back to it, e.g. From on
        // the 20th and To set to the 18th leaves both on the 18th.
        if (DateEditTo.Date < DateEditFrom.Date)
        {
            DateEditFrom.Date = DateEditTo.Date;
        }
        Session["WorkTimeDayFrom"] = (DateTime)DateEditFrom.Value;
        Session["WorkTimeDayTo"] = (DateTime)DateEditTo.Value;
        Presenter.SetGlobalInterval(DateEditFrom.Date, DateEditTo.Date);
        SetWorkDays();
    }

    /// <summary>
    /// Hands the data source a container wrapping the session pool instead of letting it construct
    /// its own object, so bound controls see the same pool as the calendar.
    /// </summary>
    protected void WorkTimeDS_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
    {
        TWorkTimeContainer container = new TWorkTimeContainer((TWorkTimePool)Session["WorkTimePool"]);
        e.ObjectInstance = container;
    }

    public new BaseDesingPage Master
    {
        get { return (BaseDesingPage)base.Master; }
    }
}
