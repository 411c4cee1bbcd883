using System;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;

namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Интерфейс проверки версий
    /// </summary>
    public interface IAppVersionChecker
    {
        /// <summary>
        /// БД - Хранения списка версий
        /// </summary>
        string dataBaseName { get; }
        /// <summary>
        /// Имя пожключаемого ПО
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Проверка доступности версии клиентсткого ПО
        /// </summary>
        /// <param name="AppVersion"></param>
        /// <returns></returns>
        bool CheckVersionEnable ( string AppVersion );

        /// <summary>
        /// Текущая версия ПО
        /// </summary>
        string CurrentVersion { get; }
    }
    /// <summary>
    /// Класс проверки версий ПО
    /// </summary>
    public class TAppVersionChecker : IAppVersionChecker
    {
        /// <summary>
        /// All three values are fixed in the constructor and never change afterwards.
        /// </summary>
        private string _dataBaseName;
        private string _ApplicationName;
        private IDbManager dbManager;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dataBaseName">Имя базы данных</param>
        /// <param name="ApplicationName">Имя приложения</param>
        public TAppVersionChecker ( string dataBaseName, string ApplicationName, IDbManager dbManager )
        {
            ParamMissedException.CheckParam ( dataBaseName, "dataBaseName" );
            ParamMissedException.CheckParam ( ApplicationName, "ApplicationName" );
            ParamMissedException.CheckParam ( dbManager, "DbManager" );

            _dataBaseName = dataBaseName;
            _ApplicationName = ApplicationName;
            this.dbManager = dbManager;
        }

        #region IAppVersionChecker Members

        /// <summary>
        /// БД - Хранения списка версий
        /// </summary>
        public string dataBaseName
        {
            get { return _dataBaseName; }
        }

        /// <summary>
        /// Имя подключаемого ПО
        /// </summary>
        public string ApplicationName
        {
            get { return _ApplicationName; }
        }

        /// <summary>
        /// Проверка доступности версии клиентсткого ПО
        /// </summary>
        /// <param name="AppVersion"></param>
        /// <returns></returns>
        public bool CheckVersionEnable ( string AppVersion )
        {
            // The stored value is a ';'-separated list of allowed versions. When no row exists for
            // this application, the check fails with an error instead of returning false.
            string VersionInfo = GetVersionString ();
            if ( VersionInfo == null )
                throw new TracedException ( "Для приложения с именем '{0}' в базе данных '{1}' не задана текущая версия ПО.", ApplicationName, dataBaseName );

            // Empty entries are dropped, so "2.1;;2.0;" gives "2.1" and "2.0". Matching is exact
            // and case-sensitive, so "2.1 " does not match "2.1".
            foreach ( string Version in VersionInfo.Split ( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries ) )
                if ( Version == AppVersion )
                    return true;

            return false;
        }

        /// <summary>
        /// Текущая вресия сервера
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                string VersionInfo = GetVersionString ();
                // The first non-empty entry is the current version, so "2.1;2.0" gives "2.1".
                string[] Version = VersionInfo.Split ( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
                // Throws when the stored value is empty or holds only separators, e.g. ";;".
                if ( Version.Length >= 1 )
                    return Version[ 0 ];
                else
                    throw new TracedException ( "Формат строки описания версии нераспознан." );
            }
        }
        
        /// <summary>
        /// Получение строки версий из БД
        /// </summary>
        /// <returns></returns>
        private string GetVersionString ()
        {
            try
            {
                // Single quotes in the application name are doubled, so O'Brien becomes 'O''Brien'
                // inside the SQL literal. Key is bracketed in the query.
                return ( string )dbManager[ dataBaseName ].ExecuteScalar ( "select Value from dbInfo where [Key]='" + ApplicationName.Replace ( "'", "''" ) + "'" );
            }
            catch ( Exception E )
            {
                // Any failure, including a wrong database name, is rethrown with the application
                // and database names and the original exception as the inner one.
                throw new TracedException ( "При запросе данных о доступности версии ПО '{0}' из БД '{1}' произошла ошибка.", ApplicationName, (object) dataBaseName, E );
            }
        }
        #endregion
    }
}
