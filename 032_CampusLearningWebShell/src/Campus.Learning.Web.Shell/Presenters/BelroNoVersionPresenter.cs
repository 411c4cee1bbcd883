/*
 * Fills the version page with the application version and the version text stored in three named
 * databases. Each database is read on its own, so a failure on one shows its error message in that
 * field while the others still load.
 */
using System;

using Campus.Learning.Web;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils;

public class BelroNoVersionPresenter : Presenter<BelroNoVersionPage>
    {
        public override void Load()
        {
            base.Load();
            Page.BelroNoVersion = Controller.Version;
            // Получаем версии баз данных
            Page.dbCatalogVersion = GetdbVersion("dbCatalog");
            Page.dbBELRONOResultVersion = GetdbVersion("dbBELRONOResult");
            Page.dbProgressRegisterVersion = GetdbVersion("dbProgressRegister");
        }

    /// <summary>
    /// Получает версию базы данных.
    /// </summary>
    /// <param name="dbName">Имя базы данных</param>
    /// <returns>Версяи базы данных</returns>
    private string GetdbVersion(string dbName)
        {
            try
            {
                IDbManager dbManager = Controller.Services.GetService<IDbManager>();
                IDataBase db = dbManager[dbName];
                // A missing database name is turned into an exception so the catch below reports
                // it as the version text.
                if (db == null)
                    throw new TracedException("База данных с именем '{0}' не найдена.", dbName);

                string sql = "select [Value] from dbInfo where [Key] = 'Version'";

                object dbVersion = db.ExecuteScalar(sql);
                // Only a string result is returned; null, when there is no Version row, or any
                // other type gives the fixed unknown-version text.
                if (dbVersion is string)
                    return (string)dbVersion;
                else
                    return "Неизвестная версия.";
            }
            catch (Exception e)
            {
                // Any failure, whether a lookup or an SQL error, becomes the displayed value
                // instead of breaking the page load.
                return e.Message;
            }
        }
    }
