/*
 * Banded grid adapter that adds no behaviour of its own. It only forwards the view and the data
 * source resolver to the base constructor, so bands, columns and cleanup work as in
 * TBandedGridViewAdapter.
 */
using DevExpress.XtraGrid.Views.Grid;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using Campus.BaseEngine.Utils;
using DevExpress.XtraGrid.Views.Base;
using Campus.BaseEngine.MetaData.Common;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    /// <summary>
    /// Адаптер управления для представлений DevExpress Грида,
    /// создаваемых приложениями раздела "Продвинутые пользователи"
    /// </summary>
    internal class TAdvBandedGridViewAdapter:TBandedGridViewAdapter
    {
        internal TAdvBandedGridViewAdapter(BaseView gridView, IDataSourceResolver DataSourceResolver)
            :base(gridView, DataSourceResolver)
        {
            
        }
    }
}
