/*
 * Moves a learner's progress databases between a local per-contract folder and a packed profile
 * file, running an external archiver (7z.exe) and a compactor as child processes. Export unpacks a
 * profile into a fresh temp folder and finds the contract folder from the unpacked register. It
 * then either merges local results into the unpacked copy or prunes that copy, and copies both
 * database files over the local ones. Import copies local results to a temp folder, drops
 * unfinished sessions and surplus state records, then compacts and packs them with the local
 * register and copies the archive out. Both report stages through Entry, pass failures to Error
 * instead of throwing, delete their temp folder and then raise Complete; the helpers share DBPath
 * and named registrations in the controller's IDbManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;

using Campus.Learning.Exchange.Common.Intrerfaces;

using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataManage;

using Campus.Learning.Common.Data;

namespace Campus.Learning.Exchange.Common.Services
{
    public class TExchangeManager : IExchangeManager
    {
        /// <summary>
        /// Reads and writes StudySessionState rows of one named database through a DbDataAdapter
        /// built from that database's object factory. The rows live in a standalone DataTable made
        /// by CreateTable, not in the typed DataSet. The select command is built once in the
        /// constructor, and the write commands are built on every Update.
        /// </summary>
        private class StudySessionStateAdapter
        {
            TExchangeManager manager;
            DbDataAdapter adapter;
            /// <summary>
            /// Registration name in IDbManager; Update looks it up again, so the name must still be
            /// registered when Update runs.
            /// </summary>
            string dbName;

            public StudySessionStateAdapter(TExchangeManager man, string dbname)
            {
                manager = man;
                dbName = dbname;
                // The factory comes from the named registration, so the database must be added to
                // IDbManager before the adapter is made; the single GUID parameter is filled per
                // session by Load.
                var manager1 = manager.controller.Services.GetService<IDbManager>();
                var factory = manager1[dbName].ObjectFactory;
                adapter = factory.CreateDataAdapter();
                var cmd = factory.CreateCommand();
                cmd.CommandText = "select [StudySessionStateID], [StudySessionID], [Position], [State], [Hash] from [StudySessionState] where [StudySessionID] = @StudySessionID";
                cmd.Parameters.Add(factory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input, 0));
                adapter.SelectCommand = cmd;
            }

            /// <summary>
            /// The schema is built by hand to match the select list. The primary key on
            /// StudySessionStateID lets Fill refresh rows with the same key instead of duplicating
            /// them, and lets Rows.Find look rows up, as Merge does.
            /// </summary>
            public DataTable CreateTable()
            {
                var table = new DataTable();
                table.Columns.AddRange(new DataColumn[]{
                    new DataColumn("StudySessionStateID", typeof(Guid)),
                    new DataColumn("StudySessionID", typeof(Guid)),
                    new DataColumn("Position", typeof(int)),
                    new DataColumn("State", typeof(byte[])),
                    new DataColumn("Hash", typeof(byte[])),
                });
                table.PrimaryKey = new DataColumn[] { table.Columns["StudySessionStateID"] };
                return table;
            }

            /// <summary>
            /// Appends the states of one session to the table, so calls for several sessions
            /// accumulate rows, and a second call for the same session refreshes those rows through
            /// the primary key. Rows arrive Unchanged, so Update writes only what is later added,
            /// edited or deleted.
            /// </summary>
            public void Load(DataTable table, Guid StudySessionID)
            {
                adapter.SelectCommand.Parameters["@StudySessionID"].Value = StudySessionID;
                adapter.Fill(table);
            }

            /// <summary>
            /// Rebuilds the insert, update and delete commands on each call and lets the adapter
            /// run one of them per changed row according to its RowState; Unchanged rows are
            /// skipped.
            /// </summary>
            public void Update(DataTable table)
            {
                var manager1 = manager.controller.Services.GetService<IDbManager>();
                var factory = manager1[dbName].ObjectFactory;
                var updateCommand = factory.CreateCommand();
                updateCommand.CommandText = "update [StudySessionState] set [State] = @State, [Hash] = @Hash where [StudySessionStateID] = @StudySessionStateID";
                updateCommand.Parameters.Add(factory.CreateParameter("@State", typeof(byte[]), ParameterDirection.Input, 0));
                updateCommand.Parameters.Add(factory.CreateParameter("@Hash", typeof(byte[]), ParameterDirection.Input, 0));
                updateCommand.Parameters.Add(factory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input, 0));
                updateCommand.Parameters["@State"].SourceColumn = "State";
                updateCommand.Parameters["@State"].SourceVersion = DataRowVersion.Current;
                updateCommand.Parameters["@Hash"].SourceColumn = "Hash";
                updateCommand.Parameters["@Hash"].SourceVersion = DataRowVersion.Current;
                updateCommand.Parameters["@StudySessionStateID"].SourceColumn = "StudySessionStateID";
                // The update writes the Current State and Hash but finds the record by the
                // Original key, so an edited row still targets its stored record.
                updateCommand.Parameters["@StudySessionStateID"].SourceVersion = DataRowVersion.Original;
                adapter.UpdateCommand = updateCommand;

                var insertCommand = factory.CreateCommand();
                insertCommand.CommandText = "insert into [StudySessionState]( [StudySessionStateID], [StudySessionID], [Position], [State], [Hash]) values( @StudySessionStateID, @StudySessionID, @Position, @State, @Hash)";
                insertCommand.Parameters.Add(factory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input, 0));
                insertCommand.Parameters.Add(factory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input, 0));
                insertCommand.Parameters.Add(factory.CreateParameter("@Position", typeof(int), ParameterDirection.Input, 0));
                insertCommand.Parameters.Add(factory.CreateParameter("@State", typeof(byte[]), ParameterDirection.Input, 0));
                insertCommand.Parameters.Add(factory.CreateParameter("@Hash", typeof(byte[]), ParameterDirection.Input, 0));
                // Inserts take every column from the Current version, which is the only version an
                // Added row has.
                insertCommand.Parameters["@StudySessionStateID"].SourceColumn = "StudySessionStateID";
                insertCommand.Parameters["@StudySessionID"].SourceColumn = "StudySessionID";
                insertCommand.Parameters["@Position"].SourceColumn = "Position";
                insertCommand.Parameters["@State"].SourceColumn = "State";
                insertCommand.Parameters["@Hash"].SourceColumn = "Hash";
                adapter.InsertCommand = insertCommand;

                var deleteCommand = factory.CreateCommand();
                deleteCommand.CommandText = "delete from [StudySessionState] where [StudySessionStateID] = @StudySessionStateID";
                deleteCommand.Parameters.Add(factory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input, 0));
                deleteCommand.Parameters["@StudySessionStateID"].SourceColumn = "StudySessionStateID";
                // Deleted rows have no Current version, so the delete key must be read from
                // Original.
                deleteCommand.Parameters["@StudySessionStateID"].SourceVersion = DataRowVersion.Original;
                adapter.DeleteCommand = deleteCommand;
                adapter.Update(table);
            }
        }

        /// <summary>
        /// Empties the whole DataSet that owns the table, then drops PlayerTypeID and LimitTime
        /// from its StudySession table. Once they are removed, the Contains check returns early, so
        /// later calls on the same table only clear it; the code expects LimitTime to be present
        /// whenever PlayerTypeID is. The clearing also means dsDest.Schedule starts empty in Merge,
        /// so every Schedule row copied in there becomes an insert.
        /// </summary>
        private void ModifyStudySessionTable(DataTable table)
        {
            table.DataSet.Clear(); // DataSet-ы общие для всех обменов контроллера: без строк и колонок прошлого обмена
            if (!table.Columns.Contains("PlayerTypeID")) return;
            table.Columns.Remove("PlayerTypeID");
            table.Columns.Remove("LimitTime");
        }

		/// <summary>
		/// Archiver wrapper; ArchiverPath reads and writes its Location, so setting ArchiverPath
		/// picks the folder that must contain 7z.exe.
		/// </summary>
		private SevenZSchell schell = new SevenZSchell();

        /// <summary>
        /// Local contract folder holding the two database files; Export, Import and
        /// CopyWithoutUnfinished set it, and Merge reads the local results from it, so it must be
        /// set before Merge runs.
        /// </summary>
        public string DBPath { get; set; }
        /// <summary>
        /// Composite format string whose {0} receives a database file path; each registration below
        /// formats it with the file it opens.
        /// </summary>
        public string BasicConnectionString { get; set; }

        public string ArchiverPath
        {
            get { return schell.Location; }
            set { schell.Location = value; }
        }
        /// <summary>
        /// Folder holding the compactor executable; Compress also uses it as the child's working
        /// directory.
        /// </summary>
        public string CompressorPath { get; set; }

        /// <summary>
        /// File names of the results and progress-register databases, the same inside the local
        /// contract folder and inside a profile archive.
        /// </summary>
        private readonly string nmBELRONOResult = "dbBELRONOResult.mdb";
        private readonly string nmProgressRegister = "dbProgressRegister.mdb";
        private readonly string nmCompressor = "Campus.Learning.LIC.MDBCompressor.exe";

        /// <summary>
        /// Source of the IDbManager, the IDataLoadersManager and the shared DataSets used by every
        /// database step.
        /// </summary>
        TController controller;

        public TExchangeManager(TController ctrl) { controller = ctrl; }

        /// <summary>
        /// The local files are overwritten only at the copy step near the end, so a failure while
        /// unpacking, resolving the contract or merging leaves them as they were.
        /// </summary>
        public void Export(string filename)
        {
            string exppath = null;
			try
			{
				// The folder path is assigned before any work, so the finally block can remove it
				// even when a later step fails; the GUID name keeps separate runs from sharing
				// files.
				exppath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Directory.CreateDirectory(exppath);

                if (Entry != null)
                {
                    // Entry carries a stage key and a message; each stage sends a starting message
                    // and then an OK message under the same key, so a listener can pair them.
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Unpacking", "Распаковка профиля ...")});
                }
                // The archiver extracts without folder structure, so the two database files land
                // directly in exppath, where the paths below expect them.
                schell.Unpack(filename, exppath);
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Unpacking", "Распаковка профиля OK")});
                }

				string dbpath = Path.Combine(exppath, nmProgressRegister);
				string dbname = "dbProgressRegisterTemp";
				string cs = String.Format(BasicConnectionString, dbpath);
                var dbManager = controller.Services.GetService<IDbManager>();
                // An older registration with this name is replaced so it points at this run's
                // unpacked register; this registration is left in place afterwards.
                if (dbManager.Contains(dbname))
                    dbManager.RemoveDataBase(dbname);
				dbManager.AddDataBase(dbname, EProviderType.OleDbClient, cs);
                var db = controller.Services.GetService<IDbManager>()[dbname];
                // The contract number comes from the first StudyContract row of the unpacked
                // register.
                var scno = db.ExecuteScalar("select top 1 ContractNumber from StudyContract");
                // The contract folder is the LIC folder under APPDATA plus the contract number;
                // Import builds the same path from its argument.
                string licPath = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR"), "LIC");
                string contractPath = Path.Combine(licPath, scno.ToString());
                // The number becomes a folder name, so a value such as "..\x" or an absolute path
                // that resolves outside the LIC folder is rejected, and Export stops before any
                // local file is touched.
                if (!IsInsideFolder(contractPath, licPath))
                    throw new TracedException(String.Format("Недопустимый номер контракта: {0}", scno));
                DBPath = contractPath;

                // A local results file means earlier progress exists, so it is merged into the
                // unpacked copy; without one the unpacked copy is only pruned to the lessons of
                // its register.
                if (File.Exists(Path.Combine(DBPath, nmBELRONOResult)))
                {
                    if (Entry != null)
                    {
                        Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Merge", "Сохранение оценок ...")});
                    }
                    Merge(exppath);
                    if (Entry != null)
                    {
                        Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Merge", "Сохранение оценок OK")});
                    }
                }
                else
                {
                    if (Entry != null)
                    {
                        Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Cleaning", "Проверка базы ...")});
                    }
                    RemoveWrongSessions(exppath);
                    if (Entry != null)
                    {
                        Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Cleaning", "Проверка базы OK")});
                    }
                }
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Coping", "Копирование ...")});
                }
                Directory.CreateDirectory(DBPath);
				// Both copies overwrite; the register is taken from the archive as it is, while
				// the results file carries the merge or pruning done above.
				File.Copy(Path.Combine(exppath, nmProgressRegister), Path.Combine(DBPath, nmProgressRegister), true);
				File.Copy(Path.Combine(exppath, nmBELRONOResult), Path.Combine(DBPath, nmBELRONOResult), true);
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Coping", "Копирование OK")});
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so callers learn of a failed Export only through
                // this event.
                if (Error != null)
                    Error(this, new EventArgs<Exception> { Value = ex });
            }
            finally
            {
                // Cleanup errors are swallowed so that Complete is still raised; a temp folder
                // that cannot be deleted is left behind.
                try
                {
                    if (!string.IsNullOrEmpty(exppath))
                    {
                        if (Entry != null)
                        {
                            Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Deleting", "Удаление временных файлов ...")});
                        }
                        Directory.Delete(exppath, true);
                        if (Entry != null)
                        {
                            Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Deleting", "Удаление временных файлов OK")});
                        }
                    }
                }
                catch (Exception) { }
                try
                {
                    if (Complete != null)
                        Complete(this, new EventArgs());
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Builds profile.sydalor from the local databases of contractNumber and copies it into the
        /// folder path, overwriting any file of that name. The results database is worked on as a
        /// copy in a temp folder, so the local results file is not changed; the register is packed
        /// straight from the local folder.
        /// </summary>
        public void Import(string path, string contractNumber)
        {
            string tempPath = null;
            try
            {
                tempPath = Path.Combine(Path.GetTempPath(), (Guid.NewGuid()).ToString());
                Directory.CreateDirectory(tempPath);

                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Cleaning", "Создание копии ...")});
                }
                CopyWithoutUnfinished(tempPath, contractNumber);
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Cleaning", "Создание копии OK")});
                }
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Delete", "Очистка ...")});
                }
                // Runs on the copy left by CopyWithoutUnfinished, so only the states of finished
                // sessions are examined.
                ClearWrongStudySessionStates(Path.Combine(tempPath, nmBELRONOResult));
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Delete", "Очистка OK")});
                }
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Compact", "Сжатие ...")});
                }
                // Compaction is optional: any failure, including a compactor that cannot be
                // started, is reported as a skipped stage, and packing continues with the
                // uncompacted copy.
                try
                {
                    Compress(Path.Combine(tempPath, nmBELRONOResult));
                    if (Entry != null)
                    {
                        Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Compact", "Сжатие OK")});
                    }
                }
                catch (Exception e)
                {
                    if (Entry != null)
                    {
                        Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Compact", string.Format("Сжатие пропущено ({0})", e.Message))});
                    }
                }
                // Recomputes the same folder that CopyWithoutUnfinished already stored in DBPath.
                DBPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR"), "LIC"), contractNumber);
                var paths = new string[] { Path.Combine(tempPath, nmBELRONOResult), Path.Combine(DBPath, nmProgressRegister) };
                string archive = Path.Combine(tempPath, "profile.sydalor");
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Packing", "Создание файла профиля ...")});
                }
                // The archive holds the cleaned results copy and the local register; Pack throws
                // if 7z.exe exits with an error, for example when either file does not exist.
                schell.Pack(archive, paths);
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Packing", "Создание файла профиля OK")});
                }
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Coping", "Копирование ...")});
                }
                File.Copy(archive, Path.Combine(path, "profile.sydalor"), true);
                if (Entry != null)
                {
                    Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Coping", "Копирование OK")});
                }
            }
            catch (Exception ex)
            {
                if (Error != null)
                    Error(this, new EventArgs<Exception> { Value = ex });
            }
            finally
            {
                try
                {
                    if (!string.IsNullOrEmpty(tempPath))
                    {
                        if (Entry != null)
                        {
                            Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Deleting", "Удаление временных файлов ...")});
                        }
                        Directory.Delete(tempPath, true);
                        if (Entry != null)
                        {
                            Entry(this, new EventArgs<KeyValuePair<string, string>>{ Value = new KeyValuePair<string, string>("Deleting", "Удаление временных файлов OK")});
                        }
                    }
                }
                catch (Exception) { }
                try
                {
                    if (Complete != null)
                        Complete(this, new EventArgs());
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Merges the local results database, registered as dbBELRONOResultSrc from DBPath, into
        /// the unpacked one, dbBELRONOResultDest in tmpPath, then prunes Dest to the lessons in the
        /// unpacked register. A local session missing from Dest is added. A session finished
        /// locally but open in Dest replaces the Dest row, and any other session keeps its Dest
        /// version. Dest's Schedule is replaced by the local Schedule, and all writes go to the
        /// files in tmpPath.
        /// </summary>
        private void Merge(string tmpPath)
        {
			#region Подключение
			string fl = Path.Combine(DBPath, nmBELRONOResult);
            string cs = String.Format(BasicConnectionString, fl);
            var manager0 = controller.Services.GetService<IDbManager>();
			if(manager0.Contains("dbBELRONOResultSrc"))
				manager0.RemoveDataBase("dbBELRONOResultSrc");
			manager0.AddDataBase("dbBELRONOResultSrc", EProviderType.OleDbClient, cs);

            fl = Path.Combine(tmpPath, nmBELRONOResult);
            cs = String.Format(BasicConnectionString, fl);
			if(manager0.Contains("dbBELRONOResultDest"))
				manager0.RemoveDataBase("dbBELRONOResultDest");
			manager0.AddDataBase("dbBELRONOResultDest", EProviderType.OleDbClient, cs);

            fl = Path.Combine(tmpPath, nmProgressRegister);
            cs = String.Format(BasicConnectionString, fl);
			if(manager0.Contains("dbProgressRegister"))
				manager0.RemoveDataBase("dbProgressRegister");
			manager0.AddDataBase("dbProgressRegister", EProviderType.OleDbClient, cs);
			#endregion Подключение

			#region Акторы
			var manager4 = controller.Services.GetService<IDataLoadersManager>();
            var dsSrc = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResultSrc"];
            ModifyStudySessionTable(dsSrc.Tables["StudySession"]);
			var ssSrc = manager4[dsSrc.StudySession];
			var SourceStudySessions = ssSrc.GetItems<NorlavexBELRONOResult.StudySessionRow>("");
			var dsDest = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResultDest"];
            ModifyStudySessionTable(dsDest.Tables["StudySession"]);
			var ssDest = manager4[dsDest.StudySession];
			// Both StudySession tables are loaded before the loop, which relies on
			// FindByStudySessionID seeing every Dest row.
			var DestinationStudySessions = ssDest.GetItems<NorlavexBELRONOResult.StudySessionRow>("");
            var adapterSrc = new StudySessionStateAdapter(this, "dbBELRONOResultSrc");
            var stateSrc = adapterSrc.CreateTable();
            stateSrc.TableName = "StudySessionStateSrc";
            var adapterDest = new StudySessionStateAdapter(this, "dbBELRONOResultDest");
            var stateDest = adapterDest.CreateTable();
            stateDest.TableName = "StudySessionStateDest";
			#endregion

			#region Слияние
			// Worked case: a session with EndTime set locally but null in Dest is overwritten. A
			// session with EndTime set on both sides, or open on both, keeps the Dest values, and
			// its states are not loaded.
			foreach (var S in SourceStudySessions)
            {
                var D = dsDest.StudySession.FindByStudySessionID(S.StudySessionID);
                if (D == null)
                {
                    var r = dsDest.StudySession.NewStudySessionRow();
                    // ItemArray copies all column values, including the key; AddStudySessionRow
                    // marks the row Added, so it is inserted later.
                    r.ItemArray = S.ItemArray;
                    dsDest.StudySession.AddStudySessionRow(r);
                    // States are loaded from both sides only for sessions taken from Src, so the
                    // state merge below touches only those sessions.
                    adapterSrc.Load(stateSrc, r.StudySessionID);
                    adapterDest.Load(stateDest, r.StudySessionID);
                }
                else
                {
                    if (D.IsEndTimeNull() && !S.IsEndTimeNull())
                    {
                        // Assigning ItemArray marks the row Modified, so the later Update writes
                        // it back.
                        D.ItemArray = S.ItemArray;
                        adapterSrc.Load(stateSrc, D.StudySessionID);
                        adapterDest.Load(stateDest, D.StudySessionID);
                    }
                }
            }
            stateSrc.Select();
            stateDest.Select();
            // A Src state whose StudySessionStateID already exists in Dest overwrites that row
            // (Modified); otherwise it is copied in as Added. Dest states with no Src match stay
            // Unchanged and are not written.
            foreach (DataRow row in stateSrc.Rows)
            {
                var ex = stateDest.Rows.Find((Guid)row["StudySessionStateID"]);
                if (ex == null)
                {
                    var dr = stateDest.NewRow();
                    dr.ItemArray = row.ItemArray;
                    stateDest.Rows.Add(dr);
                }
                else
                {
                    ex.ItemArray = row.ItemArray;
                }
            }
			#endregion Слияние

			#region dbBELRONOResultDest: Запись Results.mdb
			// Удаление локального расписания
			manager0["dbBELRONOResultDest"].ExecuteScalar("delete from Schedule");
            // Перенос расписания из результатов
			var scheduleSrc = manager4[dsSrc.Schedule].GetItems<NorlavexBELRONOResult.ScheduleRow>("");
			// dsDest.Schedule was emptied when its DataSet was cleared and is not loaded here, so
			// every copied row is Added and becomes an insert into the table emptied just above.
			// That delete runs at once, before the transaction that follows.
			foreach (var sss in scheduleSrc)
			{
				var newrow = dsDest.Schedule.NewRow();
				newrow.ItemArray = sss.ItemArray;
				dsDest.Schedule.Rows.Add(newrow);
			}
			try
            {
                // Sessions are written before their states and the schedule in one transaction; on
                // any failure it rolls back and the error is rethrown wrapped, which Export then
                // reports through Error.
                manager0["dbBELRONOResultDest"].BeginTransaction();
                manager0["dbBELRONOResultDest"][dsDest.StudySession].Update();
                adapterDest.Update(stateDest);
				manager0["dbBELRONOResultDest"][dsDest.Schedule].Update();
				manager0["dbBELRONOResultDest"].CommitTransaction();
            }
            catch (Exception ex)
            {
                manager0["dbBELRONOResultDest"].RollBackTransaction();
                throw new TracedException("Ошибка обновления базы", ex);
            }
			#endregion
			#region Оставлены записи, соответствующие записям контракта dbProgressRegister
			// Clear drops rows without marking them deleted, so nothing from the merge is written
			// twice; the sessions are then reloaded from Dest as Unchanged rows that now include
			// the merged ones.
			stateDest.Clear();
            dsDest.StudySession.Clear();
			manager4[dsDest.StudySession].GetItems<NorlavexBELRONOResult.StudySessionRow>("");
            // The query sorts the lesson ids, which Array.BinarySearch below needs; a negative
            // result means the session's lesson is not in the register. Example: for {3, 7, 12},
            // LessonID 5 gives -2, so that session and its states are removed.
            DataTable dt = manager0["dbProgressRegister"].ExecuteTable("select distinct LessonID from PersonalLesson order by LessonID");
            int[] lsArray = new int[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
                lsArray[i] = (int)dt.Rows[i]["LessonID"];
            string scid = null;
            foreach(NorlavexBELRONOResult.StudySessionRow row in dsDest.StudySession.Rows)
            {
                // Every Dest session must carry the same StudyContractID; the first mismatch stops
                // the merge before the pruning is saved.
                if ((scid != null) && (row.StudyContractID != scid))
                {
                    throw new TracedException("Попытка слить профили с разными контрактами");
                }
                scid = row.StudyContractID;
                if (Array.BinarySearch(lsArray, row.LessonID) < 0)
                {
                    try
                    {
                        adapterDest.Load(stateDest, row.StudySessionID);
                    }
                    catch (Exception) { } // На случай, если состояния не используются (нет такой таблицы)
                }
            }
            // Rows loaded by the adapter are Unchanged, so Delete only marks them Deleted and they
            // stay in the collection while the loop runs; the same holds for the session rows
            // below.
            foreach (DataRow row in stateDest.Rows)
            {
                row.Delete();
            }
            foreach (NorlavexBELRONOResult.StudySessionRow row in dsDest.StudySession.Rows)
            {
                if (Array.BinarySearch(lsArray, row.LessonID) < 0)
                {
                    row.Delete();
                }
            }
            try
            {
                // States are deleted before their sessions, the reverse of the write order used
                // above.
                manager0["dbBELRONOResultDest"].BeginTransaction();
                adapterDest.Update(stateDest);
                manager0["dbBELRONOResultDest"][dsDest.StudySession].Update();
                manager0["dbBELRONOResultDest"].CommitTransaction();
            }
            catch (Exception ex)
            {
                manager0["dbBELRONOResultDest"].RollBackTransaction();
                throw new TracedException("Ошибка обновления базы", ex);
            }
			#endregion
        }

        /// <summary>
        /// Applies only the pruning part of Merge to the unpacked databases, for when no local
        /// results file exists: sessions whose lesson is absent from the register are removed along
        /// with their states. Unlike Merge, it does not check that all sessions share one contract.
        /// </summary>
        private void RemoveWrongSessions(string tmpPath)
        {
			#region Подключение
            var manager0 = controller.Services.GetService<IDbManager>();
			string fl = Path.Combine(tmpPath, nmBELRONOResult);
            string cs = String.Format(BasicConnectionString, fl);
			if(manager0.Contains("dbBELRONOResultDest"))
				manager0.RemoveDataBase("dbBELRONOResultDest");
			manager0.AddDataBase("dbBELRONOResultDest", EProviderType.OleDbClient, cs);
			fl = Path.Combine(tmpPath, nmProgressRegister);
            cs = String.Format(BasicConnectionString, fl);
			if(manager0.Contains("dbProgressRegister"))
				manager0.RemoveDataBase("dbProgressRegister");
			manager0.AddDataBase("dbProgressRegister", EProviderType.OleDbClient, cs);
			#endregion Подключение

			#region Акторы
			var manager4 = controller.Services.GetService<IDataLoadersManager>();
            var dsDest = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResultDest"];
            ModifyStudySessionTable(dsDest.Tables["StudySession"]);
			var ssDest = manager4[dsDest.StudySession];
			var DestinationStudySessions = ssDest.GetItems<NorlavexBELRONOResult.StudySessionRow>("");
            var adapterDest = new StudySessionStateAdapter(this, "dbBELRONOResultDest");
            var stateDest = adapterDest.CreateTable();
            stateDest.TableName = "StudySessionStateDest";
            // Sorted by the query so that the BinarySearch calls below give valid results.
            DataTable dt = manager0["dbProgressRegister"].ExecuteTable("select distinct LessonID from PersonalLesson order by LessonID");
            int[] lsArray = new int[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
                lsArray[i] = (int)dt.Rows[i]["LessonID"];
			#endregion Акторы

			#region Только контрактные записи
            foreach (NorlavexBELRONOResult.StudySessionRow row in dsDest.StudySession.Rows)
            {
                if (Array.BinarySearch(lsArray, row.LessonID) < 0)
                {
                    try
                    {
                        adapterDest.Load(stateDest, row.StudySessionID);
                    }
                    catch (Exception) { } // На случай, если состояния не используются (нет такой таблицы)
                }
            }
            foreach (DataRow row in stateDest.Rows)
            {
                row.Delete();
            }
            foreach (NorlavexBELRONOResult.StudySessionRow row in dsDest.StudySession.Rows)
            {
                if (Array.BinarySearch(lsArray, row.LessonID) < 0)
                {
                    row.Delete();
                }
            }
			#endregion
            try
            {
                manager0["dbBELRONOResultDest"].BeginTransaction();
                adapterDest.Update(stateDest);
                manager0["dbBELRONOResultDest"][dsDest.StudySession].Update();
                manager0["dbBELRONOResultDest"].CommitTransaction();
            }
            catch (Exception ex)
            {
                manager0["dbBELRONOResultDest"].RollBackTransaction();
                throw new TracedException("Ошибка обновления базы", ex);
            }
        }

		/// <summary>
		/// Copies the local results file into tempPath and, in the copy, deletes every session
		/// whose StudySessionStatusID is not 3, together with its states. File.Copy does not
		/// overwrite, which works because tempPath was just created empty. States go first because
		/// their subquery selects through the StudySession rows removed next.
		/// </summary>
		private void CopyWithoutUnfinished(string tempPath, string contractNumber)
		{
			string fl = Path.Combine(tempPath, nmBELRONOResult);
            DBPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR"), "LIC"), contractNumber);
            File.Copy(Path.Combine(DBPath, nmBELRONOResult), fl);

			var cs = string.Format(BasicConnectionString, fl);
            var manager = controller.Services.GetService<IDbManager>();
			if(manager.Contains("dbBELRONOResultTemp"))
				manager.RemoveDataBase("dbBELRONOResultTemp");
			manager.AddDataBase("dbBELRONOResultTemp", EProviderType.OleDbClient, cs);
			manager["dbBELRONOResultTemp"].ExecuteNonQuery("delete from StudySessionState where StudySessionID in (select StudySessionID from StudySession where StudySessionStatusID <> 3)");
			manager["dbBELRONOResultTemp"].ExecuteNonQuery("delete from StudySession where StudySessionStatusID <> 3");
			// Dropping the registration leaves the name free for ClearWrongStudySessionStates to
			// register again.
			manager.RemoveDataBase("dbBELRONOResultTemp");
		}

		/// <summary>
		/// Groups all state rows by session. For any session with more than one state, it deletes
		/// each state whose bytes, read as UTF-8, lack the marker text; a session with a single
		/// state keeps it whatever it holds. Example: a session with state A containing the marker
		/// and state B without it loses only B, and if neither contains it, both go.
		/// </summary>
		private void ClearWrongStudySessionStates(string dbpath)
		{
            var cs = string.Format(BasicConnectionString, dbpath);
            var manager = controller.Services.GetService<IDbManager>();
			if(manager.Contains("dbBELRONOResultTemp"))
				manager.RemoveDataBase("dbBELRONOResultTemp");
			manager.AddDataBase("dbBELRONOResultTemp", EProviderType.OleDbClient, cs);
            var states = new Dictionary<string, Dictionary<string, byte[]>>();
            var tbl = manager["dbBELRONOResultTemp"].ExecuteTable("select * from StudySessionState");
            Array.ForEach(tbl.Select(), (row) =>
                {
                    string ssid = row["StudySessionID"].ToString();
                    Dictionary<string, byte[]> list;
                    if (!states.TryGetValue(ssid, out list))
                    {
                        list = new Dictionary<string, byte[]>();
                        states.Add(ssid, list);
                    }
                    // Keys are GUIDs in brace format, such as "{0f8f...}"; the regex below takes
                    // the text between the braces to rebuild the Guid, and lowercasing does not
                    // change the Guid that results.
                    list.Add(((Guid)row["StudySessionStateID"]).ToString("B"), (byte[])row["State"]);
                });
            var listDel = new List<Guid>();
            foreach (var state in states)
            {
                if (state.Value.Count > 1)
                {
                    foreach (var iter in state.Value)
                    {
                        var txt = Encoding.UTF8.GetString(iter.Value);
                        if (!txt.Contains("<NorlavexScormResult"))
                        {
                            var m = System.Text.RegularExpressions.Regex.Match(iter.Key.ToLower(), "{(.*)}");
                            string ssid = m.Groups[1].Value;
                            listDel.Add(new Guid(ssid));
                        }
                    }
                }
            }
            var factory = manager["dbBELRONOResultTemp"].ObjectFactory;
            //Удаление записей состояний
            DbCommand cmdDelete = factory.CreateCommand();
            cmdDelete.CommandText = "delete from StudySessionState where StudySessionStateID = @StudySessionStateID";
            cmdDelete.Parameters.Add(factory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input, 0));
            // One connection serves all deletes and is closed after them; each delete reuses the
            // command with a new parameter value.
            cmdDelete.Connection.Open();
            listDel.ForEach((ssid) =>
                {
                    cmdDelete.Parameters["@StudySessionStateID"].Value = ssid;
                    cmdDelete.ExecuteNonQuery();
                });
            cmdDelete.Connection.Close();
			manager.RemoveDataBase("dbBELRONOResultTemp");
		}

        /// <summary>
        /// Both paths are made absolute, which resolves ".." segments, and the folder gets exactly
        /// one trailing separator, so a sibling such as LIC2 does not pass as inside LIC and the
        /// folder itself does not count. Example: folder C:\A\LIC and path C:\A\LIC\..\B give
        /// C:\A\B, which does not start with C:\A\LIC\, so the result is false. The comparison
        /// ignores case.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullPath = Path.GetFullPath(path);
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stops and then starts a named Windows service through cmd and net, waiting for each
        /// command to exit; the same Process object is started twice with new arguments, and exit
        /// codes are not checked.
        /// </summary>
        private void WebServerRestart()
        {
            var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.Arguments = "/c \"net stop \"UltiDev Cassini Web Server for ASP.NET 2.0\"\"";
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.WaitForExit();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.Arguments = "/c \"net start \"UltiDev Cassini Web Server for ASP.NET 2.0\"\"";
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.WaitForExit();
        }

        /// <summary>
        /// Runs the compactor on one database file, quoting the path so spaces survive. Standard
        /// output is read to the end before WaitForExit, so the child cannot block on a full output
        /// pipe. A nonzero exit code raises an exception carrying that output, which Import reports
        /// as a skipped stage.
        /// </summary>
        private void Compress(string dbname)
        {
            int ExitCode = 0;
            string message = string.Empty;
            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                process.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = Path.Combine(CompressorPath, nmCompressor),
                    Arguments = String.Format("\"{0}\"", dbname),
                    WorkingDirectory = CompressorPath,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                };
                process.Start();
                message = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
            }
            if (ExitCode != 0)
			{
                throw new TracedException(String.Format("Ошибка сжатия -> {0}", message));
			}
        }

        /// <summary>
        /// Each call starts one 7z.exe process from Location, waits for it to exit and turns a
        /// nonzero exit code into an exception.
        /// </summary>
        class SevenZSchell
        {
            System.Diagnostics.Process process = null;
            public string Location { get; set; }

            public SevenZSchell() { }
            public SevenZSchell(string loc) { Location = loc; }

            /// <summary>
            /// The command line adds (a) to the archive, answers yes to prompts (-y), turns off the
            /// progress indicator (-bd), passes the -mx compression switch, then lists each file
            /// quoted. On failure the message names the first input file that does not exist, if
            /// there is one.
            /// </summary>
            public void Pack(string archive, IEnumerable<string> files)
            {
                var sb = new StringBuilder();
                sb.Append(String.Format(" a -y -bd -mx \"{0}\"", archive));
                foreach (var file in files)
                {
                    sb.Append(String.Format(" \"{0}\"",file));
                }
                process = new System.Diagnostics.Process();
                process.StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = Path.Combine(Location, "7z.exe"),
                    Arguments = sb.ToString(),
                    WorkingDirectory = Location,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                };
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
					string def = "";
					foreach (var file in files)
					{
						if (File.Exists(file))
						{
							continue;
						}
						def = ": отсутствует файл "+ file;
						break;
					}
                    throw new TracedException(String.Format("Ошибка упаковки {0}", def));
                }
                process = null;
            }

            /// <summary>
            /// Extracts with the e command, which drops folder paths stored in the archive, into
            /// outpath, given by -o with no space before the quoted path. On failure the message
            /// says whether the archive itself is missing.
            /// </summary>
            public void Unpack(string archive, string outpath)
            {
                process = new System.Diagnostics.Process();
                process.StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = Path.Combine(Location, "7z.exe"),
                    Arguments = String.Format(" e -y -bd -o\"{0}\" \"{1}\"", outpath, archive),
                    WorkingDirectory = Location,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                };
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
					string def = "";
					if (!File.Exists(archive))
					{
						def = ": отсутствует файл "+ archive;
					}
                    throw new TracedException(String.Format("Ошибка распаковки{0}", def));
                }
                process = null;
            }
        }

        // Controller Events

        public event EventHandler<EventArgs<KeyValuePair<string, string>>> Entry;

        /// <summary>
        /// Receives each exception caught by Export or Import; this is the only way they report
        /// failure to callers.
        /// </summary>
        public event EventHandler<EventArgs<Exception>> Error;
        /// <summary>
        /// Raised at the end of every Export and Import, after temp cleanup, whether or not an
        /// error occurred.
        /// </summary>
        public event EventHandler Complete;
    }
}
