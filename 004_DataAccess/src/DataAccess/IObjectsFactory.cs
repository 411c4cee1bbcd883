using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.DataAccess.Resources;


namespace Campus.BaseEngine.DataAccess
{
    /// <summary>
    /// Creates provider-specific commands, adapters, parameters, connections and query builders, so
    /// the builder code stays provider-neutral.
    /// </summary>
    public interface IObjectsFactory
    {
        /// <summary>
        /// Создает пустой обьект комманд.
        /// </summary>
        /// <returns>Обьект комманд.</returns>
        DbCommand CreateCommand();

        /// <summary>
        /// Создает пустой обьект адатера таблиц.
        /// </summary>
        /// <returns>Обьект адаптера.</returns>
        DbDataAdapter CreateDataAdapter();

        /// <summary>
        /// Создает пустой обьект построения запросов.
        /// </summary>
        /// <param name="QueryType">Тип создаваемого запроса(выборка, вставка, обновление, удаление).</param>
        /// <returns>Обьект построения запросов.</returns>
        IQueryBuilder CreateQueryBuilder(EQueryType QueryType);

        /// <summary>
        /// Создает и возвращает объект DataTableAdapter.
        /// </summary>
        /// <param name="Table">Обслуживаемая таблица.</param>
        /// <returns>Обьект адаптера таблиц.</returns>
        ITableAdapter CreateTableAdapter(DataTable Table);

        /// <summary>
        /// Создает пустой параметр для запроса.
        /// </summary>
        /// <param name="parameterName">Имя параметра.</param>
        /// <param name="ColumnType">Тип параметра.</param>
        /// <param name="parameterDirection">Направление передачи.</param>
        /// <param name="Size">Размер параметра.</param>
        /// <returns>Пустой параметр для адатпера.</returns>
        DbParameter CreateParameter(String parameterName, Type ColumnType, ParameterDirection parameterDirection, Int32 Size);
        /// <summary>
        /// Builds a parameter from a value instead of from a column type and size.
        /// </summary>
        DbParameter CreateParameter(String parameterName, Object ParamValue, ParameterDirection parameterDirection);
        
        /// <summary>
        /// Создает подключение к БД.
        /// </summary>
        /// <param name="ConnectionString">Строка подключения к БД.</param>
        /// <returns>Созданое подключение.</returns>
        DbConnection CreateConnection(String ConnectionString);
    }
}
