// Stand-in for System.Data.SqlClient parameters: see SqlConnection.cs. SQL Server binds them by name (@name).
// Public with the command (SQLCLIENT_PUBLIC): the players (021, 022) add them to a command of TDbManager (Parameters.Add(name, SqlDbType[, size])).
using System;
using System.Collections.Generic;
using System.Data.Common;
using Campus.Stubs.Jet;

namespace System.Data.SqlClient
{
#if SQLCLIENT_PUBLIC
    public
#else
    internal
#endif
    sealed class SqlParameter : JetParameter
    {
        public SqlDbType SqlDbType { get; set; }
    }

#if SQLCLIENT_PUBLIC
    public
#else
    internal
#endif
    sealed class SqlParameterCollection : JetParameterCollection
    {
        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter { ParameterName = parameterName, Value = value };
            items.Add(parameter);
            return parameter;
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType)
        {
            return Add(parameterName, sqlDbType, 0);
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size)
        {
            var parameter = new SqlParameter { ParameterName = parameterName, SqlDbType = sqlDbType, Size = size };
            items.Add(parameter);
            return parameter;
        }

        /// <summary>Значения по именам параметров ("@" в начале имени добавляется, если его нет).</summary>
        internal Dictionary<string, object> Values()
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DbParameter parameter in items)
                values[parameter.ParameterName.StartsWith("@") ? parameter.ParameterName : "@" + parameter.ParameterName] = parameter.Value;
            return values;
        }
    }
}
