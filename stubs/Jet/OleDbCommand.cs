// Stand-in for System.Data.OleDb.OleDbCommand (Jet 4.0 provider): see OleDbConnection.cs.
// Runs a Jet statement on the SQLite file: parameters ("?" or "@name") are bound by position, as Jet binds them;
// the Jet SQL that SQLite lacks is translated (TOP n, '{guid}' literals, 0x.. literals, which stay binary columns);
// "EXEC name args" runs a saved query, which the file keeps in MSysQueries (Name, Parameters, SQL).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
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
                return OleDbDataReader.ToJet(command.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand command = Translate();
            return new OleDbDataReader(command.ExecuteReader(behavior), binaryColumns);
        }

        private static readonly Regex Exec = new Regex(@"^\s*exec(ute)?\s+\[?([\w.]+)\]?\s*(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BinaryColumn = new Regex(@"\b0x[0-9a-f]+\s+as\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^(\s*select\s+(distinct\s+)?)top\s+(\d+)\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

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
                text = SavedQuery(exec.Groups[2].Value, exec.Groups[3].Value, values, command);
            else
                text = Bind(text, values, null, command);

            Match top = Top.Match(text);
            if (top.Success)
                text = top.Groups[1].Value + top.Groups[4].Value + " LIMIT " + top.Groups[3].Value;
            command.CommandText = text;
            return command;
        }

        /// <summary>
        /// Сохраненный запрос: его параметры получают по порядку аргументы EXEC (значения или маркеры параметров команды).
        /// </summary>
        private string SavedQuery(string name, string arguments, List<object> values, SqliteCommand command)
        {
            string declared, body;
            using (var lookup = Connection.Inner.CreateCommand())
            {
                lookup.CommandText = "select Parameters, SQL from MSysQueries where Name = @name collate nocase";
                lookup.Parameters.Add(new SqliteParameter("@name", name));
                using (var reader = lookup.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new InvalidOperationException("Ядро базы данных не может найти запрос '" + name + "'.");
                    declared = reader.IsDBNull(0) ? "" : reader.GetString(0);
                    body = reader.GetString(1);
                }
            }

            var named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            string[] names = declared.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> args = SplitArguments(arguments);
            int position = 0;
            for (int i = 0; i < names.Length && i < args.Count; i++)
            {
                string arg = args[i];
                object value;
                if (arg == "?" || arg.StartsWith("@"))
                {
                    if (position >= values.Count)
                        throw MissingValue();
                    value = values[position++];
                }
                else
                    value = Literal(arg);
                named[names[i].Trim()] = value;
            }
            return Bind(body, null, named, command);
        }

        private static List<string> SplitArguments(string arguments)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (char c in arguments)
            {
                if (c == '\'')
                    quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    result.Add(current.ToString().Trim());
                    current.Length = 0;
                }
                else
                    current.Append(c);
            }
            if (current.ToString().Trim().Length > 0)
                result.Add(current.ToString().Trim());
            return result;
        }

        private static object Literal(string text)
        {
            if (text.StartsWith("'") && text.EndsWith("'") && text.Length >= 2)
            {
                string value = text.Substring(1, text.Length - 2).Replace("''", "'");
                Guid guid;
                if (value.StartsWith("{") && Guid.TryParse(value, out guid))
                    return guid;
                return value;
            }
            if (string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
                return DBNull.Value;
            int integer;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                return integer;
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static Exception MissingValue()
        {
            return new InvalidOperationException("Отсутствует значение для одного или нескольких требуемых параметров.");
        }

        /// <summary>
        /// Заменяет маркеры параметров ("?" и "@имя") на параметры SQLite, а литералы Jet - на литералы SQLite.
        /// Позиционные значения (values) идут по порядку маркеров, повтор имени берет то же значение;
        /// именованные (named) - по имени.
        /// </summary>
        private static string Bind(string text, List<object> values, Dictionary<string, object> named, SqliteCommand command)
        {
            var result = new StringBuilder();
            var positions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int end = i + 1;
                if (c == '\'')
                {
                    while (end < text.Length && (text[end] != '\'' || (end + 1 < text.Length && text[end + 1] == '\'')))
                        end += text[end] == '\'' ? 2 : 1;
                    end = Math.Min(end + 1, text.Length);
                    string literal = text.Substring(i, end - i);
                    Guid guid;
                    if (literal.Length > 4 && literal[1] == '{' && Guid.TryParse(literal.Substring(1, literal.Length - 2), out guid))
                        literal = "'" + guid.ToString() + "'";
                    result.Append(literal);
                }
                else if (c == '[')
                {
                    end = text.IndexOf(']', i) + 1;
                    if (end == 0) end = text.Length;
                    result.Append(text, i, end - i);
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    end = text.IndexOf("*/", i + 2);
                    end = end < 0 ? text.Length : end + 2;
                    result.Append(text, i, end - i);
                }
                else if (c == '0' && i + 2 < text.Length && (text[i + 1] == 'x' || text[i + 1] == 'X') && (i == 0 || !char.IsLetterOrDigit(text[i - 1])))
                {
                    end = i + 2;
                    while (end < text.Length && Uri.IsHexDigit(text[end]))
                        end++;
                    string hex = text.Substring(i + 2, end - i - 2);
                    result.Append("X'").Append(hex.Length % 2 == 1 ? "0" + hex : hex).Append("'");
                }
                else if (c == '?' || (c == '@' && i + 1 < text.Length && (char.IsLetter(text[i + 1]) || text[i + 1] == '_')))
                {
                    if (c == '@')
                        while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
                            end++;
                    string name = c == '?' ? null : text.Substring(i, end - i);
                    string sqliteName;
                    if (name == null || !positions.TryGetValue(name, out sqliteName))
                    {
                        object value;
                        if (named != null)
                        {
                            if (name == null || !named.TryGetValue(name, out value))
                                throw MissingValue();
                        }
                        else
                        {
                            if (command.Parameters.Count >= values.Count)
                                throw MissingValue();
                            value = values[command.Parameters.Count];
                        }
                        sqliteName = "@p" + command.Parameters.Count;
                        command.Parameters.Add(new SqliteParameter(sqliteName, value ?? DBNull.Value));
                        if (name != null)
                            positions[name] = sqliteName;
                    }
                    result.Append(sqliteName);
                }
                else
                    result.Append(c);
                i = end;
            }
            return result.ToString();
        }
    }
}
