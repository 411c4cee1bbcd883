/*
 * Delegate signature for handlers that receive a database and its transaction.
 */
using System.Data.Common;

namespace Campus.BaseEngine.DataAccess.Common
{
    public delegate void OnTransactionEvent(IDataBase DataBase, DbTransaction transaction);
}
