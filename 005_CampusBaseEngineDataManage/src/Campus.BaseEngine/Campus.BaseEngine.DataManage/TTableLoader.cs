#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;

#endregion

namespace Campus.BaseEngine.DataManage
{
    /// <summary>
    /// Загрузчик данных определенной таблицы.
    /// </summary>
    public class TSimpleTableLoader : ITableLoader
    {
        #region Constructor

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="table">Загружаемая таблица.</param>
        /// <param name="dataLoader">Загрузчик данных.</param>
        /// <param name="dbManager">Менеджер БД.</param>
        public TSimpleTableLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager)
        {
            // The table must also belong to a DataSet, because its DataSetName is read below.
            ParamMissedException.CheckParam(table, "TTableLoader.ctor", "table");
            ParamMissedException.CheckParam(dataLoader, "TTableLoader.ctor", "dataLoader");
            ParamMissedException.CheckParam(dbManager, "TTableLoader.ctor", "dbManager");

            this._table = table;
            this._dataLoader = dataLoader;
            this._dbManager = dbManager;

            // DataBaseName is the key used to pick the database from dbManager for every query
            // this loader runs.
            this.DataBaseName = table.DataSet.DataSetName;
        }

        #endregion

        /// <summary>
        /// Row-count threshold for AllowStartUpFullLoad. A table with 999 rows allows a full load;
        /// one with 1000 rows does not.
        /// </summary>
        private int DictionaryRowsCount = 1000;

        #region Properties

        private DataTable _table;
        /// <summary>
        /// Загружаемая таблица.
        /// </summary>
        public DataTable table
        {
            get { return _table; }
        }

        private IDataLoadersManager _dataLoader;
        /// <summary>
        /// Загрузчик данных.
        /// </summary>
        public IDataLoadersManager DataLoader
        {
            get { return _dataLoader; }
        }

        private IDbManager _dbManager;
        /// <summary>
        /// Менеджер БД.
        /// </summary>
        public IDbManager dbManager
        {
            get { return _dbManager; }
        }

        /// <summary>
        /// Загружать ли автоматически дочерние записи при загрузке данных таблицы.
        /// </summary>
        private bool _DoLoadChildRows = false;
        public bool DoLoadChildRows
        {
            get
            {
                return _DoLoadChildRows;
            }
            set
            {
                _DoLoadChildRows = value;
            }
        }

        /// <summary>
        /// Заресервированное свойство.
        /// </summary>
        public string DataBaseName
        {
            get;
            set;
        }

        /// <summary>
        /// Если true - то данные можно загружать сразу из базы.
        /// </summary>
        public virtual bool AllowStartUpFullLoad
        {
            get
            {
                // Any failure answers false, so no full load is attempted. This includes a missing
                // table or a count that does not unbox as int.
                try
                {

                    int count = (int)dbManager[DataBaseName].ExecuteScalar("select count(1) from ["+table.TableName+"]");
                    return count < DictionaryRowsCount; 
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        #endregion

        #region fills

        #region GetItem
        public ItemType GetItem<ItemType>(object ID) where ItemType : DataRow
        {
            return GetItem<ItemType>(new object[] { ID });
        }

        public DataRow GetItem(object ID)
        {
            return GetItem<DataRow>(new object[] { ID });
        }

        /// <summary>
        /// Возвращает запись с данным первичным ключом.
        /// </summary>
        /// <param name="IDs">Первичный ключ.</param>
        /// <returns></returns>
        public virtual ItemType GetItem<ItemType>(object[] IDs) where ItemType : DataRow
        {
            string filter = "";

            int i = 0;
            // IDs must follow the PrimaryKey column order and have at least as many entries. With
            // an int key Id and a string key Code, IDs {5, "A"} give "[Id]=5 AND [Code]='A'".
            foreach (DataColumn column in this.table.PrimaryKey)
                filter += AppendFilter(IDs[i++], filter, column, false);

            // Rows already in memory are checked first. The database is queried only when none
            // match.
            DataRow[] rowsfromDS = table.Select(filter);
            if (rowsfromDS.Length == 0)
                rowsfromDS = GetItems<DataRow>(filter);

            if (rowsfromDS.Length > 1)
                throw new Exception("Найдено больше одной записи по первичному ключу.");

            if (rowsfromDS.Length == 0)
                throw new Exception("Не найдена запись по первичному ключу.");

            List<DataRow> ReadyRows = new List<DataRow>();

            // Parents are loaded so the returned row's parent relations resolve.
            if (table.ParentRelations.Count != 0)
                foreach (DataRow row in rowsfromDS)
                    LoadParentRows(row, ReadyRows);

            return (ItemType)rowsfromDS[0];
        }

        /// <summary>
        /// Возратит данные по фильтру. Сохранение сорта по умолчанию.
        /// </summary>
        /// <param name="Filter">Фильтр без слова WHERE.</param>
        /// <returns>Массив с загруженными данными.</returns>
        public DataRow[] GetItems(string Filter)
        {
            return GetItems<DataRow>(Filter);
        }

        

        /// <summary>
        /// Возратит данные по фильтру. 
        /// </summary>
        /// <param name="Filter">Фильтр без слова WHERE.</param>
        /// <returns>Массив с загруженными данными.</returns>
        public ItemType[] GetItems<ItemType>(string Filter) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, "");
        }

        /// <summary>
        /// Возратит данные по фильтру. 
        /// </summary>
        /// <param name="Filter">Фильтр без слова WHERE.</param>
        /// <param name="Sort">Сорт.</param>
        /// <returns>Массив с загруженными данными.</returns>
        public ItemType[] GetItems<ItemType>(string Filter, string Sort) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, Sort, null);
        }

        /// <summary>
        /// Возратит данные по фильтру. Сохранение сорта по умолчанию.
        /// </summary>
        /// <param name="Filter">Фильтр без слова WHERE.</param>
        /// <param name="ReadyRows">Загруженные записи.</param>
        /// <returns>Массив с загруженными данными.</returns>
        public ItemType[] GetItems<ItemType>(string Filter, List<DataRow> ReadyRows) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, "", ReadyRows);
        }

        /// <summary>
        /// Возратит данные по фильтру. 
        /// </summary>
        /// <param name="Filter">Фильтр без слова WHERE.</param>
        /// <param name="Sort">Сорт.</param>
        /// <param name="ReadyRows">Загруженные записи.</param>
        /// <returns>Массив с загруженными данными.</returns>
        public virtual ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows, bool _DoLoadChild) where ItemType : DataRow
        {
            try
            {
                // Constraints are off while rows are filled, because a child row can arrive before
                // its parent. The previous setting is restored before the result is returned.
                bool EnforceConstraints = table.DataSet.EnforceConstraints;
                table.DataSet.EnforceConstraints = false;

                DataRow[] rows = dbManager[DataBaseName][table].Fill(Filter, Sort);
                ItemType[] ret = new ItemType[rows.Length];
                int i = 0;
                foreach (DataRow row in rows)
                    ret[i++] = (ItemType)row;

                if (table.ParentRelations.Count != 0)
                    foreach (DataRow row in rows)
                        LoadParentRows(row, ReadyRows);

                table.DataSet.EnforceConstraints = EnforceConstraints;
                return ret;
            }
            catch (Exception e)
            {
                // Any failure during filling or parent loading is rethrown with the table name
                // attached.
                throw new TracedException(string.Format("При загрузке данных таблицы {0} произошла ошибка.",
                    table.TableName), e);
            }
        }

        /// <summary>
        /// Возратит данные по фильтру. 
        /// </summary>
        /// <param name="Filter">Фильтр без слова WHERE.</param>
        /// <param name="Sort">Сорт.</param>
        /// <param name="ReadyRows">Загруженные записи.</param>
        /// <returns>Массив с загруженными данными.</returns>
        public ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, Sort, ReadyRows, false);
        }

        #endregion

        #region LoadParentRows
        /// <summary>
        /// Загружает по ссылкам на родительские записи для данной записи.
        /// </summary>
        /// <param name="row">Запись, для которой подгружаюстя данные из родительского лоадера.</param>
        public virtual void LoadParentRows(DataRow row)
        {
            LoadParentRows(row, new List<DataRow>());
        }

        public virtual void LoadParentRows(DataRow row, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(row, "row");

            // Each relation builds two filters from the same values. FilterSource is unbracketed
            // and searches the parent table in memory. FilterTmp uses brackets and braced Guids
            // and goes to the parent's loader.
            foreach (DataRelation rel in table.ParentRelations)
            {
                string FilterSource = "", FilterTmp = "";
                bool NotNull=true;
                // A null in any child column means there is no parent to fetch, so the whole
                // relation is skipped.
                for (int i = 0; i < rel.ParentColumns.Length; i++)
                    if (row[rel.ChildColumns[i].ColumnName] != DBNull.Value)
                    {
                        FilterSource += AppendFilter(row[rel.ChildColumns[i].ColumnName], FilterSource, rel.ParentColumns[i], true);
                        FilterTmp += AppendFilter(row[rel.ChildColumns[i].ColumnName], FilterTmp, rel.ParentColumns[i], false);
                    }
                    else 
                    { NotNull = false; break; };                    

                // The parent's loader is called only when the parent is not in memory yet. That
                // loader in turn loads its own parents, sharing ReadyRows.
                if (NotNull&&rel.ParentTable.Select(FilterSource).Length == 0)
                   DataLoader[rel.ParentTable].GetItems<DataRow>(FilterTmp, "", ReadyRows,false);
            }
        }

        /// <summary>
        /// Получает строку фильтра на основе данных в объекте DataRow
        /// </summary>
        /// <param name="rowValue"></param>
        /// <param name="newFilter"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private static string AppendFilter(object rowValue, string newFilter, DataColumn column, bool IsForDataSet)
        {
            // Returns only the next fragment. newFilter is read only to decide whether " AND " is
            // prefixed. A string value it's becomes 'it''s'. A Guid for the database becomes
            // '{...}' in upper case.
            if (column.DataType == typeof(Guid)&&!IsForDataSet)
                rowValue = "'{" + rowValue.ToString().ToUpper() + "}'";
            else if (!IsColumnNumeric(column))
                rowValue = "'" + rowValue.ToString().Replace("'", "''") + "'";

            if (IsForDataSet)
                return (newFilter == "" ? "" : " AND ") + column.ColumnName + "=" + rowValue;
            else
                return (newFilter == "" ? "" : " AND ") + "[" + column.ColumnName + "]=" + rowValue;
        }

        /// <summary>
        /// Определяет, хранятся ли значения объекта DataColumn в числовом виде
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private static bool IsColumnNumeric(DataColumn column)
        {
            // Types not listed here, such as double, short or bool, are quoted as strings by
            // AppendFilter.
            if (column.DataType == typeof(int)) return true;
            if (column.DataType == typeof(long)) return true;
            if (column.DataType == typeof(decimal)) return true;
            if (column.DataType == typeof(float)) return true;
            if (column.DataType == typeof(byte)) return true;
            if (column.DataType == typeof(float)) return true;
            return false;
        }
        #endregion

        #endregion

        #region Save и Reject

        #region SaveRow

        /// <summary>
        /// Сохраняет данные для одной записи.
        /// </summary>
        /// <param name="DataItem">Загруженная запись.</param>
        /// <param name="DoSaveChildRows">Сохранить ли дочерние записи.</param>
        public void SaveRow(DataRow DataItem, bool DoSaveChildRows)
        {
            SaveRow(DataItem, DoSaveChildRows, null);
        }

        /// <summary>
        /// Сохраняет данные для одной записи.
        /// </summary>
        /// <param name="DataItem">Загруженная запись.</param>
        /// <param name="DoSaveChildRows">Сохранить ли дочерние записи.</param>
        /// <param name="ReadyRows">Сохраненные дочерние записи.</param>
        public virtual void SaveRow(DataRow DataItem, bool DoSaveChildRows, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "SaveRow", "DataItem");

            // Unchanged rows cause no database call.
            if (DataItem.RowState == DataRowState.Unchanged)
                return;

            // A detached row is added to the table first, so it reaches Update as an Added row.
            if (DataItem.RowState == DataRowState.Detached)
                this.table.Rows.Add(DataItem);

            bool EnforceConstraints = table.DataSet.EnforceConstraints;
            try
            {
                // Constraints are off during the update and acceptance. The finally block restores
                // the previous setting even if Update throws.
                table.DataSet.EnforceConstraints = false;
                dbManager[DataBaseName][table].Update(DataItem);
                // Runs only after Update succeeds, so a failed save keeps the row's pending
                // changes.
                this.AcceptChanges(DataItem);
            }
            finally
            {
                table.DataSet.EnforceConstraints = EnforceConstraints;
            }
        }

        #endregion

        #region RejectChanges

        /// <summary>
        /// Отменяет возможные изменения данных записи.
        /// </summary>
        /// <param name="DataItem">Загруженная запись.</param>
        public virtual void RejectChanges(DataRow DataItem)
        {
            RejectChanges(DataItem, null);
        }

        /// <summary>
        /// Отменяет возможные изменения данных записи.
        /// </summary>
        /// <param name="DataItem">Загруженная запись.</param>
        /// <param name="ReadyRows">Сохраненные дочерние записи.</param>
        public virtual void RejectChanges(DataRow DataItem, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "RejectChanges", "DataItem");

            if (DataItem.RowState == DataRowState.Detached)
                return;

            bool EnforceConstraints = table.DataSet.EnforceConstraints;

            // For a row in the Added state this removes it from the table.
            DataItem.RejectChanges();
        }
        #endregion


        /// <summary>
        /// Сохраняет все загруженные данные.
        /// </summary>
        public void SaveTable()
        {
            lock (table)
            {
                // Iterates over a copy because accepting a Deleted row removes it from Rows.
                // Locking the table keeps ReloadData from clearing it mid-save.
                foreach (DataRow row in new ArrayList(this.table.Rows))
                    this.SaveRow(row);
            }
        }
        #endregion AcceptChanges

        public void AcceptChanges(DataRow DataItem, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "RejectChanges", "DataItem");
            // ReadyRows records visited rows so that each row is accepted at most once per call
            // chain.
            if (ReadyRows == null) ReadyRows = new List<DataRow>();

            if (ReadyRows.Contains(DataItem)) return;
            ReadyRows.Add(DataItem);

            // A detached row is still recorded in ReadyRows but is not accepted.
            if (DataItem.RowState == DataRowState.Detached)
                return;

            bool EnforceConstraints = table.DataSet.EnforceConstraints;

            DataItem.AcceptChanges();
        }

        #region Загрузка данных из БД

        /// <summary>
        /// Перезагружает записи с определенным первичным ключом.
        /// </summary>
        /// <param name="row"></param>
        public void ReloadData(DataRow row)
        {
            ParamMissedException.CheckParam(row, "row");
            // Reloads only the rows whose primary key matches this row's key values, in PrimaryKey
            // order.
            object[] PK = new object[this.table.PrimaryKey.Length];

            int i = 0;
            foreach (DataColumn column in this.table.PrimaryKey)
                PK[i++] = row[column];

            dbManager[this.DataBaseName][this.table].Fill(this.table.PrimaryKey, PK);
        }

        /// <summary>
        /// Перезакгрузить данные из таблицы БД не сохраняя данные.
        /// </summary>
        public void ReloadData()
        {
            ReloadData(true);
        }

        public void ReloadData(bool DoLoadDataFromDB)
        {
            try
            {
                lock (table)
                {
                    try
                    {
                        // Constraints are off while the table is emptied and refilled, because
                        // refilled rows can arrive before their parents.
                        table.DataSet.EnforceConstraints = false;
                        this.table.Clear();
                        this.GetItems("");
                    }
                    finally
                    {
                        table.DataSet.EnforceConstraints = true;
                    }
                }
            }
            catch (Exception e)
            {
                throw new TracedException("При перезагрузке данных таблицы произошла ошибка.", e);
            }
        }
        #endregion




        #region События
        public event EventHandler onRealoadNeeded;
        #endregion


        public void AcceptChanges(DataRow DataItem)
        {
            this.AcceptChanges(DataItem, null);
        }

        public void CheckDataItem(DataRow DataItem)
        {
        }

        public void SaveRow(DataRow row)
        {
            this.SaveRow(row, false);
        }

        public void SaveRow(DataRow row, List<DataRow> ReadyRows)
        {
            this.SaveRow(row, false);
        }

        public void LoadData(DataRow DataItem)
        {
            
        }

        public bool IsChanged(DataRow DataItem)
        {
            return IsChanged(DataItem, null);
        }
        public bool IsChanged(DataRow DataItem, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "DataItem");
         
            // Added, Modified, Deleted and Detached rows all count as changed.
            return (DataItem.RowState != DataRowState.Unchanged);
        }
    }
}
