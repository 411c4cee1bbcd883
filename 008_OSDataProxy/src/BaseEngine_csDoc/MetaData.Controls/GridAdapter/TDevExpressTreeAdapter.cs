/*
 * Builds the columns of a DevExpress TreeList from an entity view inside a BeginInit/EndInit pair.
 * Columns are cleared and recreated in attribute order, skipping attributes hidden for the current
 * work mode. Foreign-key attributes get a lookup editor bound to the parent entity's full data
 * source, with no filtering at popup time. The preview field is taken from the default attribute.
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
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.Utils;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList.Localization;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    public class TDevExpressTreeAdapter : TBaseGridAdapter<TreeList>
    {
        public TDevExpressTreeAdapter(IServiceProvider serviceProvider) : base(serviceProvider) { }
        public TDevExpressTreeAdapter() : base() { }

        protected override void BuildGridInternal(TreeList gridControl, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView, "entityView");

            try
            {
                gridControl.BeginInit();
                // Starts from the view's default attribute; the loop below overrides it with any
                // attribute flagged IsDefault, and the last one wins.
                gridControl.PreviewFieldName = entityView.GetDefaultAttribute().AttributeRow.AppName;
                gridControl.Columns.Clear();
                foreach (TAttributeView attrView in entityView.GetAttributeViewsOrdered())
                {
                    // This check comes before the visibility filters, so a hidden attribute
                    // flagged IsDefault still sets the preview field.
                    if (attrView.IsDefault)
                    {
                        gridControl.PreviewFieldName = attrView.AttributeRow.AppName;
                    }
                    // Editable mode drops attributes hidden for editing, and ReadOnly mode drops
                    // those hidden for viewing; any other mode applies neither filter.
                    if (!attrView.IsVisibleEdit && GridWorkMode == EGridWorkMode.Editable)
                    {
                        continue;
                    }
                    if (!attrView.IsVisibleView && GridWorkMode == EGridWorkMode.ReadOnly)
                    {
                        continue;
                    }
                    TreeListColumn trlColumn = gridControl.Columns.Add();
                    trlColumn.OptionsColumn.AllowEdit = GridWorkMode == EGridWorkMode.Editable && !attrView.IsReadOnly;
                    trlColumn.FieldName = attrView.AttributeRow.AppName;
                    trlColumn.Caption = attrView.ShortName;
                    // Column order follows PositionNumber directly.
                    trlColumn.VisibleIndex = attrView.PositionNumber;
                    if (attrView.AttributeRow.IsInForeignKey)
                    {
                        RepositoryItemLookUpEdit editor = new RepositoryItemLookUpEdit();
                        TKeyPropertyRow key = attrView.AttributeRow.GetForeignKey();
                        editor.DataSource = DataSourceResolver.GetDataSource(key.ParentRelation.Entity);
                        // The value member is the first key attribute of the parent relation. The
                        // display member is the parent's default attribute, without the
                        // foreign-key substitution that the grid adapter makes.
                        editor.ValueMember = key.ParentRelation.GetKeyAttributeRows()[0].Attribute.AppName;
                        editor.DisplayMember = key.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.AppName;
                        trlColumn.ColumnEdit = editor;
                        // Builds the editor's popup columns in read-only mode from the parent
                        // entity.
                        GridBuilderManager.BuildGrid(editor, this.DataSourceResolver, EGridWorkMode.ReadOnly, key.ParentRelation.Entity, "SimpleLookUp", true);
                    }
                }
            }
            finally
            {
                // Runs even if building fails, so the tree is not left in its init state.
                gridControl.EndInit();
            }
        }

        public override object GetDataSourceFromGrid(object gridControl)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            return ((TreeList)gridControl).DataSource;
        }
    }
}
