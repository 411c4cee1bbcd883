// Stand-in for System.Data.OleDb with the Microsoft Jet 4.0 OLE DB provider (Mono's OleDb throws
// NotImplementedException). Only the members that 004 calls. A Jet ".mdb"/".sga" file here is an SQLite file,
// opened through Mono.Data.Sqlite; a Windows path in "Data Source" is mapped onto this file system (JetSql.cs).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Campus.Stubs.Jet;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnection : DbConnection
    {
        private string connectionString;
        internal SqliteConnection Inner;
        private readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>Файл базы данных (Data Source строки подключения) в файловой системе этой машины.</summary>
        public override string DataSource { get { return JetSql.DataSource(connectionString); } }

        public override string Database { get { return Path.GetFileNameWithoutExtension(DataSource); } }
        public override string ServerVersion { get { return "04.00.0000"; } }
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
        /// Префикс таблицы другой базы, названной в SQL серверной редакции (база..таблица): "база.", файл базы рядом
        /// со своим присоединяется при первом упоминании (JetSql.Attach); у своей базы префикс пустой.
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
            return new OleDbTransaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand { Connection = this };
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

    internal sealed class OleDbTransaction : JetTransaction
    {
        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction inner)
            : base(connection, inner)
        {
        }
    }

    internal sealed class OleDbDataAdapter : DbDataAdapter
    {
    }
}
