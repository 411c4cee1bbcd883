/*
 * Abstract contract for DevExpress view adapters. The subclasses expect BeginInit first, then an
 * optional Clear, groups before the columns that belong to them, and EndInit last. AddGroup
 * returns the created group object, or null for views without groups.
 */
using DevExpress.XtraGrid.Views.Grid;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Common;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    /// <summary>
    /// Абстрактный класс адаптера для DevExpress.Грида
    /// </summary>
    public abstract class TBaseDevExpressAdapter
    {
        internal abstract void BeginInit();
        internal abstract void Clear();
        internal abstract object AddGroup(TAttributeViewGroup attrGroup);
        internal abstract GridColumn AddColumn(TAttributeView attrView);
        internal abstract void EndInit();
    }
}
