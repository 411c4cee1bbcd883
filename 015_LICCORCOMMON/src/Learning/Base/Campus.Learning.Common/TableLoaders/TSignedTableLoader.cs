/*
 * Loads rows for a table whose rows carry a Hash column, serving them from memory when possible
 * and passing freshly loaded rows through TInnerRowGuard.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common.TableLoaders
{
    public class TSignedTableLoader: TSimpleTableLoader
    {
        public TSignedTableLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager) : base(table, dataLoader, dbManager) { }

        public override ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows, bool _DoLoadChild)
        {
            // Current rows already in the table that match the filter are returned as they are,
            // without calling the base loader.
            DataRow[] rows = table.Select(Filter, Sort, DataViewRowState.CurrentRows);
            if (rows.Length > 0)
                return (ItemType[])(object)rows;

            rows = (DataRow[])(object)base.GetItems<ItemType>(Filter, Sort, ReadyRows, _DoLoadChild);
            foreach (DataRow r in rows)
            {
                // Each newly loaded row goes to TInnerRowGuard.Restore with the Hash column and a
                // key made from its first primary key column, so the table must have a primary
                // key.
                TInnerRowGuard.Restore(r, table.Columns["Hash"], TInnerRowGuard.GetKey(r[table.PrimaryKey[0].ColumnName].ToString()));
            }
            return (ItemType[])(object)rows;
        }
    }
}
