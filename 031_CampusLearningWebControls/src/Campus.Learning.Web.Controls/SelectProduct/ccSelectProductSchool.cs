/*
 * Builds a grid of the training lessons for the current study contract and turns a click on a
 * row's link into either a selected product or a selected study session. The constructor builds
 * the grid, a caption label and a hidden field once. DataBind then fills the grid from SelectLogic
 * for StudyContract. Each Start or Continue link writes a value into the hidden field and submits
 * the form. On postback, hfield_ValueChanged reads that value: an integer is taken as a visible
 * row index and a GUID as a session id, and the matching base-class callback is raised.
 */
using System;
using System.Linq;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Web.ASPxGridView;
using Campus.Learning.Common.LessonEnabledChecker;
using System.Data;
using DevExpress.Data;
using System.Drawing;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataManage;

namespace Campus.Learning.Web.Controls.SelectProduct
{
    public class ccSelectProductSchool : ccBaseSelectProduct
    {
        #region Fields
        /// <summary>
        /// Filled only by hfield_ValueChanged when a row index is posted; stays null until then.
        /// </summary>
        IPersonalLesson _PersonalLesson;
        ASPxGridView gcProduct;
        Label lbCaption;
        /// <summary>
        /// The value comes only from the last row picked through the hidden field, and it stays
        /// null before any pick.
        /// </summary>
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
        ITrainingProduct _SelectedProduct = null;

        public override Campus.Learning.Common.Data.IPersonalLesson PersonalLesson
        {
            get
            {
                return _PersonalLesson;
            }
        }

        /// <summary>
        /// Carries either a visible row index (Start link) or a study session GUID (Continue link)
        /// from the client back to the server.
        /// </summary>
        HiddenField hfield;
        #endregion
        #region Конструкторы

        /// <summary>
        /// Controller must be non-null, because CheckParam is given it before anything else runs.
        /// It is stored before RedrawControl, so the child controls exist as soon as the object is
        /// built.
        /// </summary>
        public ccSelectProductSchool(TController Controller)
        {
            ParamMissedException.CheckParam(Controller, "Controller");
            this.Controller = Controller;
            RedrawControl();
        }
        #endregion
        TSelectProductLogic selectLogic;
        /// <summary>
        /// Created on first use and then reused, so every call in this control goes to one
        /// TSelectProductLogic bound to Controller.
        /// </summary>
        TSelectProductLogic SelectLogic
        {
            get
            {
                if (selectLogic == null) selectLogic = new TSelectProductLogic(Controller);
                return selectLogic;
            }
        }
        #region Дорисовка контрола
        void RedrawControl()
        {
            hfield = new HiddenField();
            hfield.ID = "RowIndex";
            gcProduct = new ASPxGridView();
            gcProduct.SettingsBehavior.AllowGroup = true;
            gcProduct.Settings.ShowGroupPanel = true;
            gcProduct.SettingsBehavior.AllowMultiSelection = false;
            gcProduct.SettingsBehavior.AllowFocusedRow = false;
            gcProduct.SettingsPager.PageSize = 20;
            gcProduct.Width = new Unit("100%");
            gcProduct.CssClass = "DataTable";
            // The key field must be a column of the table that GetTrainingProductForContractEx
            // returns.
            gcProduct.KeyFieldName = "TrainingProduct_LessonID";
            gcProduct.SettingsBehavior.ProcessSelectionChangedOnServer = true;
            gcProduct.Settings.ShowHeaderFilterButton = true;
            gcProduct.Settings.ShowFilterRowMenu = true;
            gcProduct.CustomColumnDisplayText += new ASPxGridViewColumnDisplayTextEventHandler(gcProduct_CustomColumnDisplayText);

            gcProduct.Styles.AlternatingRow.BackColor = Color.FromArgb(255, 252, 243, 219);
            gcProduct.Styles.GroupRow.BackColor = Color.FromArgb(255, 252, 243, 219);
            gcProduct.Styles.GroupPanel.BackColor = Color.FromArgb(255, 234, 230, 200);
            gcProduct.Styles.GroupPanel.Font.Bold = true;
            gcProduct.Styles.GroupPanel.ForeColor = Color.White;
            gcProduct.Styles.HeaderPanel.CssClass = "Header";
            gcProduct.SettingsDetail.ShowDetailRow = true;
            gcProduct.DetailsChanged += new EventHandler(gcProduct_DetailsChanged);

            // Only the six text columns and the Action column added below are shown, even if the
            // DataTable has more fields.
            gcProduct.AutoGenerateColumns = false;

            GridViewDataTextColumn gcDiscipName = new GridViewDataTextColumn();
            gcDiscipName.Caption = "Дисциплина";
            gcDiscipName.FieldName = "DiscipName";
            gcProduct.Columns.Add(gcDiscipName);

            gcDiscipName = new GridViewDataTextColumn();
            gcDiscipName.Caption = "Обязательные занятия/Домашняя работа";
            gcDiscipName.FieldName = "ribzName";
            gcProduct.Columns.Add(gcDiscipName);

            gcDiscipName = new GridViewDataTextColumn();
            gcDiscipName.Caption = "Вид урока";
            gcDiscipName.FieldName = "SubKindName";
            gcProduct.Columns.Add(gcDiscipName);

            gcDiscipName = new GridViewDataTextColumn();
            gcDiscipName.Caption = "Форма проведения урока";
            gcDiscipName.FieldName = "TPKindName";
            gcProduct.Columns.Add(gcDiscipName);

            gcDiscipName = new GridViewDataTextColumn();
            gcDiscipName.Caption = "Номер урока";
            gcDiscipName.FieldName = "LessonNumber";
            gcProduct.Columns.Add(gcDiscipName);

            gcDiscipName = new GridViewDataTextColumn();
            gcDiscipName.Caption = "Состояние урока";
            gcDiscipName.FieldName = "StateName";
            gcProduct.Columns.Add(gcDiscipName);

            // Rows nest in call order: discipline, then lesson state, then lesson number, then
            // ribzName as the innermost group.
            gcProduct.GroupBy(gcProduct.Columns["DiscipName"]);
            gcProduct.GroupBy(gcProduct.Columns["StateName"]);
            gcProduct.GroupBy(gcProduct.Columns["LessonNumber"]);
            gcProduct.GroupBy(gcProduct.Columns["ribzName"]);
            // An Average summary is shown in each group row under the ribzName column.
            gcProduct.GroupSummary.Add(new ASPxSummaryItem() { FieldName = "ribzName", ShowInColumn = "ribzName", SummaryType = SummaryItemType.Average });
            gcProduct.SortBy(gcProduct.Columns["ribzName"], ColumnSortOrder.Descending);
            // In group rows, any cell whose text begins with the ribzName caption is replaced by
            // that row's ribzName value, so the group shows the value alone.
            gcProduct.HtmlRowPrepared += delegate(object sender, ASPxGridViewTableRowEventArgs e)
            {
                if (e.RowType == GridViewRowType.Group && e.Row.Cells.Count > 1)
                {
                    for (int cellIndex = 1; cellIndex < e.Row.Cells.Count; cellIndex++)
                    {
                        if (e.Row.Cells[cellIndex].Text.StartsWith("Обязательные занятия/Домашняя работа"))
                            e.Row.Cells[cellIndex].Text = e.GetValue("ribzName").ToString();
                    }
                }
            };
            // Has no FieldName; its text is built row by row in gcProduct_CustomColumnDisplayText.
            GridViewDataHyperLinkColumn gcStartColumn = new GridViewDataHyperLinkColumn();

            gcStartColumn.Name = "Action";
            gcProduct.Columns.Add(gcStartColumn);
            lbCaption = new Label();

            this.Controls.Add(lbCaption);
            this.Controls.Add(gcProduct);

            this.Controls.Add(hfield);
            // Wired after the field is added to Controls, so the handler runs on the postback that
            // the link's submit causes.
            hfield.ValueChanged += new EventHandler(hfield_ValueChanged);
        }

        void gcProduct_DetailsChanged(object sender, EventArgs e)
        {
        }

        void hfield_ValueChanged(object sender, EventArgs e)
        {
            int graph = -1;
            if (int.TryParse(hfield.Value, out graph))
            {
                // Loads the TrainingProduct rows filtered by the row's TPID into the dataset
                // first. FindByTPID below can only find rows that are already loaded.
                Controller.Services.GetService<IDataLoadersManager>()[
                    Controller.dsProgressRegister.TrainingProduct].GetItems(
                    "TPID=" + (int)this.gcProduct.GetDataRow(Convert.ToInt32(graph))["TPID"]
                    );
                // The visible index posted by the link is used again to read the same data row,
                // both here and for PersonalLessonID.
                _SelectedProduct = Controller.dsProgressRegister.TrainingProduct.FindByTPID((int)this.gcProduct.GetDataRow(Convert.ToInt32(graph))["TPID"]);

                _PersonalLesson = (IPersonalLesson)Controller.Services.GetService<IDataLoadersManager>()[
                    Controller.dsProgressRegister.PersonalLesson].GetItem<DataRow>(
                    (int)this.gcProduct.GetDataRow(Convert.ToInt32(graph))["PersonalLessonID"]
                    );
                
                // Raised only after both _SelectedProduct and _PersonalLesson are set, so handlers
                // can read both properties.
                _onProductSelected();
            }
            else
            {
                // A value that is not an integer is parsed as a GUID. A string in any other format
                // makes the Guid constructor throw a FormatException.
                Guid guidValue = new Guid(hfield.Value);
                _onSessionSelected(guidValue);
            }
           
        }

        /// <summary>
        /// Fills the Action column with a client link that sets hfield and submits the form.
        /// </summary>
        void gcProduct_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewColumnDisplayTextEventArgs e)
        {
            // Before ResetData binds a table there is no row to read, so the display text is left
            // unchanged.
            if (gcProduct.DataSource == null) return;
            
            if (e.Column.Name == "Action")
            {
                DataRow dr = gcProduct.GetDataRow(e.VisibleRowIndex);
                // A row whose CalcState is not an SLessonState gets no link.
                if (!(dr["CalcState"] is SLessonState))
                    return;
                SLessonState st = (SLessonState)dr["CalcState"];
                // The Start link posts the visible row index, for example 3, which
                // hfield_ValueChanged parses as an int.
                if (st.IsEnabled)
                    e.DisplayText = "<a href='javascript:document.getElementById(\"" + hfield.ClientID + "\").value=" + e.VisibleRowIndex + ";aspnetForm.submit();'><div onclick='this.parentNode.click();this.parentNode.parentNode.innerHTML=\"загружается...\"'>Начать</div></a>";
                // This assignment comes after the Start one, so when both flags are true the row
                // shows Continue and posts the session GUID.
                if (st.IsContinueEnabled)
                    e.DisplayText = "<a href='javascript:document.getElementById(\"" + hfield.ClientID + "\").value=\"" + st.StudySessionID.ToString() + "\";aspnetForm.submit();'><div onclick='this.parentNode.click();this.parentNode.parentNode.innerHTML=\"загружается...\"'>Продолжить</div></a>";
            }
        }
        #endregion
        #region Бинд контрола
        /// <summary>
        /// Rebinds by calling ResetData.
        /// </summary>
        public override void DataBind()
        {
            ResetData();
        }
        void ResetData()
        {            
            // A new detail-row template is set before every bind, so the detail rows use the
            // current StudyContractID.
            gcProduct.Templates.DetailRow = new TSessionsDetailRow(Controller, SelectLogic, gcProduct, StudyContract.StudyContractID);
            // StudyContract must already be set, because its StudyContractID is read here.
            DataTable w = SelectLogic.GetTrainingProductForContractEx(StudyContract.StudyContractID);
            gcProduct.DataSource = w;
            gcProduct.DataBind();



        }

        #endregion
    }
}
