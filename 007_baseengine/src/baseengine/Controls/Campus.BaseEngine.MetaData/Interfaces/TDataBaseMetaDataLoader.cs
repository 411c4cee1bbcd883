/*
 * Loads the metadata DataSet from the tables of the "dbMetaData" database and wires up per-table
 * loaders for the entities that ask for a generated table. LoadMetaData fills every table except
 * ui_EntityViewTree with constraints switched off, then switches them back on to validate the
 * result. It then walks the entities of dbMetaData, creating missing tables and registering a
 * TMetaDataTableLoader for each. SaveMetaData hands each table to whichever loader
 * dataLoadersManager holds for it. IsLoading is raised for the whole load and always lowered at
 * the end.
 */
using System;
using System.Data;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Interfaces;


using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.DataAccess;

using Campus.BaseEngine.MetaData.TableLoader;
using Campus.BaseEngine.DataManage;

namespace Campus.BaseEngine.MetaData.Common
{
    /// <summary>
    /// Представляет механизм загрузки метаданных из таблиц метаописания в базе.
    /// </summary>
    public class TDataBaseMetaDataLoader : IMetaDataLoader
    {
        private readonly IDataLoadersManager dataLoadersManager;

        public System.IServiceProvider serviceProvider { get; set; }

        private IDbManager dbManager;

        private ICurrentUserService currentUserService { get { return (ICurrentUserService)serviceProvider.GetService(typeof(ICurrentUserService)); } }

        /// <summary>
        /// Создает новый экземпляр класса.
        /// </summary>
        /// <param name="dataLoadersManager">Менеджер загрузчиков таблиц.</param>
        /// <param name="dbManager">Сервис работы с базами данных.</param>
        /// <param name="serviceProvider">Поставщик сервисов.</param>
        public TDataBaseMetaDataLoader(IDataLoadersManager dataLoadersManager, IDbManager dbManager, System.IServiceProvider serviceProvider)
        {
            // All three dependencies are required, and a missing one fails at construction rather
            // than during the first load.
            Campus.BaseEngine.Utils.ParamMissedException.CheckParam(dataLoadersManager, "dataLoadersManager");
            Campus.BaseEngine.Utils.ParamMissedException.CheckParam(dbManager, "dbManager");
            Campus.BaseEngine.Utils.ParamMissedException.CheckParam(serviceProvider, "serviceProvider");
            
            this.dataLoadersManager = dataLoadersManager;
            this.dbManager=dbManager;
            this.serviceProvider = serviceProvider;
        }

        #region IMetaDataLoader Members

        /// <summary>
        /// Выполняет загрузку метаосписания с помощью этого загрузчика.
        /// </summary>
        /// <param name="dsMetaData">Набор данных со схемой.</param>
        public void LoadMetaData(NorlavexMetaData dsMetaData)
        {
            ParamMissedException.CheckParam(dsMetaData, "dsMetaData");
            try
            {
                // With constraints off, tables can be filled in DataSet order without child rows
                // failing because their parents are not loaded yet.
                dsMetaData.EnforceConstraints = false;

                dsMetaData.IsLoading = true;
                foreach (DataTable dataTable in dsMetaData.Tables)
                {
                    if (dataTable.TableName != "ui_EntityViewTree")
                        dbManager["dbMetaData"][dataTable].Fill("");
                }

                // Re-enabling constraints checks every loaded row at once. A violation throws
                // ConstraintException, which is handled below.
                dsMetaData.EnforceConstraints = true;

                // The entity list comes from the rows just loaded, so only entities described in
                // the metadata itself get tables.
                foreach (NorlavexMetaData.TEntityRow entity in dsMetaData.Database.GetByName("dbMetaData").GetEntityRows())
                {
                    if (entity.DoGenerateDataTable)
                    {
                        DataTable table = dsMetaData.Tables[entity.AppName];
                        // A missing table is added empty under the entity's AppName, so the loader
                        // always receives a table.
                        if (table == null)
                            table = dsMetaData.Tables.Add(entity.AppName);

                        TMetaDataTableLoader tableLoader = new TMetaDataTableLoader(table, dataLoadersManager, dbManager, entity, serviceProvider);
                        // Child rows are not loaded together with the table.
                        tableLoader.DoLoadChildRows = false;
                        dataLoadersManager.RegisterLoader(table, tableLoader);
                    }
                }
            }
            catch (ConstraintException)
            {
                // Constraint failures are reported with the row errors collected from the DataSet.
                throw new TracedException(TExceptionTextBuilder.GetDataSetErrors(dsMetaData));
            }
            catch (Exception ex)
            {
                // Any other failure is wrapped with the resource error text and the original
                // exception.
                throw new TracedException(rsErrors.MetaDataLoadDataBaseFileError, ex);
            }
            finally
            {
                // IsLoading is cleared on success and on failure alike.
                dsMetaData.IsLoading = false;
            }
        }

        /// <summary>
        /// Сохраняет метаописание с помощью этого загрузчика.
        /// </summary>
        /// <param name="dsMetaData">Метаописание.</param>
        public void SaveMetaData(NorlavexMetaData dsMetaData){
            // Tables are saved one by one in the DataSet's table order through the loader
            // registered for each.
            foreach (DataTable dataTable in dsMetaData.Tables)
                dataLoadersManager[dataTable].SaveTable();
        }

        #endregion
    }
}
