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
    public sealed class SqlConnection : JetConnection
    {
        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ServerVersion { get { return "10.00.0000"; } }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlTransaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand(null, this);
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
