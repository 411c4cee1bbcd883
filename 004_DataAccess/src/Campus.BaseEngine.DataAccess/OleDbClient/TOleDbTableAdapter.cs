/*
 * OLE DB table adapter that adds nothing to TDbTableAdapter. Its constructor passes the table and
 * database on, and the table must have a primary key.
 */
using System.Data;
using System.Data.OleDb;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.DataAccess.OleDbClient {
  public class TOleDbTableAdapter : TDbTableAdapter {
    protected internal TOleDbTableAdapter(DataTable Table, TDbDataBase DataBase) : base(Table, DataBase) { }
  }
}
