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
    internal sealed class OleDbConnection : JetConnection
    {
        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ServerVersion { get { return "04.00.0000"; } }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new OleDbTransaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand { Connection = this };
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
