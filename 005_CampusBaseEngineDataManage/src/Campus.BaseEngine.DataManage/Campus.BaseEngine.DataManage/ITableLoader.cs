/*
 * Declares the contract for a component that holds rows in a DataTable and offers lookups by key
 * or filter string, saving, change tracking, reloading, and loading of parent rows. Many
 * operations come in overloads, and one set of them takes an extra List<DataRow> argument. The
 * generic forms restrict the returned type to DataRow subclasses.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Campus.BaseEngine.DataManage
{
    public interface ITableLoader
    {
        DataTable table {get;}



        ItemType GetItem<ItemType>(object ID) 
            where ItemType : DataRow;

       

        DataRow GetItem(object ID);


        /// <summary>
        /// Key values arrive as an object array, where the other GetItem overloads take a single
        /// object.
        /// </summary>
        ItemType GetItem<ItemType>(object[] IDs) 
            where ItemType : DataRow;

        

        void SaveRow(DataRow DataItem);


        void RejectChanges(DataRow DataItem);

        void AcceptChanges(DataRow row);

        DataRow[] GetItems(string Filter);

        ItemType[] GetItems<ItemType>(string Filter)
            where ItemType : DataRow;

        ItemType[] GetItems<ItemType>(string Filter, List<DataRow> ReadyRows)
            where ItemType : DataRow;

        ItemType[] GetItems<ItemType>(string Filter, string Sort)
            where ItemType : DataRow;

        ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows)
            where ItemType : DataRow;


        /// <summary>
        /// The bool argument is supplied per call, separate from the DoLoadChildRows property
        /// declared below.
        /// </summary>
        ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows, bool _DoLoadChild)
            where ItemType : DataRow;

        void CheckDataItem(DataRow DataItem);


        bool DoLoadChildRows { get; set; }

        string DataBaseName { get; set; }

        /// <summary>
        /// Only a getter is declared, so callers cannot set this through the interface.
        /// </summary>
        bool AllowStartUpFullLoad { get;  }

        bool IsChanged(DataRow DataItem);

        bool IsChanged(DataRow DataItem, List<DataRow> ReadyRows);

        void SaveRow(DataRow row, bool DoSaveChildRows);

        void LoadData(DataRow DataItem);

        void SaveRow(DataRow row, bool p, List<DataRow> ReadyRows);

        void SaveRow(DataRow row, List<DataRow> ReadyRows);

        void RejectChanges(DataRow row, List<DataRow> ReadyRows);

        void SaveTable();

        void AcceptChanges(DataRow row, List<DataRow> ReadyRows);

        void ReloadData(DataRow row);

        void ReloadData();

        void ReloadData(bool DoLoadDataFromDB);

        event EventHandler onRealoadNeeded;


        void LoadParentRows(DataRow row);

        void LoadParentRows(DataRow row, List<DataRow> ReadyRows);
    }
}
