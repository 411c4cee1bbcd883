using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.MetaData.Controls.GridAdapter;
using Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.DataAccess;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;

namespace Campus.Examples.MetaDataGrid
{
    /// <summary>
    /// Окно примера: грид (GridControl) и форма редактирования (TabControl) представления сущности,
    /// построенные по поставляемому метаописанию так, как 008 ждет от хоста (notes/C.md §2).
    /// Форма показывает строку, выбранную в гриде.
    /// </summary>
    public class fMetaDataGrid : Form
    {
        /// <summary>
        /// Сущность и представление, по которым строятся грид и форма.
        /// </summary>
        public const string EntityName = "StudySession";
        public const string EntityViewCode = "Finished";

        private readonly TBaseController controller = new TBaseController();
        private readonly NorlavexMetaData dsMetaData = new NorlavexMetaData();
        private NorlavexMetaData.TEntityView entityView;
        private readonly BindingSource bsRow = new BindingSource();

        private readonly GridControl gcData = new GridControl();
        private readonly TabControl tcEdit = new TabControl();

        /// <param name="dataFolder">Папка, в которой создается база данных примера</param>
        public fMetaDataGrid(string dataFolder)
        {
            InitializeComponent();
            RegisterServices();
            LoadMetaData();
            CreateDataBase(dataFolder);
            BuildGridAndEditForm();
        }

        private void InitializeComponent()
        {
            ClientSize = new Size(760, 480);
            StartPosition = FormStartPosition.CenterScreen;

            gcData.Dock = DockStyle.Fill;
            tcEdit.Dock = DockStyle.Bottom;
            tcEdit.Height = 200;
            Splitter splitter = new Splitter();
            splitter.Dock = DockStyle.Bottom;

            Controls.Add(gcData);
            Controls.Add(splitter);
            Controls.Add(tcEdit);
        }

        private T GetService<T>()
        {
            return controller.Services.GetService<T>();
        }

        /// <summary>
        /// Службы контроллера - как их регистрирует TController (015), и то, что нужно построителям WinForms:
        /// адаптеры GridControl, подстановок и TabControl, конфигураторы TextEdit и LookUpEdit, проверка доступа.
        /// </summary>
        private void RegisterServices()
        {
            controller.Services.RegisterService(typeof(IDbManager), new TDbManager());
            controller.Services.RegisterService(typeof(IDataLoadersManager), new TDataLoadersManager(GetService<IDbManager>()));
            controller.Services.RegisterService(typeof(IDataSourceResolver),
                new TStandartDataSourceResolver(new DataSet[] { dsMetaData }, GetService<IDataLoadersManager>()));
            controller.Services.RegisterService(typeof(IServiceProvider), new TControllerServiceProvider(controller));
            controller.Services.RegisterService(typeof(IDataAccessService), new TDataAccessService());

            IServiceProvider serviceProvider = GetService<IServiceProvider>();
            TGridBuilderManager gridBuilderManager = new TGridBuilderManager(dsMetaData, GetService<IDataLoadersManager>(), serviceProvider);
            gridBuilderManager.RegisterControlAdapter(typeof(GridControl), new TDevExpressGridAdapter(serviceProvider));
            gridBuilderManager.RegisterControlAdapter(typeof(RepositoryItemLookUpEdit), new TRepositoryItemLookUpEditAdapter());
            gridBuilderManager.RegisterControlAdapter(typeof(LookUpEdit), new TLookUpEditAdapter());
            gridBuilderManager.RegisterControlAdapter(typeof(TabControl), new TTabControlAdapter(serviceProvider));
            controller.Services.RegisterService(typeof(IGridBuilderManager), gridBuilderManager);

            TControlConfiguratorManager configuratorManager = new TControlConfiguratorManager(gridBuilderManager, GetService<IDataSourceResolver>());
            configuratorManager.RegisterAdditionalConfigurator(typeof(TextEdit), new TTextEditConfigurator());
            configuratorManager.RegisterAdditionalConfigurator(typeof(LookUpEdit), new TDevLookUpConfigurator());
            controller.Services.RegisterService(typeof(IControlConfiguratorManager), configuratorManager);

            DevExpress.Localisation.Init_Ru();
        }

        /// <summary>
        /// Метаописание - из файла рядом со сборкой (как в TController.Initialize).
        /// </summary>
        private void LoadMetaData()
        {
            new TXmlFileMetaDataLoader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorlavexMetaData.xml"),
                GetService<IDataLoadersManager>(), GetService<IDbManager>(), GetService<IServiceProvider>()).LoadMetaData(dsMetaData);

            NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(EntityName);
            entityView = entity.GetView(EntityViewCode, true);
            Text = entity.ShortName + ": " + entityView.ShortName;
        }

        /// <summary>
        /// База dbBELRONOResult (Jet-файл, т.е. файл SQLite) с таблицами сущностей MarkKind и StudySession:
        /// загрузчики, построенные по метаописанию, выбирают все колонки атрибутов. Несколько завершенных сессий.
        /// </summary>
        private void CreateDataBase(string dataFolder)
        {
            string file = Path.Combine(dataFolder, "dbBELRONOResult.mdb");
            File.Create(file).Dispose();
            IDataBase dataBase = GetService<IDbManager>().AddDataBase("dbBELRONOResult", EProviderType.OleDbClient,
                "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + file + "\"");
            string[] script =
            {
                "create table MarkKind (MarkKindID int not null primary key, MarkKindName nvarchar(100) not null)",
                "create table StudySession (StudySessionID guid not null primary key, StudyContractID nvarchar(50) not null, " +
                    "TPID int null, TPCode nvarchar(50) null, TPNameNII nvarchar(250) null, StartTime datetime null, " +
                    "LimitTime datetime null, EndTime datetime null, ProcComplete int null, " +
                    "MarkKindID int null references MarkKind (MarkKindID), StudySessionStatusID int null)",
                "insert into MarkKind values (2, 'Неудовлетворительно')",
                "insert into MarkKind values (3, 'Удовлетворительно')",
                "insert into MarkKind values (4, 'Хорошо')",
                "insert into MarkKind values (5, 'Отлично')",
                Session(101, "ИНФ-01", "Информатика. Алгоритмы", "2026-02-02 10:00:00", "2026-02-02 11:25:00", 5),
                Session(102, "ИНФ-02", "Информатика. Типы данных", "2026-02-09 10:00:00", "2026-02-09 11:40:00", 4),
                Session(201, "МАТ-01", "Высшая математика. Пределы", "2026-02-16 14:00:00", "2026-02-16 15:10:00", 3),
            };
            foreach (string query in script)
            {
                dataBase.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Запрос, добавляющий завершенную (состояние 3) сессию договора 1001.
        /// </summary>
        private static string Session(int tpId, string code, string name, string startTime, string endTime, int markKindId)
        {
            return string.Format("insert into StudySession values ('{{{0}}}', '1001', {1}, '{2}', '{3}', '{4}', null, '{5}', 100, {6}, 3)",
                Guid.NewGuid(), tpId, code, name, startTime, endTime, markKindId);
        }

        /// <summary>
        /// Наборы данных и загрузчики по метаописанию, строки представления; затем грид, форма редактирования
        /// и привязка ее редакторов (по имени контрола - имени атрибута) к строке, выбранной в гриде.
        /// </summary>
        private void BuildGridAndEditForm()
        {
            IDataSourceResolver resolver = GetService<IDataSourceResolver>();
            foreach (DataSet dataSet in new TMetaDataDataSetBuilder(dsMetaData, GetService<IDataLoadersManager>(),
                GetService<IDbManager>(), GetService<IServiceProvider>()).BuildDataSets(new Dictionary<string, DataSet>()))
            {
                resolver.AddDataSet(dataSet);
            }
            object dataSource = resolver.GetDataSource(entityView, true, null, null);
            DataTable table = resolver.GetDataTable(dataSource);

            IGridBuilderManager gridBuilderManager = GetService<IGridBuilderManager>();
            gridBuilderManager.BuildGrid(gcData, resolver, EGridWorkMode.ReadOnly, entityView);
            gcData.DataSource = dataSource;

            gridBuilderManager.BuildGrid(tcEdit, resolver, EGridWorkMode.ReadOnly, entityView);
            bsRow.DataSource = table;
            foreach (NorlavexMetaData.TAttributeView attrView in entityView.GetAttributeViewsOrdered())
            {
                Control[] editors = tcEdit.Controls.Find(attrView.AttributeRow.AppName, true);
                if (editors.Length > 0)
                {
                    editors[0].DataBindings.Add("EditValue", bsRow, attrView.AttributeRow.AppName, true);
                }
            }
            ((ColumnView)gcData.MainView).SelectionChanged += (sender, e) => ShowFocusedRow();
            ShowFocusedRow();
        }

        /// <summary>
        /// Переводит форму редактирования на строку, выбранную в гриде, и применяет к ней права доступа.
        /// </summary>
        private void ShowFocusedRow()
        {
            ColumnView view = (ColumnView)gcData.MainView;
            DataRow row = view.GetDataRow(view.FocusedRowHandle);
            if (row == null)
            {
                return;
            }
            for (int i = 0; i < bsRow.Count; i++)
            {
                if (((DataRowView)bsRow[i]).Row == row)
                {
                    bsRow.Position = i;
                    break;
                }
            }
            TControlAccessHelper.ProcessControlsAccess(tcEdit, row, GetService<IDataAccessService>(), entityView,
                GetService<IControlConfiguratorManager>());
        }

        /// <summary>
        /// Поставщик служб контроллера для 007/008 (как TControllerServiceProvider в 015).
        /// </summary>
        private sealed class TControllerServiceProvider : IServiceProvider
        {
            private readonly IController controller;

            public TControllerServiceProvider(IController controller)
            {
                this.controller = controller;
            }

            public object GetService(Type serviceType)
            {
                return controller.Services.GetService(serviceType);
            }
        }
    }
}
