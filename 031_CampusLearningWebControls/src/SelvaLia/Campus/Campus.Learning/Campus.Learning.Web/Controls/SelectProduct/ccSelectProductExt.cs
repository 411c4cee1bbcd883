/*
 * Lists the training products of a study contract in a grouped grid and lets the user start a
 * lesson or continue a study session. The constructor builds a caption label, the grid and a
 * hidden field, and DataBind fills the grid from the select logic and installs a detail-row
 * template. Each action cell holds client markup that writes either a row index or a session Guid
 * into the hidden field and posts back. The hidden field's ValueChanged handler then either loads
 * the chosen product and personal lesson and calls _onProductSelected, or passes the Guid to
 * _onSessionSelected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using DevExpress.Web.ASPxGridView;
using System.Data;
using System.Web;
using Campus.Learning.Web.Controls.SelectProduct;
using Campus.Learning.Common.LessonEnabledChecker;


namespace Campus.Learning.Web.Controls.SelectProduct
{
    public class ccSelectProductExt : ccBaseSelectProduct
    {
        IPersonalLesson _PersonalLesson;
        ASPxGridView gcProduct;
        TSelectProductLogic _selectLogic;
        Label lbCaption;
        /// <summary>
        /// Created on first access, so it is only built once Controller has been assigned in the
        /// constructor.
        /// </summary>
        TSelectProductLogic SelectLogic
        {
            get
            {
                if (_selectLogic == null)
                    _selectLogic = new TSelectProductLogic(Controller);
                return _selectLogic; 
            }
        }

        Campus.Catalog.Converter.Common.Data.ITrainingProduct _SelectedProduct;

        /// <summary>
        /// Выбранный пользователем элемент обучения
        /// </summary>
        public override Campus.Catalog.Converter.Common.Data.ITrainingProduct SelectedProduct
        {
            get { return _SelectedProduct; }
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
        /// Carries the client's choice back to the server: an integer visible row index from a
        /// Start link, or a study session Guid from a Continue link.
        /// </summary>
        HiddenField hfield;

        public ccSelectProductExt(TController Controller)
        {
            // SelectLogic and both event handlers use Controller, so a missing controller is
            // rejected here rather than failing later.
            ParamMissedException.CheckParam(Controller, "Controller");
            this.Controller = Controller;
            RedrawControl();
        }

        void RedrawControl()
        {
            hfield = new HiddenField();
            hfield.ID = "RowIndex";
            gcProduct = new ASPxGridView();
            // With view state off, the grid keeps no rows across postbacks, so GetDataRow only
            // finds rows after DataSource has been set again.
            gcProduct.EnableViewState = false;
            gcProduct.SettingsBehavior.AllowGroup = true;
            gcProduct.Settings.ShowGroupPanel = true;
            gcProduct.SettingsBehavior.AllowMultiSelection = false;
            gcProduct.SettingsBehavior.AllowFocusedRow = false;
            gcProduct.SettingsPager.PageSize = 20;
            gcProduct.Width = new Unit("100%");
            // Must name a column of the DataTable returned by GetTrainingProductForContractEx.
            gcProduct.KeyFieldName = "TrainingProduct_LessonID";
            gcProduct.SettingsBehavior.ProcessSelectionChangedOnServer = true;

            gcProduct.CustomColumnDisplayText += new ASPxGridViewColumnDisplayTextEventHandler(gcProduct_CustomColumnDisplayText);

            gcProduct.Styles.Row.Wrap = DevExpress.Utils.DefaultBoolean.False;
            gcProduct.Styles.AlternatingRow.Wrap = DevExpress.Utils.DefaultBoolean.False;
            gcProduct.CssClass = "DataTable";

            gcProduct.Styles.GroupPanel.Font.Bold = true;
            gcProduct.Styles.GroupRow.Wrap = DevExpress.Utils.DefaultBoolean.False;
            gcProduct.Styles.GroupRow.CssClass = gcProduct.Styles.GroupRow.CssClass + " wraped_cell";
            gcProduct.Styles.GroupPanel.ForeColor = Color.White;
            gcProduct.Styles.HeaderPanel.CssClass = "Header";


            gcProduct.SettingsDetail.ShowDetailRow = true;
            gcProduct.DetailsChanged += new EventHandler(gcProduct_DetailsChanged);
            // GroupIndex sets the initial grouping order: DiscipName (1), then StateName (2),
            // ModuleName (3) and AudTypeName (4). A value of -1 leaves the column ungrouped.
            gcProduct.Columns.AddRange(new GridViewDataColumn[] { 
                new GridViewDataColumn() { 
                    Caption = rsStrings.ccSelectProductExt_RedrawControl_LessonState, 
                    FieldName = "StateName", Index = 0, GroupIndex = 2}, 
                new GridViewDataColumn() { 
                    Caption = rsStrings.ccSelectProductExt_RedrawControl_LessonNumber, 
                    FieldName = "LessonNumber", 
                    Index = 1, 
                    GroupIndex = -1}, 
                new GridViewDataColumn() { 
                    Caption = rsStrings.ccSelectProductExt_RedrawControl_Discip, 
                    FieldName = "DiscipName", 
                    Index = 2, 
                    GroupIndex = 1 }, 
                new GridViewDataColumn() { 
                    Caption = rsStrings.ccSelectProductExt_RedrawControl_Module, 
                    FieldName = "ModuleName", 
                    Index = 3, 
                    GroupIndex = 3}, 
                new GridViewDataColumn() { 
                    Caption = rsStrings.ccSelectProductExt_RedrawControl_LessonType, 
                    FieldName = "AudTypeName", 
                    Index = 4, 
                    GroupIndex = 4 }, 
                    new GridViewDataColumn() { 
                        Caption= rsStrings.ccSelectProductExt_RedrawControl_LessonSubKind, 
                        FieldName = "SubKindName", 
                        Index = 5, 
                        GroupIndex = -1 }, 
                new GridViewDataColumn() { 
                    Caption = rsStrings.ccSelectProductExt_RedrawControl_TPKind, 
                    FieldName = "TPKindName",  
                    Index = 6, GroupIndex = -1 }
                });

            // Has no FieldName; its text is built in gcProduct_CustomColumnDisplayText, which
            // finds the column by the Name "Action".
            var hlField = new GridViewDataHyperLinkColumn();
            hlField.Name = "Action";

            gcProduct.Columns.Add(hlField);

            lbCaption = new Label();
            this.Controls.Add(lbCaption);
            this.Controls.Add(gcProduct);
            this.Controls.Add(hfield);
            hfield.ValueChanged += new EventHandler(hfield_ValueChanged);

        }

        void gcProduct_DetailsChanged(object sender, EventArgs e)
        {

        }

        void hfield_ValueChanged(object sender, EventArgs e)
        {
            int res = -1;
            // An integer means a Start click sent a row index. Any other value is parsed as a
            // session Guid, and the Guid constructor throws if it is not one.
            if (int.TryParse(hfield.Value, out res))
            {
                // An index with no data row behind it ends the handler without selecting anything.
                if (gcProduct.GetDataRow(int.Parse(res.ToString())) == null)
                    return;
                var row = gcProduct.GetDataRow(int.Parse(res.ToString()));
                // Loads the product rows into the dataset with a filter such as "TPID=42", so that
                // FindByTPID on the next line can locate the row.
                Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.TrainingProduct].GetItems("TPID=" + (int)row["TPID"]);
                _SelectedProduct = Controller.dsProgressRegister.TrainingProduct.FindByTPID((int)row["TPID"]);
                // The personal lesson is fetched by its PersonalLessonID, used as a string key,
                // and the result is cast to IPersonalLesson.
                _PersonalLesson = (IPersonalLesson)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson].GetItem<DataRow>(row["PersonalLessonID"].ToString());
                _onProductSelected();
            }
            else
            {
                Guid sSelID = new Guid(hfield.Value);
                _onSessionSelected(sSelID);
            }
        }

        void gcProduct_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
        {

            // Without a data source there are no rows to read, so every cell keeps its default
            // text.
            if (gcProduct.DataSource == null)
                return;

            if (e.Column.Name == "Action")
            {
                var row = gcProduct.GetDataRow(e.VisibleRowIndex);
                // Rows whose CalcState is not an SLessonState keep the default display text.
                if (!(row["CalcState"] is SLessonState)) return;
                SLessonState status = (SLessonState)row["CalcState"];
                
                string message = "";

                // The DBNull check comes first because casting a null column to bool would throw.
                if (row["ShowMessageBefore"] != DBNull.Value && (bool)row["ShowMessageBefore"])
                {
                    message = rsStrings.OnlyOneTryMessage;
                }

                // Both checks run in turn, so when both flags are set, the Continue link below
                // overwrites the Start link.
                if (status.IsEnabled)
                {
                    // StartClick receives the visible row index, the hidden field's client ID and
                    // the optional confirmation message.
                    e.DisplayText = "<a class='btStart' data-rowIndex='" + e.VisibleRowIndex +"' href='#' onclick='StartClick(" + e.VisibleRowIndex + ",\"" + hfield.ClientID + "\",\"" + message + "\"); return false;'>" + rsStrings.ccSelectProductExt_Start + "</a>";
                }
                if (status.IsContinueEnabled)
                {
                    // Writes the StudySessionID into the hidden field and submits the form with ID
                    // aspnetForm. The inner div replaces the cell with loading text when it is
                    // clicked.
                    e.DisplayText = "<a href='javascript:document.getElementById(\"" + hfield.ClientID + "\").value=\"" + status.StudySessionID + "\";document.getElementById(\"aspnetForm\").submit();'><div onclick='this.parentNode.click();this.parentNode.parentNode.innerHTML=\"" + rsStrings.ccSelectProductExt_Loadings + "...\"'>" + rsStrings.ccSelectProductExt_Continue + "</div></a>";
                }
            }
        }

        /// <summary>
        /// Only rebinds the grid through ResetData; the base DataBind is not called.
        /// </summary>
        public override void DataBind()
        {
            ResetData();
            
        }


        private void ResetData()
        {

            // The detail template is rebuilt on every bind with the current contract ID, so
            // StudyContract must be set before DataBind is called.
            gcProduct.Templates.DetailRow = new TSessionsDetailRow(Controller, SelectLogic, gcProduct, StudyContract.StudyContractID);

            DataTable dt = SelectLogic.GetTrainingProductForContractEx(StudyContract.StudyContractID);
            gcProduct.DataSource = dt;
            gcProduct.DataBind();
            

            
        }
    }
}
