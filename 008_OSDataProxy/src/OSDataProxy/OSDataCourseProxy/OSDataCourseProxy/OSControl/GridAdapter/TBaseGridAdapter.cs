/*
 * Shared base for grid builders. BuildGrid checks its arguments and the control's type, stores the
 * resolver, and hands off to the subclass's BuildGridInternal. Any exception raised while building
 * is wrapped with the control type's name. GetDataMemberForRelation finds the table for a key's
 * parent entity in the DataSet behind a data source.
 */
using System;
using System.Linq;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Common;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    /// <summary>
    /// Адаптер грида для интерфейса IGridAdapter. Предоставляет общую функциональность.
    /// </summary>
    public abstract class TBaseGridAdapter<TControlType>:IGridAdapter
    {
        /// <summary>
        /// Провайдер сервисов, запрашиваемых на уровне данных через IServiceProvider.
        /// </summary>
        protected IServiceProvider serviceProvider;

        /// <summary>
        /// Управляющий построением сложных контролов.
        /// </summary>
        public TGridBuilderManager GridBuilderManager { get; set; }
        
        /// <summary>
        /// Источник данных для построения контролов.
        /// </summary>
        protected IDataSourceResolver DataSourceResolver;

        /// <summary>
        /// This constructor leaves serviceProvider null.
        /// </summary>
        protected TBaseGridAdapter()
        {
        }

        /// <summary>
        /// Создает новый экземпляр адаптера.
        /// </summary>
        /// <param name="serviceProvider">Провайдер сервисов, запрашиваемых на уровне данных через IServiceProvider.</param>
        protected TBaseGridAdapter(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Проверяет строгий тип переданного в метод параметра и вызывает
        ///  метод BuildGridInternal для управления построением.
        /// </summary>
        public virtual void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView,"entityView");
            ParamMissedException.CheckParam(DataSourceResolver, "DataSourceResolver");
            // The type check happens before the try block, so its exception reaches the caller
            // unwrapped.
            if (!(gridControl is TControlType))
            {
                throw new TracedException("В построитель грида для типа '{0}' передан контрол типа '{1}'."
                    , typeof(TControlType).Name, gridControl.GetType().Name);
            }
            try
            {
                // Stored in a field before building so that BuildGridInternal and helpers can read
                // it. It stays set after the call and is replaced on the next BuildGrid.
                this.DataSourceResolver = DataSourceResolver;
                BuildGridInternal((TControlType)gridControl, GridWorkMode, entityView);
            }
            catch (Exception ex)
            {
                throw new TracedException("При построении грида типа '{0}' произошла ошибка", typeof(TControlType).Name, ex);
            }
        }

        protected abstract void BuildGridInternal(TControlType gridControl, EGridWorkMode GridWorkMode, TEntityView entityView);

        protected object GetDataMemberForRelation(TKeyPropertyRow KeyPropertyRow, object DataSource)
        {
            ParamMissedException.CheckParam(KeyPropertyRow, "KeyPropertyRow");
            ParamMissedException.CheckParam(DataSource, "DataSource");
            System.Data.DataSet dataSet = null;

            // A DataTable is resolved to its DataSet and a DataSet is used as is; any other source
            // reaches the final throw. For example, an "Orders" table inside a DataSet whose key
            // points to the entity "Customers" returns that DataSet's "Customers" table.
            if(DataSource is System.Data.DataTable)
            {
                var dataTable = (System.Data.DataTable)DataSource;
                if (dataTable.DataSet == null)
                {
                    throw new TracedException("При построении поля с подстановкой данных из таблицы обнаружено, что для источника данных не задан DataSet, невозможно определить таблицу, на которую идет ссылка.");
                }
                dataSet = dataTable.DataSet;
            }
            if (DataSource is System.Data.DataSet)
            {
                dataSet = (System.Data.DataSet)DataSource;
            }
            if (dataSet != null)
            {
                if(!dataSet.Tables.Contains(KeyPropertyRow.ParentRelation.Entity.AppName))
                {
                    throw new TracedException("При построении поля с подстановкой данных из таблицы обнаружено, что источник данных не содержит таблицу '{0}'."
                        , KeyPropertyRow.ParentRelation.Entity.AppName);
                }
                return dataSet.Tables[KeyPropertyRow.ParentRelation.Entity.AppName];
            }
            throw new TracedException("Не удалось определить данные для подстановки.");
        }

        public abstract object GetDataSourceFromGrid(object gridControl);
    }
}
