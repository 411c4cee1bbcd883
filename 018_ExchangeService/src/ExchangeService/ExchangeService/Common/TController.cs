/*
 * Builds the exchange application's controller. It registers services first, then runs the
 * exchange configurator with this controller, then adds three typed datasets under fixed keys. The
 * services are therefore already registered when the configurator receives the controller.
 */
namespace Campus.Learning.Exchange.Common
{
    using Campus.BaseEngine.DataAccess;
    using Campus.BaseEngine.DataAccess.Common;
    using Campus.BaseEngine.DataManage;
    using Campus.BaseEngine.Interfaces;
    using Campus.BaseEngine.Utils.Settings;
    using Campus.Learning.Common.Data;
    using Campus.Learning.Exchange.Common.Configurators;
    using Campus.Learning.Exchange.Common.Intrerfaces;
    using Campus.Learning.Exchange.Common.Services;

    public class TController : TBaseController
    {
        public TController()
        {
            InitializeServices();

            TExchangeConfigurator exchangeConfigurator = new TExchangeConfigurator(this);
            exchangeConfigurator.Configure();

            // Source and destination copies share one schema but get different dataset names and
            // keys. Each copy drops TutorID from StudySession before it is added.
            NorlavexBELRONOResult dsBELRONOResult = new NorlavexBELRONOResult { DataSetName = "dbBELRONOResultSrc" };
            dsBELRONOResult.Tables["StudySession"].Columns.Remove("TutorID");
            DataSets.Add("dsBELRONOResultSrc", dsBELRONOResult);
            dsBELRONOResult = new NorlavexBELRONOResult { DataSetName = "dbBELRONOResultDest" };
            dsBELRONOResult.Tables["StudySession"].Columns.Remove("TutorID");
            DataSets.Add("dsBELRONOResultDest", dsBELRONOResult);

            NorlavexProgressRegister dsProgressRegister = new NorlavexProgressRegister { DataSetName = "dbProgressRegister" };
            dsProgressRegister.StudyContract.Columns.Remove("IsBaseSchool");
            DataSets.Add("dsProgressRegister", dsProgressRegister);
        }

        private void InitializeServices()
        {
            Services.RegisterService(typeof(IConfigSettings), new TAppConfigSettings());
            Services.RegisterService(typeof(IDbManager), new TDbManager());
            // The loaders manager takes the IDbManager registered on the line above, so these two
            // registrations must keep their order.
            Services.RegisterService(typeof(IDataLoadersManager), new TDataLoadersManager(Services.GetService<IDbManager>()));
            // The exchange manager is given this controller before any DataSets have been added.
            Services.RegisterService(typeof(IExchangeManager), new TExchangeManager(this));
            Services.RegisterService(typeof(IProductPathUpdater), new TProductPathUpdater());
        }
    }
}
