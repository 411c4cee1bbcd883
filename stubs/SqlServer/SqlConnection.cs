// Stand-in for System.Data.SqlClient.SqlConnection (MS SQL Server; no server runs here). Only the members that
// 001 and 002 call. The databases are SQLite files, as the Jet stand-in's (stubs/Jet, JetSql.cs, is compiled with
// this one): "Data Source" of the connection string is the file of the connection's own database, e.g.
// "Data Source=/path/dbProgressDoc.mdb" or a Jet-style string (other keys - Provider, Initial Catalog - are ignored;
// a Windows path is mapped onto this file system); another database that a statement names (dbDictionary..edu_Module)
// is the file of that name with the same extension in the same folder, attached under its name.
// Public: 002's public FullService.Create takes it, and the command that the players (021, 022) take from TDbManager
// (004 TSqlObjectsFactory, which this stand-in serves in Campus.BaseEngine) has it; the adapter, reader and transaction are internal.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Campus.Stubs.Jet;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection
    {
        private string connectionString;
        private readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal SqliteConnection Inner;

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>Файл своей базы данных (Data Source строки подключения) в файловой системе этой машины.</summary>
        public override string DataSource { get { return JetSql.DataSource(connectionString); } }

        public override string Database { get { return Path.GetFileNameWithoutExtension(DataSource); } }
        public override string ServerVersion { get { return "10.00.0000"; } }
        public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

        public override void Open()
        {
            Inner = JetSql.Open(DataSource);
        }

        public override void Close()
        {
            if (Inner != null)
                Inner.Dispose();
            Inner = null;
            attached.Clear();
        }

        /// <summary>
        /// Префикс имени таблицы базы database: у своей базы пустой, у другой - "database."; другая база (файл рядом
        /// со своим) присоединяется при первом упоминании.
        /// </summary>
        internal string Prefix(string database)
        {
            if (string.Equals(database, Database, StringComparison.OrdinalIgnoreCase))
                return "";
            JetSql.Attach(Inner, DataSource, attached, database);
            return database + ".";
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlTransaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand(null, this);
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    internal sealed class SqlTransaction : JetTransaction
    {
        internal SqlTransaction(SqlConnection connection, SqliteTransaction inner)
            : base(connection, inner)
        {
        }
    }
}
