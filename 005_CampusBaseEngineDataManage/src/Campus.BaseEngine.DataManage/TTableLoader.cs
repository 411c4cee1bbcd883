/*
 * Loads the rows of one DataTable from a database through IDbManager, and saves, validates,
 * rejects, accepts and reloads them, following the DataSet's relations to the loaders of related
 * tables that IDataLoadersManager returns. Reads go through the four-argument GetItems: rows are
 * filled by a filter, missing parent rows are fetched in bulk by key lists, and child rows are
 * fetched for each new row when child loading is on. The recursive operations pass one shared
 * ReadyRows list down the relation graph, so each row is handled once per call tree and cycles
 * between tables end. SaveRow opens a transaction only when none is active, saves changed parents
 * first, then the row, then its children, and the outermost call commits and accepts changes on
 * every visited row. EnforceConstraints is switched off while rows are filled or saved and
 * restored afterwards, and locks are taken on the database entry first and on the table second.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.DataManage
{
    /// <summary>
    /// Default loader for a single table. Most members are virtual, so a subclass can change
    /// loading or validation, or hook into saving through DoActionsBeforeUpdate and
    /// DoActionsAfterUpdate.
    /// </summary>
    public class TTableLoader : ITableLoader
    {
        public DataTable table { get { return _table; } }

        public IDataLoadersManager DataLoader { get { return _dataLoader; } }
        public DataAccess.IDbManager dbManager { get { return _dbManager; } }

        /// <summary>
        /// The constructor sets this to true. The three-argument GetItems passes it on as
        /// _DoLoadChild, so the shorter GetItems overloads load child rows unless it is turned off.
        /// </summary>
        public bool DoLoadChildRows { get; set; }

        /// <summary>
        /// Key into dbManager for fills, updates and locks. The constructor sets it to the name of
        /// the table's DataSet.
        /// </summary>
        public string DataBaseName { get; set; }

        /// <summary>
        /// When true, GetItems queries the database for the child rows of every new row. When
        /// false, it does so only when the child table holds no matching rows in memory yet.
        /// </summary>
        public bool DoCheckChildRows = false;

        private DataTable _table;
        private IDataLoadersManager _dataLoader;
        private DataAccess.IDbManager _dbManager;
        /// <summary>
        /// Threshold used by AllowStartUpFullLoad. A table with 999 rows qualifies and a table with
        /// 1000 rows does not.
        /// </summary>
        private int DictionaryRowsCount = 1000; // Размерность таблиц, которые попадают в раздел StartUpFullLoad

        /// <summary>
        /// Returns false when dbManager has no entry for DataBaseName. Returns true for any table
        /// whose name starts with "lst_", without counting its rows. Otherwise it counts the rows
        /// with a query and compares the count with DictionaryRowsCount.
        /// </summary>
        public virtual bool AllowStartUpFullLoad
        {
            //StartUpFullLoad - предзагрузка словарей
            get
            {
                // Any exception, such as a missing table, a failed query or a failed cast of the
                // count, makes the property report false instead of throwing.
                try
                {
                    if (dbManager[DataBaseName] == null)
                        return false;
                    if (table.TableName.StartsWith("lst_")) //если начинается с 'lst_' - заргужать всегда
                        return true;
                    // The scalar is cast straight to int. A result of any other type throws, and
                    // the catch below turns that into false.
                    int totalCount = (int)dbManager[DataBaseName].ExecuteScalar("select count(1) from [" + table.TableName + "]");
                    return totalCount < DictionaryRowsCount;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Вернет false, если строка старая или нет изменений в строке, если совпадает версия текущая и оригинальная 
        /// на всём протяжении дерева
        /// пользоваться так:
        /// if (loader.IsChanged(row)) { save row;}
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public bool IsChanged(DataRow DataItem)
        {
            return IsChanged(DataItem, null);
        }

        /// <summary>
        /// вернет false, если в строке нет изменений, если совпадает версия текущая и оригинальная 
        /// на всём протяжении дерева
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public virtual bool IsChanged(DataRow DataItem, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "DataItem");
            // A row already visited in this walk reports false. The answer from its first visit
            // decides the result, and reaching it again through another relation adds nothing.
            if (ReadyRows != null && ReadyRows.Contains(DataItem))
                return false;
            if (DataItem.RowState != DataRowState.Unchanged)
                return true;

            if (ReadyRows == null)
                ReadyRows = new List<DataRow>(10);
            // The row is marked before its children are examined, so a relation chain that leads
            // back to this row stops here instead of recursing forever.
            ReadyRows.Add(DataItem);

            if (DataItem.RowState != DataRowState.Detached)
            {
                foreach (DataRelation rel in table.ChildRelations)
                {
                    foreach (DataRow childRow in DataItem.GetChildRows(rel))
                        if (DataLoader[rel.ChildTable].IsChanged(childRow, ReadyRows))
                            return true;
                    // Original-version children include rows deleted since the last AcceptChanges,
                    // which the current-version lookup no longer returns. Added rows have no
                    // Original version, so that lookup is skipped for them.
                    if (DataItem.RowState != DataRowState.Added)
                        foreach (DataRow childRow in DataItem.GetChildRows(rel, DataRowVersion.Original))
                            if (DataLoader[rel.ChildTable].IsChanged(childRow, ReadyRows))
                                return true;
                }
            }
            return false;
        }

        /// <summary>
        /// All three arguments are required. The table must belong to a DataSet, because
        /// DataBaseName is taken from the DataSet's name.
        /// </summary>
        public TTableLoader(DataTable table, IDataLoadersManager dataLoader, DataAccess.IDbManager dbManager)
        {
            ParamMissedException.CheckParam(table, "TTableLoader.ctor", "table");
            ParamMissedException.CheckParam(dataLoader, "TTableLoader.ctor", "dataLoader");
            ParamMissedException.CheckParam(dbManager, "TTableLoader.ctor", "dbManager");

            this._table = table;
            this._dataLoader = dataLoader;
            this._dbManager = dbManager;
            this.DataBaseName = table.DataSet.DataSetName;
            this.DoLoadChildRows = true;
        }

        public virtual ItemType GetItem<ItemType>(object ID) where ItemType : DataRow
        {
            return GetItem<ItemType>(new[] { ID });
        }
        public virtual DataRow GetItem(object ID)
        {
            return GetItem<DataRow>(new[] { ID });
        }

        /// <summary>
        /// Builds one equality term per primary key column, in PrimaryKey order, and loads the
        /// match together with its child rows. For a key (Id int, Code string) and IDs {5, "a'b"},
        /// the filter is "[Id]=5 AND [Code]='a''b'". IDs needs at least as many entries as there
        /// are key columns. The method returns default(ItemType) when no row matches and throws
        /// when more than one row matches.
        /// </summary>
        public virtual ItemType GetItem<ItemType>(object[] IDs) where ItemType : DataRow
        {
            // Locks are taken on the database entry and then on the table, the same order used by
            // GetItems, SaveTable and SaveRow. Monitor locks are reentrant, so the nested GetItems
            // call on the same thread does not block.
            lock (dbManager[DataBaseName])
            {
                lock (table)
                {
                    string filter = "";
                    int i = 0;
                    foreach (DataColumn column in table.PrimaryKey)
                        filter += AppendFilter(IDs[i++], filter, column, false);
                    DataRow[] tmp = GetItems<DataRow>(filter, "", null, true);
                    if (tmp.Length > 1)
                        throw new Exception("Найдено больше одной записи по первичному ключу.");
                    else if (tmp.Length == 0)
                        return default(ItemType);
                    else
                        return (ItemType)tmp[0];
                }
            }
        }

        public DataRow[] GetItems(string Filter)
        {
            return GetItems<DataRow>(Filter);
        }
        public virtual ItemType[] GetItems<ItemType>(string Filter) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, "", null);
        }
        public virtual ItemType[] GetItems<ItemType>(string Filter, string Sort) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, Sort, null );
        }

        /// <summary>
        /// Заполняет датасет данными
        /// </summary>
        /// <typeparam name="ItemType"></typeparam>
        /// <param name="Filter"></param>
        /// <param name="ReadyRows">список уже обработанных строк</param>
        /// <returns></returns>
        public virtual ItemType[] GetItems<ItemType>(string Filter, List<DataRow> ReadyRows) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, "", ReadyRows);
        }

        /// <summary>
        /// Заполняет датасет данными
        /// </summary>
        /// <typeparam name="ItemType"></typeparam>
        /// <param name="Filter"></param>
        /// <param name="Sort"></param>
        /// <param name="ReadyRows">список уже обработанных строк</param>
        /// <returns></returns>
        public virtual ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows) where ItemType : DataRow
        {
            return GetItems<ItemType>(Filter, Sort, ReadyRows, DoLoadChildRows);
        }

        /// <summary>
        /// Прокручивает родительские таблицы, подгружая с базы недостающий языковинки данных
        /// по возможности подтягивая сразу всю родительскую таблицу!
        /// </summary>
        /// <param name="DataItem"></param>
        public virtual void LoadData(DataRow DataItem)
        {
            string filter = "";
            foreach (DataColumn column in table.PrimaryKey)
                filter += AppendFilter(DataItem[column], filter, column, false);
            GetItems<DataRow>(filter, "", null, true);
        }


        /// <summary>
        /// Заполняет DataTable Из базового хранилища
        /// </summary>
        /// <param name="Filter"></param>
        /// <param name="Sort"></param>
        /// <param name="ReadyRows">список уже обработанных строк</param>
        /// <param name="_DoLoadChild">если истина, то загружать дочерние таблицы</param>
        /// <returns></returns>
        public virtual ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows, bool _DoLoadChild) where ItemType : DataRow
        {
            lock (dbManager[DataBaseName])
            {
                lock (table)
                {
                    bool oldEnforceConstraints = table.DataSet.EnforceConstraints;
                    try
                    {
                        table.DataSet.EnforceConstraints = false;
                        DataRow[] tmp = dbManager[DataBaseName][table].Fill(Filter, Sort);
                        ItemType[] retVal = new ItemType[tmp.Length];
                        // A null ReadyRows starts a fresh walk. Otherwise the list only grows its
                        // capacity to hold the new rows.
                        if (ReadyRows == null)
                            ReadyRows = new List<DataRow>(tmp.Length);
                        else
                            ReadyRows.Capacity += tmp.Length;
                        int parentRelationCount = table.ParentRelations.Count, childRelationCount = table.ChildRelations.Count;
                        // When the table has no relations, nothing can recurse back, so all filled
                        // rows are returned and marked without checking ReadyRows.
                        if (parentRelationCount + childRelationCount == 0)
                        {
                            ReadyRows.AddRange(tmp);
                            for (int i = 0; i < tmp.Length; i++)
                                retVal[i] = (ItemType)tmp[i];
                        }
                        else
                        {
                            // Rows already in ReadyRows were prepared earlier in this walk.
                            // Skipping them stops endless recursion between related tables.
                            List<DataRow> bufList = new List<DataRow>(tmp.Length); //выбираем только неподготовленные строки
                            for (int i = 0; i < tmp.Length; i++)
                                if (!ReadyRows.Contains(tmp[i]))
                                    bufList.Add(tmp[i]);

                            // The rows are marked before their parents and children are loaded, so
                            // the recursive loaders treat them as done.
                            ReadyRows.AddRange(bufList);
                            ProcessBulkParentLoad(Filter, bufList);
                            for (int i = 0; i < bufList.Count; i++)
                            {
                                DataRow row = bufList[i];
                                if (_DoLoadChild)
                                {
                                    foreach (DataRelation rel in table.ChildRelations)
                                    {
                                        // For each child relation, builds two filters from this
                                        // row's parent column values and the matching child column
                                        // names. parentFilter has no brackets and is used with
                                        // DataTable.Select on rows already in memory. parentValues
                                        // has bracketed names and braced upper-case Guids and is
                                        // used for the database fill. For example, an int value 7
                                        // and child column ParentId give "ParentId=7" and
                                        // "[ParentId]=7".
                                        string childFilter = "", parentValues = "", parentFilter = "";
                                        bool AreAllNotDBNull = true;
                                        // If any parent column of the relation is DBNull, no child
                                        // can match, so the relation is skipped for this row.
                                        for (int j = 0; j < rel.ChildColumns.Length; j++)
                                            if (row[rel.ParentColumns[j].ColumnName] != DBNull.Value)
                                            {
                                                parentFilter += AppendFilter(row[rel.ParentColumns[j].ColumnName], parentFilter, rel.ChildColumns[j], true);
                                                parentValues += AppendFilter(row[rel.ParentColumns[j].ColumnName], parentValues, rel.ChildColumns[j], false);
                                            }
                                            else
                                            {
                                                AreAllNotDBNull = false;
                                                break;
                                            }
                                        if (AreAllNotDBNull)
                                            if (DoCheckChildRows || rel.ChildTable.Select(parentFilter).Length == 0)
                                                DataLoader[rel.ChildTable].GetItems<DataRow>(parentValues, ReadyRows);
                                    }
                                }
                                retVal[i] = (ItemType)row;
                            }
                        }
                        // Restoring inside the try means that a ConstraintException raised when
                        // constraints are switched back on is caught below and reported with the
                        // DataSet's row errors.
                        table.DataSet.EnforceConstraints = oldEnforceConstraints;
                        return retVal;
                    }
                    catch (ConstraintException ex)
                    {
                        // Only ConstraintException is wrapped here, with the text that
                        // TExceptionTextBuilder.GetDataSetErrors builds from the DataSet. Other
                        // exceptions pass through unchanged.
                        throw new TracedException("Ошибка при заполнении таблиц из базы данны: \n{0}.", TExceptionTextBuilder.GetDataSetErrors(table.DataSet), ex);
                    }
                    finally
                    {
                        // Restores the setting on every exit path. A ConstraintException at this
                        // point is swallowed so that it does not replace the exception already on
                        // its way out.
                        try
                        {
                            table.DataSet.EnforceConstraints = oldEnforceConstraints;
                        }
                        catch (ConstraintException)
                        {
                            // данные не согласованы: об этом уже сообщает исключение выше
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Обработка языковинок данных для родительской таблицы; 
        /// грузим родительские строки только для отношений по одной колонке
        /// </summary>
        /// <param name="filter">Фильтр по списку строк</param>
        /// <param name="bufList">Список загружаемых данных</param>
        /// <returns>Отношения, которые были обработаны</returns>
        private Dictionary<DataRelation, bool> ProcessBulkParentLoad(string filter, List<DataRow> bufList)
        {
            Dictionary<DataRelation, List<object>> columnValues = new Dictionary<DataRelation, List<object>>(); //представление строки таблицы сконвертированное в другую таблицу 
            foreach (DataRelation rel in table.ParentRelations) //переключения между таблицами
            {
                // A relation always has at least one column, so this check admits exactly the
                // single-column relations.
                if (rel.ChildColumns.Length <= 1)//сложные ключи не обрабатываем
                {
                    List<object> newRefs = new List<object>();
                    // Deleted rows are skipped because their current values cannot be read. The
                    // Contains check keeps each value only once per relation.
                    foreach (DataRow row in bufList)
                        if (row.RowState != DataRowState.Deleted && row[rel.ChildColumns[0]] != DBNull.Value && !newRefs.Contains(row[rel.ChildColumns[0]]) && rel.ParentTable.Rows.Find(row[rel.ChildColumns[0]]) == null)
                            newRefs.Add(row[rel.ChildColumns[0]]);
                    columnValues.Add(rel, newRefs);
                }
            }
            Dictionary<DataRelation, bool> bulkLoaded = new Dictionary<DataRelation, bool>(columnValues.Count);
            foreach (DataRelation rel in columnValues.Keys)
                if (columnValues[rel].Count > 0)
                {
                    bulkLoaded.Add(rel, true);
                    // Starting the list with null lets every value be appended after a comma. Null
                    // matches no key, so it adds no rows.
                    StringBuilder ids = new StringBuilder("null");
                    foreach (var value in columnValues[rel])
                    {
                        ids.Append(",");
                        // Numeric key values are written as they are. Everything else is quoted,
                        // with inner single quotes doubled, so O'Neil becomes 'O''Neil'.
                        if (IsColumnNumeric(rel.ParentTable.PrimaryKey[0]))
                        {
                            ids.Append(value.ToString());
                        }
                        else
                        {
                            ids.Append("'" + value.ToString().Replace("'", "''") + "'");
                        }
                    }
                    // The parent is filled with a fresh ready list and without its children, so
                    // loading a parent does not fan out into its other child tables.
                    DataLoader[rel.ParentTable].GetItems<DataRow>(rel.ParentTable.PrimaryKey[0].ColumnName + " in (" + ids.ToString() + ")", "", null, false);
                }
            return bulkLoaded;
        }

        /// <summary>
        /// Подгружает в таблицу связанные родительские данные
        /// </summary>
        /// <param name="row">строка, по которой отслеживаем cвязанные строки в родительских таблицах.</param>
        public virtual void LoadParentRows(DataRow row)
        {
            LoadParentRows(row, new List<DataRow>());
        }
        /// <summary>
        /// Подгружает в таблицу связанные родительские данные
        /// </summary>
        /// <param name="row">строка, по которой отслеживаем cвязанные строки в родительских таблицах.</param>
        /// <param name="ReadyRows">список уже обработанных строк</param>
        public virtual void LoadParentRows(DataRow row, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(row, "row");
            foreach (DataRelation rel in table.ParentRelations)
            {
                string filter = "";
                bool CanFillFilterTable = true;
                for (int i = 0; i < rel.ParentColumns.Length; i++)
                    if (row[rel.ChildColumns[i].ColumnName] == DBNull.Value)
                    {
                        CanFillFilterTable = false;
                        break;
                    }
                if (CanFillFilterTable)
                {
                    for (int i = 0; i < rel.ParentColumns.Length; i++)
                        if (row[rel.ChildColumns[i].ColumnName] != DBNull.Value)
                            filter += AppendFilter(row[rel.ChildColumns[i].ColumnName], filter, rel.ParentColumns[i], false);
                    if (row.GetParentRow(rel) == null)
                        DataLoader[rel.ParentTable].GetItems<DataRow>(filter, "", ReadyRows, false);
                }
            }
        }

        #region utils

        /// <summary>
        /// Returns one equality term, prefixed with " AND " when newFilter already has text. DBNull
        /// returns an empty string, so no term is added. A database filter (IsForDataSet false)
        /// brackets the column name and writes a Guid as '{UPPER}'. A DataTable.Select filter
        /// leaves the name unbracketed and quotes a Guid like a string. For example, Id=5 on an
        /// empty filter gives "[Id]=5", and Code="x" after it gives " AND [Code]='x'".
        /// </summary>
        protected static string AppendFilter(object rowValue, string newFilter, DataColumn column, bool IsForDataSet)
        {
            if (rowValue == DBNull.Value)
                return "";

            {
                if (column.DataType == typeof(Guid) && !IsForDataSet)
                    rowValue = "'{" + rowValue.ToString().ToUpper() + "}'";
                else if (!IsColumnNumeric(column))
                    rowValue = "'" + rowValue.ToString().Replace("'", "''") + "'";
            }
            if (IsForDataSet)
                return (newFilter == "" ? "" : " AND ") + column.ColumnName + "=" + rowValue;
            else
                return (newFilter == "" ? "" : " AND ") + "[" + column.ColumnName + "]=" + rowValue;
        }

        #endregion
        /// <summary>
        /// Сохраняет данные в базу
        /// </summary>
        public virtual void SaveRow(DataRow DataItem)
        {
            SaveRow(DataItem, true);
        }

        /// <summary>
        /// Сохраняет данные в базу, соблюдая правило целостности (первичный ключ). 
        /// Удаляет, если строка помечена на удаление, иначе обновляет
        /// </summary>
        public virtual void SaveRow(DataRow DataItem, List<DataRow> ReadyRows)
        {
            SaveRow(DataItem, true, ReadyRows);
        }
        public virtual void SaveRow(DataRow DataItem, bool DoSaveChilds)
        {
            SaveRow(DataItem, DoSaveChilds, null);
        }
        /// <summary>
        /// Сохраняет строку в базу
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="DoSaveChilds">Если ложь, то обрабка дочерних таблиц пропускается.</param>
        public virtual void SaveRow(DataRow DataItem, bool DoSaveChilds, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "SaveRow", "DataItem");
            lock (dbManager[DataItem.Table.DataSet.DataSetName])
            {
                lock (table)
                {
                    #region Чтение: какие строки уже обработали

                    if (ReadyRows == null)
                        ReadyRows = new List<DataRow>();

                    //какие строки уже обработаны
                    bool DbStarter = false; //начинает ли текущая строка транзакцию
                    // DbStarter records whether this call opened the transaction. Only such a call
                    // commits, rolls back and accepts changes, so a whole tree of related saves is
                    // one unit.
                    if (!dbManager[DataItem.Table.DataSet.DataSetName].InTransaction)
                    {
                        dbManager[DataItem.Table.DataSet.DataSetName].BeginTransaction();
                        DbStarter = true;
                    }
                    //после указанной ввыше строки транзакция так или иначе уже есть;
                    if (ReadyRows.Contains(DataItem))
                    {
                        // A row reached again in the same walk goes further only when children are
                        // to be saved and something in its tree changed. Even then NotCheckUpdate
                        // is false, so its parents are not saved again and Update is skipped. Only
                        // the hooks and the child pass run.
                        if (!DoSaveChilds || !IsChanged(DataItem))
                        {
                            if (DbStarter)
                                dbManager[DataItem.Table.DataSet.DataSetName].CommitTransaction();
                            return;
                        }
                    }
                    bool NotCheckUpdate = !ReadyRows.Contains(DataItem);

                    if (NotCheckUpdate)
                        ReadyRows.Add(DataItem);
                    #endregion

                    // A detached row is new. When the key is a single Guid column and still empty,
                    // a Guid is generated first, so Rows.Add has a key value to index.
                    if (DataItem.RowState == DataRowState.Detached) //новая строка
                    {
                        //проверка автоинкрементивного первичного ключа
                        if (table.PrimaryKey.Length == 1 && table.PrimaryKey[0].DataType == typeof(Guid) && DataItem[table.PrimaryKey[0]] == DBNull.Value)
                            DataItem[table.PrimaryKey[0]] = Guid.NewGuid();

                        table.Rows.Add(DataItem);
                    }


                    #region обработка текущей строки
                    //перед записью в базу старой проверки на корректность записи
                    CheckDataItem(DataItem);

                    var oldEnforceConstraints = table.DataSet.EnforceConstraints;
                    try
                    {
                        table.DataSet.EnforceConstraints = false;
                        // Parents are saved once per row, and never for rows being deleted.
                        if (//можно ли обрабатывать строку:
                            DataItem.RowState != DataRowState.Deleted && //при удалении добавлять останется висячие внешние ключи
                            NotCheckUpdate)//строку обрабатываем 1 раз.
                            foreach (DataRelation rel in table.ParentRelations)
                            {
                                var parentRow = DataItem.GetParentRow(rel);
                                // Unchanged parents are skipped. A changed parent is saved before
                                // this row so that the foreign key exists when this row is
                                // written. It is saved with DoSaveChilds false, so it does not
                                // walk back down into its children.
                                if (parentRow != null && parentRow.RowState != DataRowState.Unchanged) //выгружаем, только если родительская строка изменена
                                {
                                    if (rel.ParentTable != rel.ChildTable)
                                        DataLoader[rel.ParentTable].SaveRow(parentRow, false, ReadyRows);
                                    else
                                        DataLoader[rel.ParentTable].SaveRow(parentRow, false, ReadyRows);
                                }
                            }

                        // For a deleted row, children in the same table, reached through the first
                        // self-referencing relation via their Original version, are saved before
                        // the row itself. The break stops after that first such relation.
                        if (DataItem.RowState == DataRowState.Deleted)
                        {
                            //удаляем все дочерние если текущая строка помечена на удаление
                            foreach (DataRelation rel in table.ChildRelations)
                                if (rel.ChildTable == table) //только рекурсивные отношения(редукция графа)
                                {
                                    foreach (DataRow childRow in DataItem.GetChildRows(rel, DataRowVersion.Original))
                                    {
                                        if (!ReadyRows.Contains(childRow))
                                            DataLoader[rel.ChildTable].SaveRow(childRow, ReadyRows);
                                    }
                                    break; //цикла ввиду парности отношений
                                }
                        }

                        //Если есть переопределенные методы обработки данных, которые нужно выполнить перед записью строки
                        DoActionsBeforeUpdate(DataItem, ReadyRows, DoSaveChilds);

                        //сохранение в базу
                        if (NotCheckUpdate)
                        {
                            // Writes the row to the database only on its first visit in this walk.
                            dbManager[DataBaseName][table].Update(DataItem);
                        }

                        DoActionsAfterUpdate(DataItem, ReadyRows, DoSaveChilds);
                        #endregion
                        // Rows being deleted skip the child pass, since their children were
                        // handled above or belong to other tables.
                        if (DataItem.RowState != DataRowState.Deleted)
                        {
                            #region обработка дочерних строк
                            // Current children are saved, and for rows that are not Added,
                            // Original children are saved too, so deleted children also reach the
                            // database. Children are saved with DoSaveChilds true and the same
                            // ready list.
                            if (DoSaveChilds && DataItem.RowState != DataRowState.Detached)
                                foreach (DataRelation rel in table.ChildRelations)
                                {
                                    foreach (DataRow childRow in DataItem.GetChildRows(rel))
                                        DataLoader[rel.ChildTable].SaveRow(childRow, ReadyRows);
                                    if (DataItem.RowState != DataRowState.Added)
                                        foreach (DataRow childRow in DataItem.GetChildRows(rel, DataRowVersion.Original))
                                            DataLoader[rel.ChildTable].SaveRow(childRow, ReadyRows);
                                }

                            #endregion

                        }

                        // After the commit, every visited row that still has pending changes is
                        // accepted. Because this happens only after a successful commit, a failure
                        // leaves the DataSet changes pending.
                        if (DbStarter)
                        {
                            dbManager[DataItem.Table.DataSet.DataSetName].CommitTransaction();
                            foreach (var item in ReadyRows)
                            {
                                if (item.RowState != DataRowState.Unchanged)
                                    item.AcceptChanges();
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // Only the outermost save rolls back. Nested calls rethrow, so the failure
                        // travels up to that save, which wraps it with the table name.
                        if (DbStarter)
                            dbManager[DataItem.Table.DataSet.DataSetName].RollBackTransaction();
                        throw new TracedException("При сохранении записи в таблицу {0} произошла ошибка.", DataItem.Table.TableName, ex);
                    }
                    finally
                    {
                        table.DataSet.EnforceConstraints = oldEnforceConstraints;

                    }
                }
            }
        }

        #region переопределяемые методы для обработки данных
        /// <summary>
        /// Происходит после выполнения запроса на сохранения строки в БД. В это время транзакция еще активна.
        /// Переопределяя этот метод, можно задать логику, после сохранения в базу.
        /// </summary>
        public virtual void DoActionsAfterUpdate(DataRow DataItem, List<DataRow> ReadyRows, bool DoSaveChilds) { }

        /// <summary>
        /// Происходит перед выполнением запроса на сохранения строки в БД. В это время транзакция еще активна.
        /// Переопределяя этот метод, можно задать логику, перед сохранением в базу.
        /// </summary>
        public virtual void DoActionsBeforeUpdate(DataRow DataItem, List<DataRow> ReadyRows, bool DoSaveChilds) { }
        #endregion


        /// <summary>
        /// Перед записью строки в базу проверяет строку на пустые не явно пустые поля.
        /// Если такие находит, выбрасывается исключение с описанием этих полей.
        /// </summary>
        /// <param name="DataItem"></param>
        public virtual void CheckDataItem(DataRow DataItem)
        {
            if (DataItem.RowState == DataRowState.Deleted)
                return; //текущая строка помечается для удаления

            if (DataItem.RowState == DataRowState.Unchanged)
                return;

            var errors = new List<AttributeError>();
            //колонки
            foreach (DataColumn column in table.Columns)
            {
                if (!column.AllowDBNull && DataItem[column.ColumnName] == DBNull.Value)
                {
                    errors.Add(new AttributeError() { column = column.ColumnName, Error = "Поле '" + column.Caption + "' должно быть заполненно." });
                }
            }
            if (errors.Count != 0)
                throw new ValidateException(errors.ToArray());
        }

        /// <summary>
        /// Отменяет изменения для рекурсивно дочерних элементов и текущего.
        /// </summary>
        public virtual void RejectChanges(DataRow DataItem)
        {
            RejectChanges(DataItem, null);
        }
        /// <summary>
        /// Each row is handled once per walk. A deleted row is restored first so that its children
        /// can be walked. Children are rejected before the row itself, because rejecting an Added
        /// row detaches it, and a detached row can no longer reach its children.
        /// </summary>
        public virtual void RejectChanges(DataRow DataItem, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "RejectChanges", "DataItem");

            //отвязанная строка не имеет изменений
            if (DataItem.RowState == DataRowState.Detached) return;

            if (ReadyRows == null)
                ReadyRows = new List<DataRow>();
            else if (ReadyRows.Contains(DataItem)) return;
            ReadyRows.Add(DataItem);

            // Constraints stay off while child and parent rows revert in turn, since the DataSet
            // can be inconsistent between those steps.
            bool oldEnforceConstraints = table.DataSet.EnforceConstraints;
            try
            {
                table.DataSet.EnforceConstraints = false;
                if (DataItem.RowState == DataRowState.Deleted)
                    DataItem.RejectChanges();

                if (DataItem.RowState != DataRowState.Detached)
                    foreach (DataRelation rel in table.ChildRelations)
                    {
                        if (DataItem.RowState != DataRowState.Deleted)//удаление обрабатывается только один раз
                            foreach (DataRow childRow in DataItem.GetChildRows(rel))
                                DataLoader[rel.ChildTable].RejectChanges(childRow, ReadyRows);
                        if (DataItem.RowState != DataRowState.Added)
                            foreach (DataRow childRow in DataItem.GetChildRows(rel, DataRowVersion.Original))
                                DataLoader[rel.ChildTable].RejectChanges(childRow, ReadyRows);
                    }
                if (DataItem.RowState != DataRowState.Unchanged)
                    DataItem.RejectChanges();
            }
            finally
            {
                table.DataSet.EnforceConstraints = oldEnforceConstraints;
            }
        }

        /// <summary>
        /// The rows are copied into a list before saving, because accepting a deleted row removes
        /// it from table.Rows during the loop. Each changed row goes through its own SaveRow call
        /// with a fresh ready list.
        /// </summary>
        public void SaveTable()
        {
            lock (dbManager[DataBaseName])
            {
                lock (table)
                {
                    //снимок состояния таблицы
                    List<DataRow> newRows = new List<DataRow>();
                    foreach (DataRow row in table.Rows)
                        newRows.Add(row);
                    foreach (DataRow row in newRows)
                        if (row.RowState != DataRowState.Unchanged)
                            SaveRow(row);
                }
            }
        }

        public virtual void AcceptChanges(DataRow DataItem)
        {
            AcceptChanges(DataItem, null);
        }
        /// <summary>
        /// Mirrors RejectChanges, using the same ready list and walking children before the row.
        /// Children are accepted first because accepting a deleted row removes it from its table.
        /// </summary>
        public virtual void AcceptChanges(DataRow DataItem, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "RejectChanges", "DataItem");

            //отвязанная строка не имеет изменений
            if (DataItem.RowState == DataRowState.Detached) return;

            if (ReadyRows == null)
                ReadyRows = new List<DataRow>();
            else if (ReadyRows.Contains(DataItem)) return;
            ReadyRows.Add(DataItem);

            bool oldEnforceConstraints = table.DataSet.EnforceConstraints;

            if (DataItem.RowState != DataRowState.Detached)
                foreach (DataRelation rel in table.ChildRelations)
                {
                    if (DataItem.RowState != DataRowState.Deleted)//удаление обрабатывается только один раз
                        foreach (DataRow childRow in DataItem.GetChildRows(rel))
                            DataLoader[rel.ChildTable].AcceptChanges(childRow, ReadyRows);
                    if (DataItem.RowState != DataRowState.Added)
                        foreach (DataRow childRow in DataItem.GetChildRows(rel, DataRowVersion.Original))
                            DataLoader[rel.ChildTable].AcceptChanges(childRow, ReadyRows);
                }
            DataItem.AcceptChanges();
        }

        /// <summary>
        /// Перезагружает все данные таблицы и дочерних рекурсивно.
        /// Текущие изменения удаляются.
        /// </summary>
        public virtual void ReloadData(DataRow row)
        {
            ParamMissedException.CheckParam(row, "row");
            object[] keys = new object[table.PrimaryKey.Length];
            int i = 0;
            foreach (DataColumn col in table.PrimaryKey)
                keys[i++] = row[col];
            dbManager[DataBaseName][table].Fill(table.PrimaryKey, keys);
        }
        /// <summary>
        /// Перезагружает все данные таблицы и дочерних рекурсивно.
        /// Текущие изменения удаляются.
        /// </summary>
        public void ReloadData()
        {
            ReloadData(true);
        }
        /// <summary>
        /// Перезагружает все данные таблицы и дочерних рекурсивно.
        /// Текущие изменения удаляются.
        /// </summary>
        public virtual void ReloadData(bool DoLoadDataFromDB)
        {
            if (IsInReload)
                return;
            try
            {
                lock (table)
                {
                    IsInReload = true;
                    bool oldEnforceConstraints = table.DataSet.EnforceConstraints;
                    try
                    {
                        table.DataSet.EnforceConstraints = false;
                        table.Clear();
                        if (DoLoadDataFromDB)
                            GetItems<DataRow>("", "", null, false);
                        else
                            RealoadNeeded();

                        foreach (DataTable child in GetChildTables())
                            DataLoader[child].ReloadData(false);
                    }
                    finally
                    {
                        table.DataSet.EnforceConstraints = oldEnforceConstraints;
                    }
                }
            }
            catch (ConstraintException ex)
            {
                // A ConstraintException is reported with the DataSet's row errors. Any other
                // exception is wrapped with a general reload message.
                throw new TracedException(TExceptionTextBuilder.GetDataSetErrors(table.DataSet), ex);
            }
            catch (Exception ex)
            {
                throw new TracedException("При перезагрузке данных таблицы произошла ошибка.", ex);
            }
            finally
            {
                IsInReload = false;
            }
        }

        public event EventHandler onRealoadNeeded;
        /// <summary>
        /// Set for the duration of a reload, per loader instance.
        /// </summary>
        private bool IsInReload;
        /// <summary>
        /// Raises onRealoadNeeded with this loader as sender and null arguments. Nothing happens
        /// when there are no subscribers.
        /// </summary>
        private void RealoadNeeded()
        {
            if (onRealoadNeeded != null)
                onRealoadNeeded(this, null);
        }

        /// <summary>
        /// Returns one entry per child relation, in relation order, so a table linked by two
        /// relations appears twice and is reloaded twice. Subclasses can override this to change
        /// which tables ReloadData cascades into.
        /// </summary>
        protected virtual DataTable[] GetChildTables()
        {
            DataTable[] retVal = new DataTable[table.ChildRelations.Count];
            for (int i = 0; i < retVal.Length; i++)
                retVal[i] = table.ChildRelations[i].ChildTable;
            return retVal;
        }

        /// <summary>
        /// int, Int64, decimal, float and byte count as numeric and are written into filters
        /// unquoted. Every other type, including string, Guid and DateTime, is quoted.
        /// </summary>
        private static bool IsColumnNumeric(DataColumn column)
        {
            if (column.DataType == typeof(int))
                return true;
            if (column.DataType == typeof(Int64))
                return true;
            if (column.DataType == typeof(decimal))
                return true;
            if (column.DataType == typeof(float))
                return true;
            if (column.DataType == typeof(byte))
                return true;
            if (column.DataType == typeof(float))
                return true;
            return false;
        }

    }

    /// <summary>
    /// One entry per empty required column, filled by CheckDataItem with the column name and a
    /// message built from the column caption.
    /// </summary>
    public class AttributeError
    {
        public string column;
        public string Error;
    }

    /// <summary>
    /// Вызывается в случае, когда есть какие-то пустые значения, которые нужно заполнить.
    /// Исключение информирует об отсутствующих полях.
    /// </summary>
    public class ValidateException : Exception
    {
        /// <summary>
        /// ToString returns the base text when Errors is null, then the custom message if one was
        /// given, and otherwise one line per error message.
        /// </summary>
        private string ExMessage;
        public ValidateException(AttributeError[] errors)
        {
            Errors = errors;
        }
        public ValidateException(string Message, AttributeError[] errors)
        {
            ExMessage = Message;
            Errors = errors;
        }

        public AttributeError[] Errors { get; set; }
        
        public override string ToString()
        {
            if (Errors == null) return base.ToString();

            if (!string.IsNullOrEmpty(ExMessage))
                return this.ExMessage;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (AttributeError error in Errors)
                sb.AppendLine(error.Error);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Intreface for class, that loads DataTables on demand
    /// </summary>
    public interface IDataLoadersManager
    {
        /// <summary>
        /// Trys to find the table. If cna not, registers new Loader for table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="customLoader"></param>
        void RegisterLoader(DataTable table, ITableLoader customLoader);
        /// <summary>
        /// Returns the loader for <b>table</b>, or throws TableLoaderNotRegisteredException
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        ITableLoader this[DataTable table] { get; }
        /// <summary>
        /// Saves the state of the datarow
        /// </summary>
        /// <param name="row"></param>
        void SaveRow(DataRow row);
        /// <summary>
        /// Thoroughly rejects changes
        /// </summary>
        /// <param name="dataRow"></param>
        void RejectChanges(DataRow dataRow);

        /// <summary>
        /// Lets callers check whether a table has a loader before using the indexer, which is
        /// documented to throw for tables without one.
        /// </summary>
        bool Contains(DataTable table);

        /// <summary>
        /// Удаляет связь с лоадером
        /// </summary>
        /// <param name="table"></param>
        void RemoveLoader(DataTable table);
    }
}
