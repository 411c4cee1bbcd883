/*
 * Runs SQL through an abstract ADO.NET provider factory to execute commands, fill tables and data
 * sets, and track one transaction per connection object. String-based methods build commands or
 * data adapters through ObjectFactory, optionally attach TParamInfo values as input parameters,
 * run them, and wrap execution failures in DataAccessException carrying the query text and
 * DataBaseName. Most query methods run under lock(this), and the table-filling ones also lock the
 * target DataTable. Transactions live in a dictionary keyed by the object returned from
 * Connection: BeginTransaction must come before CommitTransaction or RollBackTransaction, and the
 * DbCommand overloads of ExecuteNonQuery and ExecuteScalar close the connection afterwards only
 * when no such entry exists. Table adapters are cached per DataTable through weak references and
 * recreated once collected.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Threading;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess.Resources;

namespace Campus.BaseEngine.DataAccess.Common {
    /// <summary>
    /// Работа с БД
    /// </summary>
    public abstract class TDbDataBase : IDataBase {
        /// <summary>
        /// Абстрактная фабрика объектов для работы с БД
        /// </summary>
        public abstract IObjectsFactory ObjectFactory { get; }

        /// <summary>
        /// Менеджер БД
        /// </summary>
        private IDbManager _DataManager;
        /// <summary>
        /// Read-only; the manager is set only by the constructor.
        /// </summary>
        public IDbManager DataManager { get { return _DataManager; } }


        /// <summary>
        /// Список адаптеров таблиц
        /// </summary>
        private IDictionary<DataTable, WeakReference> _TableAdapters = new Dictionary<DataTable, WeakReference>();

        /// <summary>
        /// Коллекция открытых транзакций
        /// </summary>
        private Dictionary<DbConnection, DbTransaction> Transactions = new Dictionary<DbConnection, DbTransaction>();

        /// <summary>
        /// Состояние транзакции
        /// </summary>
        public bool InTransaction{get { return Transactions.ContainsKey(this.Connection); }}

        /// <summary>
        /// Имя БД
        /// </summary>
        public string _DataBaseName;
        /// <summary>
        /// Backed by the public _DataBaseName field set in the constructor; every
        /// DataAccessException raised below reports this name alongside the failing query text.
        /// </summary>
        public string DataBaseName { get { return _DataBaseName; } }

        /// <summary>
        /// Адаптер для таблицы
        /// </summary>
        public ITableAdapter this[DataTable Table] {
            get {                
                // The whole check, remove and create sequence holds the _TableAdapters lock, so
                // two threads asking for the same table cannot both add an entry, which would make
                // Dictionary.Add throw on the duplicate key.
                lock (_TableAdapters) {
                    // An entry whose adapter has been garbage-collected is dropped so the next
                    // check recreates it; e.g. once nothing references table T's adapter any more,
                    // the next request gets a new one from ObjectFactory.CreateTableAdapter(T).
                    if(_TableAdapters.ContainsKey(Table) && !_TableAdapters[Table].IsAlive) {
                        _TableAdapters.Remove(Table);
                    }
                    if(!_TableAdapters.ContainsKey(Table)) {
                        // Only a WeakReference is stored, so the cache itself does not keep the
                        // adapter alive, while the DataTable key is held strongly until its entry
                        // is removed.
                        _TableAdapters.Add(Table, new WeakReference(
                          this.ObjectFactory.CreateTableAdapter(Table)));
                    }
                    return (ITableAdapter)_TableAdapters[Table].Target;
                }
            }
        }

        /// <summary>
        /// Адаптер для таблицы
        /// </summary>
        public ITableAdapter this[int Index] {
            get {
                // Index is a position in the dictionary's enumeration order, not a stable key;
                // valid values run from 0 to TableAdapterCount - 1, so with 3 cached adapters both
                // 3 and -1 throw, with the index and count passed to the message.
                if (Index >= this._TableAdapters.Count || Index < 0)
                {
                    throw new DataAccessException(rsErrors.msg_WrongIndex, Index, _TableAdapters.Count);
                }
                int i = 0;
                // Walks the weak references counting up to Index; for Index 2 it skips the first
                // two values and returns the third.
                foreach (WeakReference ret in this._TableAdapters.Values)
                {
                    if (i == Index)
                    {
                        // Target is null when that adapter has already been collected, because
                        // dead entries are pruned only by the DataTable indexer.
                        return (ITableAdapter)ret.Target;
                    }
                    i++;
                }
                return null;
            }
        }

        /// <summary>
        /// количество адаптеров таблице
        /// </summary>
        public int TableAdapterCount {
            // Counts every entry, including any whose adapter has been collected but not yet
            // pruned.
            get { return _TableAdapters.Count; }
        }

        private ITableAdapterBuilder _TableAdapterBuilder;
        public ITableAdapterBuilder TableAdapterBuilder {
            get { return _TableAdapterBuilder; }
            set {
                // Assigning succeeds while the builder is still null, even if null is assigned
                // again; once a non-null builder is stored, every further set throws.
                if (this.TableAdapterBuilder != null) throw new Exception(rsErrors.msgDbDataBase_TableAdapterBuilderAllReadySet);

                _TableAdapterBuilder = value;
            }
        }

        private  string _connectionString;
        public  string ConnectionString {
            get { return _connectionString; }
        }


        /// <summary>
        /// Stores the manager, connection string and database name without validation; the
        /// subclass's ObjectFactory supplies all connections, commands and adapters.
        /// </summary>
        protected internal TDbDataBase(IDbManager DataManager, string ConnectionString, string DataBaseName)
        {
            _DataManager = DataManager;
            _DataBaseName = DataBaseName;
            this._connectionString = ConnectionString;
        }

        /// <summary>
        /// Возвращает соединение вида dbo.Connection с установленным значением свойства ConnectionString
        /// </summary>
        internal DbConnection Connection {
            // Each read calls ObjectFactory.CreateConnection with the stored connection string;
            // whether repeated reads yield the same object depends on the factory, and the
            // transaction dictionary and InTransaction both use that object as their key.
            get { return ObjectFactory.CreateConnection(this._connectionString); }
        }

        /// <summary>
        /// Выполняет команду, сгенерированную от генератора запросов
        /// </summary>
        public virtual int ExecuteNonQuery(IQueryBuilder QueryBuilder)
        {
            // Generates SQL text from the builder and hands it to the string overload, which
            // validates it and wraps it in a command.
            return this.ExecuteNonQuery(QueryBuilder.GenerateQuery());
        }


        /// <summary>
        /// Выполняет команду вида dbo.Command без параметров
        /// </summary>
        /// <param name="query">текст запроса</param>
        /// <returns>кол-во задействованных строк</returns>
        public int ExecuteNonQuery(string query)
        {
            ParamMissedException.CheckParam(query, "ExecuteScalarQuery", "query");
            // The factory command receives only CommandText; its connection, if any, is whatever
            // the factory attached.
            DbCommand command = this.ObjectFactory.CreateCommand();
            command.CommandText = query;
            return ExecuteNonQuery(command);
        }

        /// <summary>
        /// Выполняет команду вида dbo.Command без параметров
        /// Если команда была запущена в транзакции соединение не закрывается.Иначе замыкается
        /// </summary>
        /// <param name="command">запрос dbo.Command</param>
        /// <returns>кол-во задействованных строк</returns>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public int ExecuteNonQuery(DbCommand command)
        {
            ParamMissedException.CheckParam(command, "ExecuteScalarQuery", "command");

            try
            {
                // Opens the connection returned by the Connection property if it is not already
                // open.
                if (this.Connection.State != ConnectionState.Open) {
                    this.Connection.Open();
                }
                // Returns the provider's affected-row count; any exception from opening or
                // executing is rethrown as DataAccessException with the command text and database
                // name, keeping the original as the inner exception.
                return command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteNonQuery, command.CommandText, DataBaseName, e);
            }
            finally
            {
                // Runs after success and failure alike; the close is skipped while a transaction
                // entry exists for Connection, so a transaction begun by BeginTransaction keeps
                // its connection open until commit or rollback.
                if (!this.InTransaction) {
                    this.Connection.Close(); //замыкаем соединение только если не в транзакции
                }
            }
        }


        /// <summary>
        /// Выполняет команду вида dbo.Command без параметров, и возвращает 
        /// первое отображаемое значение в выборке результата
        /// </summary>
        public virtual object ExecuteScalar(IQueryBuilder QueryBuilder)
        {
            // Same delegation as ExecuteNonQuery(IQueryBuilder): the generated SQL goes to the
            // string overload.
            return this.ExecuteScalar(QueryBuilder.GenerateQuery());
        }

        /// <summary>
        /// Выполняет команду вида dbo.Command без параметров и возвращает первый столбец первой строки возвращаемого результата
        /// </summary>
        public object ExecuteScalar(string query)
        {
            ParamMissedException.CheckParam(query, "ExecuteScalarQuery", "query");
            DbCommand command = this.ObjectFactory.CreateCommand();

            command.CommandText = query;
            // The DbCommand overload does the locking, opening and error wrapping.
            return ExecuteScalar(command);
        }

        /// <summary>
        /// Выполняет команду вида dbo.Command без параметров и возвращает первый столбец первой строки возвращаемого результата
        /// Если команда была запущена в транзакции соединение не закрывается. Иначе замыкается.
        /// </summary>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public object ExecuteScalar(DbCommand command)
        {
            ParamMissedException.CheckParam(command, "ExecuteScalarQuery", "command");

            // Unlike ExecuteNonQuery(DbCommand), this body runs under lock(this), so it waits for
            // other locked calls on this instance; it opens and closes command.Connection rather
            // than the Connection property.
            lock (this)
            {
                try
                {
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }
                    // Returns the first column of the first row, or null when the result set has
                    // no rows.
                    return command.ExecuteScalar();
                }
                catch (Exception e)
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteScalar, command.CommandText, DataBaseName, e);
                }
                finally
                {
                    // As in ExecuteNonQuery, the command's connection is closed only when
                    // InTransaction is false.
                    if (!this.InTransaction) 
                    {
                        command.Connection.Close(); //замыкаем соединение только если не в транзакции
                    }
                }
            }
        }

        /// <summary>
        /// Выполняет запрос без параметров и добавляет результаты запроса в таблицу 
        /// </summary>
        public DataTable ExecuteTable(string query)
        {
            // The lock is held while ExecuteTable(DbDataAdapter) takes lock(this) again; Monitor
            // locks are reentrant, so the same thread does not block itself.
            lock (this)
            {
                ParamMissedException.CheckParam(query, "ExecuteTableQuery", "query");

                DbDataAdapter adapter = this.ObjectFactory.CreateDataAdapter();
                adapter.SelectCommand = this.ObjectFactory.CreateCommand();
                adapter.SelectCommand.CommandText = query;

                // The adapter gets only a select command; DbDataAdapter.Fill opens a closed
                // connection itself and closes it again afterwards.
                return ExecuteTable(adapter);
            }
        }


        /// <summary>
        /// Метод выполняет запрос без параметров и добавляет результаты запроса в таблицу 
        /// </summary>
        public DataTable ExecuteTable(DataTable table, String query)
        {
            lock (this)
            {
                // Locks the instance first and then the target table, the same order as the other
                // table-filling methods, so callers filling the same DataTable are serialized.
                lock (table)
                {
                    ParamMissedException.CheckParam(table, "table");

                    try
                    {
                        // BeginLoadData suspends notifications, index maintenance and constraints
                        // during the fill; EndLoadData in finally restores them even if the fill
                        // throws, and can itself throw if the loaded rows break a constraint.
                        table.BeginLoadData();
                        // The query is checked inside the try, so a missing query surfaces as
                        // DataAccessException rather than the helper's own exception.
                        ParamMissedException.CheckParam(query, "ExecuteTableQuery", "query");

                        DbDataAdapter adapter = this.ObjectFactory.CreateDataAdapter();
                        adapter.SelectCommand = this.ObjectFactory.CreateCommand();
                        adapter.SelectCommand.CommandText = query;
                        // OverwriteChanges makes incoming rows replace both the current and
                        // original values of existing rows matched by primary key, leaving them
                        // Unchanged; without a primary key rows are appended.
                        adapter.FillLoadOption = LoadOption.OverwriteChanges;
                        adapter.Fill(table);

                        // Returns the same instance that was passed in, now holding the loaded
                        // rows.
                        return table;
                    }
                    catch (Exception Ex)
                    {
                        throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, query, DataBaseName, Ex);
                    }
                    finally
                    {
                        table.EndLoadData();
                    }
                }
            }
        }
        
        /// <summary>
        /// Метод выполняет запрос на получение таблицы
        /// </summary>
        public DataTable ExecuteTable(String query, params TParamInfo[] ParamInfos)
        {
            // Fills a fresh, empty DataTable through the parameterized overload, so the result has
            // only the columns the query returns.
            return this.ExecuteTable(new DataTable(), query, ParamInfos);
        }

        /// <summary>
        /// метод выполняет запрос и возвращает одно значение результата
        /// </summary>
        public object ExecuteScalar(String query, params TParamInfo[] ParamInfos)
        {
            lock (this)
            {
                ParamMissedException.CheckNotEmptyString(query, "query");
                // Both the query text and the parameter array are required; an empty array is
                // allowed and yields a command without parameters.
                ParamMissedException.CheckParam(ParamInfos, "ParamInfos");
                // Records whether this call opened the connection, so the finally block closes
                // only when it did the opening.
                bool IsOpenedHere = false;
                try
                {
                    DbCommand SelectCommand = this.ObjectFactory.CreateCommand();
                    SelectCommand = this.ObjectFactory.CreateCommand();
                    SelectCommand.CommandText = query;

                    //формируем параметры запроса
                    foreach (TParamInfo Param in ParamInfos)
                    {
                        // Each TParamInfo becomes an input parameter with its name, type and size;
                        // a size of 0, which the two-argument TParamInfo constructor sets, is
                        // passed through unchanged.
                        DbParameter SelectParam = this.ObjectFactory.CreateParameter(Param.ParamName, Param.ParamType, ParameterDirection.Input, Param.ParamSize);
                        SelectParam.Value = Param.ParamValue;
                        SelectCommand.Parameters.Add(SelectParam);
                    }
                    // Uses the connection the factory attached to the command, opening it only if
                    // it is not already open.
                    if (SelectCommand.Connection.State != ConnectionState.Open)
                    {
                        IsOpenedHere = true;
                        SelectCommand.Connection.Open();
                    }
                    return SelectCommand.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    // Any failure, including a parameter or connection problem, is wrapped with
                    // the query text and DataBaseName.
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, query, DataBaseName, ex);
                }
                finally
                {
                    if (IsOpenedHere) { this.Connection.Close(); }
                }
            }
        }

        /// <summary>
        /// выполняет запрос без получения таблицы
        /// </summary>
        public void ExecuteNonQuery(String query, params TParamInfo[] ParamInfos)
        {
            // Same pattern as ExecuteScalar(String, TParamInfo[]), but the affected-row count is
            // discarded.
            lock (this)
            {
                ParamMissedException.CheckNotEmptyString(query, "query");
                ParamMissedException.CheckParam(ParamInfos, "ParamInfos");
                bool IsOpenedHere = false;

                try
                {
                    DbCommand SelectCommand = this.ObjectFactory.CreateCommand();

                    SelectCommand.CommandText = query;

                    //формируем параметры запроса
                    foreach (TParamInfo Param in ParamInfos)
                    {
                        DbParameter SelectParam = this.ObjectFactory.CreateParameter(Param.ParamName, Param.ParamType, ParameterDirection.Input, Param.ParamSize);
                        SelectParam.Value = Param.ParamValue;
                        SelectCommand.Parameters.Add(SelectParam);
                    }

                    if (SelectCommand.Connection.State != ConnectionState.Open)
                    {
                        IsOpenedHere = true;
                        SelectCommand.Connection.Open();
                    }

                    SelectCommand.ExecuteNonQuery();
                }
                catch (Exception Ex)
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, query, DataBaseName, Ex);
                }
                finally
                {
                    if (IsOpenedHere) { this.Connection.Close(); }
                }
            }
        }

        /// <summary>
        /// Метод выполняет запрос без задания параметров и заполняет массив таблиц
        /// </summary>
        public void ExecuteTables(DataTable[] tables, String query)
        {
            // Passing null for the params argument makes ParamInfos itself null, which the
            // overload treats as having no parameters.
            ExecuteTables(tables, query, null);
        }

        /// <summary>
        /// метод выполняет запрос без задания параметров и заполняет массив таблиц
        /// </summary>
        public void ExecuteTables(DataTable[] tables, String query, params TParamInfo[] ParamInfos)
        {
            ParamMissedException.CheckParam(tables, "tables");
            // A null array is rejected by the helper and an empty one by DataException, both
            // before any lock is taken or table touched.
            if (tables.Length == 0) { throw new DataException("Массив должен содержать хотябы одну таблицу"); }
            lock (this)
            {
                // Every table is locked with Monitor.Enter and put into load mode before the query
                // runs; the finally block undoes both for all of them.
                foreach (DataTable table in tables)
                {
                    Monitor.Enter(table);
                    table.BeginLoadData();
                }
                try
                {
                    DbDataAdapter SelectAdapter = this.ObjectFactory.CreateDataAdapter();
                    SelectAdapter.SelectCommand = this.ObjectFactory.CreateCommand();
                    SelectAdapter.SelectCommand.CommandText = query;
                    // Null means no parameters, as passed by the two-argument overload.
                    if (ParamInfos != null)
                    {
                        foreach (TParamInfo Param in ParamInfos)
                        {
                            DbParameter SelectParam = this.ObjectFactory.CreateParameter(Param.ParamName, Param.ParamType, ParameterDirection.Input, Param.ParamSize);
                            SelectParam.Value = Param.ParamValue;
                            SelectAdapter.SelectCommand.Parameters.Add(SelectParam);
                        }
                    }

                    int j = 0;
                    foreach (DataTable table in tables)
                    {
                        // Maps the adapter's default result-set names to the tables by position:
                        // with three tables, Table goes to tables[0].TableName, Table1 to
                        // tables[1].TableName and Table2 to tables[2].TableName.
                        SelectAdapter.TableMappings.Add("Table" + (j == 0 ? "" : j.ToString()), table.TableName);
                        j++;
                    }
                    // Same OverwriteChanges rule as ExecuteTable(DataTable, String).
                    SelectAdapter.FillLoadOption = LoadOption.OverwriteChanges;
                    // Fill targets the DataSet of the first table, so all tables must belong to
                    // that DataSet; the mappings route each result set to the table of that name.
                    SelectAdapter.Fill(tables[0].DataSet);
                }
                catch (Exception Ex)
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, query, DataBaseName, Ex);
                }
                finally
                {
                    // Runs whether or not the fill succeeded, releasing every lock taken in the
                    // loop above.
                    foreach (DataTable table in tables)
                    {
                        table.EndLoadData();
                        Monitor.Exit(table);
                    }
                }
            }
        }

        public DbTransaction GetTransaction(DbConnection connection) {

            // Returns the transaction stored for the Connection property's object, or null when
            // none has been begun.
            return this.Transactions.ContainsKey(Connection) ? Transactions[Connection] : null;
        }

        /// <summary>
        /// метод выполняет запрос и возвращает таблицу данных
        /// </summary>
        public DataTable ExecuteTable(DataTable table, String query, params TParamInfo[] ParamInfos)
        {
            lock (this)
            {
                ParamMissedException.CheckNotEmptyString(query, "query");
                ParamMissedException.CheckParam(ParamInfos, "ParamInfos");
                // All three arguments are validated before the try, so a missing one throws from
                // the helper directly instead of as DataAccessException.
                ParamMissedException.CheckParam(table, "table");

                try
                {
                    DbDataAdapter SelectAdapter = this.ObjectFactory.CreateDataAdapter();
                    SelectAdapter.SelectCommand = this.ObjectFactory.CreateCommand();
                    SelectAdapter.SelectCommand.CommandText = query;

                    //формируем параметры запроса
                    foreach (TParamInfo Param in ParamInfos)
                    {
                        DbParameter SelectParam = this.ObjectFactory.CreateParameter(Param.ParamName, Param.ParamType, ParameterDirection.Input, Param.ParamSize);
                        SelectParam.Value = Param.ParamValue;
                        SelectAdapter.SelectCommand.Parameters.Add(SelectParam);
                    }

                    // Only Fill itself holds the table lock; unlike ExecuteTable(DataTable,
                    // String), no load option is set and BeginLoadData is not called.
                    lock (table)
                    {
                        SelectAdapter.Fill(table);
                    }
                    // Returns the caller's table with the new rows added.
                    return table;
                }
                catch (Exception ex)
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, query, DataBaseName, ex);
                }
            }
        }

        #region Доступ к данным
        /// <summary>
        /// Загружает результаты запроса в таблицу
        /// </summary>
        /// <returns>DataTable</returns>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public virtual DataTable ExecuteTable(IQueryBuilder QueryBuilder)
        {
            lock (this)
            {
                ParamMissedException.CheckParam(QueryBuilder, "ExecuteTableQuery", "QueryBuilder");

                // Holds lock(this) while the generated SQL goes through ExecuteTable(string),
                // which takes the same lock again on this thread.
                return this.ExecuteTable(QueryBuilder.GenerateQuery());
            }
        }


        /// <summary>
        /// Выполняет команду вида dbo.Adapter и возвращает новый объект DataTable
        /// </summary>
        /// <param name="adapter">команда вида dbo.Adapter</param>
        /// <returns>Возвращает DataTable</returns>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public DataTable ExecuteTable(DbDataAdapter adapter)
        {
            lock (this)
            {
                ParamMissedException.CheckParam(adapter, "ExecuteTable", "adapter");

                try
                {
                    // A new DataTable per call, whose columns come from the result set's schema.
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    return table;
                }
                catch (Exception e)
                {
                    // Failures are reported with the select command's text and the database name.
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, adapter.SelectCommand.CommandText, DataBaseName, e);
                }
            }
        }


        /// <summary>
        /// Метод выполняет запрос и возвращает DataSet с вложенными таблицами
        /// </summary>
        public DataSet ExecuteDataSet(String query)
        {
            lock (this)
            {
                ParamMissedException.CheckParam(query, "query");

                DbDataAdapter adapter = this.ObjectFactory.CreateDataAdapter();
                adapter.SelectCommand = this.ObjectFactory.CreateCommand();
                adapter.SelectCommand.CommandText = query;

                // The adapter gets only a select command; the overload below creates the DataSet
                // and wraps errors.
                return ExecuteDataSet(adapter);
            }
        }


        /// <summary>
        /// Выполняет команду вида dbo.Adapter и возвращает объект DataSet
        /// </summary>
        /// <param name="adapter">команда вида dbo.Adapter</param>
        /// <returns>Возвращает DataSet</returns>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public DataSet ExecuteDataSet(DbDataAdapter adapter)
        {
            lock (this)
            {
                ParamMissedException.CheckParam(adapter, "adapter");

                try
                {
                    DataSet ds = new DataSet();
                    // Fill adds one DataTable per result set, named Table, Table1, Table2 and so
                    // on, so a query returning two result sets yields a DataSet with two tables.
                    adapter.Fill(ds);
                    return ds;
                }
                catch (Exception e)
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_ExecuteTable, adapter.SelectCommand.CommandText, DataBaseName, e);
                }
            }
        }
        #endregion Доступ к данным



        #region Транзакционная обработка

        /// <summary>
        /// Начинает транзакцию
        /// </summary>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public virtual void BeginTransaction()
        {
            // Delegates with IsolationLevel.Unspecified, leaving the choice of level to the
            // provider.
            this.BeginTransaction(IsolationLevel.Unspecified);
        }

        /// <summary>
        /// Начинает транзакцию, присваивает ей определленный уровень изоляции
        /// </summary>
        public virtual void BeginTransaction(IsolationLevel isolationLevel)
        {
            // Locks the Transactions dictionary, not the instance, so transaction calls do not
            // wait for queries running under lock(this).
            lock (Transactions)
            {
                DbConnection conn = this.Connection;

                // Only one transaction per connection key: a second BeginTransaction before commit
                // or rollback throws.
                if (Transactions.ContainsKey(conn))
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_TransactionStarted);
                }

                // The connection must be open to begin a transaction; it stays open until
                // CommitTransaction or RollBackTransaction closes it.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DbTransaction transaction = conn.BeginTransaction(isolationLevel);
                // Registering the pair makes InTransaction true, which stops the DbCommand execute
                // overloads from closing the connection.
                Transactions.Add(conn, transaction);
            }
        }

        /// <summary>
        /// Завершает транзакцию зафиксированием всех произведенных изменений в источнике данных
        /// </summary>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public virtual void CommitTransaction()
        {
            lock (Transactions)
            {
                DbConnection conn = this.Connection;

                // Committing without a registered transaction throws rather than doing nothing.
                if (!Transactions.ContainsKey(conn))
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_TransactionNotStarted);
                }

                try
                {
                    Transactions[conn].Commit();
                }
                finally
                {
                    // The entry is removed and the connection closed even when Commit throws, so a
                    // failed commit still clears the transaction state and a new BeginTransaction
                    // can follow.
                    Transactions.Remove(conn);
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Завершает транзакцию с отменой всех произведенных изменений в источнике данных
        /// </summary>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public virtual void RollBackTransaction()
        {
            lock (Transactions)
            {
                DbConnection conn = this.Connection;

                if (!Transactions.ContainsKey(conn))
                {
                    throw new DataAccessException(rsErrors.msgDbDataBase_TransactionNotStarted);
                }

                try
                {
                    Transactions[conn].Rollback();
                }
                finally
                {
                    // Removal is in finally, so the entry goes away even if Rollback throws.
                    Transactions.Remove(conn);
                }

                // This close is outside the finally, so it runs only after a successful rollback;
                // if Rollback throws, the exception propagates first.
                conn.Close();
            }
        }

        #endregion Транзакционная обработка



        #region Доп. методы

        /// <summary>
        /// Делает попытку подключиться к источнику данных. Если подключиться не
        /// удается - выбрасывает исключение
        /// </summary>
        /// <exception cref="DataAccessException">Исключительная ситуация доступа к данным</exception>
        public void CheckDataSource()
        {
            try
            {
                // Only tests a connection that is not already open, by opening and immediately
                // closing it; an already open connection counts as reachable.
                if (this.Connection.State != ConnectionState.Open)
                {
                    this.Connection.Open();
                    this.Connection.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure is wrapped with the database name only, since no query is involved.
                throw new DataAccessException(rsErrors.msgDbDataBase_CheckDataSource, this.DataBaseName, e);
            }
        }



        /// <summary>
        /// Возвращает открытую транзакцию
        /// </summary>
        internal DbTransaction GetTransaction()
        {
            // Null when no transaction is registered for the Connection property's object;
            // otherwise the stored transaction.
            if (!Transactions.ContainsKey(Connection))
            {
                return null;
            }

            return Transactions[Connection];
        }

        #endregion Доп. методы
    }
}
