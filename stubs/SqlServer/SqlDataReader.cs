// Stand-in for System.Data.SqlClient.SqlDataReader: see SqlConnection.cs. Rows of the SQLite statements, one result
// per statement (NextResult); values by the declared types of the columns as SQL Server gives them (Mono.Data.Sqlite:
// int -> Int32, bit -> Boolean, datetime -> DateTime, guid/uniqueidentifier -> Guid, varbinary/image -> Byte[],
// decimal -> Decimal), and integers of expressions (count(*), max(...)) as Int32 (JetDataReader, JetSql.cs).
using System.Data.Common;
using Campus.Stubs.Jet;

namespace System.Data.SqlClient
{
    internal sealed class SqlDataReader : JetDataReader
    {
        internal SqlDataReader(DbDataReader inner)
            : base(inner)
        {
        }
    }
}
