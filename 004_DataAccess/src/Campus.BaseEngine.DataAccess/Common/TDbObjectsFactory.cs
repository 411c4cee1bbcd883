/*
 * Abstract base for provider-specific factories that create the ADO.NET pieces a database needs:
 * table adapters, data adapters, commands, parameters, query builders and connections. Each
 * factory is tied to the one TDbDataBase given to its constructor, which must not be null.
 * Subclasses supply the objects, and the value-based CreateParameter is built on their typed
 * overload.
 */
using System;
using System.Data;
using System.Data.Common;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.DataAccess.Common {
  public abstract class TDbObjectsFactory : IObjectsFactory {
    public abstract ITableAdapter CreateTableAdapter(DataTable Table);
    
    public abstract DbDataAdapter CreateDataAdapter();
    
    public abstract DbCommand CreateCommand();
    
    public virtual DbParameter CreateParameter(string parameterName, object ParamValue, ParameterDirection parameterDirection) {
      // The type comes from the value's runtime type and the size is 0, so ParamValue must not be
      // null. For example, 5 gives an Int32 parameter whose value is then set to 5.
      DbParameter _Parameter = CreateParameter(parameterName, ParamValue.GetType(), parameterDirection,0);
      _Parameter.Value = ParamValue;
      return _Parameter;
    }

    public abstract DbParameter CreateParameter(string parameterName, Type ColumnType, ParameterDirection parameterDirection, int Size);

    public abstract IQueryBuilder CreateQueryBuilder(EQueryType QueryType);

    public abstract DbConnection CreateConnection(string ConnectionString);

    internal TDbObjectsFactory(TDbDataBase DataBase) {
      ParamMissedException.CheckParam(DataBase, "Ctor", "DataBase");
      _DataBase = DataBase;
    }

    public TDbDataBase DataBase {
      get {
        return _DataBase;
      }
    }

    private TDbDataBase _DataBase;
  }
}
