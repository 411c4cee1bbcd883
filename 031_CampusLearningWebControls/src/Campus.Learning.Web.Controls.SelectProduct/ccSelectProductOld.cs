/*
 * Implements a two-step selector for a study contract's training products, shown as DevExpress
 * grids. The first step lists disciplines and lessons for the current contract. Picking a lesson
 * moves to a list of training products for that lesson subkind. The current step and the chosen
 * lesson subkind live in two hidden fields that are posted back with the form. ResetData reads
 * them and binds the matching grid from Page.Cache. Action-column links are built as HTML that
 * write into those hidden fields, or into the RowIndex field, and then submit the form. A change
 * in RowIndex then loads the chosen product and personal lesson and raises _onProductSelected, or
 * raises _onSessionSelected for a listed unfinished session.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.MetaData;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using System.Web.Hosting;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Data;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common;
using System.Security.Cryptography;

using System.Security.Principal;
using System.Web.Security;

using System.Data;

using System.Web.Caching;

namespace Campus.Learning.Web.Controls.SelectProduct
{
    /// <summary>
    /// Строит интерфейс для выбора Обучающего продукта.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:ccSelectProduct runat=server></{0}:ccSelectProduct>")]
    public class ccSelectProductOld : ccBaseSelectProduct, ISelectProductView
    {
        /// <summary>
        /// Posted by a product row's link: a visible row index for "Начать", or an unfinished
        /// session Guid for "Продолжить". hfield_ValueChanged tells the two apart.
        /// </summary>
        private HiddenField hfield;
        /// <summary>
        /// Both are filled only in hfield_ValueChanged, just before _onProductSelected is raised,
        /// and stay null until then.
        /// </summary>
        private IPersonalLesson _PersonalLesson;
        private ITrainingProduct _SelectedProduct;

        public ASPxGridView gvProducts;
        public ASPxGridView gvDiscipLessonKind;
        public GridView gvLessonKind;

        private Label lbCaption;
        /// <summary>
        /// Holds the current step and is read by GetSelectProductState. "SelectProduct" shows the
        /// product grid; an empty or other value shows the discipline grid, except
        /// "GetDiscipLessonKind", which shows neither.
        /// </summary>
        private HiddenField SelectProductMode;
        /// <summary>
        /// The LessonSubKindID chosen in the first step. In the "SelectProduct" step it is parsed
        /// as an int and used in the product cache key.
        /// </summary>
        private HiddenField LessonKind;

        /// <summary>
        /// Message shown when the product list is empty. It is hidden when built and is only
        /// switched on by ResetData.
        /// </summary>
        private LiteralControl divNoData;

        /// <summary>
        /// Controller is assigned before the child controls are built, so everything created in
        /// RedrawControl can rely on it.
        /// </summary>
        public ccSelectProductOld(TController Controller)
        {
            this.Controller = Controller;
            RedrawControl();
        }

        public override ITrainingProduct SelectedProduct
        {
            get
            {
                return _SelectedProduct;
            }
            set
            {
            }
        }

        public override IPersonalLesson PersonalLesson
        {
            get
            {
                return _PersonalLesson;
            }
        }

        /// <summary>
        /// Writes raw HTML into the label, so the caption renders as a right-aligned heading.
        /// </summary>
        private void SetCaption(string CaptionText)
        {
            lbCaption.Text = String.Format(@"<h2 align = 'right'>{0}</h2>", CaptionText);
        }

        /// <summary>
        /// The order of the Controls.Add calls sets the render order: caption, hidden fields,
        /// discipline grid, product grid with its RowIndex field, then the no-data message.
        /// </summary>
        private void RedrawControl()
        {
            SelectProductMode = new HiddenField();
            SelectProductMode.ID = "SelectProductMode";
            LessonKind = new HiddenField();
            LessonKind.ID = "LessonKind";

            lbCaption = new Label();
            Controls.Add(lbCaption);

            // The hidden fields must be in the control tree so that their posted values are loaded
            // on postback before ResetData reads them.
            Controls.Add(LessonKind);
            Controls.Add(SelectProductMode);
            CreateDiscipLessonKindGrid();
            CreateProductGrid();
            divNoData = new LiteralControl("Записей нет");
            divNoData.Visible = false;
            Controls.Add(divNoData);
        }

        /// <summary>
        /// Builds the first-step grid: single selection, 50 rows a page, filter rows and header
        /// filters, and view state off. Columns are declared by hand rather than generated.
        /// </summary>
        private void CreateDiscipLessonKindGrid()
        {
            gvDiscipLessonKind = new ASPxGridView();
            gvDiscipLessonKind.ID = "gvDiscipLessonKind";
            gvDiscipLessonKind.SettingsBehavior.AllowMultiSelection = false;
            gvDiscipLessonKind.SettingsBehavior.AllowFocusedRow = false;
            gvDiscipLessonKind.SettingsPager.PageSize = 50;
            gvDiscipLessonKind.Settings.ShowHeaderFilterButton = true;
            gvDiscipLessonKind.Settings.ShowFilterRowMenu = true;
            gvDiscipLessonKind.Settings.ShowFilterRow = true;
            gvDiscipLessonKind.Width = new Unit("100%");
            // Rows are keyed by ModDiscipID. The Action link, however, reads LessonSubKindID from
            // the row, so the data source must supply both columns.
            gvDiscipLessonKind.KeyFieldName = "ModDiscipID";
            gvDiscipLessonKind.SettingsBehavior.ProcessSelectionChangedOnServer = true;
            gvDiscipLessonKind.CustomColumnDisplayText += new ASPxGridViewColumnDisplayTextEventHandler(gvDiscipLessonKind_CustomColumnDisplayText);
            gvDiscipLessonKind.CssClass = "DataTable";
            gvDiscipLessonKind.Styles.AlternatingRow.BackColor = System.Drawing.Color.FromArgb(255, 252, 243, 219);
            gvDiscipLessonKind.Styles.GroupRow.BackColor = System.Drawing.Color.FromArgb(255, 252, 243, 219);
            gvDiscipLessonKind.EnableViewState = false;
            gvDiscipLessonKind.Width = new Unit("100%");

            Controls.Add(gvDiscipLessonKind);

            gvDiscipLessonKind.AutoGenerateColumns = false;
            GridViewDataTextColumn col;
            {
                col = new GridViewDataTextColumn();
                col.FieldName = "StageName";
                col.Caption = "Ступень обучения";
                col.Settings.FilterMode = DevExpress.Web.ASPxGridView.ColumnFilterMode.DisplayText;
                gvDiscipLessonKind.Columns.Add(col);
            }

            {
                col = new GridViewDataTextColumn();
                col.FieldName = "DirectName";
                col.Caption = "Направление обучения";
                col.Settings.FilterMode = DevExpress.Web.ASPxGridView.ColumnFilterMode.DisplayText;

                gvDiscipLessonKind.Columns.Add(col);
            }

            {
                col = new GridViewDataTextColumn();
                col.FieldName = "ModuleName";
                col.Caption = "Номер модуля";
                col.Settings.FilterMode = DevExpress.Web.ASPxGridView.ColumnFilterMode.DisplayText;

                gvDiscipLessonKind.Columns.Add(col);
            }

            {
                col = new GridViewDataTextColumn();
                col.Caption = "Код дисциплины";
                col.FieldName = "ModDiscipCode";
                col.Settings.FilterMode = DevExpress.Web.ASPxGridView.ColumnFilterMode.DisplayText;

                gvDiscipLessonKind.Columns.Add(col);
            }
            {
                col = new GridViewDataTextColumn();
                col.FieldName = "ModDiscipName";
                col.Caption = "Наименование дисциплины";
                col.Settings.FilterMode = DevExpress.Web.ASPxGridView.ColumnFilterMode.DisplayText;

                gvDiscipLessonKind.Columns.Add(col);
            }

            {
                col = new GridViewDataTextColumn();
                col.FieldName = "FName";
                col.Caption = "Занятие";
                col.Settings.FilterMode = DevExpress.Web.ASPxGridView.ColumnFilterMode.DisplayText;

                gvDiscipLessonKind.Columns.Add(col);
            }

            // This column has no field. Its text comes from
            // gvDiscipLessonKind_CustomColumnDisplayText, which finds it by the Name "Action".
            GridViewDataHyperLinkColumn actionColumn = new GridViewDataHyperLinkColumn();

            actionColumn.Name = "Action";
            gvDiscipLessonKind.Columns.Add(actionColumn);
        }
        private void CreateDiscipGrid_OldGrid()
        {
        }

        /// <summary>
        /// Sets the new page and rebinds the same grid from its current DataSource, so that the
        /// requested page is rendered.
        /// </summary>
        void gv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            ((GridView)sender).PageIndex = e.NewPageIndex;
            ((GridView)sender).DataBind();        
        }

        /// <summary>
        /// Builds a plain GridView for lesson kinds. Its data columns come from the "gvLessonKind"
        /// metadata view, and a "Выбрать" select button is added to each row.
        /// </summary>
        private void CreateLessonKindGrid()
        {
            gvLessonKind = new GridView();
            gvLessonKind.ID = "gvLessonKind";
            gvLessonKind.AllowPaging = true;
            gvLessonKind.EnableViewState = false;
            gvLessonKind.Width = new Unit("100%");

            Controls.Add(gvLessonKind);

            gvLessonKind.CssClass = "DataTable";
            gvLessonKind.AlternatingRowStyle.CssClass = "EvenRow";
            gvLessonKind.RowStyle.CssClass = "OddRow";
            gvLessonKind.HeaderStyle.CssClass = "Header";

            // Columns are generated only when an IGridBuilderManager service is registered.
            // Without one, the grid shows just the select button column.
            if (Controller.Services.ContainsService(typeof(IGridBuilderManager)))
            {
                Controller.Services.GetService<IGridBuilderManager>().BuildGrid(
                   gvLessonKind,
                   Controller.Services.GetService<IDataSourceResolver>(),
                   EGridWorkMode.ReadOnly,
                   Controller.dsMetaData.Entity.getByAppName("gvLessonKind").GetDefaultView()
                   );
            }

            // Selecting a row raises SelectedIndexChanged, which is handled by
            // gvLessonKind_SelectedIndexChanged.
            CommandField bControl2 = new CommandField();
            bControl2.SelectText = "Выбрать";
            bControl2.ItemStyle.Width = System.Web.UI.WebControls.Unit.Pixel(100);
            bControl2.ShowSelectButton = true;

            gvLessonKind.Columns.Add(bControl2);

            gvLessonKind.SelectedIndexChanged += new EventHandler(gvLessonKind_SelectedIndexChanged);
            gvLessonKind.PageIndexChanging += new GridViewPageEventHandler(gv_PageIndexChanging);
        }

        /// <summary>
        /// Moves to the product step. It stores the chosen row's LessonSubKindID, sets the mode to
        /// "SelectProduct" and rebinds through ResetData.
        /// </summary>
        void gvLessonKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the row through DataItemIndex, so gvLessonKind.DataSource must still be the
            // DataTable that was bound when the event fires.
            LessonKind.Value =
               ((DataTable)gvLessonKind.DataSource).Rows[gvLessonKind.SelectedRow.DataItemIndex]["LessonSubKindID"].ToString();
            SelectProductMode.Value = "SelectProduct";            
            ResetData();
        }

        /// <summary>
        /// "GetLessonKind" matches no case in ResetData, so it falls into the default branch and
        /// the discipline grid is shown again.
        /// </summary>
        void gvDiscip_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectProductMode.Value = "GetLessonKind";
            ResetData();
        }
       
        /// <summary>
        /// Builds the second-step product grid with the same paging, filtering and styling as the
        /// discipline grid. It also creates the RowIndex hidden field that its Action links write
        /// to.
        /// </summary>
        private void CreateProductGrid()
        {
            gvProducts = new ASPxGridView();
            gvProducts.ID = "gvProducts";

            gvProducts.SettingsBehavior.AllowMultiSelection = false;
            gvProducts.SettingsBehavior.AllowFocusedRow = false;
            
            gvProducts.SettingsPager.PageSize = 50;

            gvProducts.Settings.ShowHeaderFilterButton = true;
            gvProducts.Settings.ShowFilterRowMenu = true;
            gvProducts.Settings.ShowFilterRow = true;


            gvProducts.Width = new Unit("100%");

            // TPID identifies the product. hfield_ValueChanged reads TPID and PersonalLessonID
            // back through GetDataRow.
            gvProducts.KeyFieldName = "TPID"; 


            gvProducts.SettingsBehavior.ProcessSelectionChangedOnServer = true;
            gvProducts.CustomColumnDisplayText += new ASPxGridViewColumnDisplayTextEventHandler(gvProducts_CustomColumnDisplayText);

            gvProducts.CssClass = "DataTable";

            gvProducts.Styles.AlternatingRow.BackColor = System.Drawing.Color.FromArgb(255, 252, 243, 219);
            gvProducts.Styles.GroupRow.BackColor = System.Drawing.Color.FromArgb(255,252,243,219);

            gvProducts.EnableViewState = false;

            gvProducts.Width = new Unit("100%");

            Controls.Add(gvProducts);
            
            gvProducts.AutoGenerateColumns = false;
            GridViewDataTextColumn col;
            {
                col = new GridViewDataTextColumn();
                col.Caption = "Код продукта";
                col.FieldName = "TPCode";
                gvProducts.Columns.Add(col);
            }

            {
                col = new GridViewDataTextColumn();
                col.Caption = "Базовый код";
                col.FieldName = "TPNameNII";
                gvProducts.Columns.Add(col);
            }

            {
                col = new GridViewDataTextColumn();
                col.FieldName = "TPKindName";
                col.Caption = "Вид учебного продукта";

                gvProducts.Columns.Add(col);
            }
            {
                col = new GridViewDataTextColumn();
                col.FieldName = "LessonNumber";
                col.Caption = "Номер занятия";
                gvProducts.Columns.Add(col);
            }
            {
                col = new GridViewDataTextColumn();
                col.FieldName = "SubKindName";
                col.Caption = "Тип занятия";
                gvProducts.Columns.Add(col);
            }
            {
                col = new GridViewDataTextColumn();
                col.FieldName = "DiscipName";
                col.Caption = "Дисциплина";
                gvProducts.Columns.Add(col);
            }


            // This column is filled by gvProducts_CustomColumnDisplayText with a "Начать" or
            // "Продолжить" link, or left as it is.
            GridViewDataHyperLinkColumn actionColumn = new GridViewDataHyperLinkColumn();

            actionColumn.Name = "Action";

            gvProducts.Columns.Add(actionColumn);


            // Its ValueChanged event fires on a postback only when the posted value differs from
            // the previous one.
            hfield = new HiddenField();
            hfield.ID = "RowIndex";
            Controls.Add(hfield);
            hfield.ValueChanged += new EventHandler(hfield_ValueChanged);
        }

        /// <summary>
        /// Handles the postback raised by a product link. A numeric value is a visible row index;
        /// any other value is parsed as a session Guid.
        /// </summary>
        void hfield_ValueChanged(object sender, EventArgs e)
        {
            int row = -1;
            // For example, "4" selects visible row 4 of gvProducts. That row can be read only if
            // the grid has been bound with the same data before this event runs.
            if (int.TryParse(hfield.Value, out row))
            {
                // Loads the product rows filtered by "TPID=<id>" into dsProgressRegister first, so
                // that FindByTPID on the next line can find the row.
                Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.TrainingProduct].GetItems(
                        "TPID=" + (int)gvProducts.GetDataRow(Convert.ToInt32(row))["TPID"]);

                _SelectedProduct = Controller.dsProgressRegister.TrainingProduct.FindByTPID((int)gvProducts.GetDataRow(Convert.ToInt32(row))["TPID"]);
                _PersonalLesson = (IPersonalLesson)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson].GetItem<DataRow>(
                    (int)gvProducts.GetDataRow(Convert.ToInt32(row))["PersonalLessonID"]);
                // Raised only after both _SelectedProduct and _PersonalLesson are set, so handlers
                // can read both properties.
                _onProductSelected();
            }
            else
            {
                // A value that is neither an int nor a Guid makes the Guid constructor throw a
                // FormatException. A Guid missing from the current list is ignored.
                Guid id = new Guid(hfield.Value);
                if (IsListedSession(id))
                    _onSessionSelected(id);
            }
        }

        /// <summary>
        /// Checks that the Guid appears in the UnfinishedSessionID column of the product table
        /// currently bound. The method therefore relies on the "SelectProduct" data being bound.
        /// </summary>
        private bool IsListedSession(Guid id)
        {
            DataTable table = gvProducts.DataSource as DataTable;
            // Returns false when the source is not a DataTable or has no UnfinishedSessionID
            // column.
            if (table == null || !table.Columns.Contains("UnfinishedSessionID"))
                return false;
            foreach (DataRow r in table.Rows)
            {
                string s = r["UnfinishedSessionID"] as string;
                // Null, DBNull and empty cells are skipped because the "as string" cast gives null
                // for them. A non-empty cell that is not a Guid throws.
                if (!String.IsNullOrEmpty(s) && new Guid(s) == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Renders the first-step Action link. Clicking it puts the row's LessonSubKindID into
        /// LessonKind and "SelectProduct" into the mode field, then submits the form.
        /// </summary>
        private void gvDiscipLessonKind_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
        {
            if (gvDiscipLessonKind.DataSource == null)
                return;
            // Only the hyperlink column named "Action" is rewritten; every data column keeps its
            // normal display text.
            if (e.Column.Name == "Action")
            {
                DataRow r = gvDiscipLessonKind.GetDataRow(e.VisibleRowIndex);
                string id = r["LessonSubKindID"].ToString();
                // For example, with LessonSubKindID 7, the link sets LessonKind to "7" before
                // submitting, so the next ResetData builds the key "...Contract<id>_7".
                e.DisplayText =
                    "<a href='javascript:document.all[\"" + LessonKind.ClientID + "\"].value=\"" + id
                    + "\";document.all[\"" + SelectProductMode.ClientID + "\"].value=\"SelectProduct\"; aspnetForm.submit();'><div onclick=''>Выбрать</div></a>";
            }
        }

        /// <summary>
        /// Renders each product row's Action link. Both links write into RowIndex and submit the
        /// form, which leads to hfield_ValueChanged.
        /// </summary>
        private void gvProducts_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
        {
            if (gvProducts.DataSource == null)
                return;
            if (e.Column.Name == "Action")
            {
                DataRow r = gvProducts.GetDataRow(e.VisibleRowIndex);
                // A null or DBNull Enabled counts as enabled through the ?? true below. Only an
                // explicit false suppresses "Начать".
                bool? enabled = r["Enabled"] as bool?;

                // The written value is e.VisibleRowIndex, which matches the visible index used by
                // GetDataRow in hfield_ValueChanged.
                if (enabled ?? true)
                    e.DisplayText = "<a href='javascript:document.all[\"" + hfield.ClientID + "\"].value="
                      + e.VisibleRowIndex + ";aspnetForm.submit();'><div onclick='this.parentNode.click();this.parentNode.parentNode.innerHTML=\"загружается...\"'>Начать</div></a>";

                // This is checked last, so an unfinished session replaces any "Начать" link with
                // "Продолжить", even when Enabled is false.
                string SessionID = r["UnfinishedSessionID"] as string;
                if (!String.IsNullOrEmpty(SessionID))
                    e.DisplayText =
                         "<a href='javascript:document.all[\"" + hfield.ClientID + "\"].value=\"" + SessionID
                         + "\";aspnetForm.submit();'><div onclick='this.parentNode.click();this.parentNode.parentNode.innerHTML=\"загружается...\"'>Продолжить</div></a>";
            }
        }

        /// <summary>
        /// Decorates the first cell of each data row. A failed lesson check disables the row and
        /// adds a warning icon; a completed lesson without an error gets a completed icon.
        /// </summary>
        private void gvProducts_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Header and footer rows have a negative RowIndex and no data item, so they are
            // skipped.
            if (e.Row.RowIndex < 0)
                return;
            DataRowView dr = (DataRowView)e.Row.DataItem;
            if (dr == null)
                return;
            // The check runs only when an ILessonEnabledChecker service is registered. The lesson
            // is treated as blocked when CheckLesson throws, and the exception message becomes the
            // reason.
            if (Controller.Services.ContainsService(typeof(ILessonEnabledChecker)))
            {
                try
                {
                    ILessonEnabledChecker lChecker = Controller.Services.GetService<ILessonEnabledChecker>();
                    lChecker.CheckLesson(
                         (IPersonalLesson)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson].GetItem(
                             dr["PersonalLessonID"]),
                         StudyContract.StudyContractID,
                         (int)dr["LessonSubkindID"],
                         (int)dr["TPID"]);
                }
                catch (Exception ex)
                {
                    // The message is kept in RowError so that the completed check below skips this
                    // row, and it is shown as the icon's tooltip.
                    e.Row.Enabled = false;
                    dr.Row.RowError = ex.Message;

                    Image msgImage = new Image();
                    msgImage.ToolTip = ex.Message;
                    msgImage.ImageUrl = "images/Attempted.png";
                    e.Row.Cells[0].Controls.Add(msgImage);
                }
            }

            // A DBNull Completed is treated as not completed. A row whose check failed never gets
            // the completed icon, because its RowError is then not empty.
            if (dr["Completed"] != DBNull.Value && (bool)dr["Completed"] && dr.Row.RowError == "")
            {
                Image msgImage = new Image();
                msgImage.ToolTip = "выполнено";
                msgImage.ImageUrl = "images/completed.png";
                e.Row.Cells[0].Controls.Add(msgImage);
            }

            // Sets the first cell, where the status icons go, to a fixed width.
            e.Row.Cells[0].Width = new Unit("16");
        }


        public override Campus.Learning.Common.TController Controller
        {
            get
            {
                return base.Controller;
            }
            set
            {
                base.Controller = value;
                 
            }
        }

        public override Campus.Learning.Common.Data.IStudyContract StudyContract
        {
            get
            {
                return base.StudyContract;
            }
            set
            {
                base.StudyContract = value;
            }
        }

        /// <summary>
        /// Rebinds the grid for the current step before the base binding runs.
        /// </summary>
        public override void DataBind()
        {
            ResetData();
            base.DataBind();
        }

        /// <summary>
        /// Chooses the step from SelectProductMode and binds that grid from Page.Cache. Cache
        /// entries are keyed by contract, and for products also by lesson kind, with a two-minute
        /// sliding expiration.
        /// </summary>
        private void ResetData()
        {
            // Without a contract there is nothing to query, so both grids keep their current
            // visibility.
            if (StudyContract == null) return;

            TSelectProductLogic logic = new TSelectProductLogic(Controller);


            // Both grids are hidden first, so only the grid for the chosen step becomes visible.
            gvProducts.Visible = false;
            gvDiscipLessonKind.Visible = false;

            string key = "";

            // For example, a mode of "" or "GetLessonKind" shows the disciplines, "SelectProduct"
            // shows the products, and "GetDiscipLessonKind" leaves both grids hidden.
            switch (GetSelectProductState())
            {
                case "GetDiscipLessonKind":
                    break;
                case "SelectProduct":
                    // For example, contract 15 with LessonKind "3" gives the key
                    // "GetTrainingProductForContract15_3". Int32.Parse throws if LessonKind is not
                    // numeric.
                    key = "GetTrainingProductForContract" + StudyContract.StudyContractID.ToString() + "_" + LessonKind.Value;
                    // The query runs only when the key is absent. Each request within two minutes
                    // of the last use of the key reuses the stored table.
                    if (this.Page.Cache[key] == null)
                        this.Page.Cache.Add(key,
                                            logic.GetTrainingProductForContract(StudyContract.StudyContractID, -1, Int32.Parse(LessonKind.Value)),
                                            null,
                                            System.Web.Caching.Cache.NoAbsoluteExpiration,
                                             TimeSpan.FromMinutes(2),
                                            System.Web.Caching.CacheItemPriority.Normal,
                                            null);
                    gvProducts.DataSource = this.Page.Cache[key];
                    // The cached value is cast to DataTable, so GetTrainingProductForContract is
                    // expected to return one. An empty table shows the no-data message, and the
                    // empty grid is still bound and shown.
                    if (((DataTable)gvProducts.DataSource).Rows.Count == 0)
                    {
                        divNoData.Text = "Продуктов нет.";
                        divNoData.Visible = true;
                    }
                    gvProducts.DataBind();
                    gvProducts.Visible = true;
                    SetCaption("Выберите продукт");
                    break;
                // Covers every other mode value, including the initial empty one.
                default:
                    key = "GetStudentDiscipLessonKind" + StudyContract.StudyContractID;
                    if (this.Page.Cache[key] == null)
                        this.Page.Cache.Add(key, logic.GetStudentDiscipLessonKind(StudyContract.StudyContractID, -1),
                                            null,
                                            System.Web.Caching.Cache.NoAbsoluteExpiration,
  TimeSpan.FromMinutes(2),
                                            System.Web.Caching.CacheItemPriority.Normal,
                                            null);
                    gvDiscipLessonKind.DataSource = this.Page.Cache[key];
                    gvDiscipLessonKind.DataBind();
                    gvDiscipLessonKind.Visible = true;
                    SetCaption("Выберите занятие");
                    break;
            }
        }

        /// <summary>
        /// A null mode becomes "", which leads ResetData to its default branch.
        /// </summary>
        private string GetSelectProductState()
        {
            if (SelectProductMode.Value != null)
                return SelectProductMode.Value;
            return "";
        }

        /// <summary>
        /// Raises product selection without setting _SelectedProduct or _PersonalLesson, unlike
        /// hfield_ValueChanged.
        /// </summary>
        void gvProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            _onProductSelected();
        }


        /// <summary>
        /// Moves to the requested page and rebinds from the current DataSource so that the new page
        /// is rendered.
        /// </summary>
        void gvProducts_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvProducts.PageIndex = e.NewPageIndex;
            gvProducts.DataBind();
        }
    }
}
