using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.MetaData.Controls.GridAdapter;
using Campus.BaseEngine.MetaData.Controls.Web;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.DataAccess;
using Campus.BaseEngine.MetaData.TableLoader;
using DevExpress.Web.ASPxGridView;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using Mono.Data.Sqlite;
using Xunit;
using WinGridView = DevExpress.XtraGrid.Views.Grid.GridView;

namespace Campus.Tests
{
    /// <summary>
    /// Метаописание (007) из поставляемого файла и построители гридов по нему (008, 009).
    /// </summary>
    public class MetaDataTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "meta" + Guid.NewGuid().ToString("N"));
        private readonly TBaseController controller = new TBaseController();
        private readonly TDbManager dbManager = new TDbManager();
        private readonly TDataLoadersManager loaders;
        private readonly NorlavexMetaData dsMetaData = new NorlavexMetaData();
        private readonly IServiceProvider serviceProvider;
        private readonly IDataSourceResolver resolver;

        /// <summary>
        /// Службы и метаописание - так, как их регистрирует TController (015).
        /// </summary>
        public MetaDataTests()
        {
            Directory.CreateDirectory(dir);
            loaders = new TDataLoadersManager(dbManager);
            serviceProvider = new ControllerServiceProvider(controller);
            resolver = new TStandartDataSourceResolver(new DataSet[] { dsMetaData }, loaders);
            controller.Services.RegisterService(typeof(IDbManager), dbManager);
            controller.Services.RegisterService(typeof(IDataLoadersManager), loaders);
            controller.Services.RegisterService(typeof(IDataSourceResolver), resolver);
            controller.Services.RegisterService(typeof(IServiceProvider), serviceProvider);

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorlavexMetaData.xml");
            new TXmlFileMetaDataLoader(file, loaders, dbManager, serviceProvider).LoadMetaData(dsMetaData);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private DataSet BuildDataSet(string name)
        {
            DataSet[] dataSets = new TMetaDataDataSetBuilder(dsMetaData, loaders, dbManager, serviceProvider)
                .BuildDataSets(new Dictionary<string, DataSet>());
            DataSet result = dataSets.Single(ds => ds.DataSetName == name);
            resolver.AddDataSet(result);
            return result;
        }

        [Fact]
        public void MetaDataLoadsFromShippedFile()
        {
            NorlavexMetaData.TEntityRow session = dsMetaData.Entity.getByAppName("StudySession");

            Assert.Equal("Unfinished", session.GetView("Unfinished", true).Code);
            Assert.Equal("Finished", session.GetView("Finished", true).Code);
            Assert.Null(session.GetView("Other"));
            Assert.Same(session.GetDefaultView(), session.GetView("Other", true));
            Assert.Equal("TPNameNII", session.GetView("Finished").GetDefaultAttribute().AttributeRow.AppName);
            Assert.Equal("StudySessionID", session.GetPrimaryKey().GetKeyAttributeRows().Single().Attribute.AppName);
            Assert.Equal("MarkKind", session.GetAttributeByAppName("MarkKindID").GetForeignKey().ParentRelation.Entity.AppName);
            foreach (string picker in new[] { "gvDiscip", "gvLessonKind", "gvProducts" })
                Assert.NotEmpty(dsMetaData.Entity.getByAppName(picker).GetDefaultView().GetAttributeViewsOrdered());
        }

        [Fact]
        public void DataSetAndTableLoadersAreBuiltFromMetaData()
        {
            string file = Path.Combine(dir, "dbBELRONOResult.mdb");
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText =
                    "create table MarkKind (MarkKindID integer primary key, MarkKindName nvarchar(100) not null);" +
                    "create table StudySession (StudySessionID guid primary key, StudyContractID nvarchar(50) not null, TPID int, " +
                    "TPCode nvarchar(50), TPNameNII nvarchar(250), StartTime datetime, LimitTime datetime, EndTime datetime, " +
                    "ProcComplete int, MarkKindID int, StudySessionStatusID int);" +
                    "insert into MarkKind values (4, 'Хорошо'); insert into MarkKind values (5, 'Отлично');" +
                    "insert into StudySession (StudySessionID, StudyContractID, TPID, MarkKindID) values (@id, 'C-1', 7, 5);";
                command.Parameters.AddWithValue("@id", Guid.NewGuid());
                command.ExecuteNonQuery();
            }
            dbManager.AddDataBase("dbBELRONOResult", EProviderType.OleDbClient,
                "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + dir + "\\dbBELRONOResult.mdb\"");

            DataSet result = BuildDataSet("dbBELRONOResult");
            DataTable sessions = result.Tables["StudySession"];

            Assert.Equal("StudySessionID", sessions.PrimaryKey.Single().ColumnName);
            Assert.Equal(typeof(DateTime), sessions.Columns["StartTime"].DataType);
            Assert.Equal("Parent(MarkKindName).MarkKindName", sessions.Columns["MarkKindName"].Expression);
            Assert.IsType<TMetaDataTableLoader>(loaders[sessions]);

            DataRow session = loaders[sessions].GetItems<DataRow>("", "", null, false).Single();
            Assert.Equal("C-1", session["StudyContractID"]);
            Assert.Equal("Отлично", session["MarkKindName"]);
            Assert.Single(result.Tables["MarkKind"].Rows);
        }

        [Fact]
        public void GridViewColumnsAreBuiltByTheControllersGridBuilder()
        {
            // как в TController (015): построитель гридов и адаптеры GridView и ASPxGridView
            controller.Services.RegisterService(typeof(IGridBuilderManager),
                new TGridBuilderManager(dsMetaData, loaders, serviceProvider));
            controller.Services.GetService<IGridBuilderManager>().RegisterControlAdapter(typeof(GridView), new TWebGridViewAdapter());
            controller.Services.GetService<IGridBuilderManager>().RegisterControlAdapter(typeof(ASPxGridView), new TDevExressASPxGridAdapter());
            NorlavexMetaData.TEntityRow session = dsMetaData.Entity.getByAppName("StudySession");

            var grid = new GridView();
            controller.Services.GetService<IGridBuilderManager>().BuildGrid(grid, resolver, EGridWorkMode.ReadOnly, session.GetView("Finished", true));

            BoundField[] fields = grid.Columns.Cast<BoundField>().ToArray();
            Assert.False(grid.AutoGenerateColumns);
            Assert.Equal(new[] { "TPCode", "TPNameNII", "StartTime", "EndTime", "MarkKindName" }, fields.Select(f => f.DataField));
            Assert.Equal(new[] { "Код", "Наименование", "Начало", "Окончание", "Оценка" }, fields.Select(f => f.HeaderText));

            var aspxGrid = new ASPxGridView();
            controller.Services.GetService<IGridBuilderManager>().BuildGrid(aspxGrid, resolver, EGridWorkMode.ReadOnly, session.GetView("Unfinished", true));

            Assert.Equal(new[] { "TPCode", "TPNameNII", "StartTime" },
                aspxGrid.Columns.Cast<GridViewDataColumn>().Select(c => c.FieldName));
            Assert.Equal("dd.MM.yyyy HH:mm", ((GridViewDataDateColumn)aspxGrid.Columns[2]).PropertiesDateEdit.DisplayFormatString);
        }

        [Fact]
        public void AccessIsCheckedThroughDataAccessService()
        {
            var access = new TDataAccessService();
            NorlavexMetaData.TEntityRow session = dsMetaData.Entity.getByAppName("StudySession");
            var table = new DataTable("StudySession");
            table.Columns.Add("RowAccessField");
            table.Columns.Add("MarkKindID_FieldAccess");
            DataRow row = table.Rows.Add("Edit:False;Delete:True", "Edit:False;View:True");

            Assert.Equal(EExtendedBool.False, access.DoAllowDataItemAction(session, row, EDataItemAction.Edit));
            Assert.Equal(EExtendedBool.True, access.DoAllowDataItemAction(session, row, EDataItemAction.Delete));
            Assert.Equal(EExtendedBool.Unknown, access.DoAllowDataItemAction(session, row, EDataItemAction.View));
            Assert.Equal(EExtendedBool.False, access.DoAllowDataItemAttributeAction(session,
                session.GetAttributeByAppName("MarkKindID"), row, EDataItemAttributeAction.Edit));

            // права на кнопку команды: пользователю дано через группу, входящую в группу с правом чтения
            var users = new TCurrentUserService(dsMetaData);
            controller.Services.RegisterService(typeof(ICurrentUserService), users);
            NorlavexMetaData.TEntityRow buttons = dsMetaData.Entity.NewTEntityRow();
            buttons.EntityID = Guid.NewGuid();
            buttons.Database = dsMetaData.Database.GetByName("dbMetaData");
            buttons.AppName = "ui_CommandButton";
            dsMetaData.Entity.Rows.Add(buttons);
            access.RegisterEntityAccessProvider(buttons, new TCommandButtonAccessProvider(serviceProvider));
            Guid ivanov = Guid.NewGuid(), petrov = Guid.NewGuid(), all = Guid.NewGuid(), teachers = Guid.NewGuid(), button = Guid.NewGuid();
            dsMetaData.ac_User.Rows.Add(ivanov, "Ivanov");
            dsMetaData.ac_User.Rows.Add(petrov, "Petrov");
            dsMetaData.ac_Group.Rows.Add(all, null);
            dsMetaData.ac_Group.Rows.Add(teachers, all);
            dsMetaData.ac_UserInGroup.Rows.Add(ivanov, teachers);
            dsMetaData.ac_UserInGroup.Rows.Add(petrov, teachers);
            DataRow buttonRow = dsMetaData.CommandButton.Rows.Add(button, null, null, null);
            dsMetaData.ac_CommandButtonGroupAccess.Rows.Add(all, button, (int)EUserAccess.Read);
            dsMetaData.ac_CommandButtonUserAccess.Rows.Add(petrov, button, (int)EUserAccess.DenyRead);

            users.SetCurrentUser("ivanov");
            Assert.Equal(EExtendedBool.True, access.DoAllowDataItemCustomAction(buttons, buttonRow, TCommandButtonAccessProvider.ViewCommandButton));
            users.SetCurrentUser("Petrov");
            Assert.Equal(EExtendedBool.False, access.DoAllowDataItemCustomAction(buttons, buttonRow, TCommandButtonAccessProvider.ViewCommandButton));
            users.SetCurrentUser("Sidorov");
            Assert.Equal(EExtendedBool.Unknown, access.DoAllowDataItemCustomAction(buttons, buttonRow, TCommandButtonAccessProvider.ViewCommandButton));
        }

        [Fact]
        public void WinFormsGridAdapterBuildsColumnsAndLookUps()
        {
            if (!XServer.Ensure())
                return; // WinForms под Mono без X-сервера не создается, а Xvfb не установлен
            DataSet result = BuildDataSet("dbBELRONOResult");
            var builder = new TGridBuilderManager(dsMetaData, loaders, serviceProvider);
            builder.RegisterControlAdapter(typeof(GridControl), new TDevExpressGridAdapter(serviceProvider));
            builder.RegisterControlAdapter(typeof(RepositoryItemLookUpEdit), new TRepositoryItemLookUpEditAdapter());

            using (var grid = new GridControl())
            {
                builder.BuildGrid(grid, resolver, EGridWorkMode.Editable, "StudySession", "Finished", false);

                var view = (WinGridView)grid.MainView;
                Assert.Equal(new[] { "TPCode", "TPNameNII", "StartTime", "EndTime", "MarkKindID" }, view.VisibleColumns.Select(c => c.FieldName));
                Assert.Equal(0, view.Columns["StartTime"].SortIndex);
                Assert.Equal(-1, view.Columns["EndTime"].SortIndex);

                var lookUp = (RepositoryItemLookUpEdit)view.Columns["MarkKindID"].ColumnEdit;
                Assert.Contains(lookUp, grid.RepositoryItems);
                Assert.Same(result.Tables["MarkKind"], resolver.GetDataTable(lookUp.DataSource));
                Assert.Equal("MarkKindID", lookUp.ValueMember);
                Assert.Equal("MarkKindName", lookUp.DisplayMember);
                Assert.Equal(new[] { "MarkKindName" }, lookUp.Columns.Select(c => c.FieldName));
            }
        }

        /// <summary>
        /// Поставщик служб контроллера для 007/008 (как TControllerServiceProvider в 015).
        /// </summary>
        private sealed class ControllerServiceProvider : IServiceProvider
        {
            private readonly IController controller;

            public ControllerServiceProvider(IController controller)
            {
                this.controller = controller;
            }

            public object GetService(Type serviceType)
            {
                return controller.Services.GetService(serviceType);
            }
        }

        /// <summary>
        /// X-сервер для WinForms: если DISPLAY не задан, запускается Xvfb; его останавливает сторож, когда завершится процесс тестов.
        /// </summary>
        internal static class XServer
        {
            private static readonly object sync = new object();

            public static bool Ensure()
            {
                lock (sync)
                {
                    if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                        return true;
                    if (!File.Exists("/usr/bin/Xvfb"))
                        return false;
                    int number = 90;
                    while (File.Exists("/tmp/.X11-unix/X" + number) || File.Exists("/tmp/.X" + number + "-lock"))
                        number++;
                    string script = "/usr/bin/Xvfb :" + number + " -nolisten tcp & x=$!; while kill -0 " + Process.GetCurrentProcess().Id
                        + " 2>/dev/null; do sleep 1; done; kill $x";
                    Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + script + "\"") { UseShellExecute = false });
                    for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + number); i++)
                        System.Threading.Thread.Sleep(50);
                    Environment.SetEnvironmentVariable("DISPLAY", ":" + number);
                    return true;
                }
            }
        }
    }
}
