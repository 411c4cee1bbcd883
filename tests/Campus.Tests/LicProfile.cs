using System;
using System.Data;
using System.IO;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Mono.Data.Sqlite;

namespace Campus.Tests
{
    /// <summary>
    /// Сайт и профиль LIC во временной папке: web.config, Accessories, базы профиля из поставляемых скриптов
    /// (с тестовыми данными) в %APPDATA%\SYDALOR\LIC\K-1001, каталог catalog.sga.
    /// </summary>
    public class LicProfile : IDisposable
    {
        public const string ContractNumber = "K-1001";
        public const string StudyContractID = "1001";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "lic" + Guid.NewGuid().ToString("N"));
        public string AppBase { get { return Path.Combine(Root, "site"); } }
        public string AppData { get { return Path.Combine(Root, "AppData"); } }
        public string ConfigFile { get { return Path.Combine(AppBase, "web.config"); } }

        public LicProfile(string extraSections = "")
        {
            string profile = Path.Combine(AppData, "SYDALOR", "LIC", ContractNumber);
            Directory.CreateDirectory(profile);
            Directory.CreateDirectory(Path.Combine(AppBase, "Accessories"));
            Directory.CreateDirectory(Path.Combine(Root, "catalog"));
            File.WriteAllText(Path.Combine(AppBase, "Accessories", "dsAccessories.xml"), "<NorlavexAccessories />");

            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema");
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            CreateDb(Path.Combine(profile, "dbProgressRegister.mdb"), Path.Combine(schema, "dbProgressRegister.sql"), Path.Combine(data, "lic-profile.sql"));
            CreateDb(Path.Combine(profile, "dbBELRONOResult.mdb"), Path.Combine(schema, "dbBELRONOResult.sql"));
            CreateDb(Path.Combine(Root, "catalog", "catalog.sga"), Path.Combine(schema, "catalog.sql"));

            string ftpAccess = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("ftp://files.example;ftpuser;ftppassword"));
            // пакеты продуктов (%TEMP%\TempDirectoryName, кэш сайта) - в папке профиля, удаляемой с ним
            File.WriteAllText(ConfigFile,
@"<configuration>
  <configSections>
    <section name='GlobalSettings' type='System.Configuration.DictionarySectionHandler' />
    <section name='DataBaseSection' type='Campus.BaseEngine.Interfaces.Configurators.TDataBaseSectionHandler, Campus.BaseEngine' />
    <section name='LearningProductPlayerFactory' type='System.Configuration.DictionarySectionHandler' />
    <section name='SessionResultRenderer' type='System.Configuration.DictionarySectionHandler' />
  </configSections>
  <GlobalSettings>
    <add key='TempDirectoryName' value='" + Path.Combine(Root, "ProductTempCatalog") + @"' />
    <add key='FTPAccess' value='" + ftpAccess + @"' />
  </GlobalSettings>
  <DataBaseSection>
    <DataBase DataBaseName='dbProgressRegister' ProviderType='OleDbClient' ConnectionString='' />
    <DataBase DataBaseName='dbBELRONOResult' ProviderType='OleDbClient' ConnectionString='' />
    <DataBase DataBaseName='dbCatalog' ProviderType='OleDbClient' ConnectionString='Provider=Microsoft.Jet.OLEDB.4.0;Data Source=&quot;" + Path.Combine(Root, "catalog", "catalog.sga") + @"&quot;' />
  </DataBaseSection>
  " + extraSections + @"
</configuration>");
        }

        /// <summary>
        /// Дополнение web.config сайта: объявления секций, базы данных DataBaseSection, секции
        /// </summary>
        public void ExtendConfig(string sectionDeclarations, string dataBases, string sections)
        {
            string config = File.ReadAllText(ConfigFile);
            config = config.Replace("</configSections>", sectionDeclarations + "</configSections>")
                .Replace("</DataBaseSection>", dataBases + "</DataBaseSection>")
                .Replace("</configuration>", sections + "</configuration>");
            File.WriteAllText(ConfigFile, config);
        }

        /// <summary>
        /// Базы MS SQL серверной редакции (файлы SQLite замены SqlClient по поставляемым скриптам Schema/имя.sql) в папке
        /// профиля, рядом с базами, которые называет их SQL; строки DataBaseSection для них.
        /// </summary>
        public string ServerDatabases(params string[] names)
        {
            string entries = "";
            foreach (string name in names)
            {
                string file = Path.Combine(AppData, "SYDALOR", "LIC", ContractNumber, name + ".mdb");
                CreateDb(file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", name + ".sql"));
                entries += "<DataBase DataBaseName='" + name + "' ProviderType='SqlClient' ConnectionString='Data Source=" + file + "' />\n";
            }
            return entries;
        }

        /// <summary>
        /// Файл базы (SQLite, как его открывает замена Jet) по поставляемому скрипту схемы
        /// </summary>
        public static void CreateDb(string file, params string[] scripts)
        {
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                foreach (string script in scripts)
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = File.ReadAllText(script);
                        command.ExecuteNonQuery();
                    }
                if (file.EndsWith("dbProgressRegister.mdb"))
                {
                    var ds = new NorlavexProgressRegister();
                    Sign(connection, ds.edu_TestCondition, "TestConditionID");
                    Sign(connection, ds.edu_TestConditionMap, "TestConditionMapID");
                    Sign(connection, ds.edu_Evaluation, "EvaluationID");
                    Sign(connection, ds.edu_AttemptNumber, "LessonSubkindID");
                }
            }
        }

        /// <summary>
        /// Текст SQL над файлом базы (SQLite)
        /// </summary>
        public static void Execute(string file, string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Подпись строк справочника так, как их проверяет TSignedTableLoader.
        /// </summary>
        private static void Sign(SqliteConnection connection, DataTable table, string key)
        {
            new SqliteDataAdapter("select * from " + table.TableName, connection).Fill(table);
            foreach (DataRow row in table.Rows)
            {
                TInnerRowGuard.Save(row, table.Columns["Hash"], TInnerRowGuard.GetKey(row[key].ToString()));
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "update " + table.TableName + " set Hash = @hash where " + key + " = @key";
                    command.Parameters.Add(new SqliteParameter("@hash", row["Hash"]));
                    command.Parameters.Add(new SqliteParameter("@key", row[key]));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Домен приложения с конфигурацией сайта, в котором контроллер строится так, как его строит Global.asax.
        /// </summary>
        public ControllerHost StartHost()
        {
            // домен ASP.NET-приложения сайта, как у веб-оболочки: web.config сайта, сборки в bin
            string bin = Path.Combine(AppBase, "bin");
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorlavexMetaData.xml"), Path.Combine(bin, "NorlavexMetaData.xml"), true);
            var host = (ControllerHost)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(ControllerHost), "/", AppBase);
            host.Start(AppData, AppBase + Path.DirectorySeparatorChar);
            return host;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public class ControllerHost : MarshalByRefObject
    {
        public TController Controller;

        public void Start(string appData, string appBase)
        {
            Environment.SetEnvironmentVariable("APPDATA", appData);
            Controller = new TController();
            Controller.ApplicationBasePath = appBase;
            Controller.Initialize();
        }

        /// <summary>
        /// Выполняет проверку в домене контроллера (лямбда без захвата переменных, результат - сериализуемый).
        /// </summary>
        public T Run<T>(Func<ControllerHost, T> action)
        {
            try
            {
                return action(this);
            }
            catch (Exception ex)
            {
                // исключения проекта не сериализуются между доменами: передается их текст
                throw new InvalidOperationException(ex.ToString());
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Домен приложения: фикстура выгружает его из домена тестов, AppDomain.Unload ждет, пока он не выгрузится весь.
        /// HttpRuntime.UnloadAppDomain выгружает домен из потока пула в нем самом, и Mono 6.8 тогда портит память процесса
        /// (падение в mono_domain_free, зависший прогон, потерянные тесты).
        /// </summary>
        public AppDomain Domain
        {
            get { return AppDomain.CurrentDomain; }
        }
    }
}
