// Stand-in for System.Data.SqlClient parameters: see SqlConnection.cs. SQL Server binds them by name (@name).
using System;
using System.Collections.Generic;
using System.Data.Common;
using Campus.Stubs.Jet;

namespace System.Data.SqlClient
{
    internal sealed class SqlParameter : JetParameter
    {
    }

    internal sealed class SqlParameterCollection : JetParameterCollection
    {
        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter { ParameterName = parameterName, Value = value };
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
