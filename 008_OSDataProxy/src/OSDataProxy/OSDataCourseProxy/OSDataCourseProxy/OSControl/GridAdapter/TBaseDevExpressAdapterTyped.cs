/*
 * Base for adapters bound to one DevExpress view type. The constructor checks that both arguments
 * are present and that the view is an instance of TGridView. It then stores the typed view and the
 * resolver in protected fields for subclasses. A view of the wrong type therefore fails when the
 * adapter is created, not when it is first used.
 */
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    /// <summary>
    /// Адаптер для DevExpress.Грида
    /// </summary>
    internal abstract class TBaseDevExpressAdapterTyped<TGridView> : TBaseDevExpressAdapter
    {
        protected TGridView gridView;
        protected Common.IDataSourceResolver DataSourceResolver;

        internal TBaseDevExpressAdapterTyped(object gridView, IDataSourceResolver DataSourceResolver):base()
        {
            ParamMissedException.CheckParam(gridView, "gridView");
            ParamMissedException.CheckParam(DataSourceResolver, "DataSourceResolver");
            
            if (!(gridView is TGridView))
                throw new TracedException("Переданный экземпляр представления имеет тип '{0}', когда ожидался '{1}'.",
                    gridView.GetType().Name, typeof (TGridView).Name);

            this.gridView = (TGridView) gridView;
            this.DataSourceResolver = DataSourceResolver;
        }
    }
}
