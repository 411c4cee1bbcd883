/*
 * Composes an individual schedule from a weekly template. Session holds per-weekday work
 * intervals, seeded on first use with five defaults. On the first load the period starts today and
 * its length is derived from the presenter's total work time. Apply expands the weekly intervals
 * from UcWeekSchedule over every day of the period into a work-time pool, has the presenter build
 * from it, and redirects to the schedule page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Campus.Learning.Scheduler.Common.Services;
using Campus.Learning.Web;

public partial class ScheduleCreate : BasePage<ScheduleCreatePresenter>
{
    /// <summary>
    /// Caches TotalWorkTime so that the presenter is queried at most once per request.
    /// </summary>
    private int? totalWorkTime = null;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Caption = "Составление индивидуального графика";
        Master.Description = "В этом разделе Вы можете составить индивидуальный график занятий согласно вашему режиму дня. В разделе «Период занятий» укажите дату начала и дату окончания периода, на который вы хотите составить индивидуальный график. В разделе \"График на неделю\" определите интервалы времени занятий на каждый день. В разделе \"Количество часов\" поле \"Общее время занятий\" определяется как количество часов, необходимое на изучение всех занятий семестрового учебного плана, реализуемых по технологии ИС \"ЛИК\". Поле \"Рабочее время\" определяет суммарное количество часов по выбранным интервалам времени занятий за указанный период. Значения этих полей рассчитывается автоматически в зависимости от выбранных параметров. Кнопка «Построить» служит для построения индивидуального графика по указанным параметрам";
        if (Session["WorkIntervals"] == null)
        {
            // Five default entries for days 0 to 4, each built from the same two time spans.
            Session["WorkIntervals"] = new WorkInterval[] { 
                new WorkInterval(0, new TimeSpan(10, 0, 0), new TimeSpan(8, 0, 0)),
                new WorkInterval(1, new TimeSpan(10, 0, 0), new TimeSpan(8, 0, 0)),
                new WorkInterval(2, new TimeSpan(10, 0, 0), new TimeSpan(8, 0, 0)),
                new WorkInterval(3, new TimeSpan(10, 0, 0), new TimeSpan(8, 0, 0)),
                new WorkInterval(4, new TimeSpan(10, 0, 0), new TimeSpan(8, 0, 0))
            };
        }
        if (!IsPostBack)
        {
            DateEditFrom.Date = DateTime.Today;
            // Set only on the first request, so postbacks keep the user's dates; e.g. a total of
            // 120 puts the end 30 days after today.
            DateEditTo.Date = DateTime.Today.AddDays(TotalWorkTime / 4d);
        }
    }

    public override void AddErrorMessage(string Message)
    {
        Master.ErrorMessage = Message;
    }

    /// <summary>
    /// Fetched lazily from the presenter and kept in totalWorkTime.
    /// </summary>
    public int TotalWorkTime
    {
        get
        {
            if (totalWorkTime == null)
            {
                totalWorkTime = Presenter.GetTotalWorkTime();
            }
            return totalWorkTime.Value;
        }
    }

    protected void ButtonApply_Click(object sender, EventArgs e)
    {
        // Keyed by day number; Dictionary.Add throws if two intervals share a day.
        Dictionary<int, WorkInterval> dict = new Dictionary<int, WorkInterval>();
        foreach (WorkInterval wi in UcWeekSchedule.Intervals)
        {
            dict.Add(wi.DayNumber, wi);
        }
        TWorkTimePool pool = new TWorkTimePool();
        // Both ends are included: From and To on the same day give exactly one iteration.
        for (int i = 0; i <= (DateEditTo.Date - DateEditFrom.Date).TotalDays; i++)
        {
            DateTime dt = DateEditFrom.Date.AddDays(i);
            // Converts DayOfWeek, where Sunday is 0, to a Monday-based number: Monday (1) becomes
            // 0 and Sunday (0) becomes 6.
            int dayNm = ((int)dt.DayOfWeek + 6) % 7;
            WorkInterval interval;
            // Days with no interval in the template are left out of the pool.
            if (dict.TryGetValue(dayNm, out interval))
            {
                TWorkTime wt = new TWorkTime();
                wt.Begin = dt.Add(interval.Start);
                // End is start plus length; e.g. a start of 10:00 and a length of 8 h give 18:00,
                // and a length past midnight rolls into the next day.
                wt.End = dt.Add(interval.Start).AddHours(interval.Length.TotalHours);
                pool.Add(wt);
            }
        }
        Presenter.Build(pool);
        Response.Redirect("Schedule.aspx");
    }

    public new BaseDesingPage Master
    {
        get { return (BaseDesingPage)base.Master; }
    }
}
