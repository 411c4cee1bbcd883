/*
 * Builds per-discipline progress reports and a schedule-adherence ratio for one study contract
 * from two databases taken from the controller's IDbManager. The progress register supplies
 * disciplines, lesson durations and mark kinds, and the results database supplies finished study
 * sessions and the schedule. GetReport0 and GetReport first total each discipline's lesson hours
 * into TotalTime. They then add a lesson's duration to RealTime for each finished session, and to
 * PlanTime for each scheduled lesson whose start has passed, using a LessonInfo map from lesson ID
 * to discipline and duration. TReportItem carries these figures and derives percentage strings
 * from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Campus.Learning.Common.Data;
using System.ComponentModel;

using Campus.BaseEngine;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Scheduler.Common.Services
{
    /// <summary>
    /// Reads services and datasets from the TController passed in. It keeps no state of its own
    /// between calls, so each report method queries the databases afresh.
    /// </summary>
    public class TReportManager
    {
        private TController controller;
        public TReportManager(TController ctrl)
        {
            this.controller = ctrl;
        }

        /// <summary>
        /// Builds the report keyed by PersonalLessonID, with the contract ID formatted into the SQL
        /// text. Disciplines come only from the module query, so a discipline with no lessons for
        /// the contract never appears.
        /// </summary>
        public IEnumerable<TReportItem> GetReport0(int StudyContractID)
        {
            Dictionary<int, TReportItem> result = new Dictionary<int, TReportItem>();

            IDbManager dbmanager = controller.Services.GetService<IDbManager>();
            NorlavexBELRONOResult dsBELRONO = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResult"];
            NorlavexProgressRegister dsProgressRegister = (NorlavexProgressRegister)controller.DataSets["dsProgressRegister"];

            IDataBase dbBELRONO = dbmanager["dbBELRONOResult"];
            IDataBase dbProgressRegister = dbmanager["dbProgressRegister"];

            // Groups the contract's lessons by discipline and sums the lesson subkind durations.
            // For example, three lessons of 2, 2 and 4 give HoursCount 8.
            string queryModules = @"select md.ModDiscipID, md.Name, sum(lsk.Duration) as HoursCount
from ((((PersonalLesson as p
 inner join lst_Module as m  on p.ModuleID = m.ModuleID)
 inner join lst_ModDiscipVersion as mdv  on m.ModDiscipVersionID = mdv.ModDiscipVersionID)
 inner join lst_ModDiscip as md on md.ModDiscipID = mdv.ModDiscipID)
 inner join edu_LessonSubKind as lsk on p.LessonSubKindID = lsk.LessonSubKindID
)
where p.StudyContractID = '{0}'
group by md.ModDiscipID, md.Name";

            string queryLessons = @"select p.PersonalLessonID, mdv.ModDiscipID, lsk.Duration
from ((((PersonalLesson as p
 inner join lst_Module as m  on p.ModuleID = m.ModuleID)
 inner join lst_ModDiscipVersion as mdv  on m.ModDiscipVersionID = mdv.ModDiscipVersionID)
 inner join lst_ModDiscip as md on md.ModDiscipID = mdv.ModDiscipID)
 inner join edu_LessonSubKind as lsk on p.LessonSubKindID = lsk.LessonSubKindID
)
where p.StudyContractID = '{0}'";

            string queryStudySession = @"select distinct PersonalLessonID 
from StudySession as ss
where ss.EndTime is not null and  ss.StudyContractID = '{0}'";

            DataTable dtModules = dbProgressRegister.ExecuteTable(string.Format(queryModules, StudyContractID));
            foreach (DataRow row in dtModules.Rows)
            {
                // The grouping already yields one row per discipline; the key check only keeps Add
                // from throwing on a repeat.
                if (!result.ContainsKey((int)row["ModDiscipID"]))
                {
                    result.Add((int)row["ModDiscipID"], new TReportItem { ModuleID = (int)row["ModDiscipID"], ModuleName = row["Name"].ToString(), TotalTime = Convert.ToInt32(row["HoursCount"])});
                }
            }


            // Maps each lesson to its discipline and duration so session and schedule rows, which
            // carry only a lesson ID, can be routed to a report item.
            Dictionary<int, LessonInfo> dcLesson = new Dictionary<int, LessonInfo>();

            DataTable dtLessons = dbProgressRegister.ExecuteTable(string.Format(queryLessons, StudyContractID));
            foreach (DataRow row in dtLessons.Rows)
            {
                if (!dcLesson.ContainsKey((int)row["PersonalLessonID"]))
                {
                    dcLesson.Add((int)row["PersonalLessonID"], new LessonInfo { Duration = Convert.ToInt32(row["Duration"]), ModuleID = (int)row["ModDiscipID"]});
                }
            }

            // Distinct lesson IDs with a set EndTime count as finished. A lesson finished in
            // several sessions is therefore added to RealTime once.
            DataTable dtStudySession = dbBELRONO.ExecuteTable(string.Format(queryStudySession, StudyContractID));
            foreach (DataRow row in dtStudySession.Rows)
            {
                int lessonID = (int)row["PersonalLessonID"];
                var module = result[dcLesson[lessonID].ModuleID];
                module.RealTime += dcLesson[lessonID].Duration;
                result[dcLesson[lessonID].ModuleID] = module;
            }

            // This schedule query has no contract filter; the dcLesson check below keeps only
            // lessons belonging to this contract.
            var cmd = dbBELRONO.ObjectFactory.CreateCommand();
            cmd.CommandText = "select distinct PersonalLessonID from Schedule where StartDate < @CURRENT";
            cmd.Parameters.Add(dbBELRONO.ObjectFactory.CreateParameter("@CURRENT", typeof(DateTime), ParameterDirection.Input));
            // Local current time, so a lesson scheduled earlier today already counts as planned.
            cmd.Parameters["@CURRENT"].Value = DateTime.Now;

            var adapter = dbBELRONO.ObjectFactory.CreateDataAdapter();
            adapter.SelectCommand = cmd;
            DataTable dtSchedule = dbBELRONO.ExecuteTable(adapter);
            foreach (DataRow row in dtSchedule.Rows)
            {
                int lessonID = (int)row["PersonalLessonID"];
                if (!dcLesson.ContainsKey(lessonID)) continue;
                var module = result[dcLesson[lessonID].ModuleID];
                module.PlanTime += dcLesson[lessonID].Duration;
                result[dcLesson[lessonID].ModuleID] = module;
            }

            // Items come back in dictionary order, not sorted by code or name.
            return result.Values;
        }

        /// <summary>
        /// Same report as GetReport0, keyed by LessonID and with the contract ID bound as a
        /// parameter. It adds the discipline Code and ignores sessions whose mark kind is flagged
        /// bad.
        /// </summary>
        public IEnumerable<TReportItem> GetReport(string StudyContractID)
        {
            Dictionary<int, TReportItem> result = new Dictionary<int, TReportItem>();

            IDbManager dbmanager = controller.Services.GetService<IDbManager>();
            NorlavexBELRONOResult dsBELRONO = (NorlavexBELRONOResult)controller.DataSets["dsBELRONOResult"];
            NorlavexProgressRegister dsProgressRegister = (NorlavexProgressRegister)controller.DataSets["dsProgressRegister"];

            IDataBase dbBELRONO = dbmanager["dbBELRONOResult"];
            IDataBase dbProgressRegister = dbmanager["dbProgressRegister"];

            string queryModules = @"select md.ModDiscipID, md.Code, md.Name, sum(lsk.Duration) as HoursCount
from ((((PersonalLesson as p
 inner join lst_Module as m  on p.ModuleID = m.ModuleID)
 inner join lst_ModDiscipVersion as mdv  on m.ModDiscipVersionID = mdv.ModDiscipVersionID)
 inner join lst_ModDiscip as md on md.ModDiscipID = mdv.ModDiscipID)
 inner join edu_LessonSubKind as lsk on p.LessonSubKindID = lsk.LessonSubKindID
)
where p.StudyContractID = @StudyContractID
group by md.ModDiscipID, md.Code, md.Name";

            // LessonID here plays the role PersonalLessonID plays in GetReport0; session and
            // schedule rows are matched on the same column.
            string queryLessons = @"select p.LessonID, mdv.ModDiscipID, lsk.Duration
from ((((PersonalLesson as p
 inner join lst_Module as m  on p.ModuleID = m.ModuleID)
 inner join lst_ModDiscipVersion as mdv  on m.ModDiscipVersionID = mdv.ModDiscipVersionID)
 inner join lst_ModDiscip as md on md.ModDiscipID = mdv.ModDiscipID)
 inner join edu_LessonSubKind as lsk on p.LessonSubKindID = lsk.LessonSubKindID
)
where p.StudyContractID = @StudyContractID";

            string queryStudySession = @"select distinct LessonID, MarkKindID 
from StudySession as ss
where ss.EndTime is not null and  ss.StudyContractID = @StudyContractID";

            DataTable dtModules = ExecuteForContract(dbProgressRegister, queryModules, StudyContractID);
            foreach (DataRow row in dtModules.Rows)
            {
                if (!result.ContainsKey((int)row["ModDiscipID"]))
                {
                    result.Add((int)row["ModDiscipID"], new TReportItem { ModuleID = (int)row["ModDiscipID"], Code = row["Code"].ToString(), ModuleName = row["Name"].ToString(), TotalTime = Convert.ToInt32(row["HoursCount"])});
                }
            }


            Dictionary<int, LessonInfo> dcLesson = new Dictionary<int, LessonInfo>();

            DataTable dtLessons = ExecuteForContract(dbProgressRegister, queryLessons, StudyContractID);
            foreach (DataRow row in dtLessons.Rows)
            {
                if (!dcLesson.ContainsKey((int)row["LessonID"]))
                {
                    dcLesson.Add((int)row["LessonID"], new LessonInfo { Duration = Convert.ToInt32(row["Duration"]), ModuleID = (int)row["ModDiscipID"]});
                }
            }

            // Loads every mark kind with its IsBad flag. Add throws if lst_MarkKind ever returns a
            // MarkKindID twice.
            Dictionary<int, bool> dcIsBad = new Dictionary<int, bool>();
            DataTable dtIsBad = dbProgressRegister.ExecuteTable("select MarkKindID, IsBad from lst_MarkKind");
            foreach (DataRow row in dtIsBad.Rows)
            {
                dcIsBad.Add((int)row["MarkKindID"], (bool)row["IsBad"]);
            }

            DataTable dtStudySession = ExecuteForContract(dbBELRONO, queryStudySession, StudyContractID);
            foreach (DataRow row in dtStudySession.Rows)
            {
                int lessonID = (int)row["LessonID"];
                // A finished session raises RealTime only when its lesson belongs to the contract
                // and its mark kind is not bad. For example, a 2-hour lesson with a failing mark
                // adds nothing.
                if (dcLesson.ContainsKey(lessonID) && !dcIsBad[(int)row["MarkKindID"]])
                {
                    var module = result[dcLesson[lessonID].ModuleID];
                    module.RealTime += dcLesson[lessonID].Duration;
                    result[dcLesson[lessonID].ModuleID] = module;
                }
            }

            var cmd = dbBELRONO.ObjectFactory.CreateCommand();
            // Unlike GetReport0, the schedule is filtered by contract here as well as by start
            // before now.
            cmd.CommandText = "select distinct LessonID from Schedule where StudyContractID = @StudyContractID and StartDate < @CURRENT";
            cmd.Parameters.Add(dbBELRONO.ObjectFactory.CreateParameter("@StudyContractID", typeof(string), ParameterDirection.Input));
            cmd.Parameters.Add(dbBELRONO.ObjectFactory.CreateParameter("@CURRENT", typeof(DateTime), ParameterDirection.Input));
            cmd.Parameters["@StudyContractID"].Value = StudyContractID;
            cmd.Parameters["@CURRENT"].Value = DateTime.Now;


            var adapter = dbBELRONO.ObjectFactory.CreateDataAdapter();
            adapter.SelectCommand = cmd;
            DataTable dtSchedule = dbBELRONO.ExecuteTable(adapter);
            foreach (DataRow row in dtSchedule.Rows)
            {
                int lessonID = (int)row["LessonID"];
                if (dcLesson.ContainsKey(lessonID))
                {
                    var module = result[dcLesson[lessonID].ModuleID];
                    module.PlanTime += dcLesson[lessonID].Duration;
                    result[dcLesson[lessonID].ModuleID] = module;
                }            
            }

            // Disciplines with no finished or past scheduled lessons still appear, with RealTime
            // and PlanTime of 0.
            return result.Values;
        }


        /// <summary>
        /// Returns the share of lessons passed divided by the share of the schedule's span that has
        /// elapsed. 1 means on pace, below 1 behind and above 1 ahead; it is 0 when the contract
        /// has no schedule rows.
        /// </summary>
        public double StudyControl(string StudyContractID)
        {
            IDbManager dbmanager = controller.Services.GetService<IDbManager>();
            IDataBase dbProgressRegister = dbmanager["dbProgressRegister"];
            IDataBase dbBELRONO = dbmanager["dbBELRONOResult"];
            
            Dictionary<int, bool> dcIsBad = new Dictionary<int, bool>();
            DataTable dtIsBad = dbProgressRegister.ExecuteTable("select MarkKindID, IsBad from lst_MarkKind");
            foreach (DataRow row in dtIsBad.Rows)
            {
                dcIsBad.Add((int)row["MarkKindID"], (bool)row["IsBad"]);
            }

            // The left join keeps schedule rows with no session, so unstarted lessons still count
            // in the denominator. A lesson with several sessions yields one row per session.
            string queryStudySessionPlaned = @"select sh.ScheduleID, sh.StartDate, ss.LessonID, ss.MarkKindID, ss.EndTime
from Schedule sh
left outer join StudySession ss on ss.LessonID = sh.LessonID and ss.StudyContractID = sh.StudyContractID
where sh.StudyContractID = @StudyContractID";
            
            DataTable dtStudySessionPlaned = ExecuteForContract(dbBELRONO, queryStudySessionPlaned, StudyContractID);

            // An empty filter selects all rows; only the sort matters, so the first and last rows
            // hold the earliest and latest StartDate.
            DataRow[] sheduleRows = dtStudySessionPlaned.Select(string.Empty, "StartDate asc");
            if (sheduleRows.Length == 0) return 0;
            // Span between first and last scheduled start. If all starts fall on one date it is 0,
            // and the method then returns 0 whenever it gets past the check below.
            double intervalDays = ((DateTime)sheduleRows[sheduleRows.Length - 1]["StartDate"] - (DateTime)sheduleRows[0]["StartDate"]).TotalDays;
            double daysFromStart = (DateTime.Today - (DateTime)sheduleRows[0]["StartDate"]).TotalDays;
            if (daysFromStart <= 0) return 1; // до первого занятия графика (и в его день) ничего не пропущено: занятия по графику

            int leassonsPassed = 0;
            // Counts joined rows that have a session with a mark whose kind is not bad. EndTime is
            // selected but plays no part in the count.
            Array.ForEach(dtStudySessionPlaned.Select("LessonID is not null and MarkKindID is not null"), row => leassonsPassed += dcIsBad[(int)row["MarkKindID"]] ? 0 : 1);              
            // Example: 10 schedule rows spanning 30 days, 20 days since the first start and 5
            // passed gives 5 * 30 / (10 * 20) = 0.75. Once today is past the last start,
            // daysFromStart exceeds intervalDays and the ratio drops below the plain passed share.
            return leassonsPassed * intervalDays / (sheduleRows.Length * daysFromStart);
        }

        private static DataTable ExecuteForContract(IDataBase db, string query, string studyContractID)
        {
            var cmd = db.ObjectFactory.CreateCommand();
            cmd.CommandText = query;
            cmd.Parameters.Add(db.ObjectFactory.CreateParameter("@StudyContractID", typeof(string), ParameterDirection.Input));
            // A null contract ID is sent as an empty string, so the query returns no rows rather
            // than matching on NULL.
            cmd.Parameters["@StudyContractID"].Value = studyContractID ?? string.Empty;

            var adapter = db.ObjectFactory.CreateDataAdapter();
            adapter.SelectCommand = cmd;
            return db.ExecuteTable(adapter);
        }
        
        
        /// <summary>
        /// Value pair stored per lesson in dcLesson: the discipline its hours go to and its
        /// duration.
        /// </summary>
        struct LessonInfo
        {
            public int ModuleID;
            public int Duration;
        }
    }


    /// <summary>
    /// One report row per discipline. The System.ComponentModel DisplayName and Browsable
    /// attributes set the captions and visibility that property-based UI components show for each
    /// property.
    /// </summary>
    public class TReportItem
    {
        /// <summary>
        /// Hidden from property-based views while still usable as the dictionary key.
        /// </summary>
        [DisplayName("Идентификатор"), Browsable(false)]
        public int ModuleID { get; set; }


        [DisplayName("Код дисциплины")]
        public string Code { get; set; }
        

        [DisplayName("Название")]
        public string ModuleName { get; set; }

        /// <summary>
        /// Sum of all lesson durations for the discipline, set from the integer HoursCount.
        /// </summary>
        [DisplayName("Всего времени")]
        public decimal TotalTime { get; set; }

        [DisplayName("Выполнено по плану")]
        public decimal PlanTime { get; set; }

        [DisplayName("Выполнено по факту")]
        public decimal RealTime { get; set; }

        /// <summary>
        /// PlanTime as a fraction of TotalTime, formatted with the current culture's percent
        /// pattern.
        /// </summary>
        [DisplayName("Выполнено по плану (%)")]
        public string PlanPercent
        {
            get
            {
                string percent = null;
                try
                {
                    // For example, 12 / 40 = 0.3 formats as 30 percent. When TotalTime is 0,
                    // decimal division throws DivideByZeroException, the catch swallows it and the
                    // property returns null.
                    percent = (PlanTime / TotalTime).ToString("P");
                }
                catch { }
                return percent;
            }
        }

        /// <summary>
        /// Same calculation as PlanPercent but on RealTime, so a zero TotalTime also yields null
        /// here.
        /// </summary>
        [DisplayName("Выполнено по факту (%)")]
        public string RealPercent
        {
            get
            {
                string percent = null;
                try
                {
                    percent = (RealTime / TotalTime).ToString("P");
                }
                catch { }
                return percent;
            }         
        }
    }    
}
