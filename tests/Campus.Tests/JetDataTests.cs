using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.DataManage;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Данные LIC-редакции (Jet .mdb) через классы OleDb из 004 и загрузчики 005.
    /// </summary>
    public class JetDataTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "jet" + Guid.NewGuid().ToString("N"));
        private readonly TDbManager dbManager = new TDbManager();
        private readonly IDataBase db;

        public JetDataTests()
        {
            Directory.CreateDirectory(dir);
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(dir, "dbTest.mdb")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText =
                    "create table Student (StudentID guid primary key, Name nvarchar(50) not null);" +
                    "create table Mark (MarkID integer primary key autoincrement, StudentID guid not null references Student(StudentID), Value int not null);" +
                    "create table MSysQueries (Name text primary key, Parameters text, SQL text not null);" +
                    "insert into MSysQueries values ('pr_CountMarks', '@StudentID, @MinValue', 'select count(1) from Mark where StudentID = @StudentID and Value >= @MinValue');";
                command.ExecuteNonQuery();
            }
            // путь в стиле Windows, как его строит LIC-конфигуратор
            db = dbManager.AddDataBase("dbTest", EProviderType.OleDbClient,
                "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + dir + "\\dbTest.mdb\"");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static DataSet NewDataSet()
        {
            var ds = new DataSet("dbTest");
            var student = ds.Tables.Add("Student");
            student.PrimaryKey = new[] { student.Columns.Add("StudentID", typeof(Guid)) };
            student.Columns.Add("Name", typeof(string)).AllowDBNull = false;
            var mark = ds.Tables.Add("Mark");
            var markId = mark.Columns.Add("MarkID", typeof(int));
            markId.AutoIncrement = true;
            mark.PrimaryKey = new[] { markId };
            mark.Columns.Add("StudentID", typeof(Guid));
            mark.Columns.Add("Value", typeof(int));
            ds.Relations.Add("FK_Student_Mark", student.Columns["StudentID"], mark.Columns["StudentID"]);
            return ds;
        }

        private DataRow[] LoadStudent(string name)
        {
            return LoadStudent(name, new TDataLoadersManager(dbManager));
        }

        private static DataRow[] LoadStudent(string name, TDataLoadersManager loaders)
        {
            DataSet ds = NewDataSet();
            return loaders[ds.Tables["Student"]].GetItems("[Name]='" + name + "'");
        }

        [Fact]
        public void LoadersInsertUpdateDeleteAndReload()
        {
            DataSet ds = NewDataSet();
            DataRow student = ds.Tables["Student"].Rows.Add(Guid.NewGuid(), "Иванов");
            ds.Tables["Mark"].Rows.Add(null, student["StudentID"], 5);
            ds.Tables["Mark"].Rows.Add(null, student["StudentID"], 3);
            new TDataLoadersManager(dbManager).SaveRow(student);

            var loaders = new TDataLoadersManager(dbManager);
            DataRow[] loaded = LoadStudent("Иванов", loaders);
            Assert.Single(loaded);
            Assert.Equal(new[] { 3, 5 }, Array.ConvertAll(loaded[0].GetChildRows("FK_Student_Mark"), m => (int)m["Value"]).OrderBy());

            loaded[0]["Name"] = "Петров";
            Array.Find(loaded[0].GetChildRows("FK_Student_Mark"), m => (int)m["Value"] == 3).Delete();
            loaders.SaveRow(loaded[0]);

            Assert.Empty(LoadStudent("Иванов"));
            loaded = LoadStudent("Петров");
            Assert.Equal(new[] { 5 }, Array.ConvertAll(loaded[0].GetChildRows("FK_Student_Mark"), m => (int)m["Value"]));

            DataSet other = NewDataSet();
            DataRow found = new TDataLoadersManager(dbManager)[other.Tables["Student"]].GetItem(student["StudentID"]);
            Assert.Equal("Петров", found["Name"]);
        }

        [Fact]
        public void ChildWithNewParentSavesParentFirst()
        {
            DataSet ds = NewDataSet();
            DataRow student = ds.Tables["Student"].Rows.Add(Guid.NewGuid(), "Сидоров");
            DataRow mark = ds.Tables["Mark"].Rows.Add(null, student["StudentID"], 4);
            new TDataLoadersManager(dbManager).SaveRow(mark);
            Assert.Single(LoadStudent("Сидоров")[0].GetChildRows("FK_Student_Mark"));
        }

        [Fact]
        public void FailedSaveRollsBackTheWholeRowGraph()
        {
            DataSet ds = NewDataSet();
            DataRow student = ds.Tables["Student"].Rows.Add(Guid.NewGuid(), "Орлов");
            ds.Tables["Mark"].Rows.Add(null, student["StudentID"], 4);
            ds.Tables["Mark"].Rows.Add(null, student["StudentID"], DBNull.Value);
            Assert.ThrowsAny<Exception>(() => new TDataLoadersManager(dbManager).SaveRow(student));
            Assert.Empty(LoadStudent("Орлов"));
        }

        [Fact]
        public void SavedQueryRunsWithExecAndParameters()
        {
            Guid id = Guid.NewGuid();
            db.ExecuteNonQuery("insert into Student (StudentID, Name) values (?, ?)", new TParamInfo("@StudentID", id), new TParamInfo("@Name", "Козлов"));
            db.ExecuteNonQuery("insert into Mark (StudentID, Value) values (@StudentID, 5)", new TParamInfo("@StudentID", id));
            db.ExecuteNonQuery("insert into Mark (StudentID, Value) values (@StudentID, 2)", new TParamInfo("@StudentID", id));

            Assert.Equal(1, db.ExecuteScalar("exec pr_CountMarks @StudentID, @MinValue", new TParamInfo("@StudentID", id), new TParamInfo("@MinValue", 4)));
            Assert.Equal(2, db.ExecuteTable("exec pr_CountMarks '{" + id.ToString().ToUpper() + "}', 1").Rows[0][0]);
            Assert.Equal("Козлов", db.ExecuteScalar("select top 1 Name from Student where StudentID = '{" + id.ToString().ToUpper() + "}'"));
        }

        [Fact]
        public void MissingFileIsReported()
        {
            IDataBase missing = dbManager.AddDataBase("dbMissing", EProviderType.OleDbClient,
                "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + dir + "\\none.mdb\"");
            var ex = Assert.Throws<DataAccessException>(() => missing.ExecuteScalar("select 1"));
            Assert.Contains("dbMissing", ex.Message);
            Assert.IsType<FileNotFoundException>(ex.InnerException);
        }

        [Fact]
        public void JetBuilderGeneratesPositionalCrudText()
        {
            DataTable table = BaseEngineTests.KeyedTable();
            DbDataAdapter adapter = db.ObjectFactory.CreateDataAdapter();
            db.TableAdapterBuilder.BuildAdapter(false, db.ObjectFactory, true, adapter, table);
            Assert.Equal("select [StudentID], [Name], [Birth] from [Student]", BaseEngineTests.Flat(adapter.SelectCommand));
            Assert.Equal("insert into [Student] ( [Name], [Birth] ) Values( ?, ? )", BaseEngineTests.Flat(adapter.InsertCommand));
            Assert.Equal(2, adapter.InsertCommand.Parameters.Count);
            Assert.Equal("update [Student] Set [Name] = ?, [Birth] = ? where [StudentID] = ?", BaseEngineTests.Flat(adapter.UpdateCommand));
            Assert.Equal("delete from [Student] where StudentID = @StudentID", BaseEngineTests.Flat(adapter.DeleteCommand));
        }
    }

    internal static class Sorting
    {
        public static int[] OrderBy(this int[] values)
        {
            Array.Sort(values);
            return values;
        }
    }
}
