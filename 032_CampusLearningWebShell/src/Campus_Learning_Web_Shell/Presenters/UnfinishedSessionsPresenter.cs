/*
 * Shows the current study contract's unfinished study sessions in a read-only grid. When a grid
 * builder service exists, the columns come from the "Unfinished" view of the StudySession
 * metadata, plus a "Выбрать" link on each row that opens LearningProduct.aspx by session ID. The
 * data source is loaded whether or not the grid was built.
 */
using System.Web;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using Campus.Learning.Web;

using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.Controls;

using Campus.Learning.Common.Data;

using Campus.Learning.Common.TableLoaders;


public class UnfinishedSessionsPresenter : Presenter<IUnfinishedSessionsPage> {

    public UnfinishedSessionsPresenter() {
    }

    public override void Load() {
        
        base.Load();

        IDataLoadersManager loadersManager = Controller.Services.GetService<IDataLoadersManager>();
        
        // Without a grid builder, the grid keeps whatever columns the page defines and gets no
        // link column.
        if (Controller.Services.ContainsService(typeof(IGridBuilderManager)))
        {
            Controller.Services.GetService<IGridBuilderManager>().BuildGrid(Page.DataGrid
                , Controller.Services.GetService<Campus.BaseEngine.MetaData.Common.IDataSourceResolver>()
                , EGridWorkMode.ReadOnly
                , Controller.dsMetaData.Entity.getByAppName("StudySession").GetView("Unfinished", true));

            HyperLinkField lnk = new HyperLinkField();
            lnk.DataTextFormatString = "Выбрать";
            lnk.DataNavigateUrlFields = new string[] { "StudySessionID" };
            // Each row's StudySessionID fills the {0} placeholder.
            lnk.DataNavigateUrlFormatString = "LearningProduct.aspx?sessionid={0}";
            lnk.Text = "Выбрать";
            Page.DataGrid.Columns.Add(lnk);
        }

        // TKeyManager is initialized for the contract before the session loader is queried.
        TKeyManager.Initialize(Page.SessionData.CurrentStudyContract.StudyContractID);
        IStudySessionLoader loader = Controller.Services.GetService<IStudySessionLoader>();
        Page.DataSource = loader.GetUnFinishedForContract(Page.SessionData.CurrentStudyContract);
    
    }
}
