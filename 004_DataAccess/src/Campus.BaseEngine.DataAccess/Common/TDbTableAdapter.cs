using System;
using System.Collections.Generic;
using System.Data;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.DataAccess.Resources;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Campus.BaseEngine.DataAccess.Common {
  public abstract class TDbTableAdapter : ITableAdapter {

    public bool IsInitialized {
      get {
        return _IsInitialized;
      }
      set {
        _IsInitialized = value;
      }
    }

    public DataTable Table {
      get {
        return _Table;
      }
      set {
        _Table = value;
      }
    }

    public TDbDataBase DataBase {
      get {
        return _DataBase;
      }
      set {
        _DataBase = value;
      }
    }

    public bool IsReadOnly {
      get {
        return _IsReadOnly;
      }
      set {
        // Changing the flag clears IsInitialized, so the next call rebuilds the adapter's
        // commands.
        if (_IsReadOnly != value)
          IsInitialized = false;
        _IsReadOnly = value;
      }
    }

    public bool IsRefreshAfterChange {
      get { return _IsRefreshAfterChange; }
      set { if (_IsRefreshAfterChange != value) IsInitialized = false; _IsRefreshAfterChange = value; }
    }

    /// <summary>
    /// These pass through to Adapter, so even reading one creates the data adapter through
    /// DataBase.ObjectFactory, and DataBase must already be set.
    /// </summary>
    public bool AcceptChangesDuringUpdate {
      get { return Adapter.AcceptChangesDuringUpdate; }
      set { Adapter.AcceptChangesDuringUpdate = value; }
    }

    public bool AcceptChangesDuringFill {
      get { return Adapter.AcceptChangesDuringFill; }
      set { Adapter.AcceptChangesDuringFill = value; }
    }

    public bool ContinueUpdateOnError {
      get { return Adapter.ContinueUpdateOnError; }
      set { Adapter.ContinueUpdateOnError = value; }
    }

    public LoadOption FillLoadOption {
      get { return Adapter.FillLoadOption; }
      set { Adapter.FillLoadOption = value; }
    }

    public MissingMappingAction MissingMappingAction {
      get { return Adapter.MissingMappingAction; }
      set { Adapter.MissingMappingAction = value; }
    }

    private bool _IsRefreshAfterChange = true;
    /// <summary>
    /// Holds the rows loaded by the current Fill. It is cleared at the start and end of each Fill,
    /// and its contents are copied out as the result.
    /// </summary>
    private List<DataRow> FillBuffer = new List<DataRow>();

    /// <summary>
    /// Created on first access by the database's object factory and then kept for the life of this
    /// table adapter.
    /// </summary>
    internal virtual System.Data.Common.DbDataAdapter Adapter {
      get {
        if (_Adapter == null)
          _Adapter = DataBase.ObjectFactory.CreateDataAdapter();
        return _Adapter;
      }
    }

    public virtual DataRow[] Fill(string Filter)
    {
        return Fill(Filter, "");
    }
    
    public virtual DataRow[] Fill(string Filter, string Sort) {
      // PrepareAdapter returns true on every path, so the outer finally always detaches the
      // connection.
      bool _ConnectionOpenedLocal = PrepareAdapter();
      // The original select text is kept and restored in the outer finally, so the markers are
      // there again for the next Fill.
      string _commandText = Adapter.SelectCommand.CommandText;
      DataRow[] result;
      try {
        lock (Table) {
          string _filterSql = _commandText;
          if (Filter != "")
              if (_filterSql.IndexOf("/*where*/") > 0)
                  Adapter.SelectCommand.CommandText = _filterSql.Replace("/*where*/", " where " + Filter + "/*where_exists*/");
              else
                  Adapter.SelectCommand.CommandText = _filterSql.Replace("/*where_exists*/", " and " + Filter + "/*where_exists*/");
            
          _filterSql = Adapter.SelectCommand.CommandText;
          if (Sort != "")
              if (_filterSql.IndexOf("/*order*/") > 0)
                  Adapter.SelectCommand.CommandText = _filterSql.Replace("/*order*/", " order by " + Sort + "/*order_exists*/");
              else
                  Adapter.SelectCommand.CommandText = _filterSql.Replace("/*order_exists*/", ", " + Sort + "/*order_exists*/");

          FillBuffer.Clear();
          // Every remaining marker is stripped before execution, so the command holds only SQL.
          Adapter.SelectCommand.CommandText = Regex.Replace(Adapter.SelectCommand.CommandText, "/\\*where\\*/|/\\*where_exists\\*/|/\\*order\\*/|/\\*order_exists\\*/|/\\*Fields\\*/|/\\*group\\*/|/\\*group_exists\\*/", "");

          // Stays true if the connection was already open. It becomes false only when this method
          // opens the connection, and then the inner finally closes it again.
          bool _isOpenned = true;
          try {
            if (Adapter.SelectCommand.Connection.State != ConnectionState.Open) {
              Adapter.SelectCommand.Connection.Open();
              _isOpenned = false;
            }

            System.Data.Common.DbDataReader _reader = Adapter.SelectCommand.ExecuteReader();

            // Computed columns have their expressions removed for the load and are skipped in the
            // row loop. The finally puts the expressions back.
            Dictionary<DataColumn, string> _ColumnExpressions = new Dictionary<DataColumn, string>(Table.Columns.Count);
            foreach (DataColumn Column in Table.Columns)
              if (Column.Expression != "") {
                _ColumnExpressions.Add(Column, Column.Expression);
                Column.Expression = "";
              }

            bool[] _oldColumnsReadOnly = null;

            try {
              // Maps each DataSet column name to its source column name, using the first table
              // mapping, which must exist.
              Dictionary<string, string> _datasetColumnsNames = new Dictionary<string, string>(Adapter.TableMappings[0].ColumnMappings.Count);
              foreach (System.Data.Common.DataColumnMapping _columnMapping in Adapter.TableMappings[0].ColumnMappings)
                _datasetColumnsNames.Add(_columnMapping.DataSetColumn, _columnMapping.SourceColumn);

              FillBuffer = new List<DataRow>(1024);


              DataColumnCollection _dataColumns = Table.Columns;
              // Collects the mapped table columns, keyed by source name, and then drops every one
              // the reader actually returns. What is left are columns absent from the result, and
              // they are added to _ColumnExpressions with an empty expression so the row loop
              // skips them.
              Dictionary<string, DataColumn> _missedColumns = new Dictionary<string, DataColumn>();
              for (int _columnNo = 0; _columnNo < Table.Columns.Count; _columnNo++)
                if (_datasetColumnsNames.ContainsKey(Table.Columns[_columnNo].ColumnName))
                  _missedColumns.Add(_datasetColumnsNames[Table.Columns[_columnNo].ColumnName], Table.Columns[_columnNo]);

              for (int _columnNo = 0; _columnNo < _reader.FieldCount; _columnNo++)
                if (_missedColumns.ContainsKey(_reader.GetName(_columnNo)))
                  _missedColumns.Remove(_reader.GetName(_columnNo));

              foreach (KeyValuePair<string, DataColumn> _missedColumnInfo in _missedColumns)
                if (!_ColumnExpressions.ContainsKey(_missedColumnInfo.Value))
                  _ColumnExpressions.Add(_missedColumnInfo.Value, "");

              object[] values = new object[Table.Columns.Count];
              DataColumn[] primaryKey = Table.PrimaryKey;
              // Holds the reader column name for each table column index. A table column that is
              // neither computed nor missing needs a mapping, because this name is what the loop
              // reads by.
              string[] _columnNames = new string[values.Length];
              for (int i = 0; i < values.Length; i++)
                if (_datasetColumnsNames.ContainsKey(Table.Columns[i].ColumnName))
                  _columnNames[i] = _datasetColumnsNames[Table.Columns[i].ColumnName];

              // Every column is made writable so LoadDataRow can set all values. The original
              // flags are kept and restored in the finally.
              _oldColumnsReadOnly = new bool[Table.Columns.Count];
              for (int i = 0; i < Table.Columns.Count; i++) {
                _oldColumnsReadOnly[i] = Table.Columns[i].ReadOnly;
                Table.Columns[i].ReadOnly = false;
              }

              DateTime _startLoad = DateTime.Now;

              DataRow addedTableRow = null;

              TimeSpan _calcTime = new TimeSpan(0);
              while (_reader.Read()) {
                for (int i = 0; i < values.Length; i++)
                  if (!_ColumnExpressions.ContainsKey(_dataColumns[i]))
                    if (_dataColumns[i].DataType == typeof(Guid))
                      if (_reader[_columnNames[i]] != DBNull.Value)
                        values[i] = new System.Guid(_reader[_columnNames[i]].ToString());
                      else
                        values[i] = DBNull.Value;
                    else
                      values[i] = _reader[_columnNames[i]];

                // Doubles the capacity when the list is nearly full. For example, at capacity 1024
                // with 1023 rows it grows to 2048.
                if ((FillBuffer.Capacity - 1) <= FillBuffer.Count)
                  FillBuffer.Capacity += FillBuffer.Capacity;
                DateTime start = DateTime.Now;
                // LoadDataRow matches existing rows by primary key, which CheckDbAgreement
                // requires. PreserveChanges keeps pending edits on rows already in the table, and
                // any row that comes back Added is accepted so it doesn't look like a pending
                // insert.
                addedTableRow = Table.LoadDataRow(values, LoadOption.PreserveChanges);
                if (addedTableRow.RowState == DataRowState.Added)
                  addedTableRow.AcceptChanges();
                _calcTime += (DateTime.Now).Subtract(start);
                FillBuffer.Add(addedTableRow);
              }

              double _loadTime = DateTime.Now.Subtract(_startLoad).TotalMilliseconds;
              // The trace line records the table, the filter, the row count, the total load time
              // and the part spent inside LoadDataRow, in milliseconds.
              Trace.Write("Загрузка таблицы " + Table.TableName + " запрос '" + Filter + "' Количество записей: '" + FillBuffer.Count + "' Время" + _loadTime + " из них загрузка строки:" + _calcTime.TotalMilliseconds);
            }
            finally {
              _reader.Close();

              // The array is still null if the failure came before the flags were saved, and then
              // nothing is restored.
              if (_oldColumnsReadOnly != null)
                for (int i = 0; i < Table.Columns.Count; i++)
                  Table.Columns[i].ReadOnly = _oldColumnsReadOnly[i];

              // Only real expressions are put back. The empty entries added for missing columns
              // are skipped.
              foreach (KeyValuePair<DataColumn, string> _columnExpression in _ColumnExpressions)
                if (_columnExpression.Value != "")
                  _columnExpression.Key.Expression = _columnExpression.Value;
            }
            // The array is taken here because the outer finally clears FillBuffer.
            result = FillBuffer.ToArray();
          }
          finally {
            if (!_isOpenned)
              Adapter.SelectCommand.Connection.Close();
          }
        }
      }
      catch (ConstraintException ex) {
        throw (ex);
      }
      catch (Exception e) {
        throw new DataAccessException(rsErrors.msgDbTableAdapter_Fill, Table.TableName, Filter, e);
      }
      finally {
        Adapter.SelectCommand.CommandText = _commandText;
        FillBuffer.Clear();
        if (_ConnectionOpenedLocal)
          ReleaseConnection();
      }
      return result;
    }

    private void Table_RowChanged(object sender, DataRowChangeEventArgs e) {
      if (e.Row != null)
        FillBuffer.Add(e.Row);
    }

    /// <summary>
    /// Builds an equality filter from parallel arrays, joined by AND, with each column in square
    /// brackets and single quotes doubled. For example, column Name with value O'Neil gives
    /// [Name]='O''Neil'. Empty arrays give an empty filter and so load without a where clause.
    /// </summary>
    public virtual DataRow[] Fill(DataColumn[] Fields, object[] Values) {
      Utils.ParamMissedException.CheckParam(Fields, "Fill", "Fields");
      Utils.ParamMissedException.CheckParam(Values, "Fill", "Values");
      if (Fields.Length != Values.Length)
        throw new DataAccessException(rsErrors.msgDbTableAdapter_ArraysCountWrong);
      string _Filter = "";
      for (int n = 0; n < Fields.Length; n++)
        _Filter = _Filter + (_Filter == "" ? "" : " AND ") + "[" + Fields[n] + "]" + "='" + Convert.ToString(Values[n]).Replace("'", "''") + "'";

      return Fill(_Filter);
    }

    /// <summary>
    /// Works from a copy of the rows because Table.Rows can change while rows are written, for
    /// instance when an accepted deletion removes a row.
    /// </summary>
    public void Update() {
      DataRow[] _rows = new DataRow[Table.Rows.Count];
      Table.Rows.CopyTo(_rows, 0);
      foreach (DataRow Row in _rows)
        Update(Row);
    }

    /// <summary>
    /// Unchanged rows are skipped. The whole write is wrapped so that any failure surfaces as an
    /// UpdateRowException carrying the row.
    /// </summary>
    public void Update(DataRow row) {
      if (IsReadOnly)
        throw new DataAccessException(rsErrors.msgDbTableAdapter_UpdeteNotAllowed, Table.TableName);
      Utils.ParamMissedException.CheckParam(row, "Update", "row");
      if (row.RowState == DataRowState.Unchanged)
        return;

      try {
        lock (DataBase) {
          lock (Table) {
            PrepareAdapter();

            // AcceptChangesDuringFill is turned off during the write, and the finally restores the
            // saved value.
            bool _AcceptChanges = Adapter.AcceptChangesDuringFill;
            bool _addNew = false;
            if (row.RowState == DataRowState.Added) _addNew = true;
            try {
              Adapter.AcceptChangesDuringFill = false;
              // BeginEdit and EndEdit are skipped for deleted rows, since a DataRow throws when a
              // deleted row is edited.
              if (row.RowState != DataRowState.Deleted)
                row.BeginEdit();
              Adapter.Update(new DataRow[1] { row });
              // A row that was Added is put back into Added state both after a successful write
              // and after a failure.
              if (_addNew) {
                row.AcceptChanges();
                row.SetAdded();
              }
            }
            catch (Exception) {
              if (_addNew) {
                row.AcceptChanges();
                row.SetAdded();
              }
              throw;
            }
            finally {
              if (row.RowState != DataRowState.Deleted)
                row.EndEdit();
              Adapter.AcceptChangesDuringFill = _AcceptChanges;
            }
          }
        }
      }
      catch (Exception e) {
        throw new UpdateRowException(row, e);
      }
      finally {
        // Unlike the other methods, this one always detaches the connection and does not check the
        // PrepareAdapter result.
        ReleaseConnection();
      }
    }

    /// <summary>
    /// The whole array goes to the data adapter in one call, under the table lock only, and any
    /// failure is wrapped with the table name.
    /// </summary>
    public void Update(DataRow[] rows) {
      if (IsReadOnly)
        throw new DataAccessException(rsErrors.msgDbTableAdapter_UpdeteNotAllowed, Table.TableName);
      Utils.ParamMissedException.CheckParam(rows, "Update", "rows");
      bool _ConnectionOpenedLocal = false;
      try {
        lock (Table) {
          _ConnectionOpenedLocal = PrepareAdapter();
          Adapter.Update(rows);
        }
      }
      catch (Exception e) {
        throw new DataAccessException(rsErrors.msgDbTableAdapter_Update, Table.TableName, e);
      }
      finally {
        if (_ConnectionOpenedLocal)
          ReleaseConnection();
      }
    }

    /// <summary>
    /// Table is set before CheckDbAgreement because the check reads it. DataBase is assigned after
    /// the check, so an override still sees it as null.
    /// </summary>
    protected internal TDbTableAdapter(DataTable Table, TDbDataBase DataBase) {
      Utils.ParamMissedException.CheckParam(Table, "Конструктор", "Table");
      Utils.ParamMissedException.CheckParam(DataBase, "Конструктор", "DataBase");
      this.Table = Table;
      CheckDbAgreement();
      this.DataBase = DataBase;
    }

    /// <summary>
    /// The commands are built once, until a flag change clears IsInitialized. After that, every
    /// non-null command is bound to the database connection and current transaction on each call.
    /// </summary>
    private bool PrepareAdapter() {
      if (!IsInitialized)
      {
          DataBase.TableAdapterBuilder.BuildTableAdapter(this);
          _IsInitialized = true;
      }

      if (Adapter.SelectCommand != null)
      {
          Adapter.SelectCommand.Connection = DataBase.Connection;
          Adapter.SelectCommand.Transaction = DataBase.GetTransaction();
      }
      if (Adapter.UpdateCommand != null)
      {
          Adapter.UpdateCommand.Connection = DataBase.Connection;
          Adapter.UpdateCommand.Transaction = DataBase.GetTransaction();
      }
      if (Adapter.InsertCommand != null)
      {
          Adapter.InsertCommand.Connection = DataBase.Connection;
          Adapter.InsertCommand.Transaction = DataBase.GetTransaction();
      }
      if (Adapter.DeleteCommand != null)
      {
          Adapter.DeleteCommand.Connection = DataBase.Connection;
          Adapter.DeleteCommand.Transaction = DataBase.GetTransaction();
      }
      return true;
    }

    /// <summary>
    /// Detaches the connection and transaction from every command, so the adapter holds neither of
    /// them between calls.
    /// </summary>
    private void ReleaseConnection() {
      if (Adapter.SelectCommand != null)
      {
          Adapter.SelectCommand.Connection = null;
          Adapter.SelectCommand.Transaction = null;
      }
      if (Adapter.UpdateCommand != null)
      {
          Adapter.UpdateCommand.Connection = null;
          Adapter.UpdateCommand.Transaction = null;
      }
      if (Adapter.InsertCommand != null)
      {
          Adapter.InsertCommand.Connection = null;
          Adapter.InsertCommand.Transaction = null;
      }
      if (Adapter.DeleteCommand != null)
      {
          Adapter.DeleteCommand.Connection = null;
          Adapter.DeleteCommand.Transaction = null;
      }
    }

    /// <summary>
    /// A primary key is required because Fill matches loaded rows to existing ones by that key.
    /// </summary>
    protected virtual void CheckDbAgreement() {
      if (Table.PrimaryKey.Length == 0)
        throw new DataAccessException(rsErrors.msgDbTableAdapter_PrimaryKeyRequired, Table.TableName);
    }

    private bool _IsInitialized = false;
    private System.Data.ITableMapping _tableMapping;
    private DataTable _Table;
    private System.Data.Common.DbDataAdapter _Adapter;
    private TDbDataBase _DataBase;
    private bool _IsReadOnly = false;
  }
}
