// Stand-in for System.Data.SqlClient.SqlCommand: see SqlConnection.cs. Runs T-SQL on the SQLite files, translated:
// db..table and db.dbo.table -> db.table (the database attached) or just table for the connection's own database and
// (nolock) and with (nolock) dropped, as by the Jet stand-in (JetSql.ServerNames); isnull( -> ifnull(; "+" beside a string literal -> "||" (JetSql.Concatenation); select top n ... -> select ... limit n (a statement's own
// TOP, JetSql.Top); "declare @t table (...)" -> a temp table, "insert t" -> "insert into t"; N'...' -> '...'; newid() -> a
// random GUID text; a batch with scalar variables (declare @x type [= value], set, select @x = ... from, if ... begin ... end)
// runs its control statements one by one over a temp row of the variables (Batch); a procedure name as the first word
// of the text is a procedure call without exec; the statements of one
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
using System.Linq;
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
    sealed class SqlCommand : JetCommand
    {
        private readonly SqlParameterCollection parameters = new SqlParameterCollection();

        public SqlCommand()
            : this(null, null)
        {
        }

        internal SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public new SqlConnection Connection { get; set; }
        public new SqlParameterCollection Parameters { get { return parameters; } }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbParameter CreateDbParameter() { return new SqlParameter(); }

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
        private static readonly Regex IsNull = new Regex(@"\bisnull\s*\(", Options);
        private static readonly Regex TableVariable = new Regex(@"\bdeclare\s+@(\w+)\s+table\b", Options);
        private static readonly Regex Insert = new Regex(@"\binsert\s+(?!into\b)", Options);
        private static readonly Regex Boundary = new Regex(@"[();]|\b(select|insert)\b", Options);
        private static readonly Regex Exec = new Regex(@"^\s*exec(ute)?\s+([\w.\[\]]+)\s*(.*?)[\s;]*$", Options);
        private static readonly Regex BareProcedure = new Regex(@"^\s*(?!(select|insert|update|delete|with|declare|create|drop|alter|set|if|begin|exec|execute)\b)\w+(\.\w*)*\s+[@'N\d-]", Options);
        private static readonly Regex SelectContinues = new Regex(@"(\b(union|all|except|intersect)|^\s*insert\s+into\s+[^\s(]+(\s*\([^()]*\))?)\s*$", Options);

        /// <summary>Инструкции T-SQL в виде команды SQLite с привязанными по именам значениями параметров.</summary>
        internal override SqliteCommand Translate()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");

            SqliteCommand command = CreateInner(Connection.Inner);
            // процедура первой инструкцией пакета - и без exec ("pr_Name 'arg'"), как в T-SQL
            Match exec = Exec.Match(CommandType == CommandType.StoredProcedure || BareProcedure.IsMatch(CommandText ?? "") ? "exec " + CommandText : CommandText ?? "");
            if (exec.Success)
            {
                // [база.][dbo.]имя: сохраненный запрос своей базы или присоединенной
                string[] name = exec.Groups[2].Value.Replace("[", "").Replace("]", "").Split('.');
                string schema = name.Length > 2 ? Connection.Prefix(name[0]) : "";
                command.CommandText = JetSql.SavedQuery(command, schema, name[name.Length - 1], exec.Groups[3].Value, null, parameters.Values(), Connection.Prefix);
                return command;
            }

            // литералы, имена [...] и комментарии не переводятся: на время перевода они заменены метками
            string source = JetSql.ServerNames(JetSql.Concatenation(CommandText ?? ""), Connection.Prefix);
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

            string text = code.ToString();
            text = IsNull.Replace(text, "ifnull(");
            foreach (Match declare in TableVariable.Matches(text))
            {
                string table = Hide("[@" + declare.Groups[1].Value + "]", hidden);
                text = text.Replace(declare.Value, "drop table if exists temp." + table + "; create temp table " + table);
                text = Regex.Replace(text, "@" + declare.Groups[1].Value + @"\b", "temp." + table, Options);
            }
            text = Insert.Replace(text, "insert into ");
            text = NewId.Replace(UnicodeLiteral.Replace(text, ""), NewGuid);
            if (ScalarDeclare.IsMatch(text))
                text = Batch(text, hidden, command);

            var statements = new StringBuilder();
            foreach (string statement in Split(text))
                if (statement.Trim().Length > 0)
                    statements.Append(JetSql.Top(Hidden.Replace(statement, index => hidden[int.Parse(index.Groups[1].Value)]).Trim())).Append(";\n");

            command.CommandText = JetSql.Bind(statements.ToString(), null, parameters.Values(), command);
            return command;
        }

        private static readonly Regex UnicodeLiteral = new Regex(@"(?<!\w)N(?=\x01)", Options);
        private static readonly Regex NewId = new Regex(@"\bnewid\s*\(\s*\)", Options);
        private const string NewGuid = "lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";
        private static readonly Regex ScalarDeclare = new Regex(@"\bdeclare\s+@\w+\s+(?!table\b)\w", Options);
        private static readonly Regex BatchBoundary = new Regex(@"[();]|\b(select|insert|update|delete|declare|if|begin|end|case|set(?=\s+@))\b", Options);
        private static readonly Regex Control = new Regex(@"^(declare|set|if|begin|end)\b|^select\s+(top\s+\d+\s+)?@\w+\s*=", Options);
        private static readonly Regex Declaration = new Regex(@"^@(\w+)\s+(\w+(\s*\([^)]*\))?)\s*(=\s*(.*))?$", Options);
        private static readonly Regex Assignment = new Regex(@"^(set|select\s+(top\s+\d+\s+)?)\s*(@\w+\s*=.*?)(\s+from\s+(.*))?$", Options);
        private static readonly Regex VariablesOnly = new Regex(@"^select\s+@\w+(\s*,\s*@\w+)*$", Options);
        private static readonly Regex Variable = new Regex(@"@(\w+)", Options);
        private const string Variables = "temp.[@vars]";

        /// <summary>
        /// Пакет T-SQL со скалярными переменными: declare @x тип [= значение], set @x = ..., select [top n] @x = ... from ...,
        /// if условие begin ... end (или одна инструкция). Переменные - столбцы единственной строки временной таблицы "@vars"
        /// с объявленными типами (значения читаются с этими типами); инструкции до последней управляющей выполняются здесь
        /// по порядку, остаток пакета (select результата) возвращается для команды.
        /// </summary>
        private string Batch(string text, List<string> hidden, SqliteCommand command)
        {
            var items = new List<string>();
            int depth = 0, cases = 0, start = 0;
            foreach (Match boundary in BatchBoundary.Matches(text))
            {
                string word = boundary.Value.ToLowerInvariant(), before = text.Substring(start, boundary.Index - start);
                if (word == "(" || word == ")")
                    depth += word == "(" ? 1 : -1;
                else if (word == "case" || (word == "end" && cases > 0))
                    cases += word == "case" ? 1 : -1;
                else if (depth == 0 && (word == ";" || (before.Trim().Length > 0 && !(word == "select" && SelectContinues.IsMatch(before)))))
                {
                    items.Add(before.Trim());
                    start = word == ";" ? boundary.Index + 1 : boundary.Index;
                }
            }
            items.Add(text.Substring(start).Trim());
            items.RemoveAll(item => item.Length == 0);

            var variables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Run(command, hidden, "drop table if exists " + Variables, false);
            int last = items.FindLastIndex(item => Control.IsMatch(item));
            for (int i = 0; i <= last; )
                i = Step(items, i, true, variables, hidden, command);
            return string.Join(";\n", items.GetRange(last + 1, items.Count - last - 1).ConvertAll(item => Substitute(item, variables)).ToArray());
        }

        /// <summary>Инструкция пакета (блок begin ... end, if - со следующей инструкцией); run - выполнять ли. Возвращает индекс следующей.</summary>
        private int Step(List<string> items, int i, bool run, HashSet<string> variables, List<string> hidden, SqliteCommand command)
        {
            string item = items[i];
            if (Regex.IsMatch(item, @"^begin\b", Options))
            {
                for (i++; !Regex.IsMatch(items[i], @"^end\b", Options); )
                    i = Step(items, i, run, variables, hidden, command);
                return i + 1;
            }
            if (Regex.IsMatch(item, @"^if\b", Options))
                return Step(items, i + 1, run && Convert.ToInt32(Run(command, hidden, "select case when (" + Substitute(item.Substring(2), variables) + ") then 1 else 0 end", true)) == 1,
                    variables, hidden, command);
            if (!run)
                return i + 1;

            Match assignment = Assignment.Match(item);
            if (item.StartsWith("declare", StringComparison.OrdinalIgnoreCase))
                foreach (string part in Arguments(item.Substring(7)))
                {
                    Match declaration = Declaration.Match(part.Trim());
                    if (variables.Count == 0)
                    {
                        Run(command, hidden, "create temp table [@vars] ([@] int)", false);
                        Run(command, hidden, "insert into " + Variables + " values (0)", false);
                    }
                    Run(command, hidden, "alter table " + Variables + " add column [" + declaration.Groups[1].Value + "] " + declaration.Groups[2].Value, false);
                    variables.Add(declaration.Groups[1].Value);
                    if (declaration.Groups[5].Success)
                        Run(command, hidden, "update " + Variables + " set [" + declaration.Groups[1].Value + "] = (" + Substitute(declaration.Groups[5].Value, variables) + ")", false);
                }
            else if (assignment.Success)
            {
                // select @x = выражение from ...: значение первой строки; нет строк - переменная не меняется
                string from = assignment.Groups[4].Success ? " from " + Substitute(assignment.Groups[5].Value, variables) : "";
                var sets = Arguments(assignment.Groups[3].Value).ConvertAll(part =>
                {
                    int equals = part.IndexOf('=');
                    return "[" + part.Substring(0, equals).Trim().TrimStart('@') + "] = (select " + Substitute(part.Substring(equals + 1), variables) + from + " limit 1)";
                });
                Run(command, hidden, "update " + Variables + " set " + string.Join(", ", sets.ToArray()) + (from.Length > 0 ? " where exists (select 1" + from + ")" : ""), false);
            }
            else
                Run(command, hidden, JetSql.Top(Substitute(item, variables)), false);
            return i + 1;
        }

        /// <summary>Переменные пакета в тексте: select одних переменных - строка "@vars", иначе подзапросы к ней.</summary>
        private static string Substitute(string text, HashSet<string> variables)
        {
            if (VariablesOnly.IsMatch(text.Trim()))
                return "select " + string.Join(", ", Variable.Matches(text).Cast<Match>().Select(v => "[" + v.Groups[1].Value + "]").ToArray()) + " from " + Variables;
            return Variable.Replace(text, v => variables.Contains(v.Groups[1].Value) ? "(select [" + v.Groups[1].Value + "] from " + Variables + ")" : v.Value);
        }

        /// <summary>Части списка через запятую вне скобок.</summary>
        private static List<string> Arguments(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '(' || text[i] == ')')
                    depth += text[i] == '(' ? 1 : -1;
                else if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            parts.Add(text.Substring(start));
            return parts;
        }

        /// <summary>Инструкция пакета на соединении команды (в ее транзакции) с параметрами команды.</summary>
        private object Run(SqliteCommand command, List<string> hidden, string text, bool scalar)
        {
            using (var statement = Connection.Inner.CreateCommand())
            {
                statement.Transaction = command.Transaction;
                statement.CommandText = JetSql.Bind(Hidden.Replace(text, index => hidden[int.Parse(index.Groups[1].Value)]), null, parameters.Values(), statement);
                return scalar ? statement.ExecuteScalar() : statement.ExecuteNonQuery();
            }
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
