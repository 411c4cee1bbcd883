// Stand-in for the rows that the Jet 4.0 OLE DB provider returns: see OleDbConnection.cs.
// Jet has no 64-bit integers: an integer column of SQLite is read as Long (Int32) (JetDataReader, JetSql.cs).
using System;
using System.Collections.Generic;
using System.Data.Common;
using Campus.Stubs.Jet;

namespace System.Data.OleDb
{
    internal sealed class OleDbDataReader : JetDataReader
    {
        private readonly ICollection<string> binaryColumns;

        /// <param name="binaryColumns">Столбцы-литералы 0x.., которые Jet отдает как двоичные и при пустой выборке.</param>
        internal OleDbDataReader(DbDataReader inner, ICollection<string> binaryColumns)
            : base(inner)
        {
            this.binaryColumns = binaryColumns;
        }

        public override Type GetFieldType(int ordinal)
        {
            if (Inner.GetFieldType(ordinal) == typeof(object) && binaryColumns.Contains(Inner.GetName(ordinal)))
                return typeof(byte[]);
            return base.GetFieldType(ordinal);
        }
    }
}
