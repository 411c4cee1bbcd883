using System;
using System.Data;
using System.Data.Common;
using Campus.BaseEngine.DataAccess.Common;

namespace Campus.BaseEngine.DataAccess
{
    /// <summary>
    /// Builds the commands of a table adapter. Each instance is tied to one database through
    /// DataBase, which TDbManager.AddDataBase sets.
    /// </summary>
    public interface ITableAdapterBuilder
    {
        /// <summary>
        /// Построить адаптер таблицы.
        /// </summary>
        void BuildTableAdapter(TDbTableAdapter TableAdapter);

        /// <summary>
        /// Построить адаптер данных для таблицы.
        /// </summary>
        void BuildAdapter(Boolean IsReadOnly, IObjectsFactory ObjectFactory, Boolean IsRefreshAfterChange, DbDataAdapter Adapter, DataTable Table);

        /// <summary>
        /// База к которой привязан строитель.
        /// </summary>
        TDbDataBase DataBase { get; set; }

        /// <summary>
        /// Событие окончания построения адаптера.
        /// </summary>
        event EventHandler<DbAdapterArgs> onDataAdaptedBuildCompleted;
    }
}
