// Stand-in for System.Data.OleDb.OleDbCommand (Jet 4.0 provider): see OleDbConnection.cs.
// Runs a Jet statement on the SQLite file: parameters ("?" or "@name") are bound by position, as Jet binds them;
// the Jet SQL that SQLite lacks is translated (TOP n, '{guid}' literals, 0x.. literals, which stay binary columns;
// the binding and the translation are JetSql's, shared with the SqlClient stand-in, stubs/SqlServer);
// "EXEC name args" runs a saved query, which the file keeps in MSysQueries (Name, Parameters, SQL); "EXEC db.dbo.name args"
// (the server edition's SQL, which 021 sends to dbProgressRegister) runs the saved query of the file db.mdb beside it, attached.
// String concatenation with "+" beside a literal becomes SQLite's "||"; the T-SQL names that the server edition's SQL
// sends through the Jet databases of the controller (db..table, db.dbo.table, (nolock)) are read as by the SqlClient
// stand-in: the other database is the file of its name beside this one, attached (JetSql.ServerNames).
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
    internal sealed class OleDbCommand : JetCommand
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
        private readonly HashSet<string> binaryColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public OleDbCommand()
        {
            CommandText = "";
        }

        public new OleDbConnection Connection { get; set; }

        public new OleDbTransaction Transaction
        {
            get { return (OleDbTransaction)DbTransaction; }
            set { DbTransaction = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (OleDbConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbParameter CreateDbParameter() { return new OleDbParameter(); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand command = Translate();
            return new OleDbDataReader(command.ExecuteReader(behavior), binaryColumns);
        }

        private static readonly Regex Exec = new Regex(@"^\s*exec(ute)?\s+\[?([\w.]+)\]?\s*(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BinaryColumn = new Regex(@"\b0x[0-9a-f]+\s+as\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);

        /// <summary>Инструкция Jet в виде команды SQLite с привязанными значениями параметров.</summary>
        internal override SqliteCommand Translate()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("Соединение с базой данных не открыто.");
            var values = new List<object>();
            foreach (DbParameter parameter in parameters)
                values.Add(parameter.Value);

            SqliteCommand command = CreateInner(Connection.Inner);

            string text = CommandText;
            binaryColumns.Clear();
            foreach (Match binary in BinaryColumn.Matches(text))
                binaryColumns.Add(binary.Groups[1].Value);
            Match exec = Exec.Match(text);
            if (exec.Success)
            {
                // "база.dbo.имя" (запрос серверной редакции, 021): сохраненный запрос файла базы рядом с этим
                string[] name = exec.Groups[2].Value.Split('.');
                text = JetSql.SavedQuery(command, name.Length > 2 ? Connection.Prefix(name[0]) : "", name[name.Length - 1], exec.Groups[3].Value, values, null, Connection.Prefix);
            }
            else
                text = JetSql.Bind(JetSql.ServerNames(JetSql.Concatenation(text), Connection.Prefix), values, null, command);

            command.CommandText = JetSql.Top(text);
            return command;
        }
    }
}
