/*
 * Keeps one loader per DataTable and creates a default loader the first time a table is requested
 * through the indexer. Registering a custom loader replaces the cached one, and removing it makes
 * the next request build a fresh default. SaveRow and RejectChanges find their loader from the
 * row's Table through the indexer, so handling a row of a table not yet seen also creates and
 * caches a loader for it. Every default loader gets the database manager passed to the
 * constructor.
 */
#region Using Directives

using System.Collections.Generic;
using System.Data;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils;

#endregion

namespace Campus.BaseEngine.DataManage
{
    public class TDataLoadersManager : IDataLoadersManager
    {
        /// <summary>
        /// Лоадеры для разных таблиц.
        /// </summary>
        private Dictionary<DataTable, ITableLoader> loaders = new Dictionary<DataTable, ITableLoader>();

        /// <summary>
        /// Возвращает лоадер для данной таблицы.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public ITableLoader this[DataTable table]
        {
            // This is a get-or-create lookup. The first request for a table caches a new default
            // loader, and later requests for the same table instance return that same object until
            // it is replaced or removed.
            get
            {
                ParamMissedException.CheckParam(table, "RegisterLoader", "table");
                
                if (!loaders.ContainsKey(table))
                    loaders.Add(table, CreateTableLoader(table));

                return loaders[table];
            }
        }

        /// <summary>
        /// Создает экземпляр лоадера.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private TTableLoader CreateTableLoader(DataTable table)
        {
            return new TTableLoader(table, this, dbManager);
        }
        
        #region ctor

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="dbManager">Менеджер БД.</param>
        public TDataLoadersManager(IDbManager dbManager)
        {
            // A null manager throws here, so every default loader built later receives a non-null
            // manager.
            ParamMissedException.CheckParam(dbManager, "TDataLoader.ctor", "dbManager");

            this._dbManager = dbManager; 
        }

        #endregion

        #region RegisterLoader public

        /// <summary>
        /// Регистрирует лоадер для данной таблицы.
        /// </summary>
        /// <param name="table">Таблица.</param>
        /// <param name="customLoader">Своя реализация лоадера данной таблицы.</param>
        public void RegisterLoader(DataTable table, ITableLoader customLoader)
        {
            ParamMissedException.CheckParam(table, "RegisterLoader", "table");
            ParamMissedException.CheckParam(customLoader, "RegisterLoader", "customLoader");

            // This overwrites any loader already cached for the table, including a default one the
            // indexer created earlier.
            if (loaders.ContainsKey(table))
                loaders[table] = customLoader;
            else
                loaders.Add(table, customLoader);
        }

        #endregion

        #region UnRegisterLoader public

        /// <summary>
        /// Удаляет регистрацию лоадера.
        /// </summary>
        /// <param name="table">Таблица.</param>
        /// <param name="customLoader">Своя реализация лоадера.</param>
        public void UnRegisterLoader(DataTable table, ITableLoader customLoader)
        {
            ParamMissedException.CheckParam(table, "RegisterLoader", "table");
            ParamMissedException.CheckParam(customLoader, "RegisterLoader", "customLoader");

            // This removes whatever loader is cached for the table, because customLoader is only
            // checked for null and is not compared. The next indexer access creates a new default
            // loader.
            if (loaders.ContainsKey(table))
                loaders.Remove(table);
        }
        #endregion

        #region SaveRow public

        /// <summary>
        /// Записывает в БД измения в записи.
        /// </summary>
        /// <param name="row"></param>
        public void SaveRow(DataRow row)
        {
            ParamMissedException.CheckParam(row, "SaveRow", "row");

            // Going through the indexer means a table with no cached loader gets a default one
            // before the save is delegated.
            ITableLoader loader = this[row.Table];
            loader.SaveRow(row);
        }
        #endregion

        #region RejectChanges public
        /// <summary>
        /// Отменяет возможные изменения.
        /// </summary>
        /// <param name="row"></param>
        public void RejectChanges(DataRow row)
        {
            ParamMissedException.CheckParam(row, "RejectChanges", "row");

            ITableLoader loader = this[row.Table];
            loader.RejectChanges(row);
        }
        #endregion

        /// <summary>
        /// Unlike the indexer, this only checks the cache and never creates a loader.
        /// </summary>
        public bool Contains(System.Data.DataTable table)
        {
            return loaders.ContainsKey(table);
        }

        /// <summary>
        /// This does the same removal as UnRegisterLoader but without the parameter checks; a table
        /// that has no cached loader is ignored.
        /// </summary>
        public void RemoveLoader(System.Data.DataTable table)
        {
            if (loaders.ContainsKey(table))
                loaders.Remove(table);
        }

        private IDbManager _dbManager;
        public IDbManager dbManager
        {
            get { return _dbManager; }
        }
    }
}
