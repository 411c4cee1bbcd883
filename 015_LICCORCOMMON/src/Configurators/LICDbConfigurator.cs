/*
 * Reads database entries from a configuration section and registers each one with the database
 * manager, putting the login, password and trust flag into each connection string template. Two
 * databases, dbProgressRegister and dbBELRONOResult, are instead pointed at local .mdb files found
 * under the user's application data folder and use the OLE DB provider. Any failure while reading
 * the section or adding a database is wrapped in one traced exception.
 */
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using System;
using System.IO;
using Campus.BaseEngine.Interfaces.Configurators;
using Campus.BaseEngine.DataAccess.Common;

namespace Campus.Learning.Common.Configurators
{
    public class TLICDbConfigurator:IConfigurator
    {
        string SectionName = "DataBaseSection";
        string Login;
        string Password;
        bool IsTrusted;
        

        
        IController Controller;
        

        public TLICDbConfigurator(IController Controller, string Login, string Password, bool IsTrusted)
        {
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            this.Controller = Controller;
            this.Login = Login;
            this.Password = Password;
            this.IsTrusted = IsTrusted;
        }
       
        public void Configure()
        {
            BaseEngine.DataAccess.IDbManager dbManager = Controller.Services.GetService<BaseEngine.DataAccess.IDbManager>();
            // This check sits outside the try, so a missing database manager raises its own error
            // and not the wrapped configuration error.
            if (dbManager == null)
                throw new TracedException(rsErrorMessages.DbManagerNotFound);
                        
            IConfigSettings settings = Controller.Services.GetService<IConfigSettings>();       
            try
            {  
                DataBaseSection dbSettings = settings.GetSection<DataBaseSection>(SectionName);
                // When the section is missing, the manager is left with no databases and the
                // method simply returns.
                if (dbSettings == null)
                    return;//нет секции с настройками.

                string ConnString;
                foreach (var db in  dbSettings.DataBase)
                {
                    // Placeholders {0}, {1} and {2} take the login, the password and the trust
                    // flag, which is formatted as True or False.
                    ConnString = string.Format(db.ConnectionString, Login, Password, IsTrusted);
                    if (db.DataBaseName == "dbProgressRegister" || db.DataBaseName == "dbBELRONOResult")
                    {
                        // If this folder does not exist, GetDirectories throws and the catch below
                        // wraps the error.
                        DirectoryInfo workPath = new DirectoryInfo(Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR"), "LIC"));
                        DirectoryInfo workPath1 = null;
                        // The first subfolder that holds both .mdb files is chosen, and the base
                        // folder is used if none does; with subfolder A holding only
                        // dbProgressRegister.mdb and B holding both, B is picked.
                        foreach (DirectoryInfo dir in workPath.GetDirectories())
                        {
                            if (dir.GetFiles("dbProgressRegister.mdb").Length > 0 && dir.GetFiles("dbBELRONOResult.mdb").Length > 0)
                            {
                                workPath1 = dir;
                                break;
                            }
                            
                        }
                        // The trailing backslash is trimmed before one is added, giving a path
                        // such as ...\LIC\B\dbProgressRegister.mdb, which is quoted inside Data
                        // Source.
                        ConnString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=""" + (workPath1 != null ? workPath1.FullName.TrimEnd(new char[] {'\\'}): workPath.FullName.TrimEnd(new char[] {'\\'})) + @"\" + db.DataBaseName + @".mdb""";
                        db.ProviderType = "OleDbClient";
                    }
                    // ProviderType must name an EProviderType member; otherwise Enum.Parse throws
                    // and the catch wraps the error.
                    dbManager.AddDataBase(db.DataBaseName, (EProviderType)Enum.Parse(typeof(EProviderType), db.ProviderType), ConnString);
                }
               

            }
            catch (Exception error)
            {
                throw new TracedException(rsErrorMessages.DbConfigureError, error);
            }
        }
    }
}
