/*
 * Builds the commands of a DbDataAdapter from a DataTable's schema. BuildTableAdapter checks the
 * table, the adapter and the data source's object factory, then hands them to BuildAdapter.
 * BuildAdapter maps table and column names and asks the factory for a command and a query builder
 * for each operation. The select command is always built; update, insert and delete commands are
 * built only when the table is not read-only. Subclasses can rename tables and columns through
 * GetDBTableName and GetDBColumnName, and listeners hear about each finished build through
 * onDataAdaptedBuildCompleted.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.DataAccess.Resources;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.DataAccess.Common
{
	/// <summary>
	/// Класс, реализующий интерфейс построителя таблиц <see cref="ITableAdapterBuilder"/>. Предназначен для обработки OleDB Источников данных.
	/// </summary>
	public class TOleDbTableAdapterBuilder : ITableAdapterBuilder
	{
		/// <summary>
		/// Set at most once through DataBase; its ObjectFactory supplies every command, parameter
		/// and query builder used here.
		/// </summary>
		private TDbDataBase _dataBase;

		/// <summary>
		/// Обрабатываемый Источник данных
		/// </summary>
		public TDbDataBase DataBase
		{
			get { return _dataBase; }
			set
			{
				// Only the first non-null value sticks: once a data source is held, any later
				// assignment throws, while an assignment made while the field is still null
				// succeeds.
				if (DataBase != null)
				{
					throw new DataAccessException(rsErrors.msgTableBuilder_DataBaseAllReadySet);
				}
				_dataBase = value;
			}
		}

		/// <summary>
		/// Метод создания объектов таблицы согласно переданным в нее параметрам
		/// </summary>
		/// <param name="TableAdapter">Таблица для построения</param>
		public virtual void BuildTableAdapter(TDbTableAdapter TableAdapter)
		{
			DataTable Table = TableAdapter.Table;
			DbDataAdapter Adapter = TableAdapter.Adapter;
			IObjectsFactory ObjectFactory = DataBase.ObjectFactory;
			bool UpdateAfter = TableAdapter.IsRefreshAfterChange;
			bool IsReadOnly = TableAdapter.IsReadOnly;

			if (Table == null)
			{
				throw new DataAccessException(rsErrors.msgTableBuilder_TableIsNull);
			}

			if (ObjectFactory == null)
			{
				throw new DataAccessException(rsErrors.msgTableBuilder_ObjectFactoryIsNull);
			}

			if (Adapter == null)
			{
				throw new DataAccessException(rsErrors.msgTableBuilder_DataAdapterIsNull);
			}
			Trace.TraceInformation(rsMessages.msgTraceBuildTableAdapter, TableAdapter.Table.TableName);

			BuildAdapter(IsReadOnly, ObjectFactory, UpdateAfter, Adapter, Table);

			// Set only after BuildAdapter returns; a build error propagates as a
			// DataAccessException and leaves the flag unchanged.
			TableAdapter.IsInitialized = true;
		}

		/// <summary>
		/// Непосредственный метод построения таблицы
		/// </summary>
		/// <param name="IsReadOnly">Таблица с доступом для чтения</param>
		/// <param name="ObjectFactory">Фабрика создания объектов</param>
		/// <param name="IsRefreshAfterChange">Флаг необходимости обновления строки после обновления</param>
		/// <param name="Adapter">DataAdapter</param>
		/// <param name="Table">Модель таблицы</param>
		/// <exception cref="DataAccessException" />
		public void BuildAdapter(bool IsReadOnly,
								IObjectsFactory ObjectFactory,
								bool IsRefreshAfterChange,
								DbDataAdapter Adapter,
								DataTable Table)
		{
			try
			{
				//Добавляем в Адаптер соответствия между именами таблиц и именами их полей в БД и в DataTable
				Adapter.TableMappings.Clear();
				// The name from GetDBTableName is the source table name and the DataTable's name
				// is the target, so Fill results land in Table even when a subclass renames it;
				// Clear drops mappings left from an earlier build.
				var dataTableMapping = Adapter.TableMappings.Add(GetDBTableName(Table), Table.TableName);

				foreach (DataColumn column in Table.Columns)
				{
					// One mapping is added for each column, computed columns included, again from
					// the DB-side name to the DataTable name.
					dataTableMapping.ColumnMappings.Add(GetDBColumnName(column), column.ColumnName);
				}

				//Создаем SelectCommand
				Adapter.SelectCommand = ObjectFactory.CreateCommand();
				// The select command is built first, so a failure there stops the build before any
				// write command is created.
				InitSelectCommand(Table, Adapter.SelectCommand, ObjectFactory);

				// For a read-only table the adapter's update, insert and delete commands are left
				// untouched.
				if (!IsReadOnly)
				{
					//Создаем UpdateCommand
					Adapter.AcceptChangesDuringUpdate = false;
					Adapter.UpdateCommand = ObjectFactory.CreateCommand();
					InitUpdateCommand(Table, Adapter.UpdateCommand, ObjectFactory, IsRefreshAfterChange);

					//Создаем InsertCommand
					Adapter.InsertCommand = ObjectFactory.CreateCommand();
					InitInsertCommand(Table, Adapter.InsertCommand, ObjectFactory, IsRefreshAfterChange);

					//Создаем DeleteCommand
					Adapter.DeleteCommand = ObjectFactory.CreateCommand();
					InitDeleteCommand(Table, Adapter.DeleteCommand, ObjectFactory);
				}

                //Оповещаем об удачном окончании построения таблицы
                InvokeOnDataAdaptedBuildCompleted(new DbAdapterArgs(Adapter, Table));
			}
			catch (System.Exception ex)
			{
				// Any failure is rethrown with the table name and the original as inner exception,
				// including one thrown by a build-completed handler, because the event is raised
				// inside the try.
				throw new DataAccessException(string.Format(rsErrors.msgTableBuilder_BuildError, Table.TableName), ex);
			}
		}

		/// <summary>
		/// Возвращает имя колонки в формате Источника данных (Рекомендуется переопределять при написании своего ITableAdapterBuilder)
		/// </summary>
		/// <param name="column">Колонка таблицы</param>
		/// <returns>Наименование колонки в применяемом к источнику формате</returns>
		protected virtual string GetDBColumnName(DataColumn column)
		{
			return column.ColumnName;
		}

		/// <summary>
		/// Returns the name unchanged by default; an override changes the table name in the mapping
		/// and in every generated statement.
		/// </summary>
		protected virtual string GetDBTableName(DataTable Table)
		{
			return Table.TableName;
		}

		/// <summary>
		/// Инициализодует команду Select
		/// </summary>
		/// <param name="Table">Модель таблица</param>
		/// <param name="command">Команда</param>
		/// <param name="ObjectFactory">Фабрика объектов</param>
		public virtual void InitSelectCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory)
		{
			ParamMissedException.CheckParam(Table, "InitSelectCommand", "Table");
			ParamMissedException.CheckParam(command, "InitSelectCommand", "command");

			var Name = GetDBTableName(Table);
			var queryBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Select);

			// A name containing '[' anywhere is taken as already quoted: 'Orders' becomes
			// '[Orders]', while '[dbo].[Orders]' is kept as it is.
			if (!Name.Contains("["))
			{
				Name = "[" + Name + "]";
			}

			queryBuilder.DBEntityName = Name;

			foreach (DataColumn column in Table.Columns)
			{
				// Computed columns have an expression and no stored value, so they are left out of
				// every statement.
				if (column.Expression != string.Empty)
				{
					continue;
				}
				var columnName = GetDBColumnName(column);

				var isKeyField = false;
				foreach (DataColumn keyColumn in Table.PrimaryKey)
				{
					if (keyColumn != column)
					{
						continue;
					}
					isKeyField = true;
					break;
				}

				// A positive auto-increment step is turned negative on the DataTable itself, e.g.
				// 1 becomes -1, so rows added locally get decreasing values; a step that is
				// already zero or negative stays, so rebuilding does not flip it back.
				var needIdent = column.AutoIncrementStep > 0;

				if (needIdent)
				{
					column.AutoIncrementStep = -column.AutoIncrementStep;
				}

				// The field is bracketed here, so the query builder writes it as given.
				queryBuilder.Fields.Add("[" + columnName + "]");
			}

			command.CommandText = queryBuilder.GenerateQuery();
		}

		/// <summary>
		/// Инициализодует команду Update
		/// </summary>
		/// <param name="Table">Модель таблица</param>
		/// <param name="command">Команда</param>
		/// <param name="ObjectFactory">Фабрика объектов</param>
		/// <param name="IsRefreshAfterChange">Требуется ли обновление строки по завершению операции?</param>
		public virtual void InitUpdateCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory, bool IsRefreshAfterChange)
		{
			ParamMissedException.CheckParam(Table, "InitUpdateCommand", "Table");
			ParamMissedException.CheckParam(command, "InitUpdateCommand", "command");

			var queryBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Update);
			var selectQueryBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Select);

			var Name = GetDBTableName(Table);

			if (!Name.Contains("["))
			{
				Name = "[" + Name + "]";
			}
			queryBuilder.DBEntityName = Name;
			selectQueryBuilder.DBEntityName = Name;
			var parameters = new List<DbParameter>();
			var refreshparameters = new List<DbParameter>();
			var Newparameters = new List<DbParameter>();
			// Counter behind the generated parameter names @0, @1 and so on; each name is used
			// once.
			var num = 0;

			foreach (DataColumn column in Table.Columns)
			{
				if (column.Expression != string.Empty)
				{
					continue;
				}
				var columnName = GetDBColumnName(column);

				var isKeyField = false;
				foreach (DataColumn keyColumn in Table.PrimaryKey)
				{
					if (keyColumn != column)
					{
						continue;
					}
					isKeyField = true;
					break;
				}

				var needIdent = column.AutoIncrement;

				DbParameter parameter;
				if (isKeyField)
				{
					// Key columns become WHERE conditions, each with a positional '?' placeholder.
					queryBuilder.ConditionFields.Add("[" + columnName + "]");
					selectQueryBuilder.ConditionFields.Add("[" + columnName + "]");

					parameter = ObjectFactory.CreateParameter("@" + (num++), column.DataType, ParameterDirection.Input, column.MaxLength);

					parameter.SourceColumn = column.ColumnName;
					// Key parameters are held back and appended after the loop, because their '?'
					// marks sit in the WHERE clause after every SET value.
					Newparameters.Add(parameter);
					selectQueryBuilder.ConditionValues.Add("?");
					queryBuilder.ConditionValues.Add("?");

					parameter = ObjectFactory.CreateParameter("@" + (num++), column.DataType, ParameterDirection.Input, column.MaxLength);
					parameter.SourceColumn = column.ColumnName;
					refreshparameters.Add(parameter);
				}

				parameter = ObjectFactory.CreateParameter("@" + (num++), column.DataType, ParameterDirection.Input, column.MaxLength);

				/*
				 * Необхохимо для корректного построения карты параметров в случает обновления 
				 * объектов с текстом или бинарными значениями неограниченной длины
				 */
				if ((column.DataType == typeof(byte[])) || ((column.DataType == typeof(string)) && (column.MaxLength + 1 == int.MaxValue)))
				{
					parameter.Direction = ParameterDirection.Input;
				}

				parameter.SourceColumn = column.ColumnName;
				// Key and auto-increment columns get no SET entry; every other column adds its
				// parameter now, in column order, matching the '?' values added below.
				if (!isKeyField && !needIdent)
				{
					command.Parameters.Add(parameter);
				}

				if ((!needIdent) && (!isKeyField))
				{
					queryBuilder.Fields.Add("[" + columnName + "]");
					queryBuilder.Values.Add("?");
					parameter = ObjectFactory.CreateParameter("@" + (num++), column.DataType, ParameterDirection.Input, column.MaxLength);
					parameter.SourceColumn = column.ColumnName;
				}

				// Binary columns and unlimited-length strings (MaxLength of int.MaxValue - 1) are
				// left out of the select builder's field list.
				if (column.DataType == typeof(byte[]))
				{
					continue;
				}
				if (column.DataType == typeof(string) && (column.MaxLength + 1 == int.MaxValue))
				{
					continue;
				}
				selectQueryBuilder.Fields.Add("? = [" + columnName + "]");
			}
			command.CommandText = queryBuilder.GenerateQuery();
			// Example: columns Id (key, auto-increment) and Name give 'update [T] Set [Name] = ?
			// where [Id] = ?', with parameter @3 for Name and then @0 for Id, in placeholder
			// order.
			command.Parameters.AddRange(Newparameters.ToArray());

			if (IsRefreshAfterChange)
			{
				command.Parameters.AddRange(parameters.ToArray());
				command.Parameters.AddRange(refreshparameters.ToArray());
			}
		}

		/// <summary>
		/// Инициализодует команду Insert
		/// </summary>
		/// <param name="Table">Модель таблица</param>
		/// <param name="command">Команда</param>
		/// <param name="ObjectFactory">Фабрика объектов</param>
		/// <param name="IsRefreshAfterChange">Требуется ли обновление строки по завершению операции?</param>
		public virtual void InitInsertCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory, bool IsRefreshAfterChange)
		{
			ParamMissedException.CheckParam(Table, "InitInsertCommand", "Table");
			ParamMissedException.CheckParam(command, "InitInsertCommand", "command");

			var queryBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Insert);
			var selectQueryBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Select);

			var Name = GetDBTableName(Table);

			if (!Name.Contains("["))
			{
				Name = "[" + Name + "]";
			}
			queryBuilder.DBEntityName = Name;
			selectQueryBuilder.DBEntityName = Name;

			foreach (DataColumn column in Table.Columns)
			{
				if (column.Expression != string.Empty)
				{
					continue;
				}
				var columnName = GetDBColumnName(column);

				var isKeyField = false;

				foreach (DataColumn keyColumn in Table.PrimaryKey)
				{
					if (keyColumn != column)
					{
						continue;
					}
					isKeyField = true;
					break;
				}

				// Auto-increment columns are left out of the insert column list and its
				// parameters, so no value is sent for them.
				var needIdent = column.AutoIncrement;

				if (isKeyField)
				{
					selectQueryBuilder.ConditionFields.Add(columnName);
					if (needIdent)
					{
						selectQueryBuilder.ConditionValues.Add("IDENT_CURRENT('" + Name + "')");
					}
					else
					{
						selectQueryBuilder.ConditionValues.Add("?");
					}
				}

				// Parameters here are named after the column, e.g. '@Name', unlike the numbered
				// names used by the update command.
				var parameter = ObjectFactory.CreateParameter("@" + columnName, column.DataType, ParameterDirection.Input, column.MaxLength);


				parameter.SourceColumn = column.ColumnName;
				if (!needIdent)
				{
					command.Parameters.Add(parameter);
					queryBuilder.Fields.Add("[" + columnName + "]");
					queryBuilder.Values.Add("?");
				}

				if (column.DataType == typeof(byte[]))
				{
					continue;
				}
				if (column.DataType == typeof(string) && (column.MaxLength + 1 == int.MaxValue))
				{
					continue;
				}

				selectQueryBuilder.Fields.Add("? = [" + columnName + "]");
			}

			// Example: columns Id (key, auto-increment) and Name give 'insert into [T] ([Name])
			// Values(?)' with the single parameter @Name.
			command.CommandText = queryBuilder.GenerateQuery();
		}

		/// <summary>
		/// Инициализодует команду Delete
		/// </summary>
		/// <param name="Table">Модель таблица</param>
		/// <param name="command">Команда</param>
		/// <param name="ObjectFactory">Фабрика объектов</param>
		public virtual void InitDeleteCommand(DataTable Table, DbCommand command, IObjectsFactory ObjectFactory)
		{
			ParamMissedException.CheckParam(Table, "InitDeleteCommand", "Table");
			ParamMissedException.CheckParam(command, "InitDeleteCommand", "command");

			var Name = GetDBTableName(Table);
			var queryBuilder = ObjectFactory.CreateQueryBuilder(EQueryType.Delete);

			if (!Name.Contains("["))
			{
				Name = "[" + Name + "]";
			}

			queryBuilder.DBEntityName = Name;

			foreach (DataColumn column in Table.Columns)
			{
				if (column.Expression != string.Empty)
				{
					continue;
				}
				var columnName = GetDBColumnName(column);

				var isKeyField = false;

				foreach (DataColumn keyColumn in Table.PrimaryKey)
				{
					if (keyColumn != column)
					{
						continue;
					}
					isKeyField = true;
					break;
				}

				if (isKeyField)
				{
					queryBuilder.ConditionFields.Add(columnName);
					// Delete conditions use named placeholders, '@' plus the column name, which
					// match the parameter created below; e.g. key Id gives 'delete from [T] where
					// Id = @Id', with the condition field not bracketed.
					queryBuilder.ConditionValues.Add("@" + columnName);

					var parameter = ObjectFactory.CreateParameter("@" + columnName, column.DataType, ParameterDirection.Input, column.MaxLength);

					parameter.SourceColumn = column.ColumnName;
					command.Parameters.Add(parameter);
				}

				queryBuilder.Fields.Add(columnName);
			}

			command.CommandText = queryBuilder.GenerateQuery();
		}

		/// <summary>
		/// Copies the delegate before the null check so the call uses the same handler list that
		/// was checked; the method does nothing when no handler is subscribed.
		/// </summary>
		private void InvokeOnDataAdaptedBuildCompleted(DbAdapterArgs e)
		{
			var handler = onDataAdaptedBuildCompleted;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#region ITableAdapterBuilder Members

		/// <summary>
		/// Событие, возникающее при завершении построения таблицы
		/// </summary>
		public event System.EventHandler<DbAdapterArgs> onDataAdaptedBuildCompleted;

		#endregion
	}
}
