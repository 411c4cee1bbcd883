/*
 * Loads a study contract's personal lessons into TSchedule objects, marking lessons with a
 * finished session as Finished and reusing stored schedule IDs and start dates. The overloads that
 * take a time range or a TWorkTimePool drop finished lessons and pass the rest through
 * TSceduleMixer.Schuffle and Execute. They then use each schedule's Num as an index into the pool
 * and lay lessons back to back from that interval's Begin. StoreSchedules replaces all Schedule
 * rows of the contract in one transaction, and UpdateSchedule rewrites one start date. Every
 * method reads services and named DataSets from the shared controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;
using System.Data.Common;

namespace Campus.Learning.Scheduler.Common.Services
{
    /// <summary>
    /// Менеджер - расписаний.
    /// </summary>
    public class TScheduleManager
    {
        /// <summary>
        /// Source of the IDbManager and IDataLoadersManager services and of the dsBELRONOResult and
        /// dsProgressRegister datasets that every method uses.
        /// </summary>
        TController controller;

        public TScheduleManager(TController ctrl)
        {
            this.controller = ctrl;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal in the filter and SQL
        /// strings below; null stays null.
        /// </summary>
        private static string QuoteValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public IEnumerable<TSchedule> GetSchedules(string studyContractID)
        {
            List<TSchedule> result = new List<TSchedule>();
            IDbManager dbManager = controller.Services.GetService<IDbManager>();
            IDataLoadersManager dataLoaderManager = controller.Services.GetService<IDataLoadersManager>();

            NorlavexBELRONOResult dsBELRONOResult = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResult"];
            NorlavexProgressRegister dsProgressRegister = (NorlavexProgressRegister)controller.DataSets["dsProgressRegister"];

            // Maps MarkKindID to IsBad. A session whose mark is bad does not make its lesson
            // finished, and a MarkKindID missing from this map makes the lookup below throw.
            Dictionary<int, bool> badMarks = new Dictionary<int, bool>();
            foreach (NorlavexProgressRegister.lst_MarkKindRow row in dataLoaderManager[dsProgressRegister.lst_MarkKind].GetItems<NorlavexProgressRegister.lst_MarkKindRow>(""))
                badMarks.Add(row.MarkKindID, row.IsBad);

            // The dataset is shared between calls, so the check on PlayerTypeID makes these two
            // columns go only on the first call.
            if (dsBELRONOResult.StudySession.Columns.Contains("PlayerTypeID")) // Оптимизация загрузки
            {
                dsBELRONOResult.StudySession.Columns.Remove("PlayerTypeID");
                dsBELRONOResult.StudySession.Columns.Remove("LimitTime");
            }

            // A lesson counts as finished when at least one ended session has a mark that is not
            // bad; unmarked sessions do not count. ContainsKey keeps a second such session from
            // failing the Add.
            Dictionary<int, bool> finishedStudySessions = new Dictionary<int, bool>();
            string sStudyContractWhereTemplate = "StudyContractID = '{0}' and EndTime is not null";
            NorlavexBELRONOResult.StudySessionRow[] acStudySessions = dataLoaderManager[dsBELRONOResult.StudySession].GetItems<NorlavexBELRONOResult.StudySessionRow>(String.Format(sStudyContractWhereTemplate, QuoteValue(studyContractID)));
            foreach (NorlavexBELRONOResult.StudySessionRow row in acStudySessions)
            {
                if (!row.IsMarkKindIDNull() && !badMarks[row.MarkKindID] && !finishedStudySessions.ContainsKey(row.LessonID))
                    finishedStudySessions.Add(row.LessonID, true);
            }

            // When one lesson has several stored Schedule rows, the first one returned wins.
            Dictionary<int, Guid> schedulesGuids = new Dictionary<int, Guid>();

            foreach (NorlavexBELRONOResult.ScheduleRow scRow in dataLoaderManager[dsBELRONOResult.Schedule].GetItems<NorlavexBELRONOResult.ScheduleRow>(String.Format("StudyContractID = '{0}'", QuoteValue(studyContractID))))
            {
                if (!schedulesGuids.ContainsKey(scRow.LessonID))
                    schedulesGuids.Add(scRow.LessonID, scRow.ScheduleID);
            }

            // All joins are inner, so a personal lesson with no matching module, subkind or
            // training product is left out. A lesson linked to several training products yields
            // one row, and one TSchedule, per product.
            string sql = @"select p.PersonalLessonID, p.LessonID, md.ModDiscipID, p.LessonNumber, lsk.Duration, m.Code, md.Name, tpl.TPID, mn.Name as ModuleName, ctp.Name as ProductName
from ((((((((PersonalLesson as p
  inner join lst_Module as m  on p.ModuleID = m.ModuleID)
  inner join lst_ModuleName as mn on m.ModuleNameID = mn.ModuleNameID)
  inner join lst_ModDiscipVersion as mdv  on m.ModDiscipVersionID = mdv.ModDiscipVersionID)
  inner join lst_ModDiscip as md on md.ModDiscipID = mdv.ModDiscipID)
  inner join edu_LessonSubKind as lsk on p.LessonSubKindID = lsk.LessonSubKindID)
  inner join TrainingProduct_Lesson as tpl on p.PersonalLessonID = tpl.PersonalLessonID)
  inner join TrainingProduct tp on tpl.TPID = tp.TPID)
  inner join ctg_TPKind ctp on tp.TPKindID = ctp.TPKindID
)
where p.StudyContractID = '{0}'";

            DataTable dt = dbManager["dbProgressRegister"].ExecuteTable(String.Format(sql, QuoteValue(studyContractID)));
            foreach (DataRow row in dt.Rows)
            {
                // Unboxing with (int) requires these columns to be non-null int values, or it
                // throws.
                int lessonID = (int)row["LessonID"];

                // Duration is the subkind's Duration times 45 plus 5 minutes; for example 2 gives
                // 95. FinishTime later subtracts those 5 minutes again. Lessons not yet assigned
                // keep a fresh Guid and the default StartTime.
                TSchedule sch = new TSchedule()
                {
                    ScheduleID = Guid.NewGuid(),
                    PeronalLessonID = (int)row["PersonalLessonID"],
                    LessonID = lessonID,
                    ScheduleType = (int)row["ModDiscipID"],
                    LessonNumber = (int)row["LessonNumber"],
                    Duration = Convert.ToInt32(row["Duration"]) * 45 + 5,
                    Subject = row["Name"].ToString(),
                    Description = row["ModuleName"].ToString() + Environment.NewLine + row["ProductName"].ToString(),
                    TPID = (int)row["TPID"],
                    Finished = finishedStudySessions.ContainsKey(lessonID)
                };

                // если занятие уже данному студенту назначено
                if (schedulesGuids.ContainsKey(lessonID))
                {
                    // берем расписание из базы
                    sch.ScheduleID = schedulesGuids[lessonID];
                    // The start date is read from the dataset's Schedule table by the reused ID,
                    // not queried from the database again.
                    sch.StartTime = dsBELRONOResult.Schedule.FindByScheduleID(sch.ScheduleID).StartDate;
                }

                result.Add(sch);
            }

            return result;
        }

        /// <summary>
        /// Получить все расписания.
        /// </summary>
        public IEnumerable<TSchedule> GetSchedules0(int studyContractID)
        {
            List<TSchedule> result = new List<TSchedule>();
            IDbManager dbManager = controller.Services.GetService<IDbManager>();
            IDataLoadersManager dataLoaderManager = controller.Services.GetService<IDataLoadersManager>();

            NorlavexBELRONOResult dsBELRONOResult = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResult"];
            NorlavexProgressRegister dsProgressRegister = (NorlavexProgressRegister)controller.DataSets["dsProgressRegister"];

            // Here the finished key is the text "StudyContractID LessonID", and every ended
            // session counts; marks are not checked.
            Dictionary<string, bool> finishedStudySessions = new Dictionary<string, bool>();
            string sStudyContractWhereTemplate = "StudyContractID = '{0}' and EndTime is not null";
            NorlavexBELRONOResult.StudySessionRow[] acStudySessions = dataLoaderManager[dsBELRONOResult.StudySession].GetItems<NorlavexBELRONOResult.StudySessionRow>(String.Format(sStudyContractWhereTemplate, studyContractID));
            foreach (NorlavexBELRONOResult.StudySessionRow row in acStudySessions)
            {
                string lessonUID = row.StudyContractID + " " + row.LessonID;
                if (!finishedStudySessions.ContainsKey(lessonUID))
                    finishedStudySessions.Add(lessonUID, true);
            }

            // загрузка Subkinds
            Dictionary<int, int> subkinds = new Dictionary<int, int>();
            string sql = @"select * from edu_LessonSubkind";
            DataTable dt = dbManager["dbProgressRegister"].ExecuteTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                object id = row["LessonSubkindID"];
                object d = row["Duration"];
                subkinds.Add((int)row["LessonSubkindID"], Convert.ToInt32(row["Duration"]));
            }

            Dictionary<string, Guid> schedulesGuids = new Dictionary<string, Guid>();

            // Keys come from GetUniqData on every Schedule row, with no contract filter; Add
            // throws if two rows give the same key.
            foreach (NorlavexBELRONOResult.ScheduleRow scRow in dataLoaderManager[dsBELRONOResult.Schedule].GetItems<NorlavexBELRONOResult.ScheduleRow>(""))
            {
                schedulesGuids.Add(scRow.GetUniqData(), scRow.ScheduleID);
            }

            string sqlPl = @"StudyContractID = '{0}'";

            NorlavexProgressRegister.PersonalLessonRow[] acPersonalLessons = dataLoaderManager[dsProgressRegister.PersonalLesson].GetItems<NorlavexProgressRegister.PersonalLessonRow>(String.Format(sqlPl, studyContractID));
            foreach (NorlavexProgressRegister.PersonalLessonRow plRow in acPersonalLessons)
            {
                // Unlike the string overload, Subject is the module Code and Description is the
                // discipline name, and TPID keeps its default of 0.
                TSchedule schedule = new TSchedule()
                {
                    ScheduleID = (schedulesGuids.ContainsKey(plRow.GetUniqData())) ?
                        schedulesGuids[plRow.GetUniqData()]
                        : Guid.NewGuid(),
                    PeronalLessonID = plRow.PersonalLessonID,
                    LessonID = plRow.LessonID,
                    ScheduleType = plRow.lst_ModuleRow.lst_ModDiscipVersionRow.lst_ModDiscipRow.ModDiscipID,
                    LessonNumber = plRow.LessonNumber,
                    Duration = subkinds[plRow.LessonSubkindID] * 45 + 5,
                    Subject = plRow.lst_ModuleRow.Code,
                    Description = plRow.lst_ModuleRow.lst_ModDiscipVersionRow.lst_ModDiscipRow.Name
                };

                if (finishedStudySessions.ContainsKey(plRow.StudyContractID + " " + plRow.LessonID))
                    schedule.Finished = true;

                if (schedulesGuids.ContainsKey(plRow.GetUniqData()))
                {
                    // Rows.Find looks the row up by the primary key of the dataset's Schedule
                    // table.
                    NorlavexBELRONOResult.ScheduleRow scRow = (NorlavexBELRONOResult.ScheduleRow)dsBELRONOResult.Schedule.Rows.Find(schedulesGuids[plRow.GetUniqData()]);
                    schedule.StartTime = scRow.StartDate;
                }
                result.Add(schedule);
            }

            return result;
        }

        /// <summary>
        /// Формирования расписания
        /// </summary>
        /// <param name="begin">Дата начала</param>
        /// <param name="end">Дата окончания</param>
        public IEnumerable<TSchedule> GetSchedules(string studyContractID, DateTime begin, DateTime end)
        {
            IEnumerable<TSchedule> schedules = GetSchedules(studyContractID);
            List<TSchedule> list = new List<TSchedule>();
            foreach (var s in schedules)
                if (!s.Finished)
                    list.Add(s);

            // Layout example: for an interval that begins at 9:00 with two lessons of 95 and 50
            // minutes in the order Execute returns them, the first runs 9:00–10:35 and the second
            // 10:35–11:25, leaving steps[Num] at 145.
            TWorkTime work;

            TWorkTimePool workTimePool = TWorkTimePool.CreateDefaultPool(begin, end);
            schedules = TSceduleMixer.Schuffle(list);
            schedules = TSceduleMixer.Execute(schedules, workTimePool);
            List<TSchedule> ret = new List<TSchedule>();
            // One running offset in minutes per pool interval. Num must lie between 0 and
            // pool.Count - 1, or the indexing throws.
            int[] steps = new int[workTimePool.Count]; // Смещение относительно начала рабочего интервала
            foreach (var s in schedules)
            {
                work = workTimePool[s.Num];
                s.StartTime = work.Begin.AddMinutes(steps[s.Num]);
                s.EndTime = s.StartTime.AddMinutes(s.Duration);
                steps[s.Num] += s.Duration;
                ret.Add(s);
            }

            return ret;
        }

        /// <summary>
        /// Формирования расписания
        /// </summary>
        /// <param name="pool">Рабочие интервалы</param>
        public IEnumerable<TSchedule> GetSchedules(string studyContractID, TWorkTimePool pool)
        {
            IEnumerable<TSchedule> schedules = GetSchedules(studyContractID);

            // Удаляем уже законченные расписания
            List<TSchedule> list = new List<TSchedule>();
            foreach (var s in schedules)
                if (!s.Finished)
                    list.Add(s);

            schedules = TSceduleMixer.Schuffle(list);

            schedules = TSceduleMixer.Execute(schedules, pool);

            TWorkTime work;
            List<TSchedule> ret = new List<TSchedule>();
            int[] steps = new int[pool.Count]; // Смещение относительно начала рабочего интервала
            foreach (var s in schedules)
            {
                work = pool[s.Num];
                s.StartTime = work.Begin.AddMinutes(steps[s.Num]);
                s.EndTime = s.StartTime.AddMinutes(s.Duration);
                steps[s.Num] += s.Duration;
                ret.Add(s);
            }

            return ret;
        }

        public void StoreSchedules(string studyContractID, IEnumerable<TSchedule> schedules)
        {
            IDbManager dbManager = controller.Services.GetService<IDbManager>();
            NorlavexBELRONOResult dsBELRONOResult = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResult"];

            IDataBase db = dbManager["dbBELRONOResult"];
            IDataBase dbPr = dbManager["dbProgressRegister"];
            // Same IsBad map as in GetSchedules, read here by a direct query.
            Dictionary<int, bool> badMarks = new Dictionary<int, bool>();
            DataTable dt = dbPr.ExecuteTable("select MarkKindID, IsBad from lst_MarkKind");
            foreach (DataRow row in dt.Rows)
            {
                badMarks.Add((int)row["MarkKindID"], (bool)row["IsBad"]);
            }

            string sql = "select distinct LessonID, MarkKindID from StudySession where EndTime is not null and StudyContractID = '{0}' order by LessonID";
            dt = db.ExecuteTable(String.Format(sql, QuoteValue(studyContractID)));
            List<int> badLessons = new List<int>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                if (!row.IsNull("MarkKindID") && !badMarks[(int)row["MarkKindID"]])
                    badLessons.Add((int)row["LessonID"]);
            }

            string cmdText = "select ScheduleID, LessonID from Schedule where StudyContractID = '{0}'";
            DataTable dTable = db.ExecuteTable(String.Format(cmdText, QuoteValue(studyContractID)));

            // The cached Schedule rows are dropped before the write starts, so the dataset table
            // is empty afterwards even if the transaction is rolled back.
            dsBELRONOResult.Schedule.Clear();

            try
            {
                // The delete and all inserts share one transaction, so any failure rolls the whole
                // contract back to its previous rows and is rethrown as TracedException.
                db.BeginTransaction();
                DbCommand cmd = db.ObjectFactory.CreateCommand();
                cmd.CommandText = "delete from Schedule where StudyContractID = @StudyContractID";
                cmd.Parameters.Add(db.ObjectFactory.CreateParameter("@StudyContractID", typeof(string), ParameterDirection.Input, 0));
                cmd.Parameters["@StudyContractID"].Value = studyContractID;
                cmd.ExecuteNonQuery();

                foreach (TSchedule schedule in schedules)
                {
                    // Finished lessons are skipped, so their rows are removed by the delete above
                    // and not written again.
                    if (schedule.Finished) continue;
                    DbCommand cmdInsert = db.ObjectFactory.CreateCommand();
                    // Each insert builds a fresh command with typed parameters; StartDate is
                    // whatever StartTime the schedule carries.
                    cmdInsert.CommandText = "insert into [Schedule] ([ScheduleID], [StudyContractID], [PersonalLessonID], [LessonID], [TPID], [StartDate], [CreateDate], [EditDate]) values( @ScheduleID, @StudyContractID, @PersonalLessonID, @LessonID, @TPID, @StartDate, @CreateDate, @EditDate)";
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@ScheduleID", typeof(Guid), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@StudyContractID", typeof(string), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@PersonalLessonID", typeof(int), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@LessonID", typeof(int), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@TPID", typeof(int), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@StartDate", typeof(DateTime), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@CreateDate", typeof(DateTime), ParameterDirection.Input, 0));
                    cmdInsert.Parameters.Add(db.ObjectFactory.CreateParameter("@EditDate", typeof(DateTime), ParameterDirection.Input, 0));
                    cmdInsert.Parameters["@ScheduleID"].Value = schedule.ScheduleID;
                    cmdInsert.Parameters["@StudyContractID"].Value = studyContractID;
                    cmdInsert.Parameters["@PersonalLessonID"].Value = schedule.PeronalLessonID;
                    cmdInsert.Parameters["@LessonID"].Value = schedule.LessonID;
                    cmdInsert.Parameters["@TPID"].Value = schedule.TPID;
                    cmdInsert.Parameters["@StartDate"].Value = schedule.StartTime;
                    cmdInsert.Parameters["@CreateDate"].Value = DateTime.Now;
                    cmdInsert.Parameters["@EditDate"].Value = DateTime.Now;
                    cmdInsert.ExecuteNonQuery();
                    
                }
                db.CommitTransaction();
            }
            catch(Exception e) 
            {
                db.RollBackTransaction();
                throw new TracedException("Ошибка при записи в базу", e);
            }
        }

        public void UpdateSchedule(TSchedule schedule)
        {
            IDbManager dbManager = controller.Services.GetService<IDbManager>();
            NorlavexBELRONOResult dsBELRONOResult = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResult"];

            IDataBase db = dbManager["dbBELRONOResult"];

            DbCommand command = db.ObjectFactory.CreateCommand();
            // Matches by ScheduleID only. An ID with no row updates nothing, and the affected-row
            // count is ignored.
            command.CommandText = "update [Schedule] set [StartDate] = @StartDate, [EditDate] = @EditDate where [ScheduleID] = @ScheduleID";
            command.Parameters.Add(db.ObjectFactory.CreateParameter("@StartDate", typeof(DateTime), ParameterDirection.Input, 0));
            command.Parameters.Add(db.ObjectFactory.CreateParameter("@EditDate", typeof(DateTime), ParameterDirection.Input, 0));
            command.Parameters.Add(db.ObjectFactory.CreateParameter("@ScheduleID", typeof(Guid), ParameterDirection.Input, 0));
            
            command.Parameters["@StartDate"].Value = schedule.StartTime;
            command.Parameters["@EditDate"].Value = DateTime.Now;
            command.Parameters["@ScheduleID"].Value = schedule.ScheduleID;

            // The connection is opened only if it was closed and is closed again only in that
            // case, so a caller's open connection stays open.
            bool openedBefore;
            if (!(openedBefore = (command.Connection.State == ConnectionState.Open)))
                command.Connection.Open();

            try
            {
                command.ExecuteNonQuery();
            }
            catch(Exception e)
            {
                throw new TracedException("Ошибка при записи в базу", e);
            }
            
            if(!openedBefore)
                command.Connection.Close();
        }
    }

    /// <summary>
    /// Занятие в расписании
    /// </summary>
    [Serializable]
    public class TSchedule
    {
        private long label;

        /// <summary>
        /// Exposes ScheduleID as an object; the setter unboxes, so any value that is not a Guid
        /// throws.
        /// </summary>
        public object Id { get { return ScheduleID; } set { ScheduleID = (Guid)value; } }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Five minutes shorter than EndTime. With StartTime 9:00 and Duration 95, EndTime is 10:35
        /// and FinishTime 10:30; setting FinishTime to 10:30 sets Duration back to 95.
        /// </summary>
        public DateTime FinishTime
        {
            get { return EndTime.AddMinutes(-5); }
            set { EndTime = value.AddMinutes(5); }
        }

        /// <summary>
        /// The setter turns the span from the current StartTime into whole minutes, truncating
        /// seconds, so StartTime must be set first; an earlier value gives a negative Duration.
        /// </summary>
        public DateTime EndTime
        {
            get { return StartTime.AddMinutes(Duration); }
            set { Duration = (int)(value - StartTime).TotalMinutes; }
        }

        public int Duration { get; set; }
        public string Subject { get; set; }
        public int StatusID { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The getter ignores the stored value. It returns 2 for finished lessons, 3 for those
        /// starting later than now, and 1 otherwise.
        /// </summary>
        public long Label
        {
            get
            {
                if (Finished)
                    return 2;

                if (StartTime > DateTime.Now)
                    return 3;

                return 1;
            }
            set { label = value; }
        }

        public string Location { get; set; }
        public bool AllDay { get; set; }
        public string RecurrenceInfo { get; set; }
        public string ReminderInfo { get; set; }
        public object ResourceId { get; set; }
        public int EventType { get; set; }

        public Guid ScheduleID { get; set; }
        public int ScheduleType { get; set; }
        public int LessonID { get; set; }
        public int PeronalLessonID { get; set; }
        public int TPID { get; set; }
        public int LessonNumber { get; set; }
        public bool Finished { get; set; }
        /// <summary>
        /// Index of the work interval in the pool that GetSchedules lays this lesson into.
        /// </summary>
        public int Num { get; set; }
        public string ProductName { get; set; }
    }
}
