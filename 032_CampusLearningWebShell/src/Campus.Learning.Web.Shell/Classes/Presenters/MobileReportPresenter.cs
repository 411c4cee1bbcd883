/*
 * Computes a study coefficient for the current contract. It takes the report manager from the
 * scheduler controller stored in application state under ScheduleController, casting that
 * controller to the common TController to reach its services.
 */
using Campus.Learning.Common;
using Campus.Learning.Scheduler.Common;
using Campus.Learning.Scheduler.Common.Services;

public class MobileReportPresenter : Campus.Learning.Web.Presenter<Campus.Learning.Web.IPage>
{
    public double GetStudyCoef()
    {
        var controller = (Campus.Learning.Scheduler.Common.TController)((System.Web.UI.Page)Page).Application["ScheduleController"];
        var reportManager = ((Campus.Learning.Common.TController)controller).Services.GetService<TReportManager>();
        return reportManager.StudyControl(Page.SessionData.CurrentStudyContract.StudyContractID);
    }
    
}
