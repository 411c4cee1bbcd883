/*
 * Adapts a DevExpress LayoutView to the column-building steps the grid adapter drives. Each column
 * gets its caption, order, sort index and group index from attribute metadata. The default
 * attribute sets the card caption format, and the group dictionary is emptied by both Clear and
 * EndInit.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Base;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using DevExpress.XtraLayout;
using Campus.BaseEngine.Utils;
using DevExpress.XtraGrid.Columns;
using Campus.BaseEngine.MetaData.Data;
using DevExpress.XtraGrid.Views.Layout;
using Campus.BaseEngine.MetaData.Common;
using DevExpress.XtraGrid;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    internal class TLayoutViewAdapter : TBaseDevExpressAdapterTyped<LayoutView>
    {
        private Dictionary<Guid, LayoutControlGroup> groups = new Dictionary<Guid, LayoutControlGroup>();

        internal TLayoutViewAdapter(BaseView gridView, IDataSourceResolver DataSourceResolver)
            : base(gridView, DataSourceResolver)
        {
        }


        internal override void BeginInit()
        {
        }

        internal override void Clear()
        {
            gridView.Columns.Clear();
            groups.Clear();
        }


        internal override object AddGroup(TAttributeViewGroup attrGroup)
        {
            if (groups.ContainsKey(attrGroup.AttributeViewGroupID))
            {
                return null;
            }
            return null;
        }

        internal override GridColumn AddColumn(TAttributeView attrView)
        {
            if (attrView.EntityView.GetDefaultAttribute() == attrView)
            {
                // The caption format is a placeholder built from the position number; for example,
                // PositionNumber 3 gives "{3}".
                gridView.CardCaptionFormat = "{" + attrView.PositionNumber + "}";
            }
            LayoutViewColumn col = new LayoutViewColumn();
            col.FieldName = attrView.AttributeRow.AppName;
            col.Caption = attrView.ShortName;
            // Negative position numbers are kept as they are. Otherwise the column goes after the
            // currently visible columns; for example, with 2 visible columns it gets index 2.
            col.VisibleIndex = attrView.PositionNumber < 0 ? attrView.PositionNumber : gridView.VisibleColumns.Count;
            if (!attrView.IsVisibleView)
            {
                // Hidden attributes get the negated current column count, for example -3 with
                // three columns. Final visibility is then set from IsVisibleView after the column
                // is added.
                col.VisibleIndex = -gridView.Columns.Count;
            }
            // Metadata indexes are one-based, and subtracting one turns 0 into -1, which
            // DevExpress treats as not sorted or not grouped.
            col.SortIndex = attrView.SortIndex - 1;
            col.GroupIndex = attrView.GroupIndex - 1;
            gridView.Columns.Add(col);
            col.Visible = attrView.IsVisibleView;
            return col;
        }

        internal override void EndInit()
        {
            groups.Clear();
        }
    }
}
