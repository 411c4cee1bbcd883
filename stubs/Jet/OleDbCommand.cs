// Stand-in for System.Data.OleDb.OleDbCommand (Jet 4.0 provider): see OleDbConnection.cs.
// Runs a Jet statement on the SQLite file: parameters ("?" or "@name") are bound by position, as Jet binds them;
// the Jet SQL that SQLite lacks is translated (TOP n, '{guid}' literals, 0x.. literals, which stay binary columns;
// the binding and the translation are JetSql's, shared with the SqlClient stand-in, stubs/SqlServer);
// "EXEC name args" runs a saved query, which the file keeps in MSysQueries (Name, Parameters, SQL); "db..table" in a
// statement or a saved query names a table of another database file beside this one (attached, JetSql.OtherDatabases).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Campus.Stubs.Jet;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommand : DbCommand
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
        private readonly HashSet<string> binaryColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public OleDbCommand()
        {
            CommandText = "";
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.Both;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new OleDbConnection Connection { get; set; }
        private OleDbTransaction transaction;

        /// <summary>
        /// Транзакция команды; завершенная (Commit/Rollback) транзакция, как у OleDbCommand .NET, не возвращается
        /// </summary>
        public new OleDbTransaction Transaction
        {
            get
            {
                if (transaction != null && transaction.IsCompleted)
                    transaction = null;
                return transaction;
            }
            set { transaction = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (OleDbConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (OleDbTransaction)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbParameter CreateDbParameter() { return new OleDbParameter(); }
        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand command = Translate())
                return command.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (SqliteCommand command = Translate())
                return JetSql.ToInt32(command.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand command = Translate();
            return new OleDbDataReader(command.ExecuteReader(behavior), binaryColumns);
        }

        private static readonly Regex Exec = new Regex(@"^\s*exec(ute)?\s+\[?([\w.]+)\]?\s*(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BinaryColumn = new Regex(@"\b0x[0-9a-f]+\s+as\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);

        /// <summary>Инструкция Jet в виде команды SQLite с привязанными значениями параметров.</summary>
        private SqliteCommand Translate()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("Соединение с базой данных не открыто.");
            var values = new List<object>();
            foreach (DbParameter parameter in parameters)
                values.Add(parameter.Value);

            var command = Connection.Inner.CreateCommand();
            if (Transaction != null)
                command.Transaction = Transaction.Inner;

            string text = CommandText;
            binaryColumns.Clear();
            foreach (Match binary in BinaryColumn.Matches(text))
                binaryColumns.Add(binary.Groups[1].Value);
            Match exec = Exec.Match(text);
            if (exec.Success)
                text = JetSql.SavedQuery(command, "", exec.Groups[2].Value, exec.Groups[3].Value, values, null);
            else
                text = JetSql.Bind(text, values, null, command);

            command.CommandText = JetSql.OtherDatabases(Connection.Inner, JetSql.Top(text));
            return command;
        }
    }
}
