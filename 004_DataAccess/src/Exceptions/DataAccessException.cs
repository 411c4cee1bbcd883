/*
 * Defines the exceptions this layer throws: DataAccessException forwards a message, up to two
 * arguments and an optional inner exception to TracedException, and the internal
 * UpdateRowException also keeps the DataRow whose update failed.
 */
using Campus.BaseEngine.DataAccess.Resources;
using Campus.BaseEngine.Utils;
using System;
using System.Data;

namespace Campus.BaseEngine.DataAccess.Exceptions {
  public class DataAccessException : TracedException {
    public DataAccessException(string Message, object arg1)
      : base(Message, arg1) {
    }

    public DataAccessException(string Message, object arg1, Exception ex)
      : base(Message, arg1, ex) {
    }

    public DataAccessException(string Message, object arg1, object arg2)
      : base(Message, arg1, arg2) {
    }

    public DataAccessException(string Message, object arg1, object arg2, Exception ex)
      : base(Message, arg1, arg2, ex) {
    }

    public DataAccessException(string Message)
      : base(Message) {
    }

    public DataAccessException(string Message, Exception ex)
      : base(Message, ex) {
    }
  }

  internal class UpdateRowException : TracedException {
    #region Comments
    /// <summary>
    /// Свойство Row возвращает строку, при обновлении которой возникла ошибка
    /// </summary>
    #endregion
    private DataRow _Row;
    public DataRow Row {
      get { return _Row; }
    }

    /// <summary>
    /// The message is formatted from a resource string with the row's table name before the row is
    /// stored, so Row must be non-null and attached to a table.
    /// </summary>
    public UpdateRowException(DataRow Row, Exception ParentException)
      : base(String.Format(rsErrors.msgDbTableAdapter_RowUpdateError
        , Row.Table.TableName), ParentException) {
      _Row = Row;
    }

    public override string ToString() {
      return base.ToString();
    }
  }
}
