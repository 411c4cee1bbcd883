/*
 * Configures a RepositoryItemLookUpEdit used as an in-cell lookup: it sets the null text and
 * rebuilds the popup columns from the attributes visible in the given work mode. Foreign-key
 * attributes supply their key's AppName as the column field. The value member, display member and
 * data source are not set here; the grid and tree adapters in this code set them before handing
 * the item to the builder manager.
 */
using System;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Data;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.Utils;
using DevExpress.XtraLayout;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    public class TRepositoryItemLookUpEditAdapter : TBaseGridAdapter<RepositoryItemLookUpEdit>
    {
        public TRepositoryItemLookUpEditAdapter(IServiceProvider serviceProvider) : base(serviceProvider) { }
        public TRepositoryItemLookUpEditAdapter() : base() { }

        protected override void BuildGridInternal(RepositoryItemLookUpEdit gridControl, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView, "entityView");

            // This text is displayed when the edit value is null.
            gridControl.NullText = "---";
            // Clearing first keeps repeated builds from duplicating columns.
            gridControl.Columns.Clear();
            foreach (TAttributeView attrView in entityView.GetAttributeViewsOrdered())
            {
                // Editable mode drops attributes hidden for editing, and ReadOnly mode drops those
                // hidden for viewing; any other mode keeps them all.
                if (!attrView.IsVisibleEdit && GridWorkMode == EGridWorkMode.Editable)
                {
                    continue;
                }
                if (!attrView.IsVisibleView && GridWorkMode == EGridWorkMode.ReadOnly)
                {
                    continue;
                }
                string AppName = attrView.AttributeRow.AppName; // атрибут
                // For a foreign-key attribute the popup column reads the key's AppName field.
                if (attrView.AttributeRow.IsInForeignKey)
                {
                    AppName = attrView.AttributeRow.GetForeignKey().AppName;
                }
                gridControl.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo() { Caption = attrView.ShortName, FieldName = AppName });
            }
        }

        /// <summary>
        /// Returns the repository item's DataSource unchanged.
        /// </summary>
        public override object GetDataSourceFromGrid(object gridControl)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            return ((RepositoryItemLookUpEdit)gridControl).DataSource;
        }
    }
}
