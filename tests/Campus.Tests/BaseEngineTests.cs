using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Базовый движок (010, 006, 004, 005): контроллер, конфигурация БД, загрузка типов, тексты ошибок, построители SQL.
    /// </summary>
    public class BaseEngineTests
    {
        [Fact]
        public void ControllerRegistersAndFindsServices()
        {
            var controller = new TBaseController();
            var dbManager = new TDbManager();
            controller.Services.RegisterService(typeof(IDbManager), dbManager);

            Assert.Same(dbManager, controller.Services.GetService<IDbManager>());
            Assert.True(controller.Services.ContainsService(typeof(IDbManager)));
            Assert.Null(controller.Services.GetService(typeof(IConfigSettings)));
            var missing = Assert.Throws<TracedException>(() => controller.Services.GetService<IConfigSettings>());
            Assert.Contains("IConfigSettings", missing.Message);
            Assert.Throws<ArgumentException>(() => controller.Services.RegisterService(typeof(IDbManager), new TDbManager()));
            Assert.Throws<ParamMissedException>(() => controller.Services.RegisterService(typeof(IDbManager), null));
        }

        [Fact]
        public void DbConfiguratorAddsDataBasesFromConfigFile()
        {
            string result = ConfigRunner.Run(
                "<DataBase DataBaseName='dbProgressRegister' ProviderType='SqlClient' ConnectionString='Data Source=srv;User ID={0};Password={1};Integrated Security={2}'/>" +
                "<DataBase DataBaseName='dbBELRONOResult' ProviderType='OleDbClient' ConnectionString='Provider=Microsoft.Jet.OLEDB.4.0;Data Source=r.mdb'/>");
            Assert.Equal("dbProgressRegister=Data Source=srv;User ID=student;Password=secret;Integrated Security=False|dbBELRONOResult=Provider=Microsoft.Jet.OLEDB.4.0;Data Source=r.mdb", result);
        }

        [Theory]
        [InlineData("<DataBase DataBaseName='dbCatalog' ProviderType='Oracle' ConnectionString='x'/>", "Oracle")]
        [InlineData("<DataBase DataBaseName='dbCatalog' ProviderType='SqlClient' ConnectionString='x'/><DataBase DataBaseName='dbCatalog' ProviderType='SqlClient' ConnectionString='y'/>", "dbCatalog")]
        public void DbConfiguratorReportsWrongDataBases(string dataBases, string named)
        {
            string result = ConfigRunner.Run(dataBases);
            Assert.StartsWith("error:", result);
            Assert.Contains(named, result);
        }

        [Fact]
        public void TypeLoaderResolvesClassAssemblyDescriptor()
        {
            Assert.Equal(typeof(TDbManager), TTypeLoader.LoadType("Campus.BaseEngine.DataAccess.Common.TDbManager Campus.BaseEngine"));
            var ex = Assert.Throws<TracedException>(() => TTypeLoader.LoadType("Campus.BaseEngine.NoSuchType Campus.BaseEngine"));
            Assert.Contains("Campus.BaseEngine.NoSuchType", ex.Message);
        }

        [Fact]
        public void ExceptionTextBuilderJoinsNestedMessages()
        {
            var ex = new TracedException("верхняя", new InvalidOperationException("средняя", new Exception("нижняя")));
            Assert.Equal("верхняя<br/>средняя<br/>нижняя", TExceptionTextBuilder.GetExceptionText(ex));
            Assert.Equal("верхняя\nсредняя\nнижняя\n", TExceptionTextBuilder.GetExceptionTextW(ex).Replace("\r", ""));
        }

        internal static DataTable KeyedTable()
        {
            var table = new DataTable("Student");
            var id = table.Columns.Add("StudentID", typeof(int));
            id.AutoIncrement = true;
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Birth", typeof(DateTime));
            table.Columns.Add("Full", typeof(string), "Name + '!'");
            table.PrimaryKey = new[] { id };
            return table;
        }

        private static DbDataAdapter Build(EProviderType provider)
        {
            IDataBase db = new TDbManager().AddDataBase("db", provider, "Data Source=x");
            DbDataAdapter adapter = db.ObjectFactory.CreateDataAdapter();
            db.TableAdapterBuilder.BuildAdapter(false, db.ObjectFactory, true, adapter, KeyedTable());
            return adapter;
        }

        internal static string Flat(DbCommand command)
        {
            return System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(command.CommandText, @"/\*\w*\*/", ""), @"\s+", " ").Trim();
        }

        [Fact]
        public void SqlBuilderGeneratesCrudTextForKeyedTable()
        {
            DbDataAdapter adapter = Build(EProviderType.SqlClient);
            Assert.Equal("select [StudentID], [Name], [Birth] from [Student] with (nolock)", Flat(adapter.SelectCommand));
            Assert.Equal("insert into [Student] ( [Name], [Birth] ) Values( @Name, @Birth ) " +
                "select @StudentID = [StudentID], @Name = [Name], @Birth = [Birth] from [Student] with (nolock) where StudentID = IDENT_CURRENT('[Student]')", Flat(adapter.InsertCommand));
            Assert.Equal("update [Student] Set [Name] = @Name, [Birth] = @Birth where StudentID = @StudentID " +
                "select @StudentID = [StudentID], @Name = [Name], @Birth = [Birth] from [Student] with (nolock) where StudentID = @StudentID", Flat(adapter.UpdateCommand));
            Assert.Equal("delete from [Student] where StudentID = @StudentID", Flat(adapter.DeleteCommand));

            // дробные колонки: decimal - decimal, double - float, float (Single) - real
            IObjectsFactory factory = new TDbManager().AddDataBase("db", EProviderType.SqlClient, "Data Source=x").ObjectFactory;
            Assert.Equal(new object[] { SqlDbType.Decimal, SqlDbType.Float, SqlDbType.Real }, Array.ConvertAll(new[] { typeof(decimal), typeof(double), typeof(float) },
                t => { DbParameter p = factory.CreateParameter("@p", t, ParameterDirection.Input, 1); return p.GetType().GetProperty("SqlDbType").GetValue(p); }));
        }
    }

    /// <summary>
    /// Запуск конфигуратора БД в отдельном домене с заданным файлом конфигурации.
    /// </summary>
    public class ConfigRunner : MarshalByRefObject
    {
        public static string Run(string dataBases)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.WriteAllText(file,
                "<configuration><configSections>" +
                "<section name='DataBaseSection' type='Campus.BaseEngine.Interfaces.Configurators.TDataBaseSectionHandler, Campus.BaseEngine'/>" +
                "</configSections><DataBaseSection>" + dataBases + "</DataBaseSection></configuration>");
            var domain = AppDomain.CreateDomain("config", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = file
            });
            try
            {
                var runner = (ConfigRunner)domain.CreateInstanceAndUnwrap(typeof(ConfigRunner).Assembly.FullName, typeof(ConfigRunner).FullName);
                return runner.Configure();
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(file);
            }
        }

        public string Configure()
        {
            var controller = new TBaseController();
            var dbManager = new TDbManager();
            controller.Services.RegisterService(typeof(IConfigSettings), new TAppConfigSettings());
            controller.Services.RegisterService(typeof(IDbManager), dbManager);
            try
            {
                new TDbConfigurator(controller, "student", "secret", false).Configure();
            }
            catch (Exception ex)
            {
                return "error:" + TExceptionTextBuilder.GetExceptionText(ex);
            }
            return dbManager["dbProgressRegister"].DataBaseName + "=" + dbManager["dbProgressRegister"].ConnectionString + "|" +
                   dbManager["dbBELRONOResult"].DataBaseName + "=" + dbManager["dbBELRONOResult"].ConnectionString;
        }
    }
}
