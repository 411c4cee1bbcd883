/*
 * Loads the finished study sessions of the current user's study contract into a read-only grid.
 * When a grid builder service is registered, the grid layout is built from the "Finished" view of
 * the StudySession metadata entity. TKeyManager is initialized with the current contract's ID
 * before the sessions are fetched for that same contract.
 */
using System.Web;
using Campus.Learning.Common;
using System.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.BaseEngine.Utils;
using Campus.Learning.Web;

/// <summary>
/// Представитель для получения законченные сессии.
/// </summary>
public class FinishedSessionsPresenter : Presenter<IFinishedSessionsPage>
{
    public override void Load()
    {
        base.Load();
        
        // Загрузчик данных
        IStudySessionLoader StudySessionLoader = Controller.Services.GetService<IStudySessionLoader>();
        // Создать компоновщик для грида
        if (Controller.Services.ContainsService(typeof(Campus.BaseEngine.MetaData.Controls.IGridBuilderManager)))
        {
            // ContainsService is checked first, so the page still gets its data when no grid
            // builder is registered.
            Controller.Services.GetService<Campus.BaseEngine.MetaData.Controls.IGridBuilderManager>()
                    .BuildGrid(
                                Page.DataGrid,
                                Controller.Services.GetService<Campus.BaseEngine.MetaData.Common.IDataSourceResolver>(),
                                Campus.BaseEngine.MetaData.Controls.EGridWorkMode.ReadOnly,
                                Controller.dsMetaData.Entity.getByAppName("StudySession").GetView("Finished", true)
                               );
        }

        // Uses the same current study contract whose sessions are loaded below.
        TKeyManager.Initialize(Page.SessionData.CurrentStudyContract.StudyContractID);

        // The data source is set last, after the grid layout has been built.
        Page.DataSource = StudySessionLoader.GetFinishedForContract(Page.SessionData.CurrentStudyContract);
    }
}
