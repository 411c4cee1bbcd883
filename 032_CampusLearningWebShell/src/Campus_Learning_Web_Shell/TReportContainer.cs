/*
 * Fetches the schedule report for a study contract from the scheduler's report service. Init must
 * be called before GetReportItems, because the controller field is null until then.
 */
using Campus.Learning.Scheduler.Common;
using Campus.Learning.Scheduler.Common.Services;
using System.Collections.Generic;

public class TReportContainer
{

    private TController controller;
    private string studyContractID;

    public TReportContainer() {
    }

    public void Init(TController ctrl, string studyContract)
    {
        controller = ctrl;
        studyContractID = studyContract;
    }

    public IEnumerable<TReportItem> GetReportItems()
    {
        TController schCtrl = controller;
        TReportManager service = schCtrl.Services.GetService<TReportManager>();

        return service.GetReport(studyContractID);
    }


}
