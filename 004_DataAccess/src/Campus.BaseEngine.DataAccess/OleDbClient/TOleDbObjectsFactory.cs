/*
 * Creates OLE DB objects for one database. Commands come bound to the database connection and
 * current transaction, parameter types are mapped from CLR type names, and connections are cached
 * per thread. Each cached connection is held by a weak reference, so a thread gets its own
 * connection back until that connection has been garbage-collected, and after that a new one is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Campus.BaseEngine.DataAccess.Common;
using System.Threading;

namespace Campus.BaseEngine.DataAccess.OleDbClient {
    public class TOleDbObjectsFactory : TDbObjectsFactory
    {
        /// <summary>
        /// Keyed by thread, and accessed only under a lock on this dictionary. An entry whose
        /// connection has been collected is removed only when the same thread asks again.
        /// </summary>
        private Dictionary<Thread, WeakReference> Connections = new Dictionary<Thread, WeakReference>();
        
        public override ITableAdapter CreateTableAdapter(DataTable Table)
        {
            return new TOleDbTableAdapter(Table, DataBase);
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new OleDbDataAdapter();
        }

        public override DbCommand CreateCommand()
        {
            OleDbCommand _Command = new OleDbCommand();
            // The casts require the database connection and transaction to be OLE DB objects. The
            // transaction is whatever GetTransaction returns at creation time.
            _Command.Connection = (OleDbConnection)DataBase.Connection;
            _Command.Transaction = (OleDbTransaction)DataBase.GetTransaction();

            return _Command;
        }

        public override IQueryBuilder CreateQueryBuilder(EQueryType QueryType)
        {
            return new TOleDbQueryBuilder(QueryType);
        }

        public override DbParameter CreateParameter(string parameterName, Type ColumnType, ParameterDirection parameterDirection, int Size)
        {
            OleDbParameter _Parameter = new OleDbParameter();
            _Parameter.Size = Size;
            // The switch runs on Type.Name. For example, DateTime maps to Date, Byte[] to Binary,
            // and Int32 and Int16 to Integer. Types that aren't listed, such as Int64 or Double,
            // fall to WChar.
            switch (ColumnType.Name)
            {
                case "Boolean": _Parameter.OleDbType = OleDbType.Boolean;
                    break;
                case "DateTime":
                    _Parameter.OleDbType = OleDbType.Date;
                    break;
                case "Byte[]":
                    _Parameter.OleDbType = OleDbType.Binary;
                    break;
                case "Guid":
                    _Parameter.OleDbType = OleDbType.Guid;
                    break;
                case "int":
                case "Int32":
                case "Int16":
                case "byte":
                    _Parameter.OleDbType = OleDbType.Integer;
                    break;
                case "Single":
                    _Parameter.OleDbType = OleDbType.Single;
                    break;
                case "Decimal":
                    _Parameter.OleDbType = OleDbType.Decimal;
                    break;
                case "String": _Parameter.OleDbType = OleDbType.WChar;
                    break;
                default: _Parameter.OleDbType = OleDbType.WChar;
                    break;
            }
            _Parameter.ParameterName = parameterName;
            _Parameter.Direction = parameterDirection;
            return _Parameter;
        }

        public override DbConnection CreateConnection(string ConnectionString)
        {
            lock (Connections)
            {
                // A live cached connection is returned as it is. A dead reference is removed and a
                // new connection is created in its place.
                if (Connections.ContainsKey(Thread.CurrentThread))
                    if (Connections[Thread.CurrentThread].IsAlive)
                        return (DbConnection)Connections[Thread.CurrentThread].Target;
                    else
                        Connections.Remove(Thread.CurrentThread);

                OleDbConnection _Connection = new OleDbConnection(ConnectionString);
                // The weak reference doesn't keep the connection alive, so it is reused only while
                // some caller still holds it.
                Connections.Add(Thread.CurrentThread, new WeakReference(_Connection));
                return _Connection;
            }
        }

        protected internal TOleDbObjectsFactory(TDbDataBase DataBase) : base(DataBase) { }
    }
}
