using Campus.BaseEngine.DataAccess.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace Campus.BaseEngine.DataAccess.SqlClient
{
	/// <summary>
	/// Предоставляет набор методов создания объектов. Предназначен для Sql-источников данных 
	/// </summary>
	public class TSqlObjectsFactory : TDbObjectsFactory
	{
		protected internal TSqlObjectsFactory(TDbDataBase DataBase) : base(DataBase) { }

		/// <summary>
		/// Метод создания объекта отображения таблиц DataTable в Источник данных
		/// </summary>
		/// <param name="Table">Объект DataTable для создания объекта отображения</param>
		/// <returns>Объект отображения таблиц</returns>
		public override ITableAdapter CreateTableAdapter(System.Data.DataTable Table)
		{
			return new TSqlTableAdapter(Table, DataBase);
		}

		/// <summary>
		/// Метод создания объекта посредника между объектом отображения таблиц и Источником данных
		/// </summary>
		/// <returns>Объект посредника</returns>
		public override System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			return new SqlDataAdapter();
		}

		/// <summary>
		/// Метод создания команды SQL
		/// </summary>
		/// <returns>Объект команды</returns>
		public override System.Data.Common.DbCommand CreateCommand()
		{
			var command = new SqlCommand();
			command.Connection = (SqlConnection)DataBase.Connection;
			command.Transaction = (SqlTransaction)DataBase.GetTransaction();

			return command;
		}

		/// <summary>
		/// Метод создания построителя запросов
		/// </summary>
		/// <returns>Объект построителя запросов</returns>
		public override IQueryBuilder CreateQueryBuilder(EQueryType QueryType)
		{
			return new TSqlQueryBuilder(QueryType);
		}
		/// <summary>
		/// Метод создания параметра, использующегося в командах для запроса данных
		/// </summary>
		/// <param name="parameterName">Имя параметра</param>
		/// <param name="ColumnType">Тип колонки Источника данных, которому соответствует создаваемый параметр</param>
		/// <param name="parameterDirection">Тип параметра</param>
		/// <param name="Size">Длина колонки (применяется только для текстовых параметров и равна 1 во всех остальных</param>
		/// <returns>Объект параметра</returns>
		public override System.Data.Common.DbParameter CreateParameter(string parameterName, Type ColumnType, ParameterDirection parameterDirection, int Size)
		{
			var parameter = new SqlParameter();
			parameter.Size = Size;
			parameter.ParameterName = parameterName;
			parameter.Direction = parameterDirection;
			parameter.SourceVersion = System.Data.DataRowVersion.Proposed;
			switch (ColumnType.Name)
			{
				case "Boolean":
					parameter.SqlDbType = System.Data.SqlDbType.Bit;
					break;
				case "DateTime":
					parameter.SqlDbType = System.Data.SqlDbType.DateTime;
					break;
				case "Byte[]":
					parameter.SqlDbType = System.Data.SqlDbType.Image;
					break;
				case "Guid":
					parameter.SqlDbType = System.Data.SqlDbType.UniqueIdentifier;
					break;
				case "int":
				case "Int32":
				case "Int16":
				case "Byte":
					parameter.SqlDbType = System.Data.SqlDbType.Int;
					break;
				case "Single":
					parameter.SqlDbType = System.Data.SqlDbType.Real;
					break;
				case "Decimal":
					parameter.SqlDbType = System.Data.SqlDbType.Decimal;
					break;
				case "String":
					if (Size <= 4000 && Size != -1)
					{
						parameter.SqlDbType = System.Data.SqlDbType.NVarChar;
						break;
					}
					else
					{
						parameter.SqlDbType = System.Data.SqlDbType.NText;
						parameter.Direction = ParameterDirection.Input;
						break;
					}
				case "Double":
					parameter.SqlDbType = System.Data.SqlDbType.Float;
					break;
				default:
					parameter.SqlDbType = System.Data.SqlDbType.VarChar;
					break;
			}
			return parameter;
		}

        private Dictionary<Thread, WeakReference> Connections = new Dictionary<Thread,WeakReference>();

		/// <summary>
		/// Метод создания соединения
		/// </summary>
		/// <param name="ConnectionString">Строка соединения</param>
		/// <returns>Объект соединения</returns>
		public override System.Data.Common.DbConnection CreateConnection(string ConnectionString)
		{
            lock (Connections)
            {
                if (Connections.ContainsKey(Thread.CurrentThread))
                {
                    if (Connections[Thread.CurrentThread].IsAlive)
                        return (DbConnection)Connections[Thread.CurrentThread].Target ;
                    else
                        Connections.Remove(Thread.CurrentThread);
                }
                var connection = new SqlConnection(ConnectionString);
                Connections.Add(Thread.CurrentThread, new WeakReference(connection));
                return connection;
            }
		}
	}
}
