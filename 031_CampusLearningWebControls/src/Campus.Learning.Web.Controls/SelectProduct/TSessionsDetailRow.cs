/*
 * Builds the nested grid shown when a lesson row of an ASPxGridView is expanded. InstantiateIn
 * reads the parent row at the detail container's visible index, asks TSelectProductLogic for that
 * lesson's sessions, and adds a caption and a new grid to the container. The controller, the logic
 * object and the parent grid are fixed at construction.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common;
using DevExpress.Web.ASPxGridView;
using Campus.BaseEngine.MetaData.Controls;

namespace Campus.Learning.Web.Controls.SelectProduct
{
    internal class TSessionsDetailRow : ITemplate
    {

        #region private fields

        private TController Controller;

        private TSelectProductLogic selectProductLogic;

        private ASPxGridView ParentGridView;
        private string StudyContractID;

        #endregion

        #region constructor&destructor

        public TSessionsDetailRow(TController controller,
            TSelectProductLogic selectProductLogic,
            ASPxGridView ParentGridView,
            string StudyContractID)
        {
            // Only these three arguments are checked; StudyContractID is stored as given.
            ParamMissedException.CheckParam(controller, "controller");
            ParamMissedException.CheckParam(selectProductLogic, "selectProductLogic");
            ParamMissedException.CheckParam(ParentGridView, "ParentGridView");
            Controller = controller;
            this.selectProductLogic = selectProductLogic;
            this.ParentGridView = ParentGridView;
            this.StudyContractID = StudyContractID;
        }

        #endregion

        #region ITemplate Members

        public void InstantiateIn(Control container)
        {
            try
            {
                // The method works only in a detail row: any other container type fails this cast
                // and ends in the TracedException below.
                GridViewDetailRowTemplateContainer DetailContainer = (GridViewDetailRowTemplateContainer)container;

                ASPxGridView dgrSessions = new ASPxGridView();
                dgrSessions.Width = new Unit("100%");

                dgrSessions.DataSource = selectProductLogic.GetSessions(ParentGridView.GetDataRow(DetailContainer.VisibleIndex), StudyContractID);

                // When the grid builder service is registered, the mark column becomes a combo box
                // that shows each MarkKindID by its Name from the mark kind list.
                if (Controller.Services.ContainsService(typeof(IGridBuilderManager)))
                {
                    GridViewDataComboBoxColumn MarkKindID = new GridViewDataComboBoxColumn
                    {
                        FieldName = "MarkKindID",
                        Caption = rsStrings.MarkKind
                    };
                    MarkKindID.PropertiesComboBox.ValueField = "MarkKindID";
                    MarkKindID.PropertiesComboBox.TextField = "Name";
                    MarkKindID.PropertiesComboBox.DataSource = Controller.dsProgressRegister.lst_MarkKind;
                    dgrSessions.Columns.AddRange(new GridViewColumn[] { MarkKindID });
                }
                container.Controls.Add(new LiteralControl(rsStrings.LessonResults));
                container.Controls.Add(dgrSessions);
            }
            catch (Exception)
            {
                // Every failure is replaced by this one generic TracedException, and the original
                // exception is not attached.
                throw new TracedException("При получении результатов работы произошла ошибка.");
            }
        }

        #endregion
    }
}
