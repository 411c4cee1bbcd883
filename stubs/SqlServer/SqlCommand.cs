// Stand-in for System.Data.SqlClient.SqlCommand: see SqlConnection.cs. Runs T-SQL on the SQLite files, translated:
// db..table and db.dbo.table -> db.table (the database attached) or just table for the connection's own database;
// (nolock) and with (nolock) dropped; isnull( -> ifnull(; "+" beside a string literal -> "||" (JetSql.Concatenation); select top n ... -> select ... limit n (a statement's own
// TOP, JetSql.Top); "declare @t table (...)" -> a temp table, "insert t" -> "insert into t"; the statements of one
// text that follow each other without ";" (a new select or insert at parenthesis depth 0; not a select after
// union/all/except/intersect or after the target of insert) get ";", and NextResult moves to the next result.
// Parameters (@name) are bound by name, literals translated as for Jet (JetSql.Bind). A procedure - "exec [db.[dbo].]name
// args" (arguments by position or "@a = value") or CommandType.StoredProcedure with the command's parameters - is a
// saved query of its database's MSysQueries, as Jet's (JetSql.SavedQuery; its body may name db..table too). Public in Campus.BaseEngine (SQLCLIENT_PUBLIC),
// for the players (021, 022) that take it from TDbManager as SqlCommand; internal where 001 and 002 compile their own copy.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Campus.Stubs.Jet;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
#if SQLCLIENT_PUBLIC
    public
#else
    internal
#endif
    sealed class SqlCommand : DbCommand
    {
        private readonly SqlParameterCollection parameters = new SqlParameterCollection();
        private SqlTransaction transaction;

        public SqlCommand()
            : this(null, null)
        {
        }

        internal SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.Both;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlConnection Connection { get; set; }
        public new SqlParameterCollection Parameters { get { return parameters; } }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlConnection)value; }
        }

        /// <summary>Транзакция команды; завершенная (Commit/Rollback) не возвращается</summary>
        protected override DbTransaction DbTransaction
        {
            get
            {
                if (transaction != null && transaction.IsCompleted)
                    transaction = null;
                return transaction;
            }
            set { transaction = (SqlTransaction)value; }
        }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbParameter CreateDbParameter() { return new SqlParameter(); }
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

        internal new SqlDataReader ExecuteReader()
        {
            return (SqlDataReader)ExecuteDbDataReader(CommandBehavior.Default);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new SqlDataReader(Translate().ExecuteReader(behavior));
        }

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex Hidden = new Regex("\x01(\\d+)\x02");
        private static readonly Regex NoLock = new Regex(@"(\bwith\s*)?\(\s*nolock\s*\)", Options);
        private static readonly Regex IsNull = new Regex(@"\bisnull\s*\(", Options);
        private static readonly Regex ThreePart = new Regex(@"(?<![\w.@\x02])(\w+)\.(dbo)?\.(?=[\w\x01])", Options);
        private static readonly Regex TableVariable = new Regex(@"\bdeclare\s+@(\w+)\s+table\b", Options);
        private static readonly Regex Insert = new Regex(@"\binsert\s+(?!into\b)", Options);
        private static readonly Regex Boundary = new Regex(@"[();]|\b(select|insert)\b", Options);
        private static readonly Regex Exec = new Regex(@"^\s*exec(ute)?\s+([\w.\[\]]+)\s*(.*?)[\s;]*$", Options);
        private static readonly Regex SelectContinues = new Regex(@"(\b(union|all|except|intersect)|^\s*insert\s+into\s+[^\s(]+(\s*\([^()]*\))?)\s*$", Options);

        /// <summary>Инструкции T-SQL в виде команды SQLite с привязанными по именам значениями параметров.</summary>
        private SqliteCommand Translate()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");

            var command = Connection.Inner.CreateCommand();
            if (DbTransaction != null)
                command.Transaction = transaction.Inner;
            Match exec = Exec.Match(CommandType == CommandType.StoredProcedure ? "exec " + CommandText : CommandText ?? "");
            if (exec.Success)
            {
                // [база.][dbo.]имя: сохраненный запрос своей базы или присоединенной
                string[] name = exec.Groups[2].Value.Replace("[", "").Replace("]", "").Split('.');
                string schema = name.Length > 2 ? Connection.Prefix(name[0]) : "";
                command.CommandText = JetSql.SavedQuery(command, schema, name[name.Length - 1], exec.Groups[3].Value, null, parameters.Values(), Connection.Prefix);
                return command;
            }

            // литералы, имена [...] и комментарии не переводятся: на время перевода они заменены метками
            string source = JetSql.Concatenation(CommandText ?? "");
            var hidden = new List<string>();
            var code = new StringBuilder();
            for (int i = 0; i < source.Length; )
            {
                int end = JetSql.Opaque(source, i);
                if (end < 0)
                    code.Append(source[i++]);
                else
                {
                    code.Append(Hide(source.Substring(i, end - i), hidden));
                    i = end;
                }
            }

            string text = NoLock.Replace(code.ToString(), " ");
            text = IsNull.Replace(text, "ifnull(");
            text = ThreePart.Replace(text, name => Connection.Prefix(name.Groups[1].Value));
            foreach (Match declare in TableVariable.Matches(text))
            {
                string table = Hide("[@" + declare.Groups[1].Value + "]", hidden);
                text = text.Replace(declare.Value, "drop table if exists temp." + table + "; create temp table " + table);
                text = Regex.Replace(text, "@" + declare.Groups[1].Value + @"\b", "temp." + table, Options);
            }
            text = Insert.Replace(text, "insert into ");

            var statements = new StringBuilder();
            foreach (string statement in Split(text))
                if (statement.Trim().Length > 0)
                    statements.Append(JetSql.Top(Hidden.Replace(statement, index => hidden[int.Parse(index.Groups[1].Value)]).Trim())).Append(";\n");

            command.CommandText = JetSql.Bind(statements.ToString(), null, parameters.Values(), command);
            return command;
        }

        private static string Hide(string text, List<string> hidden)
        {
            hidden.Add(text);
            return "\x01" + (hidden.Count - 1) + "\x02";
        }

        /// <summary>Инструкции текста: до ";" или до нового select/insert вне скобок.</summary>
        private static List<string> Split(string text)
        {
            var statements = new List<string>();
            int depth = 0, start = 0;
            foreach (Match boundary in Boundary.Matches(text))
            {
                string before = text.Substring(start, boundary.Index - start);
                if (boundary.Value == "(")
                    depth++;
                else if (boundary.Value == ")")
                    depth--;
                else if (depth == 0 && (boundary.Value == ";" || (before.Trim().Length > 0 &&
                    !(string.Equals(boundary.Value, "select", StringComparison.OrdinalIgnoreCase) && SelectContinues.IsMatch(before)))))
                {
                    statements.Add(before);
                    start = boundary.Value == ";" ? boundary.Index + 1 : boundary.Index;
                }
            }
            statements.Add(text.Substring(start));
            return statements;
        }
    }
}
