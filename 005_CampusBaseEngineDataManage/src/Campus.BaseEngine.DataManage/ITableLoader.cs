using System;
using System.Data;
using System.Collections.Generic;
using Campus.BaseEngine.DataAccess;

namespace Campus.BaseEngine.DataManage
{
    /// <summary>
    /// Loader bound to one DataTable. Overloads that take ReadyRows share that list across a
    /// recursive walk of related tables. A row already in it counts as handled, which stops cycles
    /// between parent and child relations.
    /// </summary>
    public interface ITableLoader
    {
        DataTable table { get; }
        IDataLoadersManager DataLoader { get; }
        IDbManager dbManager { get; }

        string DataBaseName { get; set; }

        ItemType GetItem<ItemType>(object ID) where ItemType : DataRow;
        DataRow GetItem(object ID);
        /// <summary>
        /// IDs are taken in primary key column order, one per key column.
        /// </summary>
        ItemType GetItem<ItemType>(object[] IDs) where ItemType : DataRow;
        DataRow[] GetItems(string Filter);
        ItemType[] GetItems<ItemType>(string Filter) where ItemType : DataRow;
        ItemType[] GetItems<ItemType>(string Filter, string Sort) where ItemType : DataRow;
        ItemType[] GetItems<ItemType>(string Filter, List<DataRow> ReadyRows) where ItemType : DataRow;
        ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows) where ItemType : DataRow;
        /// <summary>
        /// If _DoLoadChild is false, child tables are not queried for the returned rows.
        /// </summary>
        ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows, bool _DoLoadChild) where ItemType : DataRow;

        /// <summary>
        /// True when the table is small enough to be loaded whole at start-up.
        /// </summary>
        bool AllowStartUpFullLoad { get; }

        /// <summary>
        /// Подгружает в таблицу связанные родительские данные
        /// </summary>
        /// <param name="row">строка, по которой отслеживаем cвязанные строки в родительских таблицах.</param>
        void LoadParentRows(DataRow row);
        /// <summary>
        /// Подгружает в таблицу связанные родительские данные
        /// </summary>
        /// <param name="row">строка, по которой отслеживаем cвязанные строки в родительских таблицах.</param>
        /// <param name="ReadyRows">список уже обработанных строк</param>
        void LoadParentRows(DataRow row, List<DataRow> ReadyRows);

        //Сохраняет в датасете изменения, заливает в базу
        void SaveRow(DataRow DataItem);
        void SaveRow(DataRow DataItem, List<DataRow> ReadyRows);
        void SaveRow(DataRow DataItem, bool DoSaveChilds);
        /// <summary>
        /// Сохраняет в базу с учетом ReadyRows
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="DoSaveChilds">Если ложь, то обрабка дочерних таблиц пропускается.</param>
        /// <param name="ReadyRows"></param>
        void SaveRow(DataRow DataItem, bool DoSaveChilds, List<DataRow> ReadyRows);
        /// <summary>
        /// Hooks that SaveRow calls around the database write of a row, while its transaction is
        /// still open.
        /// </summary>
        void DoActionsAfterUpdate(DataRow DataItem, List<DataRow> ReadyRows, bool DoSaveChilds);
        void DoActionsBeforeUpdate(DataRow DataItem, List<DataRow> ReadyRows, bool DoSaveChilds);

        void CheckDataItem(DataRow DataItem);
        void RejectChanges(DataRow DataItem);
        void RejectChanges(DataRow DataItem, List<DataRow> ReadyRows);
        bool IsChanged(DataRow DataItem);
        bool IsChanged(DataRow DataItem, List<DataRow> ReadyRows);
        void SaveTable();
        void AcceptChanges(DataRow DataItem);
        void AcceptChanges(DataRow DataItem, List<DataRow> ReadyRows);
        void ReloadData(DataRow row);

        void ReloadData();

        void ReloadData(bool LoadNeeded);

        event EventHandler onRealoadNeeded;
    }
}
