/*
 * Adapts a DevExpress CardView. Groups are not supported, so AddGroup returns null and columns go
 * straight into the view. The entity view's default attribute sets the card caption format.
 * Visible, sort and group indexes are set the same way as in the grid view adapter.
 */
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Base;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    internal class TCardViewAdapter:TBaseDevExpressAdapterTyped<CardView>
    {
        internal TCardViewAdapter(BaseView gridView, IDataSourceResolver DataSourceResolver) :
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
            if (attrView.EntityView.GetDefaultAttribute() == attrView)
            {
                // The caption format becomes the attribute's position number in braces; for
                // example, position 2 gives "{2}".
                gridView.CardCaptionFormat = "{" + attrView.PositionNumber.ToString() + "}";
            }
            var column = gridView.Columns.Add();
            column.FieldName = attrView.AttributeRow.AppName;
            column.Caption = attrView.ShortName;
            // A negative position number is kept, which keeps the column hidden. Otherwise the
            // column goes last among visible columns. A column not visible in the view is then
            // forced to the negative of the column count.
            column.VisibleIndex = attrView.PositionNumber < 0 ? attrView.PositionNumber : gridView.VisibleColumns.Count;
            if (!attrView.IsVisibleView)
            {
                column.VisibleIndex = -gridView.Columns.Count;
            }
            // The metadata indexes start at 1 and the view's start at 0. Metadata 1 becomes 0, the
            // first sort or group level, and metadata 0 becomes -1, meaning no sorting or
            // grouping.
            column.SortIndex = attrView.SortIndex - 1;
            column.GroupIndex = attrView.GroupIndex - 1;
            return column;
        }

        internal override void EndInit()
        {
            gridView.EndInit();
        }
    }
}
