/*
 * Stores the whole metadata DataSet as one XML blob in the dbo.dbInfo row whose Key is dbInfoKey,
 * in the database registered as DataBaseName. LoadMetaData clears the DataSet, reads the blob with
 * schema inference and repeatedly removes rows whose parent rows are missing until none are left.
 * It then registers a TMetaDataTableLoader for each entity that asks for a generated table, and a
 * TOffLineTableLoader for each table that matches an entity. Saving serializes the DataSet back
 * into the same row. It happens on an explicit SaveMetaData call or whenever an offline loader
 * raises onSaveNeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.DataAccess;
using System.IO;
using Campus.BaseEngine.Interfaces;


using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.MetaData.TableLoader;
using Campus.BaseEngine.DataManage;

namespace Campus.BaseEngine.MetaData.Common
{
    public class TDbInfoMetaDataLoader: IMetaDataLoader
    {
        IDataLoadersManager dataLoadersManager;

        IDbManager dbManager;

        IServiceProvider serviceProvider;

        string DataBaseName;

        string dbInfoKey;

        public TDbInfoMetaDataLoader(IDataLoadersManager dataLoadersManager, IDbManager dbManager, System.IServiceProvider serviceProvider, string DataBaseName, string dbInfoKey)
        {
            Campus.BaseEngine.Utils.ParamMissedException.CheckParam(dataLoadersManager, "dataLoadersManager");
            Campus.BaseEngine.Utils.ParamMissedException.CheckParam(dbManager, "dbManager");
            Campus.BaseEngine.Utils.ParamMissedException.CheckParam(serviceProvider, "serviceProvider");
            
            this.dataLoadersManager = dataLoadersManager;
            this.dbManager = dbManager;
            this.serviceProvider = serviceProvider;
            this.DataBaseName = DataBaseName;
            this.dbInfoKey = dbInfoKey;
        }

        public void LoadMetaData(NorlavexMetaData dsMetaData)
        {
            ParamMissedException.CheckParam(dsMetaData, "dsMetaData");
            
            // The database is checked before the DataSet is touched, so an unknown name leaves
            // existing data in place.
            if (dbManager[DataBaseName] == null)
                throw new TracedException("База данных '{0}' не зарегистрирована в сервисе работы с базами.", DataBaseName);
            
            try
            {
                try
                {
                    dsMetaData.EnforceConstraints = false;
                    // Clear drops all existing rows, so the blob fully replaces the current
                    // content.
                    dsMetaData.Clear();


                    dsMetaData.IsLoading = true;
                    
                    object xmlDataSource = dbManager[DataBaseName].ExecuteScalar("select [BinaryValue] from [dbo].[dbInfo] with (nolock) where [Key]=@Key", new TParamInfo[] { new TParamInfo("@Key", dbInfoKey, typeof(string), 0) });
                    // A missing row gives null, and any non-binary value is treated the same as
                    // missing.
                    if (xmlDataSource == null || !(xmlDataSource is Byte[]))
                        throw new TracedException("В базе данных нет метаописания.");

                    using (MemoryStream ms = new MemoryStream((Byte[])xmlDataSource))
                    {
                        // InferSchema adds tables and columns found in the XML that the typed
                        // schema lacks.
                        dsMetaData.ReadXml(ms, XmlReadMode.InferSchema);                           
                    }
                    // After this every row is Unchanged, which the pruning loop below relies on
                    // when it picks rows to delete.
                    dsMetaData.AcceptChanges();

                    List<DataRow> changingRows = new List<DataRow>();
                    // Removing a row can orphan its own children, so passes repeat until one finds
                    // nothing. For a chain A→B→C with A absent, pass 1 removes B, pass 2 removes C
                    // and pass 3 exits.
                    while (true)
                    {
                        foreach (DataTable dt in dsMetaData.Tables)
                            foreach (DataRow dr in dt.Rows)
                                foreach (DataRelation dataRelation in dt.ParentRelations)
                                    if (dr[dataRelation.ChildColumns[0]] != DBNull.Value && dr.GetParentRow(dataRelation) == null)
                                    {
                                        changingRows.Add(dr);
                                        // One broken relation is enough, and breaking keeps the
                                        // row from being listed twice.
                                        break;
                                    }

                        if (changingRows.Count <= 0)
                            break;

                        foreach (DataRow dr in changingRows)
                            if (dr.RowState == DataRowState.Unchanged)
                            {
                                dr.Delete();
                                // Accepting the deletion removes the row from the table at once,
                                // so the next pass no longer sees it.
                                dr.AcceptChanges();
                            }

                        dsMetaData.AcceptChanges();
                        changingRows.Clear();
                    }

                    // Loading is marked finished once pruning is done, before the loaders are
                    // registered.
                    dsMetaData.IsLoading = false;
                    foreach (NorlavexMetaData.TEntityRow entity in dsMetaData.Database.GetByName("dbMetaData").GetEntityRows())
                        if (entity.DoGenerateDataTable)
                        {
                            DataTable table = dsMetaData.Tables[entity.AppName];
                            dataLoadersManager.RegisterLoader(table, new TMetaDataTableLoader(table, dataLoadersManager, dbManager, entity, serviceProvider));
                        }

                    foreach (DataTable table in dsMetaData.Tables)
                    {
                        NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(table.TableName);
                        if (entity != null)
                        {
                            TOffLineTableLoader loader = new TOffLineTableLoader(table, dataLoadersManager, dbManager, entity, serviceProvider);
                            // Each offline loader's request to save triggers a rewrite of the
                            // whole blob.
                            loader.onSaveNeeded += new EventHandler(loader_onSaveNeeded);
                            dataLoadersManager.RegisterLoader(table, loader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the inner block, constraint errors included, is wrapped with
                    // a generic message.
                    throw new Campus.BaseEngine.Utils.TracedException("При загрузке метаданных произошла ошибка.", ex);
                }
                finally
                {
                    // Re-enabling constraints also validates the data. A ConstraintException
                    // thrown here escapes the inner catch and reaches the outer handler, which
                    // adds the DataSet's row errors.
                    dsMetaData.EnforceConstraints = true;
                }
            }
            catch (ConstraintException ex)
            {
                throw new Campus.BaseEngine.Utils.TracedException("При загрузке метаданных произошла ошибка.  " + Campus.BaseEngine.Utils.TExceptionTextBuilder.GetDataSetErrors(dsMetaData), ex);
            }
        }

        public void SaveMetaData(NorlavexMetaData dsMetaData)
        {
            SaveDataSet(dsMetaData);            
        }


        private void loader_onSaveNeeded(object sender, EventArgs e)
        {
            // The sender must be a TTableLoader, and the whole DataSet that owns its table is
            // saved, not only that table.
            DataSet ds = (sender as TTableLoader).table.DataSet;
            SaveDataSet(ds);
        }

        private void SaveDataSet(DataSet dataSet)
        {
            // GetXml writes data without schema, which matches the schema inference used on load.
            Byte[] data = Encoding.UTF8.GetBytes(dataSet.GetXml());
            string query = "update [dbo].[dbInfo]  SET BinaryValue=@Data where [Key]=@Key";
            // The byte array's length is passed as the @Data parameter size, and the update
            // changes only the row with this dbInfoKey.
            dbManager[DataBaseName].ExecuteNonQuery(query, new TParamInfo[] { new TParamInfo("@Data", data, typeof(byte[]), data.Length), new TParamInfo("@Key", dbInfoKey, typeof(string), 0) });
        }

    }
}
