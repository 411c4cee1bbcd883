/*
 * Builds a three-step selection control: a discipline grid, then a lesson-subkind grid for the
 * chosen discipline, then a grid of training products for that discipline and subkind. The
 * constructor needs the controller first, because RedrawControl immediately creates the child
 * controls and asks controller services to lay out each grid's columns. Hidden fields carry the
 * current step and the chosen discipline and subkind IDs between postbacks. Each selection handler
 * writes these fields and calls ResetData, which hides all grids, reloads only the one for the
 * current step from TSelectProductLogic, and sets the caption. Picking a product raises the base
 * product-selected event, after which SelectedProduct and PersonalLesson load records for the
 * selected row.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Catalog.Converter.Common.Data;
using System.Data;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.MetaData.Common;
using Campus.Learning.Web.Controls.SelectProduct;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData;
using Campus.Learning.Common.LessonEnabledChecker;

namespace Campus.Learning.Web.Controls.SelectProduct
{
    /// <summary>
    /// Выбор продуктов.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:ccSelectProduct runat=server></{0}:ccSelectProduct>")]
    public class ccSelectProduct : ccBaseSelectProduct, ISelectProductView 
    {
        /// <summary>
        /// A GridView does not keep DataSource across requests. SelectedRow and the selection
        /// handlers therefore work only after DataBind or ResetData has assigned it in the current
        /// request.
        /// </summary>
        public GridView gvProducts;
        public GridView gvDiscip;
        public GridView gvLessonKind;
        private Label lbCaption;
        /// <summary>
        /// Current step: "GetLessonKind", "SelectProduct", or any other value, which shows the
        /// discipline step.
        /// </summary>
        private HiddenField SelectProductMode;
        /// <summary>
        /// ModDiscipID of the chosen discipline as text; the later steps read it with int.Parse.
        /// </summary>
        private HiddenField SelectedDiscip;
        /// <summary>
        /// LessonSubKindID of the chosen subkind as text, parsed in the product step.
        /// </summary>
        private HiddenField LessonKind;
        /// <summary>
        /// Text shown when the product list has no rows; it starts hidden.
        /// </summary>
        private LiteralControl divNoData;
        #region Конструкторы.

        public ccSelectProduct(TController Controller)
        {
            // Controller is assigned before RedrawControl because grid creation reads its services
            // and metadata. StudyContract is still unset here, so no data loads until it is
            // assigned and DataBind runs.
            this.Controller = Controller;
            RedrawControl();
        }
        #endregion

        private DataRow SelectedRow
        {
            get
            {
                if (gvProducts.SelectedRow == null)
                    return null;                
                // DataItemIndex counts rows in the whole bound table, not within the current page.
                // With 20 rows per page, the third row of the second page gives index 22.
                // DataSource must be a DataTable.
                return ((DataTable)gvProducts.DataSource).Rows[gvProducts.SelectedRow.DataItemIndex];
            }
        }

        public override ITrainingProduct SelectedProduct
        {
            get
            {
                if (SelectedRow == null)
                    return null;

                // Loads the product with this TPID into the progress-register dataset first,
                // because FindByTPID below searches only rows already held in that table.
                Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.TrainingProduct].
                           GetItems("TPID=" + SelectedRow["TPID"]);
                // TPID is cast to int, so the column must hold an Int32; a DBNull value would
                // throw here.
                return Controller.dsProgressRegister.TrainingProduct.FindByTPID((int)SelectedRow["TPID"]);
            }
            // Assigned values are discarded; the selection always comes from the grid's selected
            // row.
            set
            {
                
            }
        }

        public override IPersonalLesson PersonalLesson
        {
            get
            {
                // Reading SelectedProduct here also runs its product load. Each read of
                // PersonalLesson therefore loads the product, then the lesson by the row's
                // PersonalLessonID.
                if (SelectedProduct == null)
                    return null;

                return (IPersonalLesson)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson].
                           GetItem<DataRow>(SelectedRow["PersonalLessonID"]);
            }
        }

        private void SetCaption(string CaptionText)
        {
            // Label text renders as HTML, so the caption appears as a right-aligned h2 heading.
            lbCaption.Text = String.Format("<h2 align = 'right'>{0}</h2>", CaptionText);
        }

        /// <summary>
        /// Перестраивает контрол в зависимости от заданных параметров.
        /// </summary>
        private void RedrawControl()
        {
            // Fixed IDs let the posted values of these hidden fields come back into the same
            // controls on each postback. This is how the current step and the chosen IDs survive
            // between requests.
            SelectProductMode = new HiddenField();
            SelectProductMode.ID = "SelectProductMode";

            SelectedDiscip = new HiddenField();
            SelectedDiscip.ID = "SelectedDiscip";

            LessonKind = new HiddenField();
            LessonKind.ID = "LessonKind";

            lbCaption = new Label();
            // Order of Add sets render order: caption, then the hidden fields, then the grids for
            // lesson kind, products and disciplines, then the no-data text.
            Controls.Add(lbCaption);
            Controls.Add(LessonKind);
            Controls.Add(SelectProductMode);
            Controls.Add(SelectedDiscip);

            CreateLessonKindGrid();
            CreateProductGrid();
            CreateDiscipGrid();

            // Starts with the resource text; ResetData replaces it with a fixed message for an
            // empty product list.
            divNoData = new LiteralControl(rsStrings.ccSelectProductExt_NoRecords);
            divNoData.Visible = false;
            Controls.Add(divNoData);
        }

        /// <summary>
        /// Создать таблицу для дисциплин.
        /// </summary>
        private void CreateDiscipGrid()
        {
            gvDiscip = new GridView();
            gvDiscip.ID = "gvDiscip";
            gvDiscip.AllowPaging = true;
            gvDiscip.EnableViewState = false;
            gvDiscip.Width = new Unit("100%");
            Controls.Add(gvDiscip);

            gvDiscip.CssClass = "DataTable";
            gvDiscip.AlternatingRowStyle.CssClass = "EvenRow";
            gvDiscip.RowStyle.CssClass = "OddRow";
            gvDiscip.HeaderStyle.CssClass = "Header";

            // Columns come from the metadata view only when a grid builder service is registered;
            // otherwise the grid generates its columns from the data.
            if (Controller.Services.ContainsService(typeof(IGridBuilderManager)))
            {
                Controller.Services.GetService<IGridBuilderManager>().BuildGrid(gvDiscip,
                    Controller.Services.GetService<IDataSourceResolver>(), EGridWorkMode.ReadOnly,
                    Controller.dsMetaData.Entity.getByAppName("gvDiscip").GetDefaultView());
            }

            // The Select column is appended after any built columns, so it renders last in each
            // row.
            CommandField defaultCommand = new CommandField();
            defaultCommand.SelectText = rsStrings.ccSelectProductExt_Select;
            defaultCommand.ItemStyle.Width = Unit.Pixel(100);
            defaultCommand.ShowSelectButton = true;
            gvDiscip.Columns.Add(defaultCommand);
            // Selecting a discipline moves to the lesson-kind step; paging uses the shared
            // handler.
            gvDiscip.SelectedIndexChanged += gvDiscip_SelectedIndexChanged;
            gvDiscip.PageIndexChanging += gv_PageIndexChanging;
        }

        /// <summary>
        /// Shared by the discipline and subkind grids. It rebinds the sending grid to the
        /// DataSource assigned in this request.
        /// </summary>
        void gv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            ((GridView)sender).PageIndex = e.NewPageIndex;
            ((GridView)sender).DataBind();
        }

        /// <summary>
        /// Создает таблицу для выбора подтипа занятия.
        /// </summary>
        private void CreateLessonKindGrid()
        {
            gvLessonKind = new GridView();
            gvLessonKind.ID = "gvLessonKind";
            gvLessonKind.AllowPaging= true;
            gvLessonKind.EnableViewState = false;
            gvLessonKind.Width = new Unit("100%");
            Controls.Add(gvLessonKind);

            gvLessonKind.CssClass = "DataTable";
            gvLessonKind.AlternatingRowStyle.CssClass = "EvenRow";
            gvLessonKind.RowStyle.CssClass = "OddRow";
            gvLessonKind.HeaderStyle.CssClass = "Header";

            if (Controller.Services.ContainsService(typeof(IGridBuilderManager)))
            {
                Controller.Services.GetService<IGridBuilderManager>().BuildGrid(gvLessonKind,
                    Controller.Services.GetService<IDataSourceResolver>(), EGridWorkMode.ReadOnly,
                    Controller.dsMetaData.Entity.getByAppName("gvLessonKind").GetDefaultView());
            }

            CommandField defaultCommand = new CommandField();
            defaultCommand.SelectText = rsStrings.ccSelectProductExt_Select;
            defaultCommand.ItemStyle.Width = Unit.Pixel(100);
            defaultCommand.ShowSelectButton = true;
            gvLessonKind.Columns.Add(defaultCommand);
            gvLessonKind.SelectedIndexChanged += gvLessonKind_SelectedIndexChanged;
            gvLessonKind.PageIndexChanging += gv_PageIndexChanging;
        }

        void gvLessonKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the subkind ID from the bound table, so DataSource must be set in this
            // request. It then switches to the product step and reloads.
            LessonKind.Value = ((DataTable)gvLessonKind.DataSource).Rows[gvLessonKind.SelectedRow.DataItemIndex]["LessonSubKindID"].ToString();
            SelectProductMode.Value = "SelectProduct";
            ResetData();
        }

        void gvDiscip_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Storing the discipline and setting "GetLessonKind" makes ResetData show the subkinds
            // for that discipline.
            SelectedDiscip.Value = ((DataTable)gvDiscip.DataSource).Rows[gvDiscip.SelectedRow.DataItemIndex]["ModDiscipID"].ToString();
            SelectProductMode.Value = "GetLessonKind";
            ResetData();
        }

        /// <summary>
        /// Создать таблицу для продуктов.
        /// </summary>
        private void CreateProductGrid()
        {
            gvProducts = new GridView();
            gvProducts.ID = "gvProducts";
            gvProducts.AllowPaging = true;
            gvProducts.EnableViewState = false;
            gvProducts.Width = new Unit("100%");
            Controls.Add(gvProducts);
            // Only this grid sets a page size. Up to 100 page buttons at 20 rows each reach 2000
            // rows by direct number.
            gvProducts.PageSize = 20;
            gvProducts.PagerSettings.PageButtonCount = 100;

            gvProducts.CssClass = "DataTable";
            gvProducts.AlternatingRowStyle.CssClass = "EvenRow";
            gvProducts.RowStyle.CssClass = "OddRow";
            gvProducts.HeaderStyle.CssClass = "Header";

            if (Controller.Services.ContainsService(typeof(IGridBuilderManager)))
            {
                Controller.Services.GetService<IGridBuilderManager>().BuildGrid(gvProducts,
                Controller.Services.GetService<IDataSourceResolver>(), EGridWorkMode.ReadOnly,
                Controller.dsMetaData.Entity.getByAppName("gvProducts").GetDefaultView());
            }

            // Empty column at index 0 holds the status icons that gvProducts_RowCreated adds to
            // Cells[0]. It is inserted after BuildGrid so it stays first.
            TemplateField statusColumn = new TemplateField();
            gvProducts.Columns.Insert(0, statusColumn);
            
            CommandField defaultCommand = new CommandField();
            // The select text is markup. Clicking the div clicks its parent link and replaces the
            // cell with the loading text plus "...", so the user sees progress while the postback
            // runs.
            defaultCommand.SelectText = "<div onclick='this.parentNode.click();this.parentNode.parentNode.innerHTML=\"" + rsStrings.ccSelectProductExt_Loadings + "...\"'>" + rsStrings.ccSelectProductExt_Select + "</div>";
            defaultCommand.ItemStyle.Width = Unit.Pixel(100);
            defaultCommand.ShowSelectButton = true;
            gvProducts.Columns.Add(defaultCommand);
            gvProducts.PageIndexChanging += gvProducts_PageIndexChanging;
            gvProducts.SelectedIndexChanged += gvProducts_SelectedIndexChanged;
            // RowCreated runs for every row, including rows rebuilt on postback without a data
            // item.
            gvProducts.RowCreated += new GridViewRowEventHandler(gvProducts_RowCreated);
        }

        void gvProducts_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Header and footer rows have RowIndex -1 and get no icons.
            if (e.Row.RowIndex < 0)
                return;
            
            // DataItem is null when rows are recreated without binding, so icons appear only
            // during a DataBind.
            DataRowView rowView = (DataRowView)e.Row.DataItem;
            if (rowView == null)
                return;

            // When a checker is registered, a lesson counts as blocked if CheckLesson throws. The
            // row is then disabled, and the exception message becomes the row error and the
            // tooltip of a warning icon.
            if (Controller.Services.ContainsService(typeof(ILessonEnabledChecker)))
            {
                try
                {
                    ILessonEnabledChecker checker=Controller.Services.GetService<ILessonEnabledChecker>();
                    // StudyContract is non-null here because ResetData returns early without it.
                    // LessonSubkindID and TPID are cast to Int32, so those columns must be integer
                    // and non-null.
                    checker.CheckLesson((IPersonalLesson)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson].GetItem(rowView["PersonalLessonID"]),
                        StudyContract.StudyContractID, (Int32)rowView["LessonSubkindID"], (Int32)rowView["TPID"]);
                }
                catch (Exception ex)
                {
                    e.Row.Enabled = false;
                    // Setting RowError on the DataRow lets the completed check below tell blocked
                    // rows apart.
                    rowView.Row.RowError = ex.Message;
                    System.Web.UI.WebControls.Image imgDisabled = new System.Web.UI.WebControls.Image();
                    imgDisabled.ToolTip = ex.Message;
                    imgDisabled.ImageUrl = "images/Attempted.png";
                    e.Row.Cells[0].Controls.Add(imgDisabled);
                }
            }

            // The completed icon appears only when Completed is true and no row error was set, so
            // a blocked lesson shows only the warning icon.
            if ((rowView["Completed"] != DBNull.Value) && ((Boolean)rowView["Completed"]) && (rowView.Row.RowError == ""))
            {
                System.Web.UI.WebControls.Image imgExecuted = new System.Web.UI.WebControls.Image();
                imgExecuted.ToolTip = rsStrings.ccSelectProductExt_Executed;
                imgExecuted.ImageUrl = "images/completed.png";
                e.Row.Cells[0].Controls.Add(imgExecuted);
            }
            // Keeps the status column 16 pixels wide, enough for one icon.
            e.Row.Cells[0].Width = new System.Web.UI.WebControls.Unit("16");
        }

        #region Свойства.
        /// <summary>
        /// Схема.
        /// </summary>
        public override TController Controller
        {
            get { return base.Controller; }
            set { base.Controller = value; }
        }

        /// <summary>
        /// Договор.
        /// </summary>
        public override IStudyContract StudyContract
        {
            get { return base.StudyContract; }
            set { base.StudyContract = value; }
        }
        #endregion Свойства.

        #region Методы.
        /// <summary>
        /// Заполняет таблицы содержимым и вызывает перерисовку.
        /// </summary>
        public override void DataBind()
        {
            // ResetData loads the grid for the current step before the base class binds the child
            // controls.
            ResetData();
            base.DataBind();
        }

        /// <summary>
        /// Сброс данных и перезаполнение таблиц
        /// </summary>
        private void ResetData()
        {
            // Without a contract nothing is loaded, and the grids keep their current visibility.
            if (StudyContract == null)
                return; 

            TSelectProductLogic logic = new TSelectProductLogic(Controller);
            // All grids are hidden first, so after the switch only the grid for the current step
            // is visible.
            gvLessonKind.Visible = false;
            gvProducts.Visible = false;
            gvDiscip.Visible = false;
            // For example, after choosing the discipline with ModDiscipID 7, the mode is
            // "GetLessonKind" and the subkinds for 7 show. After picking subkind 2, the mode
            // becomes "SelectProduct" and products for 7 and 2 load.
            switch (GetSelectProductState())
            {
                case "GetLessonKind":
                    // int.Parse throws if SelectedDiscip holds no number.
                    gvLessonKind.DataSource = logic.GetStudentDiscipLessonKind(StudyContract.StudyContractID, int.Parse(SelectedDiscip.Value));
                    gvLessonKind.DataBind();
                    gvLessonKind.Visible = true;
                    SetCaption("Выберите занятие");
                    break;
                case "SelectProduct":
                    gvProducts.DataSource = logic.GetTrainingProductForContract(StudyContract.StudyContractID, int.Parse(SelectedDiscip.Value), int.Parse(LessonKind.Value));
                    // The result is treated as a DataTable. With zero rows the message is shown,
                    // and the empty grid is still bound below.
                    if (((DataTable)gvProducts.DataSource).Rows.Count == 0)
                    {
                        divNoData.Text = "Продуктов нет.";
                        divNoData.Visible = true;
                    }
                    gvProducts.DataBind();
                    gvProducts.Visible = true;
                    SetCaption("Выберите продукт");
                    break;
                // Any other mode value, including none at all on the first request, shows the
                // discipline list.
                default:
                    gvDiscip.DataSource = logic.GetEnabledDiscip(StudyContract.StudyContractID);
                    gvDiscip.DataBind();
                    gvDiscip.Visible = true;
                    SetCaption("Выберите дисциплину");
                    break;
            }
        }

        private string GetSelectProductState()
        {
            // A null Value becomes "", which sends the switch in ResetData to its default branch.
            return SelectProductMode.Value != null ? SelectProductMode.Value : "";
        }
        #endregion Методы.

        void gvProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Handlers then read SelectedProduct, which needs the grid's DataSource to be assigned
            // in this request.
            _onProductSelected();
        }

        void gvProducts_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Same steps as the shared handler, but it always targets gvProducts.
            gvProducts.PageIndex = e.NewPageIndex;
            gvProducts.DataBind();
        }
    }
}
