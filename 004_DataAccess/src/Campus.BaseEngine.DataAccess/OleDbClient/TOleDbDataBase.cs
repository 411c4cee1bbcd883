/*
 * OLE DB form of TDbDataBase. Its ObjectFactory is a TOleDbObjectsFactory created on first access
 * and reused afterwards, so this database gets all of its OLE DB objects from that one factory.
 */
using System.Data.OleDb;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.DataAccess.OleDbClient {
  public class TOleDbDataBase : TDbDataBase {
    private IObjectsFactory _ObjectsFactory;
    public override IObjectsFactory ObjectFactory {
      get {
        if (_ObjectsFactory == null)
          _ObjectsFactory = new TOleDbObjectsFactory(this);
        return _ObjectsFactory;
      }
    }
    protected internal TOleDbDataBase(IDbManager DataManager, string ConnectionString, string DataBaseName)
      : base(DataManager, ConnectionString, DataBaseName) {
    }
  }
}
