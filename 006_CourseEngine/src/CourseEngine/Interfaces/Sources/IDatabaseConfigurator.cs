/*
 * Reads the DataBaseSection from configuration through the controller's IConfigSettings service.
 * Each database it describes is registered with the controller's IDbManager, and each connection
 * string is a format template filled with the login, password and trusted flag. Both services must
 * be registered on the controller before Configure is called.
 */
using System;

using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.Interfaces.Configurators;

namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Класс конфигурирования подключения к базе данных
    /// </summary>
    public class TDbConfigurator : IConfigurator
    {
        /// <summary>
        /// Имя секции из файла конфигурации
        /// </summary>
        private string SectionName = "DataBaseSection";

        /// <summary>
        /// Stored as given, without null checks, and used only to fill connection-string templates.
        /// </summary>
        private string Login;
        private string Password;
        private bool IsTrusted;
        private IController Controller;
        
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="Controller">Контроллер</param>
        /// <param name="Login">Имя пользователя</param>
        /// <param name="Password">Пароль</param>
        /// <param name="IsTrusted">Стандартное подключение</param>
        public TDbConfigurator ( IController Controller, string Login, string Password, bool IsTrusted )
        {
            ParamMissedException.CheckParam ( Controller, "ctor", @"Controller" );
            
            this.Controller = Controller;
            this.Login = Login;
            this.Password = Password;
            this.IsTrusted = IsTrusted;
        }
        /// <summary>
        /// Конфигурирование БД
        /// </summary>
        public void Configure ()
        {
            // Получаем сервис-менеджер
            IDbManager DbManager = Controller.Services.GetService<IDbManager> ();

            // GetService<T> already throws when IDbManager is not registered, so this branch only
            // catches a null result.
            if ( DbManager == null )
                throw new TracedException ( rsErrorMessages.DbManagerNotFound );
            // Получаем сервис работы с конфигурационным файлом
            IConfigSettings Settings = Controller.Services.GetService<IConfigSettings> ();
            // The IConfigSettings lookup above is outside this try, so a missing settings service
            // is not wrapped. Any failure from here on is rethrown as DbConfigureError, with the
            // original exception kept inside it.
            try
            {
                var DataBaseSection = Settings.GetSection<DataBaseSection>( SectionName );
                // When there is no section, there is nothing to configure and no database is
                // added.
                if ( DataBaseSection == null )
                    return;

                string ConnectionString;
                // Создаем БД - добавляем в менеджер по переданным настройкам
                foreach ( TDataBaseDescriptor BaseDescriptor in DataBaseSection.DataBase )
                {
                    // {0}, {1} and {2} in the template receive Login, Password and IsTrusted. For
                    // example, "User={0};Pwd={1}" with "a" and "b" gives "User=a;Pwd=b". IsTrusted
                    // is written as True or False.
                    ConnectionString = String.Format ( BaseDescriptor.ConnectionString, Login, Password, IsTrusted );
                    // Enum.Parse here is case-sensitive, so ProviderType must name an
                    // EProviderType member exactly. Otherwise the loop stops, and this method does
                    // not remove databases added earlier in it.
                    DbManager.AddDataBase ( BaseDescriptor.DataBaseName, 
                                            (Campus.BaseEngine.DataAccess.Common.EProviderType) (Enum.Parse(typeof(Campus.BaseEngine.DataAccess.Common.EProviderType), BaseDescriptor.ProviderType)),
                                            ConnectionString);
                }
            }
            catch (Exception E)
            {
                throw new TracedException(rsErrorMessages.DbConfigureError, E);
            }
        }
    }
}
