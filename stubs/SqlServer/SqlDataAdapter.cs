// Stand-in for System.Data.SqlClient.SqlDataAdapter: see SqlConnection.cs. The select command of the text;
// TableMappings and Fill come from DbDataAdapter (one table per result: "Table", "Table1", ...).
using System.Data.Common;

namespace System.Data.SqlClient
{
    internal sealed class SqlDataAdapter : DbDataAdapter
    {
        public SqlDataAdapter()
        {
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }
    }
}
