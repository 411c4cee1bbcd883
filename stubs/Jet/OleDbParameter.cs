// Stand-in for System.Data.OleDb parameters (Jet 4.0 provider): see OleDbConnection.cs.
// Jet binds parameters by position; names are ignored.
using Campus.Stubs.Jet;

namespace System.Data.OleDb
{
    internal enum OleDbType
    {
        Binary,
        Boolean,
        Date,
        Decimal,
        Guid,
        Integer,
        Single,
        WChar
    }

    internal sealed class OleDbParameter : JetParameter
    {
        public OleDbType OleDbType { get; set; }
    }

    internal sealed class OleDbParameterCollection : JetParameterCollection
    {
    }
}
