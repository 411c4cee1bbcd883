/*
 * Fills a metadata DataSet from an XML file, removes rows whose references point at missing parent
 * rows, and registers loaders for its tables with the data-loaders manager. The constructor only
 * checks its arguments and that the file exists, and LoadMetaData must run before any table has a
 * loader from here. Removal repeats until a full pass finds no orphan row. If anything was
 * removed, the file is first copied to a backup and then rewritten. Offline loaders raise a save
 * request that writes the whole DataSet back to the same file.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using System.Data;
using Campus.BaseEngine.MetaData.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using Campus.BaseEngine.Interfaces;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.TableLoader;

namespace Campus.BaseEngine.MetaData.Common
{
    /// <summary>
    /// Грузит метаданные из XML-файла.
    /// </summary>
    public class TXmlFileMetaDataLoader : IMetaDataLoader
    {
        /// <summary>
        /// ACTION:получения доступа ко все старпатам приложений
        /// </summary>
        public IApplicationPaths applicationPaths
        {
            // Looked up from the service provider on every access; a provider without this service
            // returns null, and the cast passes that null through.
            get { return (IApplicationPaths)serviceProvider.GetService(typeof(IApplicationPaths)); }
        }

        /// <summary>
        /// Файл метаданных
        /// </summary>
        private readonly string FileName;

        /// <summary>
        ///  Менеджер, управляющий объектами, загружающими данные в таблицы.
        /// </summary>
        private IDataLoadersManager dataLoadersManager;

        /// <summary>
        /// Менеджер БД
        /// </summary>
        private IDbManager dbManager;

        /// <summary>
        /// Поставщик сервисов.
        /// </summary>
        private IServiceProvider serviceProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="FileName">Файл метаданных</param>
        /// <param name="dataLoadersManager">Менеджер, управляющий объектами, загружающими данные в таблицы</param>
        /// <param name="dbManager">Менеджер БД</param>
        /// <param name="serviceProvider">Поставщик сервисов</param>
        public TXmlFileMetaDataLoader(string FileName, IDataLoadersManager dataLoadersManager, IDbManager dbManager, IServiceProvider serviceProvider)
        {
            ParamMissedException.CheckNotEmptyString(FileName, "FileName");
            ParamMissedException.CheckParam(dataLoadersManager, "dataLoadersManager");
            ParamMissedException.CheckParam(dbManager, "dbManager");
            ParamMissedException.CheckParam(serviceProvider, "serviceProvider");

            // Existence is checked only here; the file is not read until LoadMetaData runs.
            if (!File.Exists(FileName))
            {
                throw new TracedException(rsErrors.FileNotFound, FileName);
            }

            this.dataLoadersManager = dataLoadersManager;
            this.dbManager=dbManager;
            this.serviceProvider = serviceProvider;
            this.FileName = FileName;
        }

        /// <summary>
        /// Загружает метаданные
        /// </summary>
        /// <param name="dsMetaData">DataSet для загрузки</param>
        public void LoadMetaData(NorlavexMetaData dsMetaData)
        {
            ParamMissedException.CheckParam(dsMetaData, "dsMetaData");

            try
            {
                try
                {
                    // Constraints are off so that rows can be read and removed in any order. The
                    // finally block turns them back on, and a violation found at that point
                    // surfaces as the ConstraintException caught by the outer handler.
                    dsMetaData.EnforceConstraints = false;
                    dsMetaData.Clear();
                    dsMetaData.IsLoading = true;

                    dsMetaData.ReadXml(FileName, XmlReadMode.InferSchema);
                    // After this every row is Unchanged, which is the state the removal loop below
                    // requires before it deletes a row.
                    dsMetaData.AcceptChanges();

                    List<DataRow> brokenrows = new List<DataRow>();

                    bool DoSave = false;
                    // Each pass collects every row that has a non-null first child column in some
                    // parent relation but no parent row; the break keeps a row from being listed
                    // twice. Removing a row can orphan the rows that referenced it, so passes
                    // repeat until one finds nothing. Example: a row pointing at a missing parent
                    // goes in pass one, a row pointing at that row goes in pass two, and pass
                    // three finds none and ends the loop.
                    while (true)
                    {//проверяем и контроллируем связность данных
                        foreach (DataTable dt in dsMetaData.Tables)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                foreach (DataRelation relation in dt.ParentRelations)
                                {
                                    if (dr[relation.ChildColumns[0]] != DBNull.Value && dr.GetParentRow(relation) == null)
                                    {
                                        brokenrows.Add(dr);
                                        break;
                                    }
                                }
                            }
                        }
                        if (brokenrows.Count <= 0) break;

                        foreach (DataRow dr in brokenrows)
                        {
                            if (dr.RowState == DataRowState.Unchanged)
                            {
                                // Delete followed by AcceptChanges removes the row from its table
                                // outright, so it is neither kept as Deleted nor seen again by the
                                // next pass.
                                dr.Delete();
                                dr.AcceptChanges();
                            }
                        }
                        dsMetaData.AcceptChanges();
                        brokenrows.Clear();
                        DoSave = true;
                    }
                    if (DoSave)
                    {//если были найдены битые связи, то сохраняем
                        // The backup name is the file name without directory or extension, then
                        // the current time with ':', '.' and '/' turned into spaces, then '.bak'.
                        // Because it has no directory part, it resolves against the process's
                        // current directory, and an existing file with that name is overwritten.
                        File.Copy(FileName, Path.GetFileNameWithoutExtension(FileName) + DateTime.Now.ToString().Replace(":", " ").Replace(".", " ").Replace("/", " ") + ".bak", true);
                        dsMetaData.WriteXml(FileName);
                    }
                    dsMetaData.IsLoading = false;

                    //регестрируем загрузчики таблиц метаданных
                    foreach (var row in dsMetaData.Database.GetByName("dbMetaData").GetEntityRows())
                    {
                        // Only entities of the database named dbMetaData that are flagged for
                        // table generation get a metadata table loader; the table is found by the
                        // entity's AppName.
                        if (row.DoGenerateDataTable)
                        {
                            DataTable dt = dsMetaData.Tables[row.AppName];
                            dataLoadersManager.RegisterLoader(dt, new TMetaDataTableLoader(dt, dataLoadersManager, dbManager,row,serviceProvider));
                        }
                    }

                    //регестрируем offline загрузчики
                    foreach (DataTable dt in dsMetaData.Tables)
                    {
                        // Every table whose name matches an entity's AppName gets an offline
                        // loader, and that loader's save request is routed to loader_onSaveNeeded.
                        TEntityRow row = dsMetaData.Entity.getByAppName(dt.TableName);
                        if (row != null)
                        {
                            TOffLineTableLoader loader = new TOffLineTableLoader(dt, dataLoadersManager, dbManager,row,serviceProvider);
                            loader.onSaveNeeded += new EventHandler(loader_onSaveNeeded);
                            dataLoadersManager.RegisterLoader(dt, loader);
                        }
                    }

                }
                catch (Exception exc)
                {
                    // Any failure in reading, removing, saving or registering is rethrown with the
                    // file name, and the original exception is kept as the inner one.
                    throw new TracedException(rsErrors.MetaDataLoadFromFileError, FileName, exc);
                }
                finally
                {
                    dsMetaData.EnforceConstraints = true;
                }
            }
            catch (ConstraintException ce)
            {
                // The message adds the DataSet's row errors so the violating rows can be found. A
                // ConstraintException from the finally block replaces any exception already thrown
                // inside the try.
                throw new TracedException(rsErrors.MetaDataLoadFromFileError +" "
                    +TExceptionTextBuilder.GetDataSetErrors(dsMetaData), FileName, ce);
            }
        }

        /// <summary>
        /// Сохраняет метаданных
        /// </summary>
        /// <param name="dsMetaData">DataSet для сохранения метаданных</param>
        public void SaveMetaData(NorlavexMetaData dsMetaData)
        {
            // Writes the DataSet straight to the file, with no backup copy.
            dsMetaData.WriteXml(FileName);
        }

        /// <summary>
        /// Attached only to TOffLineTableLoader instances, so the cast holds. It writes the DataSet
        /// that owns the loader's table, which is the one LoadMetaData filled.
        /// </summary>
        void loader_onSaveNeeded(object sender, EventArgs e)
        {
            ((TOffLineTableLoader)sender).table.DataSet.WriteXml(FileName, XmlWriteMode.IgnoreSchema);
        }
    }
}
