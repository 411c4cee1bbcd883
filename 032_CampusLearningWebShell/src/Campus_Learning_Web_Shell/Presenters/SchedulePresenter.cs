/*
 * A presenter for the schedule page of the current study contract. Load prepares TKeyManager for
 * that contract. SelectProduct opens a lesson in LearningProduct.aspx only after the dependency
 * checker allows it. LoadSchedule puts the contract's schedules into Session["ScheduleSource"] as
 * a BindingList and listens for changes to it. Each change pushes the affected entry back to the
 * scheduler service at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Scheduler.Common.Services;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Learning.Scheduler.Common;
using Campus.Learning.Web;
using Campus.BaseEngine.Utils;

public class SchedulePresenter : Presenter<IPage> {

    public bool to_prod = false;

    public SchedulePresenter() {
    }

    public override void Load() {
        TKeyManager.Initialize(Page.SessionData.CurrentStudyContract.StudyContractID);
    }



    public void SelectProduct(int personalLessonID,int TPID, int LessonID) {
        //Проверка на доступность выбранного занятия
        ILessonDependencyChecker checker = Page.SessionData.Controller.Services.GetService<ILessonDependencyChecker>();
        // A disabled lesson throws a TracedException instead of redirecting; the query string then
        // carries the template and personal lesson IDs.
        if (!checker.IsEnabled(Page.SessionData.CurrentStudyContract.StudyContractID, LessonID, null))
            throw new TracedException("Занятие недоступно. Для его прохождения требуется пройти другие занятия");

          ((System.Web.UI.Page)Page).Response.Redirect("LearningProduct.aspx?TPID=" + TPID.ToString() + "&PersonalLessonID=" + personalLessonID.ToString());
    }


    public void LoadSchedule() 
    {


        Campus.Learning.Scheduler.Common.TController schCtrl = (Campus.Learning.Scheduler.Common.TController)((System.Web.UI.Page)Page).Application["ScheduleController"];
        TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();

        IEnumerable<TSchedule> lSchedules = service.GetSchedules(Page.SessionData.CurrentStudyContract.StudyContractID);
        BindingList<TSchedule> Schedules = new BindingList<TSchedule>();
        foreach (TSchedule schedule in lSchedules)
            Schedules.Add(schedule);

        ((System.Web.UI.Page)Page).Session["ScheduleSource"] = Schedules;
        // The handler is subscribed after the list is placed in the session, because the handler
        // reads it from there.
        Schedules.ListChanged += new ListChangedEventHandler(lsSchedulesListChanged);
    }

    /// <summary>
    /// The list is read back from the session rather than taken from the sender.
    /// </summary>
    void lsSchedulesListChanged(object sender, ListChangedEventArgs e) 
    {

        //данное событие определяет измение в расписании, следовательно надо быстро синхронизировать с базой, для того, чтобы не заново не проходить занятие
        Campus.Learning.Scheduler.Common.TController schCtrl = (Campus.Learning.Scheduler.Common.TController)((System.Web.UI.Page)Page).Application["ScheduleController"];
        TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();

        BindingList<TSchedule> Schedules = (BindingList<TSchedule>)((System.Web.UI.Page)Page).Session["ScheduleSource"];
        // e.NewIndex picks the entry that changed, so an edit to the third row saves Schedules[2].
        service.UpdateSchedule(Schedules[e.NewIndex]);
    }
}
