/*
 * Resolves what a control or detail binds to, which is a DataTable or a DataView taken from the
 * registered DataSets for an entity, an entity view or a foreign key. When a row is supplied,
 * custom resolvers registered per KeyProperty row take precedence. When asked to load from the
 * database, it first has the table's loader from the data-loaders manager fetch rows, then builds
 * a filtered and sorted view over what the table holds. Tables are matched by name to an entity's
 * AppName across all DataSets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.Common;
using System.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.Interfaces;

namespace Campus.BaseEngine.MetaData.Controls
{
    /// <summary>
    /// Стандартный реализация резольвера метаданных.
    /// </summary>
    public class TStandartDataSourceResolver :  IDataSourceResolver
    {
        /// <summary>
        /// Менеджер, управляющий объектами, загружающими данные в таблицы.
        /// </summary>
        private IDataLoadersManager dataLoadersManager;

        /// <summary>
        /// DataSets, с которыми работает резольвер.
        /// </summary>
        public List<DataSet> DataSets { get; private set; }

        /// <summary>
        /// Finds the DataTable behind a bound object: the table itself, a DataView's table, or the
        /// table of the first row of a row sequence. An empty sequence, a null first row or any
        /// other type throws.
        /// </summary>
        public DataTable GetDataTable(object source)
        {
            ParamMissedException.CheckParam(source, "source");

            if (source is DataTable) return (DataTable)source;
            if (source is DataView) return ((DataView)source).Table;
            if (source is IEnumerable<DataRow>)
            {
                IEnumerator<DataRow> enumerator = ((IEnumerable<DataRow>)source).GetEnumerator();
                if (enumerator.MoveNext() && enumerator.Current != null) return enumerator.Current.Table;
            }

            throw new TracedException("Для типа данных '{0}' не удалось определить объект DataTable", 
                source.GetType().ToString());
        }

        /// <summary>
        /// Кэш кастомных резольверов, где ключ - ключевое свойство сопоставления с кастомным резольвером,
        /// значение - кастомный резольвер
        /// </summary>
        Dictionary<TKeyPropertyRow, ICustomResolver> customResolvers = new Dictionary<TKeyPropertyRow, ICustomResolver>();
        
        /// <summary>
        /// Сonstructor
        /// </summary>
        /// <param name="DataSets">DataSet's для инициализации</param>
        /// <param name="dataLoadersManager">Менеджер, управляющий объектами, загружающими данные в таблицы</param>
        public TStandartDataSourceResolver(DataSet[] DataSets, IDataLoadersManager dataLoadersManager)
        {
            // The array is copied, so later AddDataSet calls do not change the caller's array.
            this.DataSets = new List<DataSet>(DataSets);
            this.dataLoadersManager = dataLoadersManager;
        }
       
        public object GetDataSource(TEntityRow entity, bool DoLoadRowsFromDB, TKeyPropertyRow keyPropertyRow, DataRow row)
        {
            return GetDataSource(entity, null, DoLoadRowsFromDB,keyPropertyRow,row);
        }

        public object GetDataSource(TEntityView entityView, bool DoLoadRowsFromDB, TKeyPropertyRow keyPropertyRow, DataRow row)
        {
            return GetDataSource(entityView.Entity, entityView, DoLoadRowsFromDB,keyPropertyRow,row);
        }


        public object GetDataSource(TEntityRow entity, TEntityView entityView, bool DoLoadRowsFromDB, TKeyPropertyRow keyPropertyRow, DataRow row)
        {
            DataTable foundtable = null;

            // The row decides whether a custom resolver is tried at all. With a null row the
            // lookup is skipped and keyPropertyRow may be null, but with a row and a null
            // keyPropertyRow the dictionary lookup throws.
            if (row != null && customResolvers.ContainsKey(keyPropertyRow))
            {
                return customResolvers[keyPropertyRow].GetDataSource(row, DoLoadRowsFromDB);
            }

            // The break leaves only the inner loop, so the scan continues through later DataSets
            // and the last table with a matching name wins. With two DataSets that each hold a
            // table named after the entity, the second one's table is used.
            foreach (DataSet ds in DataSets)
            {
                foreach (DataTable tbl in ds.Tables)
                {
                    if (tbl.TableName == entity.AppName) { foundtable = tbl; break; }
                }
            }

            if (foundtable == null) throw new TracedException(rsErrors.TableNotFound, entity.ShortName);
            else
            {
                if (DoLoadRowsFromDB)
                {
                    try
                    {
                        // BeginLoadData suspends notifications, index upkeep and constraints while
                        // rows arrive; EndLoadData in the finally block restores them even if the
                        // loader throws.
                        foundtable.BeginLoadData();

                        // The view's filter goes to the loader. An empty filter means the whole
                        // table was fetched, and only then is the pruning below allowed.
                        string filter = entityView != null ?  entityView.Filter : "";

                        //строки пришедшие из базы
                        List<DataRow> LoadedRows = new List<DataRow>(dataLoadersManager[foundtable].GetItems<DataRow>(filter, "", null, false));

                        //если фильтра не было, то удаляем строки, не пришедшие из базы.
                        if (filter == "" && foundtable.Rows.Count != LoadedRows.Count)
                        {
                            // Runs backwards because each removal shifts later indexes down.
                            // Example: with 5 rows in the table and 3 returned by the loader, the
                            // 2 rows not among them are removed. Contains is a linear search, so
                            // this costs table rows times loaded rows.
                            for (int i = foundtable.Rows.Count - 1; i >= 0; i--)
                            {
                                DataRow dr = foundtable.Rows[i];
                                if (!LoadedRows.Contains(dr))
                                {
                                    // Delete plus AcceptChanges detaches the row, so it leaves no
                                    // Deleted record behind to be saved back.
                                    dr.Delete();
                                    dr.AcceptChanges();
                                }
                            }
                        }
                    }
                    finally
                    {
                        foundtable.EndLoadData();
                    }
                }
                string sort = "";
                if (entityView == null)
                {
                    // Without a view, the entity's default view supplies sort and filter; that
                    // view may itself be null, which yields the plain table.
                    entityView = entity.GetDefaultView();
                }
                
                if (entityView!=null)
                {
                    foreach (TAttributeView item in entityView.GetAttributeViewForOrder())
                    {
                        // Sort columns are the AppNames of attributes with SortIndex zero or more,
                        // comma-joined in the order GetAttributeViewForOrder returns them, each
                        // ascending. Example: A with 0, B with -1 and C with 1, in that order,
                        // give A,C.
                        if (item.SortIndex >= 0) sort += (sort == "" ? "" : ",") + item.AttributeRow.AppName;
                    }
                }

                if (entityView != null)
                {
                    // A DataView is returned only when there is a sort or a filter; otherwise the
                    // table itself is returned. Callers must therefore handle both types, and
                    // GetDataTable maps either one back to the table.
                    if (!string.IsNullOrEmpty(sort) || !string.IsNullOrEmpty(entityView.Filter))
                    {
                        return new DataView(foundtable, entityView.Filter, sort, DataViewRowState.CurrentRows);
                    }
                }
                     
                return foundtable;
            }
        }

        public object GetDataSource(TEntityRow entity)
        {
            // No load, no key property and no row, so custom resolvers are never consulted on this
            // path.
            return GetDataSource(entity, false,null,null);
        }

        /// <summary>
        /// Возвращает DataSet по имени
        /// </summary>
        /// <param name="DataSetName">Имя DataSet'а</param>
        /// <returns>Возвращает найденый DataSet или null, если не найден</returns>
        private DataSet GetDataSet(string DataSetName)
        {
            foreach (DataSet item in DataSets)
            {
                if (item.DataSetName == DataSetName) return item;
            }
            return null;
        }

        /// <summary>
        /// Возвращает объект, который используется при отоброжении данных - кнопка "Детали"
        /// </summary>
        /// <param name="row">Строка, детали которой необходимо показать</param>
        /// <param name="DoLoadFromDB">Нужно ли загружать данные из БД</param>
        /// <returns>Возвращает объект, который используется при отоброжении данных</returns>
        public virtual object GetDataSourceForRelation(TForeignKey key, DataRow row, bool DoLoadFromDB)
        {
            // Both checks run before the try, so missing arguments are not wrapped in
            // DataSourceRelationError.
            ParamMissedException.CheckParam(key, "key");
            ParamMissedException.CheckParam(row, "row");

            try
            {
                DataTable dt = null;
                foreach (DataSet dataSet in DataSets)
                {
                    foreach (DataTable item in dataSet.Tables)
                    {
                        // The detail table is the one named after the child view's entity, and as
                        // above a later DataSet's match overrides an earlier one.
                        if (item.TableName == key.GetChildView().Entity.AppName) { dt = item; break; }
                    }
                }

                if (dt == null) throw new TracedException(rsErrors.TableNotFound, key.EntityView.Entity.AppName);

                string filter = "";

                // Builds an equality filter on the child table by position. The i-th key attribute
                // of the key property names the child column, and the i-th key attribute of its
                // parent relation names the value read from the parent row, so the two lists must
                // match in length and order.
                for (int i = 0; i < key.KeyProperty.GetKeyAttributeRows().Length; i++)
                {
                    object keyvalue;
                    DataColumn column = dt.Columns[key.KeyProperty.GetKeyAttributeRows()[i].Attribute.AppName];

                    keyvalue = row[key.KeyProperty.ParentRelation.GetKeyAttributeRows()[i].Attribute.AppName];
                    // Values become literals for a DataView expression. DBNull becomes null, a
                    // Guid is quoted in upper case, a non-numeric value is quoted with single
                    // quotes doubled, and numbers stay bare. Example: the text it's becomes
                    // 'it''s'.
                    if (keyvalue == DBNull.Value) keyvalue = "null";
                    else if (column.DataType == typeof(System.Guid)) keyvalue = "'" + keyvalue.ToString().ToUpper() + "'";
                    else if (!IsColumnNumeric(column)) keyvalue = "'" + keyvalue.ToString().Replace("'", "''") + "'";

                    filter += (filter == "" ? "" : " AND ") + column.ColumnName + "=" + keyvalue;
                }

                // Rows are fetched only when a key filter exists, so a key property with no key
                // attributes never triggers a load.
                if (DoLoadFromDB && filter != "")
                {
                    string notparenttablefilter = "";
                    // When the relation points back into the row's own table, the parent row
                    // itself is excluded by negating a match on its primary key. Example: filter
                    // ParentID=5 with primary key ID=5 gives ParentID=5 AND not(ID=5). Null key
                    // values are left out of the negated part.
                    if (dt == row.Table)
                    {//если таблица, в которой смотрим связь родительская, то добавляем ограничения на неравество, чтобы не приходили записи для продаления
                        DataColumn[] parentpkeys = dt.PrimaryKey;
                        foreach (DataColumn dataColumn in parentpkeys)
                        {
                            object keyvalue = row[dataColumn];
                            if (keyvalue == DBNull.Value) keyvalue = "null";
                            else
                            {
                                if (dataColumn.DataType == typeof(System.Guid)) keyvalue = "'" + keyvalue.ToString().ToUpper() + "'";
                                else if (!IsColumnNumeric(dataColumn)) keyvalue = "'" + keyvalue.ToString().Replace("'", "''") + "'";

                                notparenttablefilter += (notparenttablefilter == "" ? "" : " AND ") + dataColumn.ColumnName + "=" + keyvalue;
                            }
                        }
                        notparenttablefilter = filter + " AND not(" + notparenttablefilter + ")";
                    }
                    else notparenttablefilter = filter;

                    // The returned items are discarded; the view built below reads from dt.
                    dataLoadersManager[dt].GetItems<DataRow>(notparenttablefilter, "", null, false);
                }

                // The relation's own filter is joined with AND. Example: A=1 and B>0 give (A=1)
                // AND (B>0).
                if (!string.IsNullOrEmpty(key.Filter)) filter = (string.IsNullOrEmpty(filter) ? "" : "(" + filter + ")") + " AND (" + key.Filter + ")";

                DataView dv = new DataView(dt, filter, "", DataViewRowState.CurrentRows);
                return dv;

            }
            catch (Exception e)
            {
                // Any failure after the argument checks, including a missing table or column, is
                // wrapped with the original as the inner exception.
                throw new TracedException(rsErrors.DataSourceRelationError, e);
            }
        }
        /// <summary>
        /// Возвращает признак того, что тип данных для этой колонки - числовой
        /// </summary>
        /// <param name="column">Колонка, для которой необходимо проверить, что она имеет числовой тип</param>
        /// <returns>Возвращает признак того, что тип данных для этой колонки - числовой</returns>
        private static bool IsColumnNumeric(DataColumn column)
        {
            // Only these types count as numeric and are written without quotes; any other column
            // type is quoted as text.
            if (column.DataType == typeof(Int32)) return true;
            if (column.DataType == typeof(Int64)) return true;
            if (column.DataType == typeof(Decimal)) return true;
            if (column.DataType == typeof(Single)) return true;
            if (column.DataType == typeof(Byte)) return true;
            if (column.DataType == typeof(Single)) return true;

            return false;
        }

        /// <summary>
        /// Регистрирует DataSet в резольвере
        /// </summary>
        public void AddDataSet(DataSet dataSet)
        {
            // An already registered DataSet is ignored, so each one appears only once in the
            // search order.
            if (DataSets.Contains(dataSet)) return;

            DataSets.Add(dataSet);
        }

        /// <summary>
        /// Регистрирует в резольвере кастомный резольвер
        /// </summary>
        public void RegisterCustomResolver(TKeyPropertyRow key, ICustomResolver customResolver)
        {
            ParamMissedException.CheckParam(key, "key");
            ParamMissedException.CheckParam(customResolver, "customResolver");

            // A second registration for the same key row replaces the first resolver instead of
            // failing.
            if (!customResolvers.ContainsKey(key))
                customResolvers.Add(key, customResolver);
            else customResolvers[key] = customResolver;
        }
    }
}
