/*
 * Checks, before a lesson starts, that its training product file can be reached, and throws a
 * TracedException with a message for the user when it cannot. Check first looks for <TPID>.zip
 * beside the catalog database file named in the dbCatalog connection string, then for catalog.sga
 * in that folder. Otherwise it compares the disk number recorded for the product with the current
 * disk stored in the catalog. The database manager, the data loaders manager and the semester
 * lookup are created lazily from the controller's services and cached. DummyProductChecker accepts
 * every product.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;

using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Проверка на наличие диска с нужным семестром
    /// </summary>
    public class TProductChecker : IProductChecker
    {
        TController controller;

        Campus.BaseEngine.DataAccess.IDbManager dbManager;
        public BaseEngine.DataAccess.IDbManager DbManager
        {
            get
            {
                if (dbManager == null)
                {
                    dbManager = controller.Services.GetService<IDbManager>();
                }
                return dbManager;
            }
        }

        Campus.BaseEngine.DataManage.IDataLoadersManager dataLoader;
        Campus.BaseEngine.DataManage.IDataLoadersManager DataLoader
        {
            get
            {
                if (dataLoader == null)
                {
                    dataLoader = controller.Services.GetService<IDataLoadersManager>();
                }
                return dataLoader;
            }
        }

        /// <summary>
        /// The semester lookup is built once. A probe query tests reading SemesterID from
        /// PersonalLesson, and if the probe throws, the cached function returns null for every id.
        /// </summary>
        Func<int, int?> getSemester;
        Func<int, int?> GetSemester
        {
            get
            {
                if (getSemester == null)
                {
                    try
                    {
                        DbManager["dbProgressRegister"].ExecuteScalar("select top 1 SemesterID from PersonalLesson");
                        getSemester = plid =>
                            {
                                string query = string.Format(
                                @"select top 1 SemesterID from PersonalLesson where PersonalLessonID = {0}", plid);
                                object res = DbManager["dbProgressRegister"].ExecuteScalar(query);
                                // A DBNull semester becomes null, and callers then show a generic
                                // message instead of a semester number.
                                if (res != DBNull.Value)
                                    return (int?)res;
                                return null;
                            };
                    }
                    catch
                    {
                        getSemester = plid => null;
                    }
                }
                return getSemester;
            }
        }

        public TProductChecker(TController ctrl)
        {
            controller = ctrl;
        }

        public void Check(int TPID, int personalLessonId)
        {
            // если нет источника базы данных — бросаем исключение, что бы уж сразу нельзя было начать работу
            if (DbManager["dbCatalog"] == null)
                throw new TracedException("в кофигурационном файле должна быть задана информация по dbCatalog");

            // Parsing the connection string exposes its Data Source key, and the file checks below
            // run only when that key is present.
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
            csb.ConnectionString = DbManager["dbCatalog"].ConnectionString;

            object odatasource;

            string productPath = "";
            // если продуктом является файл — то это файловый провайдер
            if (csb.TryGetValue("Data Source", out odatasource))
            {
                // продукт, если он есть, должен быть расположен в папке источника данных
                productPath = Path.Combine(Path.GetDirectoryName(odatasource.ToString()),
                    string.Format("{0}.zip", TPID));

                // For TPID 42 the file looked for is <data source folder>\42.zip, and finding it
                // ends the check.
                if (File.Exists(productPath))
                    return;

                string catalogPath = Path.Combine(Path.GetDirectoryName(odatasource.ToString()),
                    "catalog.sga");
                // Without catalog.sga in that folder the disk check is skipped. The user is asked
                // for the semester's disk, or told to download the product if the semester is
                // unknown.
                if (!File.Exists(catalogPath))
                {
                    int? semesterId = GetSemester(personalLessonId);
                    if (!semesterId.HasValue)
                        throw new TracedException(string.Format(
                            "Отсутствует файл учебного продукта '{0}', " +
                            "Требуется скачать его или установить правильный путь к директории с учебными продуктами",
                            productPath));

                    throw new TracedException(string.Format("Вставьте диск за семестр {0}", semesterId));
                }
            }
            // проверка на наличие диска с нужным продуктом
            int discNumber, curDisc;
            // Any failure here, including a product with no FileInfo rows or an unreadable CurDisk
            // value, becomes a request for the semester's disk.
            try
            {
                DataLoader[controller.dsProgressRegister.FileType].GetItems("");
                string filter = string.Format("TPID = {0}", TPID);
                var rows = DataLoader[controller.dsProgressRegister.FileInfo]
                    .GetItems<NorlavexProgressRegister.FileInfoRow>(filter);
                if (rows.Length == 0)
                    throw new ApplicationException("нет информации по продукту");

                discNumber = rows[0].DiskNumb;
                curDisc = Convert.ToInt32(
                    DbManager["dbCatalog"].ExecuteScalar("select [Value] from [dbInfo] where [Key] = 'CurDisk'"));
            }
            catch (Exception)
            {
                int? semesterId = GetSemester(personalLessonId);
                if (!semesterId.HasValue)
                    throw new TracedException("отсутствует ниформация по учебному продукту");

                throw new TracedException(string.Format("Вставьте диск за семестр {0}", semesterId));
            }

            // A product on another disk leads to a request for that disk number.
            if (discNumber != curDisc)
                throw new TracedException(string.Format("Требуется вставить диск {0}", discNumber));

            // When the connection string has no Data Source, productPath stays empty, so
            // File.Exists returns false here.
            if (!File.Exists(productPath))
                throw new TracedException(string.Format("отстутствует продукт {0}", productPath));
        }
    }

    /// <summary>
    /// Тестовый класс для отключения проверки наличия ресурса на диске
    /// </summary>
    public class DummyProductChecker : IProductChecker
    {
        /// <summary>
        /// Проверить доступность учебного продукта 
        /// </summary>
        /// <param name="TPID">Уникальный идентификатор учебного продукта</param>
        public void Check(int TPID, int personalLessonId)
        {
        }
    }
}
