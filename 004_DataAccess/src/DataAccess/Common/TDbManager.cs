/*
 * Keeps a registry of named database objects and creates them by provider type. AddDataBase picks
 * a SQL Server or OLE DB database class, pairs it with a table adapter builder, and stores it
 * under a unique name. Lookups work by name or by position. CheckConnection only opens and closes
 * a temporary connection and registers nothing. Only the SqlClient and OleDbClient providers are
 * handled; Oracle and any other value end in a DataAccessException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using Campus.BaseEngine.DataAccess.OleDbClient;
using Campus.BaseEngine.DataAccess.SqlClient;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess.Resources;

namespace Campus.BaseEngine.DataAccess.Common
{
    public class TDbManager : IDbManager
    {
        // Публичные свойства.

        /// <summary>
        /// Доступ к БД по имени.
        /// </summary>
        public IDataBase this[String DataBaseName]
        {
            get
            {
                // An unknown name returns null rather than throwing; a null name makes the
                // Dictionary throw ArgumentNullException.
                if (_DataBases.ContainsKey(DataBaseName))
                    return _DataBases[DataBaseName];
                else
                    return null;
            }
        }

        /// <summary>
        /// Доступ к БД по индексу.
        /// </summary>
        public IDataBase this[Int32 Index]
        {
            get
            {
                // Valid positions run from 0 to Count-1; anything else, including any index on an
                // empty manager, raises DataAccessException carrying the index and the count.
                if ((Index >= _DataBases.Count) || (Index < 0))
                    throw new DataAccessException(rsErrors.msg_WrongIndex, Index, _DataBases.Count);

                Int32 i = 0;
                // The position is whatever order the dictionary enumerates its values in; it is
                // not tied to the name or to the order of AddDataBase calls.
                foreach (IDataBase db in _DataBases.Values)
                {
                    if (i == Index)
                        return db;
                    i++;
                }

                return null;
            }
        }

        /// <summary>
        /// Количество БД.
        /// </summary>
        public Int32 DataBaseCount { get { return _DataBases.Count; } }

        
        // Приватные данные.

        /// <summary>
        /// Базы данных.
        /// </summary>
        private Dictionary<String, TDbDataBase> _DataBases = new Dictionary<String, TDbDataBase>();


        // Публичные методы

        public IDataBase AddDataBase(string DataBaseName, EProviderType ProviderType, string ConnectionString)
        {
            ITableAdapterBuilder builder = null;

            // Each provider gets its default builder, TDbTableAdapterBuilder for SqlClient and
            // TOleDbTableAdapterBuilder for OLE DB; the real work is then done by the
            // four-argument overload.
            switch (ProviderType)
            {
                case EProviderType.SqlClient:
                    builder = new TDbTableAdapterBuilder();
                    break;
                case EProviderType.OleDbClient:
                    builder = new TOleDbTableAdapterBuilder();
                    break;
                default:
                    throw new DataAccessException(rsErrors.msgDbManager_ProviderNotImplemented, ProviderType.ToString());
            }

            return AddDataBase(DataBaseName, ProviderType, ConnectionString, builder);
        }

        public IDataBase AddDataBase(string DataBaseName, EProviderType ProviderType, string ConnectionString, ITableAdapterBuilder TableAdapterBuilder)
        {
            // A builder is mandatory, so a null one is rejected before any database object is
            // created.
            ParamMissedException.CheckParam(TableAdapterBuilder, "AddDataBase", "TableAdapterBuilder");

            // Names are unique; adding an existing name again throws instead of replacing the
            // registered database.
            if (_DataBases.ContainsKey(DataBaseName))
                throw new DataAccessException(rsErrors.msgDbManager_DataBaseAlreadyExists, DataBaseName);

            TDbDataBase DB = null;
            switch (ProviderType)
            {
                case EProviderType.SqlClient:
                    DB = new TSqlDataBase(this, ConnectionString, DataBaseName);
                    break;
                case EProviderType.OleDbClient:
                    DB = new TOleDbDataBase(this, ConnectionString, DataBaseName);
                    break;
                default:
                    throw new DataAccessException(rsErrors.msgDbManager_ProviderNotImplemented, ProviderType.ToString());
            }

            if (DB == null)
                throw new DataAccessException(rsErrors.msgDbManager_DataBaseNotCreated, DataBaseName);

            // Links the builder and the database in both directions; passing one builder to two
            // AddDataBase calls leaves its DataBase pointing at the latest database.
            DB.TableAdapterBuilder = TableAdapterBuilder;
            TableAdapterBuilder.DataBase = DB;

            _DataBases.Add(DataBaseName, DB);
            return _DataBases[DataBaseName];
        }

        public void CheckConnection(string ConnectionString, EProviderType ProviderType)
        {
            // The method either returns normally, which means the connection opened, or lets
            // Open's exception propagate; no connection is kept afterwards.
            DbConnection con = null;
            try
            {
                switch (ProviderType)
                {
                    case EProviderType.SqlClient:
                        con = new SqlConnection(ConnectionString);
                        break;
                    case EProviderType.OleDbClient:
                        con = new OleDbConnection(ConnectionString);
                        break;
                    default:
                        throw new DataAccessException(rsErrors.msgDbManager_ProviderNotImplemented, ProviderType.ToString());
                }

                con.Open();
            }
            finally
            {
                // For an unsupported provider con is still null, so Close is skipped and the
                // DataAccessException propagates unchanged.
                if (con != null)
                    con.Close();
            }
        }

        public bool Contains(string DataBaseName)
        {
            return _DataBases.ContainsKey(DataBaseName);
        }

        public void RemoveDataBase(string DataBaseName)
        {
            // Removing a name that is not registered does nothing, because Dictionary.Remove just
            // returns false.
            _DataBases.Remove(DataBaseName);
        }
    }
}
