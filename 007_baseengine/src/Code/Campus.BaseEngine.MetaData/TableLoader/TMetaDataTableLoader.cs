/*
 * Binds one DataTable to an entity's metadata row and adds metadata-driven rules on top of the
 * base table loader: validation before save, loading of parent rows kept in other DataSets, and
 * saving a row together with its related rows. The constructor takes the data source resolver and
 * the data access service from the service provider. Later methods use the resolver to map a
 * related entity to its table and the DataLoader indexer to reach that table's loader. SaveRow is
 * the main path: it validates through CheckDataItem(row, view), which first runs the row-level
 * CheckDataItem, then saves unsaved added parents, writes the row, recurses into children, and
 * commits or rolls back only a transaction it opened itself. One ReadyRows list travels through
 * the recursion to mark rows already handled and to list the rows accepted after the outer commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.DataAccess;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;

namespace Campus.BaseEngine.MetaData.TableLoader
{
    /// <summary>
    /// Описывает класс, который управляет загрузкой, сохранением записей в коллекцию элементов.
    /// </summary>
    public class TMetaDataTableLoader : TTableLoader, IMetaDataTableLoader
    {
        /// <summary>
        /// Metadata of the entity this loader serves; its attributes, keys, constraints and views
        /// drive every check and relation walk below.
        /// </summary>
        protected NorlavexMetaData.TEntityRow entityRow;
        /// <summary>
        /// Maps an entity to its data source and then to the object holding its rows; GetItems,
        /// DoActionsAfterUpdate and SaveRow use it to reach the tables of related entities.
        /// </summary>
        IDataSourceResolver dataSourceResolver;
        protected IServiceProvider serviceProvider;
        /// <summary>
        /// Unlike the resolver, this service is not checked in the constructor and may be null when
        /// the provider does not supply it.
        /// </summary>
        IDataAccessService dataAccessService;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="dbManager">Менеджер присоединений к базам данных. Необходим для управления присоединениями к базам данных. Присоединения кешируются.</param>
        /// <param name="table">Таблица - фактическое хранилище данных</param>
        /// <param name="dataLoader">Хранилище менеджеров считывания данных и управления транзакциями</param>
        /// <param name="entityRow">Метаданные сущности</param>
        /// <param name="serviceProvider">Поставщик сервисов</param>
        public TMetaDataTableLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager, NorlavexMetaData.TEntityRow entityRow, System.IServiceProvider serviceProvider)
            : base(table, dataLoader, dbManager)
        {
            ParamMissedException.CheckParam(entityRow, "entityRow");
            // The resolver is checked under the name dataSourceResolver because it is taken from
            // the provider rather than passed in.
            ParamMissedException.CheckParam(serviceProvider.GetService(typeof(IDataSourceResolver)), "dataSourceResolver");
            ParamMissedException.CheckParam(serviceProvider, "serviceProvider");

            this.entityRow = entityRow;
            this.serviceProvider = serviceProvider;
            dataSourceResolver = (IDataSourceResolver)serviceProvider.GetService(typeof(IDataSourceResolver));
            dataAccessService = (IDataAccessService)serviceProvider.GetService(typeof(IDataAccessService));
        }

        /// <summary>
        /// Проверяет возможность проведения действия и проверяет целостность строки: Nullable по подчиненным таблицам
        /// </summary>
        /// <param name="DataItem">Строка, к которой необходимо применить правила</param>
        public override void CheckDataItem(System.Data.DataRow DataItem)
        {
            //Если строка неизменна - проверять нечего
            if (DataItem.RowState == System.Data.DataRowState.Unchanged)
                return;

            // Per-column problems are gathered here so that permission and required-field failures
            // are reported together in one ValidateException at the end; only a duplicate unique
            // key throws earlier.
            List<AttributeError> Errors = new List<AttributeError>();

            //Проверка прав доступа
            IDataAccessService dataAccessService;
            // Permission checks run only when the provider supplies an IDataAccessService; without
            // it the row is checked only for required fields and unique keys.
            if (serviceProvider.GetService(typeof(IDataAccessService)) != null)
            {
                dataAccessService = (IDataAccessService)serviceProvider.GetService(typeof(IDataAccessService));

                // A deleted row is checked as Delete, while added and modified rows are both
                // checked as Edit. An explicit False refuses the whole row at once with a
                // TracedException naming it by its default attribute.
                EDataItemAction dataItemAction = DataItem.RowState == DataRowState.Deleted ? EDataItemAction.Delete : EDataItemAction.Edit;
                if (dataAccessService.DoAllowDataItemAction(entityRow, DataItem, dataItemAction) == EExtendedBool.False)
                    throw new TracedException("Действие над строкой '{0}' не разрешено.", GetRowName(DataItem));

                // For modified rows each attribute whose Current value differs from its Original
                // value is checked on its own; a refusal adds an error for that column and the
                // loop continues. Added rows have no Original version, which is why this step is
                // limited to Modified.
                if (DataItem.RowState == System.Data.DataRowState.Modified)
                    foreach (NorlavexMetaData.TAttributeRow DataColumn in entityRow.GetAttributeRows())
                        if (!DataItem[DataColumn.AppName, System.Data.DataRowVersion.Current].Equals(DataItem[DataColumn.AppName, System.Data.DataRowVersion.Original]))
                            if (dataAccessService.DoAllowDataItemAttributeAction(entityRow, DataColumn, DataItem, EDataItemAttributeAction.Edit) == EExtendedBool.False)
                                Errors.Add(new AttributeError { column = DataColumn.AppName, Error = string.Format("Действие над колонкой '{0}' строки '{1}' не разрешено.", DataColumn.ShortName, GetRowName(DataItem)) });
            }
            // Deleted rows need no content checks, and their Current values cannot be read.
            if (DataItem.RowState == System.Data.DataRowState.Deleted)
                return;
            foreach (NorlavexMetaData.TAttributeRow DataColumn in entityRow.GetAttributeRows())
            {
                // Only attributes that are neither nullable nor part of the primary key are
                // required here.
                if (!DataColumn.IsNullable && !DataColumn.IsInPrimaryKey)
                {
                    object Value = DataItem[DataColumn.AppName];
                    // A value counts as missing when it is DBNull, null or an empty string; a
                    // string of spaces passes. Example: "" adds an error, " " does not.
                    bool IsNull = Value == DBNull.Value; IsNull = IsNull || Value == null;
                    if (Value is string) IsNull = IsNull || string.IsNullOrEmpty((string)Value);
                    // The message names the field by the ShortName from the entity's default view
                    // when that view has the attribute, otherwise by its AppName.
                    string colonName = DataColumn.AppName;
                    if (DataColumn.Entity.GetDefaultView() != null &&
                        DataColumn.Entity.GetDefaultView().GetAttributeView(DataColumn) != null)
                        colonName = DataColumn.Entity.GetDefaultView().GetAttributeView(DataColumn).ShortName;
                    if (IsNull)
                        Errors.Add(new AttributeError { column = DataColumn.AppName, Error = "Поле '" + colonName + "' должно быть заполненно." });
                }
            }
            // For each constraint of the entity the row is compared with every other non-deleted
            // row of the table on all key columns; equal values in every column mean a duplicate.
            if (DataItem.RowState != System.Data.DataRowState.Deleted)
                foreach (NorlavexMetaData.TKeyPropertyRow Key in entityRow.GetConstraints())
                {
                    // unique keys
                    string[] keyColums = new string[Key.GetKeyAttributeRows().Length];

                    int columnNameindex = 0;
                    foreach (NorlavexMetaData.TKeyAttributeRow keyAttribute in Key.GetKeyAttributeRows())
                    {
                        keyColums[columnNameindex++] = keyAttribute.Attribute.AppName;
                    }

                    foreach (DataRow otherRow in table.Rows)
                    {
                        if (otherRow != DataItem)
                        {
                            if (otherRow.RowState != DataRowState.Deleted)
                            {
                                bool notEquals = false;
                                for (int keyIndex = 0; keyIndex < keyColums.Length; keyIndex++)
                                {
                                    // Boxed values are compared with Equals; since DBNull.Value
                                    // equals itself, two rows with DBNull in every key column also
                                    // count as duplicates.
                                    if (!otherRow[keyColums[keyIndex]].Equals(DataItem[keyColums[keyIndex]]))
                                    {
                                        notEquals = true;
                                        break;
                                    }
                                }
                                // The first duplicate found ends the check: each key column gets
                                // the key's Description as its error, added to any errors already
                                // gathered, and the same Description becomes the exception
                                // message.
                                if (!notEquals)
                                {
                                    foreach (string keyColumn in keyColums)
                                        Errors.Add(new AttributeError { column = keyColumn, Error = Key.Description });
                                    throw new ValidateException(Key.Description, Errors.ToArray());
                                }
                            }
                        }                        
                    }
                }  
            // Reached only when no constraint is violated; every collected error is thrown
            // together.
            if (Errors.Count != 0) throw new ValidateException(Errors.ToArray());
        }

        /// <summary>
        /// Получить одну порцию записей
        /// </summary>
        /// <typeparam name="ItemType"></typeparam>
        /// <param name="Filter">Строка фильтрации</param>
        /// <param name="Sort">Стро сортировки</param>
        /// <param name="ReadyRows">Список обработанных строк. Поле для рекурсии</param>                
        /// <returns>Массив загруженных записей</returns>
        public override ItemType[] GetItems<ItemType>(string Filter, string Sort, List<DataRow> ReadyRows, bool _DoLoadChild)
        {
            ItemType[] rowsToReturn = null;

            // Fast path: when the entity sets SkipFullReload, the filter is exactly the empty
            // string and a full load already finished on this loader, the rows now in the table
            // are returned without a database read. Sort, ReadyRows and the child flag have no
            // effect then.
            if (!entityRow.IsSkipFullReloadNull() && entityRow.SkipFullReload && Filter == "" && FullReloadComplited)
            {
                rowsToReturn = new ItemType[table.Rows.Count];
                // The cast goes through object because ItemType is an open generic parameter; it
                // works only when the table's rows are of ItemType.
                for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
                    rowsToReturn[rowIndex] = (ItemType)(object)table.Rows[rowIndex];

                return rowsToReturn;
            }

            // Otherwise the base loader reads the rows, after which the parents of the returned
            // rows are fetched for each foreign key.
            rowsToReturn = base.GetItems<ItemType>(Filter, Sort, ReadyRows, _DoLoadChild);

            //Загружаем родительские данные
            if (rowsToReturn.Length > 0)
            {
                {
                    foreach (NorlavexMetaData.TKeyPropertyRow Key in entityRow.GetForeignKeys())
                    {
                        // The parent entity's storage comes from the resolver; a source that is
                        // not a DataTable is skipped.
                        object dataItemAsObj = dataSourceResolver.GetDataTable(dataSourceResolver.GetDataSource(Key.ParentRelation.Entity));
                        if (!(dataItemAsObj is DataTable))
                        {
                            continue;
                        }
                        DataTable dataSet = (DataTable)dataItemAsObj;
                        // Only a parent table that lives in another DataSet is handled by this
                        // loop; parents in the same DataSet are not loaded here.
                        if (dataSet.DataSet != table.DataSet)
                        {
                            string extendedFilter = "";
                            {
                                // When GetRelation returns null, every row with a complete key
                                // goes on to the Find lookup below instead of first testing
                                // GetParentRow.
                                DataRelation DataRelation = TMetaDataDataSetBuilder.GetRelation(table, Key);
                                string[] NewKey = new string[Key.GetKeyAttributeRows().Length];
                                string[] KeyAttribiutes = new string[Key.GetKeyAttributeRows().Length];
                                // Position i pairs the child's foreign key column in
                                // KeyAttribiutes with the parent's column in NewKey, so the child
                                // value at i is matched against parent column i.
                                for (int i = 0; i < Key.GetKeyAttributeRows().Length; i++)
                                {
                                    KeyAttribiutes[i] = Key.GetKeyAttributeRows()[i].Attribute.AppName;
                                    NewKey[i] = Key.ParentRelation.GetKeyAttributeRows()[i].Attribute.AppName;
                                }
                                foreach (ItemType tableRowTemp in rowsToReturn)
                                {
                                    DataRow dataRow = (DataRow)(object)tableRowTemp;
                                    if (dataRow != null && dataRow.RowState != DataRowState.Deleted)
                                    {
                                        bool isNullKey = false;
                                        foreach (string keyField in KeyAttribiutes)
                                            if (dataRow[keyField] == DBNull.Value)
                                                isNullKey = true;
                                        // A row with any DBNull foreign key column has no parent
                                        // to load.
                                        if (!isNullKey)
                                        {
                                            if (DataRelation == null || dataRow.GetParentRow(DataRelation) == null)
                                            {
                                                string localKeyFilter = "";
                                                // Key2child holds the child's key values in key
                                                // order for Rows.Find, which searches the parent
                                                // table's primary key, so that key must have the
                                                // same number of columns; the filter is built
                                                // against the parent's columns.
                                                object[] Key2child = new object[KeyAttribiutes.Length];
                                                for (int i = 0; i < KeyAttribiutes.Length; i++)
                                                {
                                                    Key2child[i] = dataRow[KeyAttribiutes[i]];
                                                    localKeyFilter += TTableLoader.AppendFilter(dataRow[KeyAttribiutes[i]], localKeyFilter, dataSet.Columns[NewKey[i]], true);
                                                }

                                                // The parent loader is called only when the parent
                                                // is not yet in its table, each time with a filter
                                                // for one parent and without children. Example:
                                                // three child rows pointing to two unloaded parents
                                                // give two queries, because the third row's parent
                                                // is found by Find after the earlier load.
                                                if (dataSet.Rows.Find(Key2child) == null)
                                                {
                                                    DataLoader[dataSet].GetItems<DataRow>(localKeyFilter, "", null, false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only a call with an empty filter marks the full load as done, which turns on the
            // fast path above for later unfiltered calls.
            if (Filter == "") FullReloadComplited = true;

            return rowsToReturn;
        }

        /// <summary>
        /// Set after an unfiltered GetItems; nothing in this class resets it.
        /// </summary>
        public bool FullReloadComplited { get; set; }

        /// <summary>
        /// Действия после сохранения БД
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="ReadyRows"></param>
        public override void DoActionsAfterUpdate(DataRow DataItem, List<DataRow> ReadyRows, bool DoSaveChilds)
        {
            // After the base work, each key property tied to this entity's primary key names
            // another entity whose rows refer to this row; rows of it kept in another DataSet that
            // match this row's key values are saved when changed.
            base.DoActionsAfterUpdate(DataItem, ReadyRows, DoSaveChilds);
            //На субъекте убеждаемся, что вышестоящие записи сохранены
            foreach (NorlavexMetaData.TKeyPropertyRow primaryKeyRelation in entityRow.PrimaryKey.GetKeyPropertyRows())
            {
                object dataItemAsObj = dataSourceResolver.GetDataTable(dataSourceResolver.GetDataSource(primaryKeyRelation.Entity));
                if (!(dataItemAsObj is DataTable))
                {
                    continue;
                }
                DataTable dataTable = (DataTable)dataItemAsObj;
                if (dataTable.DataSet != table.DataSet)
                {
                    NorlavexMetaData.TKeyAttributeRow[] childkeys = primaryKeyRelation.GetKeyAttributeRows();
                    NorlavexMetaData.TKeyAttributeRow[] parentKeys = primaryKeyRelation.ParentRelation.GetKeyAttributeRows();
                    string filter = "";
                    for (int i = 0; i < childkeys.Length; i++)
                    {
                        // The filter takes DataItem's values of the referenced key columns and
                        // matches them against the other table's key columns at the same
                        // positions.
                        filter += TTableLoader.AppendFilter(DataItem[parentKeys[i].Attribute.AppName], filter, dataTable.Columns[childkeys[i].Attribute.AppName], true);
                    }
                    // A transaction is begun, and later committed or rolled back, here only when
                    // that table's database was not already in one; an outer transaction is left
                    // to its owner.
                    bool InTransaction = dbManager[DataLoader[dataTable].DataBaseName].InTransaction;
                    try
                    {
                        if (!InTransaction)
                            dbManager[DataLoader[dataTable].DataBaseName].BeginTransaction();
                        // Rows already in ReadyRows or unchanged are skipped; the rest are saved
                        // with their children, and those calls add to ReadyRows.
                        foreach (DataRow row in dataTable.Select(filter))
                            if (!ReadyRows.Contains(row))
                                if (DataLoader[row.Table].IsChanged(row))
                                    DataLoader[row.Table].SaveRow(row, true, ReadyRows);
                        if (!InTransaction)
                            dbManager[DataLoader[dataTable].DataBaseName].CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        if (!InTransaction)
                            dbManager[DataLoader[dataTable].DataBaseName].RollBackTransaction();
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload: saves with children and a fresh ReadyRows list, so this call owns
        /// the transaction unless one is already open on the database.
        /// </summary>
        public void SaveRow(DataRow DataItem, NorlavexMetaData.TEntityView EntityView)
        {
            SaveRow(DataItem, EntityView, true, null);
        }

        /// <summary>
        /// Сохраняет строку БД
        /// </summary>
        public virtual void SaveRow(DataRow DataItem, NorlavexMetaData.TEntityView EntityView, bool DoSaveChilds, List<DataRow> ReadyRows)
        {
            ParamMissedException.CheckParam(DataItem, "DataItem");
            ParamMissedException.CheckParam(EntityView, "EntityView");

            // ReadyRows is shared by all nested SaveRow calls of one save; it marks rows already
            // handled and, after the outermost commit, lists the rows whose changes are accepted.
            if (ReadyRows == null) ReadyRows = new List<DataRow>();
            bool RowAlreadyProcessed = ReadyRows.Contains(DataItem);

            //Строку уже обрабатывали. Ее дочерние записи уже должны быть сохранены, возможно записи еще обрабатываются извне
            if (RowAlreadyProcessed && !DoSaveChilds) return;
            else if (!RowAlreadyProcessed) ReadyRows.Add(DataItem);

            // Both the connection object of this database and the table are locked, so saves
            // through the same connection or table run one after another.
            lock (dbManager[DataBaseName])
                lock (table)
                {
                    //Для новых атрибутов поставляем в качестве первичного ключа - гуид, если это возможно
                    if (DataItem.RowState == DataRowState.Detached)
                    {
                        // A detached row is added to the table first; when the table has a single
                        // Guid primary key column still holding DBNull, a new Guid is set so the
                        // row can be added and referenced by children.
                        if (table.PrimaryKey.Length == 1 &&
                            table.PrimaryKey[0].DataType == typeof(Guid) && DataItem[table.PrimaryKey[0]] == DBNull.Value)
                            DataItem[table.PrimaryKey[0]] = Guid.NewGuid();
                        table.Rows.Add(DataItem);
                    }

                    // Validation runs once per row, before any write, and only for changed rows.
                    if (DataItem.RowState != DataRowState.Unchanged && !RowAlreadyProcessed)
                        CheckDataItem(DataItem, EntityView);

                    // EnforceConstraints is switched off during the save, so rows can be written
                    // and accepted in any order, and is restored in the finally block.
                    bool SavedEnforceConstraints = table.DataSet.EnforceConstraints;
                    bool IsLocalTransaction = false;
                    try
                    {
                        table.DataSet.EnforceConstraints = false;


                        // Only the call that opens the transaction commits or rolls it back;
                        // nested calls see InTransaction true and leave it alone.
                        if (!dbManager[DataBaseName].InTransaction)
                        {
                            dbManager[DataBaseName].BeginTransaction();
                            IsLocalTransaction = true;
                        }

                        // Before an added or modified row is written, each foreign key attribute
                        // in the view is followed to its parent table; an added parent not yet in
                        // ReadyRows is saved first, without its children, so it exists when this
                        // row is written.
                        if (DataItem.RowState != DataRowState.Deleted && DataItem.RowState != DataRowState.Unchanged)
                        {
                            foreach (NorlavexMetaData.TAttributeView MetaDataColumn in EntityView.GetAttributeViews())
                            {
                                if (MetaDataColumn.AttributeRow.IsInForeignKey)
                                {
                                    NorlavexMetaData.TKeyPropertyRow ForeignKey = MetaDataColumn.AttributeRow.GetForeignKey();
                                    if (ForeignKey != null)
                                    {
                                        // Найдем родительскую таблицу, и если данные изменены или добавлены, то проставим связь
                                        string filter = "";
                                        NorlavexMetaData.TKeyAttributeRow[] childkeys = ForeignKey.GetKeyAttributeRows();
                                        NorlavexMetaData.TKeyAttributeRow[] parentKeys = ForeignKey.ParentRelation.GetKeyAttributeRows();
                                        object dataItemAsObj = dataSourceResolver.GetDataTable(dataSourceResolver.GetDataSource(ForeignKey.ParentRelation.Entity));
                                        if (dataItemAsObj is DataTable)
                                        {
                                            DataTable dataTable = (DataTable)dataItemAsObj;
                                            for (int i = 0; i < childkeys.Length; i++)
                                            {
                                                // DBNull foreign key columns are left out of the
                                                // filter; when all of them are DBNull the filter
                                                // stays empty and no parent is looked up.
                                                if (DataItem[childkeys[i].Attribute.AppName] != DBNull.Value)
                                                    filter += TTableLoader.AppendFilter(DataItem[childkeys[i].Attribute.AppName], filter, dataTable.Columns[parentKeys[i].Attribute.AppName], true);
                                            }
                                            if (filter != "")
                                            {
                                                DataRow[] parentRows = dataTable.Select(filter);
                                                // More than one match means the key values do not
                                                // pick a single parent, and the save stops with an
                                                // error.
                                                if (parentRows.Length > 1)
                                                    throw new TracedException("По ключу '{0}' найдено больше одной записи", ForeignKey.AppName);
                                                if (parentRows.Length == 1 && !ReadyRows.Contains(parentRows[0]) && parentRows[0].RowState == DataRowState.Added)
                                                {
                                                    ITableLoader dataLoader = DataLoader[dataTable];
                                                    dataLoader.SaveRow(parentRows[0], false, ReadyRows);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            // Relations defined inside this DataSet are then checked: a parent
                            // that is still Added and not handled in this pass ends the save,
                            // naming the parent by its default attribute when its loader is a
                            // TMetaDataTableLoader.
                            foreach (DataRelation Relation in table.ParentRelations)
                            {
                                DataRow parentRow = DataItem.GetParentRow(Relation);
                                if (!ReadyRows.Contains(parentRow))
                                    if (parentRow != null && parentRow.RowState == DataRowState.Added)
                                    {
                                        TMetaDataTableLoader parentLoader = DataLoader[parentRow.Table] as TMetaDataTableLoader;
                                        if (parentLoader == null)
                                            throw new TracedException("В таблице '{0}' есть родительская несохраненная запись.", table.TableName);
                                        throw new TracedException("Родительская запись '{0}' несохранена.", parentLoader.GetRowName(parentRow));
                                    }
                            }
                        }

                        if (!RowAlreadyProcessed)
                        {
                            if (DataItem.RowState != DataRowState.Unchanged)
                            {
                                // The row, including a deleted one, is written through the
                                // database entry for this table; an unchanged row is not written.
                                dbManager[base.DataBaseName][table].Update(DataItem);
                            }
                            if (DataItem.RowState != DataRowState.Deleted)
                            {
                                // Children are saved only for rows that are not deleted and still
                                // belong to a table, following the view's foreign keys in the
                                // order GetForeignKeysOrdered gives.
                                if (DoSaveChilds && DataItem.RowState != DataRowState.Detached)
                                {
                                    foreach (NorlavexMetaData.TForeignKey childRow in EntityView.GetForeignKeysOrdered())
                                    {
                                        string filter = "";
                                        NorlavexMetaData.TKeyAttributeRow[] childkeys = childRow.KeyProperty.GetKeyAttributeRows();
                                        NorlavexMetaData.TKeyAttributeRow[] parentKeys = childRow.KeyProperty.ParentRelation.GetKeyAttributeRows();
                                        object dataItemAsObj = dataSourceResolver.GetDataTable(dataSourceResolver.GetDataSource(childRow.KeyProperty.Entity));
                                        if (dataItemAsObj is DataTable)
                                        {
                                            DataTable dataTable = (DataTable)dataItemAsObj;
                                            for (int i = 0; i < childkeys.Length; i++)
                                            {
                                                // The filter matches DataItem's referenced key
                                                // values against the child table's key columns at
                                                // the same positions.
                                                filter += TTableLoader.AppendFilter(DataItem[parentKeys[i].Attribute.AppName], filter, dataTable.Columns[childkeys[i].Attribute.AppName], true);
                                            }
                                            if (filter != "")
                                            {
                                                List<DataRow> childRows = new List<DataRow>(10);
                                                // For a row that existed before, children are also
                                                // taken from original row versions, so deleted
                                                // children or children whose key changed are saved
                                                // too; a new row has none. A row found in both lists
                                                // is not written twice because of ReadyRows.
                                                if (DataItem.RowState != DataRowState.Added)
                                                    childRows.AddRange(dataTable.Select(filter, "", DataViewRowState.OriginalRows));
                                                childRows.AddRange(dataTable.Select(filter));

                                                if (ReadyRows == null) ReadyRows = new List<DataRow>(childRows.Count);
                                                else ReadyRows.Capacity += childRows.Count;

                                                bool SavedEnforceConstraintsOfChild = dataTable.DataSet.EnforceConstraints;
                                                // A child table served by a TMetaDataTableLoader is
                                                // saved with the child entity view from the foreign
                                                // key, so its view-level checks apply; any other
                                                // loader gets the plain SaveRow.
                                                TMetaDataTableLoader dataLoader = DataLoader[dataTable] as TMetaDataTableLoader;
                                                ITableLoader dataLoader2 = DataLoader[dataTable];
                                                // The flag records whether the child database
                                                // already had a transaction; only when it did not is
                                                // one begun here, and it is then committed or rolled
                                                // back in the loop over ReadyRows after the outer
                                                // commit.
                                                bool IsLocalTransaction2 = dbManager[dataLoader2.DataBaseName].InTransaction;
                                                try
                                                {
                                                    dataTable.DataSet.EnforceConstraints = false;
                                                    if (!IsLocalTransaction2)
                                                        dbManager[dataLoader2.DataBaseName].BeginTransaction();
                                                    NorlavexMetaData.TEntityView ChildEntityView = childRow.ChildEntityView;

                                                    foreach (DataRow tempRow in childRows)
                                                    {
                                                        if (dataLoader == null)
                                                            dataLoader2.SaveRow(tempRow, true, ReadyRows);
                                                        else
                                                            dataLoader.SaveRow(tempRow, ChildEntityView, true, ReadyRows);
                                                    }
                                                }
                                                finally { dataTable.DataSet.EnforceConstraints = SavedEnforceConstraintsOfChild; }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The owner commits its own database first, then accepts changes on every
                        // handled row and commits any other database still in a transaction for
                        // those rows. Example: with rows from this database A and another database
                        // B, A commits first, the first B row met commits B, and later B rows find
                        // no open transaction.
                        if (IsLocalTransaction)
                        {
                            dbManager[DataBaseName].CommitTransaction();
                            foreach (DataRow dataRowTemp in ReadyRows)
                            {
                                dataRowTemp.AcceptChanges();
                                if (dbManager[DataLoader[dataRowTemp.Table].DataBaseName].InTransaction)
                                    dbManager[DataLoader[dataRowTemp.Table].DataBaseName].CommitTransaction();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // On failure the owner rolls back its own database and every other
                        // database still in a transaction for the handled rows; AcceptChanges was
                        // not reached, so the rows keep their pending changes.
                        if (IsLocalTransaction)
                        {
                            dbManager[DataBaseName].RollBackTransaction();
                            foreach (DataRow dataRowTemp in ReadyRows)
                            {
                                if (dbManager[DataLoader[dataRowTemp.Table].DataBaseName].InTransaction)
                                    dbManager[DataLoader[dataRowTemp.Table].DataBaseName].RollBackTransaction();
                            }
                        }

                        // The error names the row by the view's default attribute, read from the
                        // Original version for a deleted row.
                        string objectInfo = "";
                        if (DataItem.RowState != DataRowState.Deleted)
                            objectInfo = DataItem[EntityView.GetDefaultAttribute().AttributeRow.AppName].ToString();
                        else
                            objectInfo = DataItem[EntityView.GetDefaultAttribute().AttributeRow.AppName, DataRowVersion.Original].ToString();


                        // A recognized cause replaces the generic message, and the row's RowError
                        // is set to the row name so the failing row can be found.
                        string processedException = ProcessSaveException(ex);
                        if (string.IsNullOrEmpty(processedException))
                            throw new TracedException("При сохранении строки {0} произошла ошибка.", objectInfo, ex);
                        else
                        {
                            DataItem.RowError = objectInfo;
                            throw new TracedException(processedException, objectInfo, ex);
                        }
                    }
                    finally { table.DataSet.EnforceConstraints = SavedEnforceConstraints; }
                }
        }

        /// <summary>
        /// A ConstraintException yields the DataSet's error text; otherwise the inner exception's
        /// message is searched for the DBName of each unchanged key property in the metadata, and
        /// the first match returns that key's Description. An empty result tells SaveRow to use its
        /// generic message.
        /// </summary>
        string ProcessSaveException(Exception ex)
        {
            if (ex is ConstraintException)
                return TExceptionTextBuilder.GetDataSetErrors(table.DataSet);
            else if (ex.InnerException != null)
            {
                string error = ex.InnerException.Message;
                foreach (NorlavexMetaData.TKeyPropertyRow kpRow in ((NorlavexMetaData)entityRow.Table.DataSet).KeyProperty.Rows)
                    if (kpRow.RowState == DataRowState.Unchanged && error.Contains(kpRow.DBName))
                        return kpRow.Description;
                return "";
            }
            return "";
        }

        /// <summary>
        /// Проверяет возможность иметь строку в атрибутивном представлении, обеспечивая целостность данных
        /// </summary>
        /// <param name="DataItem">Строка, к которой необходимо применить правила</param>
        /// <param name="EntityView">Срез представления, для которого необходимо проверить строку</param>
        public void CheckDataItem(DataRow DataItem, NorlavexMetaData.TEntityView EntityView)
        {
            ParamMissedException.CheckParam(DataItem, "DataItem");
            ParamMissedException.CheckParam(EntityView, "EntityView");

            if (DataItem.RowState == System.Data.DataRowState.Unchanged)
                return;

            // The row-level check runs first and throws its own errors, so view-level errors are
            // reported only after it passes.
            CheckDataItem(DataItem);

            List<AttributeError> Errors = new List<AttributeError>();
            // Detached and deleted rows skip this part; here nullability comes from the view, and
            // primary key attributes are not excluded.
            if (DataItem.RowState != System.Data.DataRowState.Detached && DataItem.RowState != System.Data.DataRowState.Deleted)
            {
                foreach (NorlavexMetaData.TAttributeView DataColumn in EntityView.GetAttributeViews())
                {
                    if (!DataColumn.IsNullable)
                    {
                        object Value = DataItem[DataColumn.AttributeRow.AppName];
                        bool IsNull = Value == DBNull.Value; IsNull = IsNull || Value == null;
                        if (Value is string) IsNull = IsNull || string.IsNullOrEmpty((string)Value);
                        string colonName = DataColumn.AttributeRow.AppName;
                        if (DataColumn.AttributeRow.Entity.GetDefaultView() != null &&
                            DataColumn.AttributeRow.Entity.GetDefaultView().GetAttributeView(DataColumn.AttributeRow) != null)
                            colonName = DataColumn.AttributeRow.Entity.GetDefaultView().GetAttributeView(DataColumn.AttributeRow).ShortName;
                        if (IsNull)
                            Errors.Add(new AttributeError { column = DataColumn.AttributeRow.AppName, Error = "Поле '" + colonName + "' должно быть заполненно." });
                    }
                }
            }

            if (Errors.Count != 0) throw new ValidateException(Errors.ToArray());
        }

        /// <summary>
        /// Returns the default view's default attribute as text, taken from the Original version
        /// for deleted rows, whose current values cannot be read.
        /// </summary>
        public object GetRowName(System.Data.DataRow Row)
        {
            ParamMissedException.CheckParam(Row, "Row");

            NorlavexMetaData.TAttributeView DefaultColumn = entityRow.GetDefaultView().GetDefaultAttribute();
            if (Row.RowState != System.Data.DataRowState.Deleted)
                return Row[DefaultColumn.AttributeRow.AppName].ToString();
            else
                return Row[DefaultColumn.AttributeRow.AppName, System.Data.DataRowVersion.Original].ToString();
        }

        /// <summary>
        /// Loads rows for the filter through GetItems without children and copies their values into
        /// targetTable, replacing its contents; LoadDataRow with true leaves the copies unchanged,
        /// and BeginLoadData suspends notifications, index upkeep and constraints during the copy.
        /// </summary>
        public void GetFilteredData(string Filter, System.Data.DataTable targetTable)
        {
            DataRow[] rowsToReturn = GetItems<DataRow>(Filter, "", null, false);
            try
            {
                targetTable.BeginLoadData();
                targetTable.Clear();
                targetTable.AcceptChanges();
                for (int rowIndex = 0; rowIndex < rowsToReturn.Length; rowIndex++)
                {
                    targetTable.LoadDataRow(rowsToReturn[rowIndex].ItemArray, true);
                }
            }
            finally { targetTable.EndLoadData(); }
        }

        /// <summary>
        /// Returns, creating on first use, a table in the same DataSet named after this table and
        /// the context with hyphens removed, holding copies of the primary key columns as its own
        /// key, related to this table without constraints. Example: table "Person" and context
        /// "a-b" give "Person_ab".
        /// </summary>
        DataTable GetSateliteTable(string Context)
        {
            string tableName = table.TableName + "_" + Context.Replace("-", "");
            DataTable ReturnTable = table.DataSet.Tables[tableName];
            if (ReturnTable == null)
            {
                ReturnTable = new DataTable(tableName);
                DataColumn[] main = new DataColumn[table.PrimaryKey.Length];
                DataColumn[] child = new DataColumn[table.PrimaryKey.Length];
                int i = 0;
                foreach (DataColumn c in table.PrimaryKey)
                {
                    main[i] = ReturnTable.Columns.Add(c.ColumnName, c.DataType);
                    child[i] = c;
                    i++;
                }
                ReturnTable.PrimaryKey = main;
                table.DataSet.Tables.Add(ReturnTable);
                {
                    DataRelation Relation = new DataRelation("FK_" + tableName, child, main, false);
                    ReturnTable.ParentRelations.Add(Relation);
                }
            }
            return ReturnTable;
        }
    }
}
