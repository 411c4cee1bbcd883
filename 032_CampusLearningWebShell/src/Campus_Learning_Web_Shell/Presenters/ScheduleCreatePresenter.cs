/*
 * Uses the scheduler service stored in Application["ScheduleController"] to work with the current
 * study contract's schedules. GetTotalWorkTime totals the stored schedule durations. Build
 * generates schedules for a work-time pool, stores them and publishes them in
 * Session["ScheduleSource"].
 */
using Campus.Learning.Scheduler.Common;
using Campus.Learning.Scheduler.Common.Services;
using Campus.Learning.Web;
using Campus.Learning.Web.Shell.Code;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

public class ScheduleCreatePresenter : Presenter<IPage> {
    public int GetTotalWorkTime() {
        TController schCtrl = (TController)((System.Web.UI.Page)Page).Application["ScheduleController"];
        TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();

        int totalTime = 0;
        IEnumerable<TSchedule> lSchedules = service.GetSchedules(Page.SessionData.CurrentStudyContract.StudyContractID);

        foreach (TSchedule schedule in lSchedules) {
            totalTime += (int)schedule.Duration;
        }
        // Each duration is cast to int, and the sum is divided by 60 and rounded up, so a total of
        // 130 gives 3 and a total of 0 gives 0.
        return (int)Math.Ceiling((double)(((double)totalTime) / 60));
    }

    public void Build(TWorkTimePool pool) {
        TController schCtrl = (TController)((System.Web.UI.Page)Page).Application["ScheduleController"];
        TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();

        BindingList<TSchedule> Schedules = new BindingList<TSchedule>();
        IEnumerable<TSchedule> lSchedules = service.GetSchedules(Page.SessionData.CurrentStudyContract.StudyContractID, pool);
        // The same sequence is then copied into a new BindingList that replaces any earlier
        // Session["ScheduleSource"].
        service.StoreSchedules(Page.SessionData.CurrentStudyContract.StudyContractID, lSchedules);

        foreach (TSchedule schedule in lSchedules)
            Schedules.Add(schedule);

        ((System.Web.UI.Page)Page).Session["ScheduleSource"] = Schedules;
    }
}
