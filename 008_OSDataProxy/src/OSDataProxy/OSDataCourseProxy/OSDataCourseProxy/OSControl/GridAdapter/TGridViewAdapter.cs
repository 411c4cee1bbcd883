/*
 * Adapts a DevExpress GridView. Each column is built by the overridable CreateColumn, which the
 * banded adapter replaces, and is then filled from the attribute view: read-only flag, field name,
 * caption, visible, sort and group indexes, and display format. Groups are not supported, so
 * AddGroup returns null.
 */
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Common;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    internal class TGridViewAdapter:TBaseDevExpressAdapterTyped<GridView>
    {
        internal TGridViewAdapter(BaseView gridView, IDataSourceResolver DataSourceResolver) :
            base(gridView, DataSourceResolver)
        {
        }

        internal override void BeginInit()
        {
            gridView.BeginInit();
        }

        internal override void Clear()
        {
            gridView.Columns.Clear();
        }

        internal override object AddGroup(TAttributeViewGroup attrGroup)
        {
            return null;
        }

        internal override GridColumn AddColumn(TAttributeView attrView)
        {
            var column = CreateColumn();

            // Grid edit is denied per column only when the attribute sets the flag; otherwise the
            // column keeps its default.
            if(!attrView.IsIsDenyGridEditNull())
                column.OptionsColumn.ReadOnly = attrView.IsDenyGridEdit;
            column.FieldName = attrView.AttributeRow.AppName;
            column.Caption = attrView.ShortName;
            gridView.Columns.Add(column);
            // The new column is added while still hidden, so the count of visible columns equals
            // the count before it. With two visible columns, it gets index 2 and appears last.
            column.VisibleIndex = attrView.PositionNumber < 0 ? attrView.PositionNumber : gridView.VisibleColumns.Count;
            if (!attrView.IsVisibleView)
            {
                // A hidden attribute gets the negative of the column count; for the fifth column
                // that is -5, and any negative index hides the column.
                column.VisibleIndex = -gridView.Columns.Count;
            }
            // The metadata indexes start at 1 and become 0-based here; a metadata value of 0 gives
            // -1, meaning no sorting or grouping.
            column.SortIndex = attrView.SortIndex - 1;
            column.GroupIndex = attrView.GroupIndex - 1;
            
            // The edit mask is used only as the display format string; it is not applied as an
            // input mask.
            if(!attrView.IsEditMaskNull())
                column.DisplayFormat.FormatString = attrView.EditMask;
            
            return column;
        }

        /// <summary>
        /// Overridden by the banded adapter to return BandedGridColumn, which
        /// TBandedGridViewAdapter.AddColumn relies on when it casts the result.
        /// </summary>
        protected virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        internal override void EndInit()
        {
            gridView.EndInit();
        }
    }
}
