// Shared part of the stand-ins over SQLite files: System.Data.OleDb (Jet 4.0, stubs/Jet) and System.Data.SqlClient
// (MS SQL Server, stubs/SqlServer). A ".mdb" file here is an SQLite file opened through Mono.Data.Sqlite; this file
// holds what both need: the file of "Data Source", the SQLite connection, parameter binding with the literals that
// SQLite lacks ('{guid}', 0x..), the TOP n rewrite, saved queries (MSysQueries: Jet's queries, SQL Server's procedures),
// rows with integers as Int32 (Jet's Long, SQL Server's int) and the command parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Campus.Stubs.Jet
{
    internal static class JetSql
    {
        /// <summary>Файл базы данных (Data Source строки подключения) в файловой системе этой машины.</summary>
        internal static string DataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object source;
            if (!builder.TryGetValue("Data Source", out source))
                return "";
            string path = ((string)source).Trim('"').Replace("|DataDirectory|", AppDomain.CurrentDomain.GetData("DataDirectory") as string + "\\").Replace('\\', '/');
            if (path.Length > 1 && path[1] == ':')
                path = path.Substring(2);
            return path;
        }

        /// <summary>Открытое соединение SQLite с существующим файлом (Guid - текстом, внешние ключи включены).</summary>
        internal static SqliteConnection Open(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("Не удается найти файл '" + file + "'.", file);
            var connection = new SqliteConnection("Data Source=" + file + ";Version=3;BinaryGUID=False;Pooling=False");
            connection.Open();
            using (var pragma = connection.CreateCommand())
            {
                pragma.CommandText = "PRAGMA foreign_keys = ON";
                pragma.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>Целое SQLite (Int64) - как Int32, если помещается.</summary>
        internal static object ToInt32(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                return (int)(long)value;
            return value;
        }

        private static readonly Regex TopClause = new Regex(@"^(\s*select\s+(distinct\s+)?)top\s+(\d+)\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>Инструкция "select [distinct] top n ..." как "select [distinct] ... LIMIT n".</summary>
        internal static string Top(string text)
        {
            Match top = TopClause.Match(text);
            if (top.Success)
                text = top.Groups[1].Value + top.Groups[4].Value + " LIMIT " + top.Groups[3].Value;
            return text;
        }

        private static readonly Regex NamedArgument = new Regex(@"^(@\w+)\s*=\s*(.*)$", RegexOptions.Singleline);

        /// <summary>
        /// Сохраненный запрос name из MSysQueries (schema - "" или "база." присоединенной базы) с привязанными значениями:
        /// его параметры (Parameters: "@a, @b = значение по умолчанию") получают аргументы EXEC по порядку или по имени
        /// ("@a = значение"); аргумент - литерал или маркер параметра команды ("?" или "@имя": из values по порядку, как
        /// в Jet, или из named по имени, как в SQL Server); параметр без аргумента берется из named по своему имени.
        /// </summary>
        internal static string SavedQuery(SqliteCommand command, string schema, string name, string arguments, List<object> values, Dictionary<string, object> named,
            Func<string, string> prefix = null)
        {
            string declared, body;
            using (var lookup = command.Connection.CreateCommand())
            {
                lookup.CommandText = "select Parameters, SQL from " + schema + "MSysQueries where Name = @name collate nocase";
                lookup.Parameters.Add(new SqliteParameter("@name", name));
                using (var reader = lookup.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new InvalidOperationException("Ядро базы данных не может найти запрос '" + name + "'.");
                    declared = reader.IsDBNull(0) ? "" : reader.GetString(0);
                    body = reader.GetString(1);
                }
            }

            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var names = new List<string>();
            foreach (string parameter in SplitArguments(declared))
            {
                Match withDefault = NamedArgument.Match(parameter);
                names.Add(withDefault.Success ? withDefault.Groups[1].Value : parameter);
                object value;
                if (named != null && named.TryGetValue(names[names.Count - 1], out value))
                    result[names[names.Count - 1]] = value;
                else if (withDefault.Success)
                    result[names[names.Count - 1]] = Literal(withDefault.Groups[2].Value.Trim());
            }
            List<string> args = SplitArguments(arguments);
            int position = 0;
            for (int i = 0; i < args.Count; i++)
            {
                string arg = args[i], target = i < names.Count ? names[i] : null;
                Match byName = NamedArgument.Match(arg);
                if (byName.Success)
                {
                    target = byName.Groups[1].Value;
                    arg = byName.Groups[2].Value.Trim();
                }
                if (target == null)
                    continue;
                object value;
                if (arg == "?" || arg.StartsWith("@"))
                {
                    if (named == null)
                    {
                        if (position >= values.Count)
                            throw MissingValue();
                        value = values[position++];
                    }
                    else if (!named.TryGetValue(arg, out value))
                        throw MissingValue();
                }
                else
                    value = Literal(arg);
                result[target] = value;
            }
            // тело может назвать таблицы других баз, как SQL сервера (база..таблица)
            if (prefix != null)
                body = ServerNames(body, prefix);
            return Bind(body, null, result, command);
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
            if (text.StartsWith("N'"))
                text = text.Substring(1);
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

        private static readonly Regex NoLock = new Regex(@"(\bwith\s*)?\(\s*nolock\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex ThreePart = new Regex(@"(?<![\w.@])(\w+)\.(dbo)?\.(?=[\w\[])", RegexOptions.IgnoreCase);

        /// <summary>
        /// Имена T-SQL в тексте вне литералов: "база..таблица" и "база.dbo.таблица" - через prefix ("" своей базы или
        /// "база." присоединенной), "(nolock)" и "with (nolock)" опускаются. Так их понимает и Jet серверной редакции
        /// (базы dbProgressRegister и dbBELRONOResult, которые контроллер всегда открывает через Jet).
        /// </summary>
        internal static string ServerNames(string text, Func<string, string> prefix)
        {
            var result = new StringBuilder();
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                int end = i < text.Length ? Opaque(text, i) : -1;
                if (end < 0 && i < text.Length)
                    continue;
                string code = NoLock.Replace(text.Substring(start, i - start), " ");
                result.Append(ThreePart.Replace(code, name => prefix(name.Groups[1].Value)));
                if (end > 0)
                {
                    result.Append(text, i, end - i);
                    i = end - 1;
                }
                start = i + 1;
            }
            return result.ToString();
        }

        private static readonly Regex Plus = new Regex(@"\+");

        /// <summary>
        /// Сцепление строк "+" (Jet и T-SQL) рядом со строковым литералом ('...' + x, x + '...') - как "||" SQLite.
        /// </summary>
        internal static string Concatenation(string text)
        {
            var result = new StringBuilder();
            int start = 0;
            bool literalBefore = false;
            for (int i = 0; i <= text.Length; i++)
            {
                int end = i < text.Length ? Opaque(text, i) : -1;
                if (end < 0 && i < text.Length)
                    continue;
                string code = text.Substring(start, i - start);
                bool literalAfter = end > 0 && text[i] == '\'';
                bool before = literalBefore;
                code = Plus.Replace(code, plus => (before && code.Substring(0, plus.Index).Trim().Length == 0)
                    || (literalAfter && code.Substring(plus.Index + 1).Trim().Length == 0) ? "||" : "+");
                result.Append(code);
                if (end > 0)
                {
                    result.Append(text, i, end - i);
                    literalBefore = text[i] == '\'';
                    i = end - 1;
                }
                start = i + 1;
            }
            return result.ToString();
        }

        /// <summary>
        /// Присоединяет к соединению базу database - файл с ее именем и расширением своего файла рядом с ним (один раз).
        /// </summary>
        internal static void Attach(SqliteConnection connection, string dataSource, HashSet<string> attached, string database)
        {
            if (attached.Contains(database))
                return;
            string file = Path.Combine(Path.GetDirectoryName(dataSource), database + Path.GetExtension(dataSource));
            if (!File.Exists(file))
                throw new InvalidOperationException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            using (var attach = connection.CreateCommand())
            {
                attach.CommandText = "attach database @file as \"" + database + "\"";
                attach.Parameters.Add(new SqliteParameter("@file", file));
                attach.ExecuteNonQuery();
            }
            attached.Add(database);
        }

        internal static Exception MissingValue()
        {
            return new InvalidOperationException("Отсутствует значение для одного или нескольких требуемых параметров.");
        }

        /// <summary>
        /// Конец литерала '...', имени [...] или комментария /*...*/, который начинается в позиции i; -1 - там их нет.
        /// </summary>
        internal static int Opaque(string text, int i)
        {
            char c = text[i];
            int end;
            if (c == '\'')
            {
                end = i + 1;
                while (end < text.Length && (text[end] != '\'' || (end + 1 < text.Length && text[end + 1] == '\'')))
                    end += text[end] == '\'' ? 2 : 1;
                return Math.Min(end + 1, text.Length);
            }
            if (c == '[')
            {
                end = text.IndexOf(']', i) + 1;
                return end == 0 ? text.Length : end;
            }
            if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
            {
                end = text.IndexOf("*/", i + 2);
                return end < 0 ? text.Length : end + 2;
            }
            return -1;
        }

        /// <summary>
        /// Заменяет маркеры параметров ("?" и "@имя") на параметры SQLite, а литералы Jet - на литералы SQLite.
        /// Позиционные значения (values) идут по порядку маркеров, повтор имени берет то же значение;
        /// именованные (named) - по имени.
        /// </summary>
        internal static string Bind(string text, List<object> values, Dictionary<string, object> named, SqliteCommand command)
        {
            var result = new StringBuilder();
            var positions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int end = i + 1;
                int opaque = Opaque(text, i);
                if (opaque > 0)
                {
                    end = opaque;
                    string token = text.Substring(i, end - i);
                    Guid guid;
                    if (c == '\'' && token.Length > 4 && token[1] == '{' && Guid.TryParse(token.Substring(1, token.Length - 2), out guid))
                        token = "'" + guid.ToString() + "'";
                    result.Append(token);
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

    /// <summary>
    /// Строки SQLite, у которых целые (Int64) читаются как Int32, если помещаются; остальные типы - по объявленным
    /// типам столбцов (Mono.Data.Sqlite: int, bit, datetime, guid, image...).
    /// </summary>
    internal class JetDataReader : DbDataReader
    {
        protected readonly DbDataReader Inner;

        internal JetDataReader(DbDataReader inner)
        {
            Inner = inner;
        }

        public override Type GetFieldType(int ordinal)
        {
            Type type = Inner.GetFieldType(ordinal);
            return type == typeof(long) ? typeof(int) : type;
        }

        public override object GetValue(int ordinal) { return JetSql.ToInt32(Inner.GetValue(ordinal)); }

        public override int GetValues(object[] values)
        {
            int count = Inner.GetValues(values);
            for (int i = 0; i < count; i++)
                values[i] = JetSql.ToInt32(values[i]);
            return count;
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(Inner.GetValue(ordinal)); }
        public override int Depth { get { return Inner.Depth; } }
        public override int FieldCount { get { return Inner.FieldCount; } }
        public override bool HasRows { get { return Inner.HasRows; } }
        public override bool IsClosed { get { return Inner.IsClosed; } }
        public override int RecordsAffected { get { return Inner.RecordsAffected; } }
        public override bool GetBoolean(int ordinal) { return Inner.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return Inner.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return Inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return Inner.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return Inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return Inner.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return Inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Inner.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return Inner.GetDouble(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override float GetFloat(int ordinal) { return Inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return Inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Inner.GetInt16(ordinal); }
        public override long GetInt64(int ordinal) { return Inner.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return Inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return Inner.GetOrdinal(name); }
        public override string GetString(int ordinal) { return Inner.GetString(ordinal); }
        public override bool IsDBNull(int ordinal) { return Inner.IsDBNull(ordinal); }
        public override bool NextResult() { return Inner.NextResult(); }
        public override bool Read() { return Inner.Read(); }
        public override DataTable GetSchemaTable() { return Inner.GetSchemaTable(); }
        public override void Close() { Inner.Close(); }
    }

    /// <summary>
    /// Соединение замен OleDb и SqlClient: файл SQLite из Data Source строки подключения; другая база, названная в SQL
    /// (база..таблица), - файл с ее именем рядом, присоединенный при первом упоминании (Prefix).
    /// </summary>
    public abstract class JetConnection : DbConnection
    {
        private string connectionString;
        private readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal SqliteConnection Inner;

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>Файл базы данных (Data Source строки подключения) в файловой системе этой машины.</summary>
        public override string DataSource { get { return JetSql.DataSource(connectionString); } }

        public override string Database { get { return Path.GetFileNameWithoutExtension(DataSource); } }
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

        /// <summary>Префикс таблицы базы database: у своей базы пустой, у другой - "database." (файл присоединяется).</summary>
        internal string Prefix(string database)
        {
            if (string.Equals(database, Database, StringComparison.OrdinalIgnoreCase))
                return "";
            JetSql.Attach(Inner, DataSource, attached, database);
            return database + ".";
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

    /// <summary>
    /// Команда замен OleDb и SqlClient: выполняет свой текст, переведенный в команду SQLite (Translate), в транзакции команды.
    /// </summary>
    public abstract class JetCommand : DbCommand
    {
        private JetTransaction transaction;

        protected JetCommand()
        {
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.Both;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        /// <summary>Транзакция команды; завершенная (Commit/Rollback), как у команд .NET, не возвращается</summary>
        protected override DbTransaction DbTransaction
        {
            get
            {
                if (transaction != null && transaction.IsCompleted)
                    transaction = null;
                return transaction;
            }
            set { transaction = (JetTransaction)value; }
        }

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

        /// <summary>Команда SQLite соединения inner в транзакции этой команды</summary>
        internal SqliteCommand CreateInner(SqliteConnection inner)
        {
            SqliteCommand command = inner.CreateCommand();
            if (DbTransaction != null)
                command.Transaction = transaction.Inner;
            return command;
        }

        internal abstract SqliteCommand Translate();
    }

    /// <summary>Транзакция замен OleDb и SqlClient (транзакция SQLite); завершенная (Commit/Rollback) - без соединения</summary>
    internal class JetTransaction : DbTransaction
    {
        private readonly DbConnection connection;
        internal readonly SqliteTransaction Inner;

        internal JetTransaction(DbConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal bool IsCompleted { get; private set; }

        protected override DbConnection DbConnection { get { return IsCompleted ? null : connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        public override void Commit() { Inner.Commit(); IsCompleted = true; }
        public override void Rollback() { Inner.Rollback(); IsCompleted = true; }
    }

    /// <summary>Параметр команды замен OleDb и SqlClient</summary>
    public class JetParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { }

        public JetParameter()
        {
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }
    }

    /// <summary>Параметры команды замен OleDb и SqlClient</summary>
    public class JetParameterCollection : DbParameterCollection
    {
        protected readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return items; } }
        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
        public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName) { return items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { items.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
    }
}
