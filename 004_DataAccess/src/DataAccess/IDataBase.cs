using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Resources;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.Utils;
using System.Data.Common;


namespace Campus.BaseEngine.DataAccess
{
    /// <summary>
    /// A named database under one IDbManager. It holds table adapters, a factory for provider
    /// objects, the builder for adapters and the connection string.
    /// </summary>
    public interface IDataBase
    {
        // Коннектор
        /// <summary>
        /// Менеджер БД.
        /// </summary>
        IDbManager DataManager { get; }

        /// <summary>
        /// Находится ли объект в состоянии транзакции.
        /// </summary>
        Boolean InTransaction { get; }

        // Публичные свойства
        /// <summary>
        /// Фабрика обьектов.
        /// </summary>
        IObjectsFactory ObjectFactory { get; }

        /// <summary>
        /// Имя БД.
        /// </summary>
        String DataBaseName { get; }

        /// <summary>
        /// Доступ к адаптерам данных по имени таблицы.
        /// </summary>
        ITableAdapter this[DataTable Table] { get; }

        /// <summary>
        /// Доступ к адапторам данных по индексу таблицы.
        /// </summary>
        ITableAdapter this[Int32 Table] { get; }

        /// <summary>
        /// Количество адатеров таблиц в Базе данных.
        /// </summary>
        Int32 TableAdapterCount { get; }

        /// <summary>
        /// Строитель таблиц.
        /// </summary>
        ITableAdapterBuilder TableAdapterBuilder { get; set; }

        /// <summary>
        /// Строка подключения.
        /// </summary>
        String ConnectionString { get; }
        
        // Публичные методы
        void BeginTransaction(IsolationLevel isolationLevel);
        /// <summary>
        /// This overload takes no isolation level, leaving the choice to the implementation.
        /// </summary>
        void BeginTransaction();
        void CommitTransaction();
        void RollBackTransaction();

        /// <summary>
        /// Each Execute kind accepts a query builder, raw SQL text or a prepared command.
        /// </summary>
        int ExecuteNonQuery(IQueryBuilder QueryBuilder);
        int ExecuteNonQuery(String query);
        int ExecuteNonQuery(DbCommand command);

        Object ExecuteScalar(IQueryBuilder QueryBuilder);
        Object ExecuteScalar(String query);
        Object ExecuteScalar(DbCommand command);

        DataTable ExecuteTable(IQueryBuilder QueryBuilder);
        DataTable ExecuteTable(String query);
        DataTable ExecuteTable(DataTable table, String query);
        DataTable ExecuteTable(DbDataAdapter adapter);

        DataSet ExecuteDataSet(String query);
        DataSet ExecuteDataSet(DbDataAdapter adapter);

        void CheckDataSource();

        /// <summary>
        /// These overloads take TParamInfo values to bind to the query text.
        /// </summary>
        DataTable ExecuteTable(DataTable table, String query, params TParamInfo[] ParamInfos);
        DataTable ExecuteTable(String query, params TParamInfo[] ParamInfos);
        Object ExecuteScalar(String query, params TParamInfo[] paramInfos);
        void ExecuteNonQuery(String query, params TParamInfo[] infos);
        /// <summary>
        /// Fills all of the given tables from a single query.
        /// </summary>
        void ExecuteTables(DataTable[] tables, String query);
        void ExecuteTables(DataTable[] tables, String query, params TParamInfo[] ParamInfos);
        DbTransaction GetTransaction(DbConnection connection);
    }
}
