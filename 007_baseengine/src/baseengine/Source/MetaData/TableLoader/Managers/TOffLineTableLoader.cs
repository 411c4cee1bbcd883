/*
 * Serves table-loader calls from the base class's in-memory DataTable, and none of these overrides
 * query the database. Lookups use Rows.Find by key values and Select by filter and sort, and
 * ReloadData does nothing. Each save path raises onSaveNeeded so that a subscriber can persist the
 * data. The view-aware SaveRow calls AcceptChanges on the row before raising the event.
 */
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using System;
using System.Collections.Generic;
using System.Data;

namespace Campus.BaseEngine.MetaData.TableLoader
{
    public class TOffLineTableLoader : TMetaDataTableLoader
    {
        public TOffLineTableLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager, TEntityRow entityRow, IServiceProvider serviceProvider) : base(table, dataLoader, dbManager, entityRow, serviceProvider)
        { }
        

        public override ItemType GetItem<ItemType>(object[] IDs)
        {
            // Rows.Find needs a primary key on the table, with one value in IDs per key column. It
            // returns null when no row matches.
            return (ItemType)(Object)base.table.Rows.Find(IDs);
        }

        public override void ReloadData(Boolean DoLoadDataFromDB)
        {

        }

        public override ItemType[] GetItems<ItemType>(String Filter, String Sort, List<DataRow> ReadyRows, Boolean _DoLoadChild)
        {
            // Select returns DataRow[], so the cast only succeeds when ItemType[] is compatible
            // with that. ReadyRows and _DoLoadChild are ignored.
            return (ItemType[])(Object)base.table.Select(Filter, Sort);
        }

        public override void SaveRow(DataRow DataItem, Boolean DoSaveChildRows, List<DataRow> ReadyRows)
        {
            // When onSaveNeeded has no subscriber, this override does nothing.
            if (onSaveNeeded != null)
            {
                onSaveNeeded(this, null);
            }
         }

        public override void SaveRow(DataRow DataItem, TEntityView EntityView, Boolean DoSaveChilds, List<DataRow> ReadyRows)
        {
            this.AcceptChanges(DataItem);
            if (onSaveNeeded != null)
            {
                onSaveNeeded(this, null);
            }            
        }

        public override void DoActionsAfterUpdate(DataRow DataItem, List<DataRow> ReadyRows, Boolean DoSaveChilds)
        {
            if (onSaveNeeded != null)
            {
                onSaveNeeded(this, null);
            }
        }

        public event EventHandler onSaveNeeded;



    }
}
