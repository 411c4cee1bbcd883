/*
 * Generates the select, update, insert and delete SQL and their parameters for a DbDataAdapter,
 * driven by the columns and primary key of a DataTable. BuildTableAdapter takes the table,
 * adapter, factory and flags from a TDbTableAdapter, checks them, calls BuildAdapter and then
 * marks the adapter initialized. BuildAdapter sets up table and column mappings, fills each
 * command through the matching Init method, and raises onDataAdaptedBuildCompleted. Every Init
 * method gets its query builders and parameters from the object factory and skips computed columns
 * and any column DoNotUseInQuery excludes. With IsRefreshAfterChange, the update and insert text
 * is followed by a select that copies the stored values back into InputOutput parameters.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.DataAccess.Resources;
using Campus.BaseEngine.Utils;
namespace Campus.BaseEngine.DataAccess.Common
{   
    /// <summary>
    /// Subclasses can override GetDBTableName, GetDBColumnName, DoNotUseInQuery and the Init
    /// methods to change names or SQL while this build order stays the same.
    /// </summary>
    public class  TDbTableAdapterBuilder : ITableAdapterBuilder
    {
        // Поля класса.
        private TDbDataBase _dataBase = null;

        // Публичные свойства.
        public TDbDataBase DataBase
        {
            // Set by TDbManager.AddDataBase; the build methods read the database from the
            // TableAdapter, not from this property.
            get { return _dataBase; }
            set { _dataBase = value; }
        }

        // Публичные методы.
        public virtual void BuildTableAdapter(TDbTableAdapter TableAdapter)
        {
            DataTable table = TableAdapter.Table;
            DbDataAdapter Adapter = TableAdapter.Adapter;
            // TableAdapter.DataBase must be set before the call, because the object factory is
            // reached through it.
            IObjectsFactory objFactory = TableAdapter.DataBase.ObjectFactory;
            Boolean isRefreshAfterChange = TableAdapter.IsRefreshAfterChange;
            Boolean IsReadOnly = TableAdapter.IsReadOnly;

            // All three checks run before anything is changed, so a failed check leaves both the
            // adapter and IsInitialized untouched.
            if (table == null)
                throw new DataAccessException(rsErrors.msgTableBuilder_TableIsNull);
            if (objFactory == null)
                throw new DataAccessException(rsErrors.msgTableBuilder_ObjectFactoryIsNull);
            if (Adapter == null)
                throw new DataAccessException(rsErrors.msgTableBuilder_DataAdapterIsNull);

            Trace.TraceInformation(rsMessages.msgTraceBuildTableAdapter, TableAdapter.Table.TableName);

            BuildAdapter(IsReadOnly, objFactory, isRefreshAfterChange, Adapter, table);
            
            // Set only after BuildAdapter returns; because any build failure surfaces as a
            // DataAccessException, the flag keeps its old value when the build fails.
            TableAdapter.IsInitialized = true;
        }

        public void BuildAdapter(Boolean IsReadOnly, IObjectsFactory ObjectFactory, Boolean IsRefreshAfterChange, DbDataAdapter Adapter, DataTable Table)
        {
            try
            {
                // Existing mappings are cleared first so that a rebuild does not pile up
                // duplicates. The single mapping ties the database table name to the DataTable
                // name, and every column, computed ones included, gets its own column mapping.
                Adapter.TableMappings.Clear();
                DataTableMapping mapping = Adapter.TableMappings.Add(GetDBTableName(Table), Table.TableName);
                foreach (DataColumn column in Table.Columns)
                    mapping.ColumnMappings.Add(GetDBColumnName(column), column.ColumnName);

                // Инициализация команд адаптера.
                //	1. Команда выборки
                Adapter.SelectCommand = ObjectFactory.CreateCommand();
                // The select command is always built, even for read-only tables; the three change
                // commands are built only when the table is writable.
                InitSelectCommand(Table, Adapter.SelectCommand, ObjectFactory);

                // 2. Команды изменения (если таблица только для чтения, они не нужны)
                if (!IsReadOnly)
                {
                    // With this off, Update does not call AcceptChanges on rows, so rows stay
                    // marked as changed after a successful write until the caller accepts them.
                    Adapter.AcceptChangesDuringUpdate = false;

                    //		- Команда обновления
                    Adapter.UpdateCommand = ObjectFactory.CreateCommand();
                    InitUpdateCommand(Table, Adapter.UpdateCommand, ObjectFactory, IsRefreshAfterChange);

                    //		- Команда вставки 
                    Adapter.InsertCommand = ObjectFactory.CreateCommand();
                    InitInsertCommand(Table, Adapter.InsertCommand, ObjectFactory, IsRefreshAfterChange);

                    //		- Команда удаления
                    Adapter.DeleteCommand = ObjectFactory.CreateCommand();
                    InitDeleteCommand(Table, Adapter.DeleteCommand, ObjectFactory);
                }

                // Запускаем обработчик события окончания построения адаптера.
                InvokeOnDataAdaptedBuildCompleted(new DbAdapterArgs(Adapter, Table));
            }
            catch (Exception e)
            {
                // Every failure, including one thrown by an event handler, is rethrown with the
                // table name in the message and the original exception as the inner one.
                throw new DataAccessException(string.Format(rsErrors.msgTableBuilder_BuildError, Table.TableName), e);
            }
        }

        //нужно ли переименовывать спец. колонку в запроседля обновления
        protected virtual string GetDBColumnName(DataColumn column)
        {
            // By default the DataTable column name doubles as the database column name; this value
            // feeds both the mappings and every generated query.
            return column.ColumnName;
        }

        protected virtual string GetDBTableName(DataTable Table) 
        {
            // By default the DataTable name doubles as the database table name, used for the
            // mapping and as the entity name in all four queries.
            return Table.TableName;
        }

        public virtual void InitSelectCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory)
        {
            ParamMissedException.CheckParam(Table, "InitSelectCommand", "Table");
            ParamMissedException.CheckParam(command, "InitSelectCommand", "command");;
            string EntityName = GetDBTableName(Table);

            // Создаем обьект построения запроса (только для выборки)
            IQueryBuilder builder = ObjectFactory.CreateQueryBuilder(EQueryType.Select);
            // A name without any bracket is quoted whole, so "Students" becomes "[Students]"; a
            // name that already contains "[" anywhere, such as "dbo.[Students]", is used as is.
            // Every Init method applies the same rule.
            if (!EntityName.Contains("["))
                EntityName = "[" + EntityName + "]";
            builder.DBEntityName = EntityName;
            //Поля из таблицы 
            string fieldName;
            foreach (DataColumn column in Table.Columns)
            {
                // Columns with a non-empty Expression are computed by the DataTable itself and are
                // never read from or written to the database.
                if ((column.Expression == "") && !DoNotUseInQuery(column))
                {
                    fieldName = GetDBColumnName(column);
                    foreach (DataColumn pk in Table.PrimaryKey)
                        if (pk == column)
                            break;

                    // This changes the table as a side effect: a positive step is negated, so 1
                    // becomes -1 and rows added locally get keys that count downward. A step that
                    // is already negative is left alone.
                    if (column.AutoIncrementStep > 0)
                        column.AutoIncrementStep = -column.AutoIncrementStep;

                    builder.Fields.Add(fieldName);
                }
            }
            // The select field list holds raw database column names, with no brackets added.
            command.CommandText = builder.GenerateQuery();
        }

        /// <summary>
        /// Не включать колонку в запрос выборки.
        /// Данная функция предназначена для переопределения в потомках, с целью введения дополнительной логики в построение запросов.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected virtual Boolean DoNotUseInQuery(DataColumn c) { return false; }

        public virtual void InitUpdateCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory, Boolean IsRefreshAfterChange)
        {
            ParamMissedException.CheckParam(Table, "InitUpdateCommand", "Table");
            ParamMissedException.CheckParam(command, "InitUpdateCommand", "command");;
            // Создаем обьекты построения запроса 
            IQueryBuilder Updatebuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Update);
            IQueryBuilder SelectBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Select);
            string EntityName = GetDBTableName(Table);

            if (!EntityName.Contains("["))
                EntityName = "[" + EntityName + "]";
            Updatebuilder.DBEntityName = EntityName;
            SelectBuilder.DBEntityName = EntityName;
            //Поля из таблицы 
            string fieldName;
            Boolean IsField_AutoIncrement;
            Boolean isPk;
            DbParameter Parameter;
            foreach (DataColumn column in Table.Columns)
            {
                if ((column.Expression == "") && !DoNotUseInQuery(column))
                {
                    //  Название поля
                    fieldName = GetDBColumnName(column);

                    isPk = false;
                    foreach (DataColumn pk in Table.PrimaryKey)
                        if (pk == column)
                        {
                            isPk = true;
                            break;
                        }

                    // Проверки
                    IsField_AutoIncrement = column.AutoIncrement;
                    //Если это поле ключ устанавливаем его в условие на обновление
                    if (isPk)
                    {
                        // Primary key columns form the WHERE clause of both the update and the
                        // refresh select, matched by parameters named after the DataTable column,
                        // for example "@Id".
                        Updatebuilder.ConditionFields.Add(fieldName);
                        SelectBuilder.ConditionFields.Add(fieldName);
                        SelectBuilder.ConditionValues.Add("@" + column.ColumnName);

                        Updatebuilder.ConditionValues.Add("@" + column.ColumnName);
                    }
                    // Создаем параметр
                    Parameter = ObjectFactory.CreateParameter("@" + column.ColumnName, column.DataType, ParameterDirection.InputOutput, column.MaxLength);
                    // Добавляем параметр в Parameters

                    //если поле типа Image, бинарное или длины больше определенной, то сделать параметр входным
                    if (column.DataType == typeof(Byte[]) || (column.DataType == typeof(String) && Math.Abs(Math.Abs(column.MaxLength) - Int32.MaxValue) < 10))
                        Parameter.Direction = ParameterDirection.Input;

                    // Every included column gets a parameter bound to the current row value, even
                    // a column that is not in SET. Parameters start as InputOutput so the refresh
                    // select can write values back. Byte[] columns, and strings whose MaxLength is
                    // within 10 of Int32.MaxValue (for example 2147483647), become Input; a
                    // MaxLength of -1 gives a difference of about 2.1 billion and stays
                    // InputOutput.
                    Parameter.SourceColumn = column.ColumnName;
                    Parameter.SourceVersion = DataRowVersion.Current;
                    command.Parameters.Add(Parameter);

                    // Если колонка не Только для чтения и не является Первичным ключем и не является автоинкрементом
                    if ((column.ReadOnly == false) && !isPk && (IsField_AutoIncrement == false))
                    {
                        // добавляем ее в список полей изменения
                        Updatebuilder.Fields.Add(fieldName);
                        // SET holds only writable columns that are neither key nor auto-increment;
                        // if every column is key, read-only or auto-increment, the SET list stays
                        // empty.
                        Updatebuilder.Values.Add("@" + column.ColumnName);
                    }

                    // для типов данных, значения для которых не могут быть возвращены в обычном запросе ("SELECT TOP 1 bitimage FROM ...", например),
                    //требующих запуска по второму циклу, оставляем параметр как входной
                    if (column.DataType != typeof(Byte[]))
                        if (column.DataType != typeof(String) || Math.Abs(Math.Abs(column.MaxLength) - Int32.MaxValue) >= 10)
                        {
                            // The refresh select assigns each column into its parameter, for
                            // example "@Name = [Name]". For a mapped name like "FullName as Name"
                            // the regex keeps the part before " as " without brackets, giving
                            // "@Name = FullName". Exactly the columns made Input above are left
                            // out, so the select never targets an Input parameter.
                            string colName = "[" + fieldName + "]";
                            Match m = Regex.Match(fieldName, "([^ ]*) as .*");
                            if (m.Success) colName = m.Groups[1].Value;
                            SelectBuilder.Fields.Add("@" + column.ColumnName + " = " + colName);
                        }
                }
            }
            // The update and the refresh select are joined with a line break into one batch;
            // without IsRefreshAfterChange only the update text is used.
            command.CommandText = Updatebuilder.GenerateQuery() + (IsRefreshAfterChange ? ("\r\n" + SelectBuilder.GenerateQuery()) : "");
        }

        public virtual void InitInsertCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory, Boolean IsRefreshAfterChange)
        {
            ParamMissedException.CheckParam(Table, "InitInsertCommand", "Table");
            ParamMissedException.CheckParam(command, "InitInsertCommand", "command");;
            // Создаем обьекты построения запроса 
            IQueryBuilder Insertbuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Insert);
            IQueryBuilder SelectBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Select);
            string EntityName = GetDBTableName(Table);

            if (!EntityName.Contains("["))
                EntityName = "[" + EntityName + "]";
            Insertbuilder.DBEntityName = EntityName;
            SelectBuilder.DBEntityName = EntityName;
            //Поля из таблицы 
            string fieldName;
            Boolean IsField_AutoIncrement;
            Boolean isPk;
            DbParameter Parameter;
            ParameterDirection pd;
            foreach (DataColumn column in Table.Columns)
            {
                if ((column.Expression == "") && !DoNotUseInQuery(column))
                {
                    //  Название поля
                    fieldName = GetDBColumnName(column);

                    
                    isPk = false;
                    foreach (DataColumn pk in Table.PrimaryKey)
                        if (pk == column)
                        {
                            isPk = true;
                            break;
                        }

                    // Проверки
                    IsField_AutoIncrement = column.AutoIncrement;
                    //Если это поле ключ устанавливаем его в условие на обновление
                    if (isPk)
                    {
                        // The insert's refresh select finds the new row by its key. An
                        // auto-increment key is matched with SQL Server's IDENT_CURRENT on the
                        // entity name with every "vw_" removed, so "[vw_Students]" gives
                        // IDENT_CURRENT('[Students]'). Other keys use their own parameter.
                        SelectBuilder.ConditionFields.Add(fieldName);
                        if (IsField_AutoIncrement)
                        {
                            if (EntityName.Contains("vw_"))
                                SelectBuilder.ConditionValues.Add("IDENT_CURRENT('" + EntityName.Replace("vw_", "") + "')");
                            else
                                SelectBuilder.ConditionValues.Add("IDENT_CURRENT('" + EntityName + "')");
                        }
                        else
                            SelectBuilder.ConditionValues.Add("@" + column.ColumnName);
                    }

                    // The direction rule differs from the update one: Byte[] or any MaxLength of
                    // 4000 or more makes the parameter Input. For example, MaxLength 4000 gives
                    // Input and 3999 gives InputOutput.
                    pd = ParameterDirection.InputOutput;
                    //если поле типа Image, или бинарное, или длины больше определенной, то сделать параметр входным
                    if (column.DataType == typeof(Byte[]))
                        pd = ParameterDirection.Input;

                    if (column.MaxLength >= 4000)
                        pd = ParameterDirection.Input;

                    // Создаем параметр
                    Parameter = ObjectFactory.CreateParameter("@" + column.ColumnName, column.DataType, pd, column.MaxLength);

                    // Добавляем параметр в Parameters
                    Parameter.SourceColumn = column.ColumnName;
                    Parameter.SourceVersion = DataRowVersion.Current;
                    command.Parameters.Add(Parameter);

                    // Если колонка не Только для чтения и не является автоинкрементом
                    if ((column.ReadOnly == false) && !IsField_AutoIncrement)
                    {
                        // добавляем ее в список полей изменения
                        Insertbuilder.Fields.Add(fieldName);
                        // Insert lists every writable column that is not auto-increment, primary
                        // keys included, which the update does not do; auto-increment values come
                        // from the database.
                        Insertbuilder.Values.Add("@" + column.ColumnName);
                    }

                    // для типов данных, значения для которых не могут быть возвращены в обычном запросе ("SELECT TOP 1 bitimage FROM ...", например),
                    //требующих запуска по второму циклу, оставляем параметр как входной
                    if (column.DataType != typeof(Byte[]))
                        if (column.DataType != typeof(String) || column.MaxLength <= 4000)
                            SelectBuilder.Fields.Add("@" + column.ColumnName + " = [" + fieldName + "]");
                }
            }
            // The refresh select skips Byte[] and strings longer than 4000, and it always brackets
            // the field name without the " as " handling; the insert and the select are separated
            // by a blank line.
            command.CommandText = Insertbuilder.GenerateQuery() + (IsRefreshAfterChange ? ("\r\n\r\n" + SelectBuilder.GenerateQuery()) : "");
        }

        public virtual void InitDeleteCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory)
        {
            ParamMissedException.CheckParam(Table, "InitDeleteCommand", "Table");
            ParamMissedException.CheckParam(command, "InitDeleteCommand", "command");;
            string EntityName = GetDBTableName(Table);

            IQueryBuilder DeleteBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Delete);
            if (!EntityName.Contains("["))
                EntityName = "[" + EntityName + "]";
            DeleteBuilder.DBEntityName = EntityName;

            //Поля из таблицы 
            string fieldName;
            Boolean isPk;
            DbParameter Parameter;
            foreach (DataColumn column in Table.Columns)
            {
                if ((column.Expression == "") && !DoNotUseInQuery(column))
                {
                    fieldName = GetDBColumnName(column);
                    isPk = false;

                    foreach (DataColumn pk in Table.PrimaryKey)
                        if (pk == column)
                        {
                            isPk = true;
                            break;
                        }

                    // Only primary key columns become conditions and parameters, all of them
                    // Input; a table with no primary key yields no conditions and no parameters.
                    if (isPk)
                    {
                        DeleteBuilder.ConditionFields.Add(fieldName);
                        DeleteBuilder.ConditionValues.Add("@" + column.ColumnName);
                        // Создаем параметр
                        Parameter = ObjectFactory.CreateParameter("@" + column.ColumnName, column.DataType, ParameterDirection.Input, column.MaxLength);
                        Parameter.SourceColumn = column.ColumnName;
                        command.Parameters.Add(Parameter);
                    }

                    // Fields lists every included column, key or not, while only the key
                    // conditions carry parameters.
                    DeleteBuilder.Fields.Add(fieldName);
                }
            }

            command.CommandText = DeleteBuilder.GenerateQuery();
        }

        // События построения обьекта адаптера.
        public event EventHandler<DbAdapterArgs> onDataAdaptedBuildCompleted;
        private void InvokeOnDataAdaptedBuildCompleted(DbAdapterArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot lead to a call on null.
            EventHandler<DbAdapterArgs> handler = onDataAdaptedBuildCompleted;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// Аргументы события создания адаптера.
    /// </summary>
    public class DbAdapterArgs:EventArgs
    {
        public DbDataAdapter adapter { get; set; }
        public DataTable table { get; set; }

        /// <summary>
        /// Handlers receive the adapter with all its commands already assigned, along with the
        /// table it serves, so they can adjust the commands after the build.
        /// </summary>
        public DbAdapterArgs(DbDataAdapter adapter, DataTable table)
        {
            this.adapter = adapter;
            this.table = table;
        }

    }
}
