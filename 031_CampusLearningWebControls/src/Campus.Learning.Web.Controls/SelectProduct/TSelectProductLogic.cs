/*
 * Builds the data behind a lesson selection screen for one study contract. It reads lessons and
 * study sessions from two named databases, groups the sessions by status and by lesson/TP pair,
 * and works out a state for each lesson: a label, start and continue flags, and a session to
 * resume. Query results stay in the ASP.NET cache for short fixed times, keyed by contract or by
 * SQL text, so repeated requests within that window reuse them. GetTrainingProductForContractEx
 * drives the main flow: GetStudentLessons, then GetSessions over GetStudySessionsTable, then
 * per-row rules from the injected dependency and politic checkers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Web;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.LessonEnabledChecker;
using DevExpress.Web.ASPxGridView;
using Campus.Learning.Special;

namespace Campus.Learning.Web.Controls.SelectProduct
{
    /// <summary>
    /// Holds only the controller, through which every method reaches services, databases and
    /// in-memory datasets. The methods that use HttpContext.Current.Cache must run inside an HTTP
    /// request.
    /// </summary>
    public class TSelectProductLogic
    {
        #region private fields

        private TController Controller;

        #endregion

        #region constructor&destructor

        protected internal TSelectProductLogic(TController Controller)
        {
            this.Controller = Controller;
        }

        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in the SQL text built
        /// below. Null passes through as null, which String.Format renders as an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Groups the contract's sessions by status, then by LessonID and TPID joined with a space,
        /// e.g. "12 3". Each group counts its rows and counts good or bad marks by markKinds
        /// (MarkKindID to IsBad), and it keeps the ID of the first InProcess row it meets. Example:
        /// two Check rows for lesson 12, TP 3, one with a good mark kind and one with a bad one,
        /// give count 2, GoodCount 1, BadCount 1. The result is cached per contract for one minute,
        /// and the markKinds argument is only consulted when the cache is empty.
        /// </summary>
        Dictionary<EStudySessionStatus, Dictionary<string, TInnerSessionData>>
            GetSessions(string StudyContractID, Dictionary<int,bool> markKinds)
        {
            if (HttpContext.Current.Cache[StudyContractID + "_CachedSessions"] == null)
            {
                var table = GetStudySessionsTable(StudyContractID);
                var sessions = new Dictionary<EStudySessionStatus, Dictionary<string, TInnerSessionData>>();
                foreach (DataRow row in table.Rows)
                {
                    var curStatus = (EStudySessionStatus)row["StudySessionStatusID"];
                    var curKey = row["LessonID"]+ " "+ row["TPID"];
                    // A null mark becomes -1 and is counted in neither GoodCount nor BadCount.
                    // Every non-null MarkKindID must be a key of markKinds.
                    var markKindID = row["MarkKindID"] == DBNull.Value ? -1 : (int)row["MarkKindID"];
                    if (sessions.ContainsKey(curStatus))
                    {
                        if (sessions[curStatus].ContainsKey((curKey)))
                        {
                            sessions[curStatus][curKey].count += 1;
                            if(markKindID!=-1)
                            {
                                if(markKinds[markKindID])
                                {
                                    sessions[curStatus][curKey].BadCount++;
                                }
                                else 
                                {
                                    sessions[curStatus][curKey].GoodCount++;
                                }
                            }
                            // Only the first InProcess row keeps its ID; the empty string means
                            // that no ID has been stored yet.
                            if(sessions[curStatus][curKey].FirstUnFinishedSession=="" && curStatus == EStudySessionStatus.InProcess)
                            {
                                sessions[curStatus][curKey].FirstUnFinishedSession = row["StudySessionID"].ToString();
                            }
                        }
                        else 
                        {
                            // First row for this key under a status already seen: the counts start
                            // at 1 or 0 by the same rules as the update branch above.
                            sessions[curStatus].Add(curKey, 
                                new TInnerSessionData{ count = 1, FirstUnFinishedSession
                                = curStatus == EStudySessionStatus.InProcess ? row["StudySessionID"].ToString() : "",
                                 BadCount =  markKindID == -1 ? 0 : markKinds[markKindID] ? 1 : 0,
                                 GoodCount = markKindID == -1 ? 0 : markKinds[markKindID] ? 0 : 1});
                        }
                    } else
                    {
                        // First row with this status at all: this creates the inner dictionary
                        // with this key as its only entry.
                        sessions.Add(curStatus, new Dictionary<string,TInnerSessionData>()
                            {{curKey, new TInnerSessionData{count = 1, FirstUnFinishedSession = curStatus == EStudySessionStatus.InProcess ? row["StudySessionID"].ToString() : "", 
                            BadCount = markKindID == -1 ? 0 : markKinds[markKindID] ? 1 : 0,
                            GoodCount = markKindID == -1 ? 0 : markKinds[markKindID] ? 0 : 1}}});
                    }
                }
                // Absolute expiry of one minute with no sliding window. Cache.Add leaves any
                // existing entry in place, and the method returns whatever the cache holds.
                HttpContext.Current.Cache.Add(StudyContractID + "_CachedSessions", sessions, null,
                                              DateTime.Now.AddMinutes(1), TimeSpan.Zero,
                                              System.Web.Caching.CacheItemPriority.Low, null);
            }
           return (Dictionary<EStudySessionStatus, Dictionary<string, TInnerSessionData>>) HttpContext.Current.Cache[StudyContractID + "_CachedSessions"];
        }

        /// <summary>
        /// Loads every session of the contract from the results database and adds a MarkKindName
        /// column, filled from the in-memory mark kind list; rows without a mark leave it null. The
        /// table is cached per contract for 15 seconds and is shared by both GetSessions overloads.
        /// </summary>
        DataTable GetStudySessionsTable(string StudyContractID)
        {
            if (HttpContext.Current.Cache[StudyContractID + "_CachedSessionsTable"] == null)
            {
                var dbBELRONOResult = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"];
                DataTable sessionsTable;
                string strSQL =
                   String.Format(
                          "select StudySessionID, LessonID, LessonSubkindID, TPID, StudySessionStatusID, MarkKindID, StartTime, EndTime from StudySession where StudyContractID='{0}' ",
                           SqlEscape(StudyContractID));
                sessionsTable = dbBELRONOResult.ExecuteTable(strSQL);
                sessionsTable.Columns.Add("MarkKindName", typeof(string));
                foreach (DataRow row in sessionsTable.Rows)
                {
                    if (row["MarkKindID"] != DBNull.Value)
                    {
                        row["MarkKindName"] = Controller.dsProgressRegister.lst_MarkKind.FindByMarkKindID((int)row["MarkKindID"]).Name;
                    }
                }
                HttpContext.Current.Cache.Add(StudyContractID + "_CachedSessionsTable", sessionsTable, null,
                                              DateTime.Now.AddSeconds(15), TimeSpan.Zero,
                                              System.Web.Caching.CacheItemPriority.Low, null);
            }
            return (DataTable)HttpContext.Current.Cache[StudyContractID + "_CachedSessionsTable"];
        }

        /// <summary>
        /// Returns the student's lessons for the contract. Each row gets a label in ribzName, an
        /// SLessonState in CalcState and the state text in StateName. Both databases must be
        /// registered; the checks for them sit before the try, so those exceptions are not wrapped.
        /// Any later failure is rethrown as a TracedException that carries the original as its
        /// inner exception.
        /// </summary>
        protected internal DataTable GetTrainingProductForContractEx(string StudyContractID)
        {
            var dataBase = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
            var dataBaseIsc = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"];
            if (dataBase == null)
            {
                throw new TracedException("Не найдена база данных с именем dbProgressRegister.");
            }
            if (dataBaseIsc == null)
            {
                throw new TracedException("Не найдена база данных с именем dbBELRONOResult.");
            }
            try
            {
                string kind = GetTPKinds();

                // A missing TechnologyID setting falls back to "1".
                string techID = (string)Controller.Services.GetService<IConfigSettings>().GetSectionValues("GlobalSettings")["TechnologyID"] ?? "1";

                string strSQL = string.Empty;
                // Light mode fills a resource query template with the current language ID. Other
                // modes call the stored procedure with the UI culture name and the technology ID.
                if (Controller.workMode == EWorkMode.Light)
                {
                    strSQL = string.Format(rsSql.fnGetTrainingProductForContractEx_lic, SqlEscape(StudyContractID), kind, Controller.dsProgressRegister.lng_Language.GetCurrentLangID());
                }
                else
                {
                    strSQL = string.Format("exec pr_GetStudentLessons '{0}', '{1}','{2}'",
                        SqlEscape(StudyContractID),
                        Thread.CurrentThread.CurrentUICulture.Name,
                        techID);
                }
                // The lesson table may come from the 30-second cache, so the loop below rewrites
                // its computed columns in place on every call.
                DataTable dataTable = GetStudentLessons(strSQL, dataBase);
                // Maps each MarkKindID to its IsBad flag, which GetSessions uses to split Check
                // sessions into good and bad.
                Dictionary<int, bool> markKinds =  Controller.DataSets["dbProgressRegister"].Tables["lst_MarkKind"].AsEnumerable().ToDictionary(x => (int)x["MarkKindID"], x => (bool)x["IsBad"]);
                var sessions = GetSessions(StudyContractID, markKinds);
                bool isMandatory = false;
                // Only in Heavy mode can the contract's IsBaseSchool flag switch the labels to the
                // mandatory variants; in other modes isMandatory stays false.
                if (Controller.workMode == EWorkMode.Heavy)
                {
                    var parentContract = ((NorlavexProgressRegister.StudyContractDataTable)Controller.DataSets["dbProgressRegister"].Tables["StudyContract"]).FindByStudyContractID(StudyContractID);
                    if (parentContract != null)
                    {
                        isMandatory = parentContract.IsBaseSchool;
                    }
                }
                var checker = Controller.Services.GetService<ILessonDependencyChecker>();
                var enabledChecker = Controller.Services.GetService<ILessonEnabledChecker>();

                Dictionary<int, bool> result = null;
                // The dependency check runs only in Light mode, once for all lesson IDs. result is
                // read below only under the same mode test, so in other modes it stays null.
                if (Controller.workMode == EWorkMode.Light)
                {
                   result = checker.IsEnabled(StudyContractID, dataTable.Select().Select(row => (int)row["LessonID"]));
                }
                // Payments are checked only outside Light mode, and only when CheckPayments parses
                // as true; an absent or unparsable value leaves the flag false.
                bool checkPayment = false;
                if (Controller.workMode != EWorkMode.Light)
                {
                    bool.TryParse(Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "CheckPayments"),
                    out checkPayment);

                }
                foreach (DataRow row in dataTable.Rows)
                {
                    // Self-education lessons get the homework or information-base label; all other
                    // lessons get the mandatory or non-mandatory lesson label.
                    var isSelfEducation = (bool)row["IsSelfEducationValue"];
                    if (!isSelfEducation)
                    {
                        row["ribzName"] = isMandatory ? rsStrings.ccSelectProductExt_MandatoryLesson : rsStrings.ccSelectProductExt_NonMandatoryLesson;
                    }
                    else if (isSelfEducation == true)
                    {
                        row["ribzName"] = isMandatory ? rsStrings.ccSelectProductExt_HomeWork : rsStrings.ccSelectProductExt_WorkWithInformationDB;
                    }

                    var CalcState = new SLessonState();
                    CalcState.IsEnabled = false;
                    CalcState.IsContinueEnabled = false;

                    // An unpaid lesson (PayStatusID 0) stops here with both flags off, before any
                    // session data is looked at.
                    if (checkPayment && (int)row["PayStatusID"] == 0)
                    {
                        CalcState.IsContinueEnabled = CalcState.IsEnabled = false;
                        CalcState.StateName = rsStrings.ccSelectProductExt_PaymentNeeded;
                        row["CalcState"] = CalcState;
                        row["StateName"] = CalcState.StateName;
                            continue;
                        }

                    // A lesson that the dependency checker reports as not enabled is labelled
                    // disabled and skipped.
                    if (Controller.workMode == EWorkMode.Light && !result[(int)row["LessonID"]])
                    {
                        CalcState.StateName = rsStrings.ccSelectProductExt_Disabled;
                        row["CalcState"] = CalcState;
                        row["StateName"] = CalcState.StateName;

                        continue;
                    }
                    // The politic for the lesson's subkind and TP decides below how existing
                    // sessions map to a state.
                    ELessonProcessPolitic politic = enabledChecker.GetPolitic(StudyContractID, (int)row["LessonSubkindID"], (int)row["TPID"]);
                    var keyCur = row["LessonID"] + " " + row["TPID"];
                        // Under every politic, any InProcess session makes the lesson resumable by
                        // storing the first such session ID. The HasAccess and Skip rules further
                        // down can still turn this off.
                        if(getSessionData(sessions,EStudySessionStatus.InProcess, keyCur).FirstUnFinishedSession != "")
                        {
                            CalcState.StudySessionID =  getSessionData(sessions,EStudySessionStatus.InProcess, keyCur).FirstUnFinishedSession;
                            CalcState.IsContinueEnabled=true;
                        }
                    // Default label. A politic value not listed in the switch keeps this label,
                    // with IsEnabled false.
                    CalcState.StateName = rsStrings.ccSelectProductExt_NonExecuted;
                    switch (politic)
                    {
                        // OneExecution: a checked session means done and an open one means
                        // started. Only a lesson with neither can be started.
                        case ELessonProcessPolitic.OneExecution:
                            row["ShowMessageBefore"] = true;
                            if (getSessionData(sessions,EStudySessionStatus.Check, keyCur).count > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Executed;
                            }
                            else if (getSessionData(sessions,EStudySessionStatus.InProcess, keyCur).count > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Started;
                            }
                            else
                            {
                                CalcState.IsEnabled = true;
                            }
                            break;
                        // ManyGood: a good mark finishes the lesson. Otherwise the lesson stays
                        // startable and is labelled to be re-passed if it was checked without a
                        // good mark. An open session replaces the label with Started but leaves
                        // the flags alone. Example: Check count 2, GoodCount 0 and one InProcess
                        // session give Started with IsEnabled true.
                        case ELessonProcessPolitic.ManyGood:
                            if (getSessionData(sessions,EStudySessionStatus.Check, keyCur).GoodCount > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Executed;
                            }
                            else
                            {
                                if (getSessionData(sessions,EStudySessionStatus.Check, keyCur).count > 0)
                                {
                                    CalcState.StateName = rsStrings.ccSelectProductExt_MustBeRePassed;
                                }
                                CalcState.IsEnabled = true;
                            }
                            if (getSessionData(sessions,EStudySessionStatus.InProcess, keyCur).count > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Started;
                            }
                            break;
                        // ManyAttempts: the same as OneExecution, except that an open session also
                        // turns continue on here.
                        case ELessonProcessPolitic.ManyAttempts:
                            if (getSessionData(sessions,EStudySessionStatus.Check, keyCur).count > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Executed;
                            }
                            else if (getSessionData(sessions,EStudySessionStatus.InProcess, keyCur).count > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Started;
                                CalcState.IsContinueEnabled = true;
                            }
                            else
                            {
                                CalcState.IsEnabled = true;
                            }
                            break;
                        // MultipleAttemptsOnly: the lesson is always startable. The label prefers
                        // a good mark, then a bad one, then an open session; checked sessions
                        // without a mark count as neither.
                        case ELessonProcessPolitic.MultipleAttemptsOnly:
                            CalcState.IsEnabled = true;
                            if (getSessionData(sessions,EStudySessionStatus.Check, keyCur).GoodCount > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Executed;
                            }
                            else if (getSessionData(sessions,EStudySessionStatus.Check, keyCur).BadCount > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_MustBeRePassed;
                            }
                            else if (getSessionData(sessions,EStudySessionStatus.InProcess, keyCur).count > 0)
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_Started;
                            }
                            else
                            {
                                CalcState.StateName = rsStrings.ccSelectProductExt_NonExecuted;
                            }
                            break;
                    }
                    // A false HasAccess overrides the politic's result. DBNull does not equal
                    // false, so a null HasAccess changes nothing.
                    if (row["HasAccess"].Equals(false))
                    {
                        CalcState.IsEnabled = false;
                        CalcState.IsContinueEnabled = false;
                        CalcState.StateName = rsStrings.ccSelectProductExt_Disabled;
                    }

                    // This check comes last, so a skipped session wins over every earlier state,
                    // including disabled access.
                    if (getSessionData(sessions, EStudySessionStatus.Skip, keyCur).count > 0)
                    {
                        CalcState.IsEnabled = false;
                        CalcState.IsContinueEnabled = false;
                        CalcState.StateName = rsStrings.ccSelectProductExt_Skipped;
                    }

                    row["CalcState"] = CalcState;

                    row["StateName"] = CalcState.StateName;
                }
                return dataTable;
            }
            catch (Exception e)
            {
                throw new TracedException("При загрузке списка учебных продуктов произошла ошибка.", e);
            }
        }

        /// <summary>
        /// Returns the group for the status and key, or else a fresh empty one (counts 0, empty
        /// session ID) that is not stored, so callers can read its fields without null checks.
        /// </summary>
        private TInnerSessionData getSessionData(Dictionary<EStudySessionStatus, Dictionary<string, TInnerSessionData>> sessions, EStudySessionStatus status, string key)
        {
            if (sessions.ContainsKey(status) && sessions[status].ContainsKey(key))
            {
                return sessions[status][key];
            }
            return new TInnerSessionData();
            }

        /// <summary>
        /// Aggregate for one status and one lesson/TP key, built by GetSessions.
        /// </summary>
        protected class TInnerSessionData
        {
            internal int count = 0;
            internal int BadCount = 0;
            internal int GoodCount = 0;
            internal string FirstUnFinishedSession = "";// stores first unfinished session id
        }

        /// <summary>
        /// Runs the lesson query once per distinct SQL text and caches the table for 30 seconds
        /// under that text. The computed columns are added only on a cache miss, because adding
        /// them again to a cached table would fail on the duplicate names. The primary key requires
        /// TrainingProduct_LessonID to be unique in the result.
        /// </summary>
        private DataTable GetStudentLessons(string sql, IDataBase dataBase)
        {
            if (HttpContext.Current.Cache[sql] != null)
                return (DataTable)HttpContext.Current.Cache[sql];

            DataTable dataTable = dataBase.ExecuteTable(sql);
            dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns["TrainingProduct_LessonID"] };

            dataTable.Columns.Add("ribzName", typeof(String));
            dataTable.Columns.Add("CalcState", typeof(SLessonState));
            dataTable.Columns.Add("StateName", typeof(String));
            dataTable.Columns.Add("Enabled", typeof(Boolean));
            dataTable.Columns.Add("Completed", typeof(Boolean));
            // ShowMessageBefore defaults to false; only the OneExecution politic sets it to true.
            dataTable.Columns.Add("ShowMessageBefore", typeof(Boolean)).DefaultValue = false;

            HttpContext.Current.Cache.Add(sql, dataTable, null,
                                          DateTime.Now.AddSeconds(30), TimeSpan.Zero,
                                          System.Web.Caching.CacheItemPriority.Low, null);

            return dataTable;
        }

        /// <summary>
        /// Returns the lessons of one discipline and subkind for the contract. Completed and
        /// UnfinishedSessionID are merged in from a session status query on the results database.
        /// Failures after the database checks are wrapped in a TracedException.
        /// </summary>
        protected internal DataTable GetTrainingProductForContract(string StudyContractID, int DiscipID, int LessonSubkindID)
        {
            var dataBase = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
            var dataBaseIsc = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"];
            if (dataBase == null)
            {
                throw new TracedException("Не найдена база данных с именем dbProgressRegister.");
            }
            if (dataBaseIsc == null)
            {
                throw new TracedException("Не найдена база данных с именем dbBELRONOResult.");
            }

            try
            {
                // In Light mode the key must be initialised for this contract before
                // CheckPesonalLessonTable runs, because that method reads TKeyManager.Key.
                if (Controller.workMode == EWorkMode.Light)
                {
                    TKeyManager.Initialize(StudyContractID);
                }
                string kind = GetTPKinds();

                if (Controller.workMode == EWorkMode.Light)
                {
                    CheckPesonalLessonTable(StudyContractID, DiscipID, LessonSubkindID, kind);
                }
                string strSQL = string.Format(rsSql.fnGetTrainingProductForContract,
                    SqlEscape(StudyContractID), DiscipID, LessonSubkindID, kind);
                DataTable trainingProductDataTable =
                    dataBase.ExecuteTable(strSQL);

                trainingProductDataTable.Columns.Add("Enabled", typeof(bool));
                trainingProductDataTable.Columns.Add("Completed", typeof(bool));
                trainingProductDataTable.Columns.Add("UnfinishedSessionID", typeof(string));

                strSQL = string.Format(rsSql.GetSessionStatus, SqlEscape(StudyContractID));
                DataTable dataTable = dataBaseIsc.ExecuteTable(strSQL);

                // Status rows are matched to product rows by LessonID and TPID. Only the first
                // matching product row is updated, and status rows with no match are ignored.
                foreach (DataRow row in dataTable.Rows)
                {
                    var rows = trainingProductDataTable.Select("LessonID=" + row["LessonID"] + " AND TPID=" + row["TPID"]);
                    if (rows.Length != 0)
                    {
                        // This method sets Completed only to true; products without a completed
                        // status row keep a null Completed.
                        if ((bool)row["Completed"])
                        {
                            rows[0]["Completed"] = true;
                        }
                        if (!row.IsNull("UnfinishedSessionID"))
                        {
                            rows[0]["UnfinishedSessionID"] = (string)row["UnfinishedSessionID"];
                        }
                        // AcceptChanges keeps the row's state Unchanged after the merged values
                        // are written.
                        rows[0].AcceptChanges();
                    }
                }

                return trainingProductDataTable;

            }
            catch (Exception e)
            {
                throw new TracedException("При  выполнении запроса произошла ошибка.", e);
            }
        }
        /// <summary>
        /// Turns the SupportedTPKinds setting into a comma list headed by 0. It removes ")"
        /// characters, turns ";" separators into commas and drops empty pieces. Example: "1;2;"
        /// becomes "0,1;2;", which splits into "0,1" and "2" and joins to "0,1,2". A missing
        /// setting gives an empty string.
        /// </summary>
        string GetTPKinds()
        {
            string kinds = (string)Controller.Services.GetService<IConfigSettings>().GetSectionValues("GlobalSettings")["SupportedTPKinds"];
            if (kinds == null)
                return string.Empty;
            kinds = string.Join(",", ("0,"+kinds).Replace(")", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            return kinds;
        }

        /// <summary>
        /// Returns the disciplines available to the contract, filtered by the supported TP kinds.
        /// </summary>
        public DataTable GetEnabledDiscip(string StudyContractID)
        {
            var dataBase = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
            if (dataBase == null)
            {
                throw new TracedException("Не найдена база данных с именем dbProgressRegister.");
            }
            try
            {
                return dataBase.ExecuteTable(String.Format(rsSql.up_GetStudentDiscip, SqlEscape(StudyContractID), GetTPKinds()));
            }
            catch (Exception e)
            {
                throw new TracedException("При  выполнении запроса произошла ошибка.", e);
            }
        }

        /// <summary>
        /// Returns the lesson kinds of one discipline for the contract, with the same TP kind
        /// filter.
        /// </summary>
        public DataTable GetStudentDiscipLessonKind(string StudyContractID, int DiscipID)
        {
            var dataBase = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
            if (dataBase == null)
            {
                throw new TracedException("Не найдена база данных с именем dbProgressRegister.");
            }
            try
            {
                return dataBase.ExecuteTable(String.Format(rsSql.up_GetStudentDiscipLessonKind, SqlEscape(StudyContractID), DiscipID, GetTPKinds()));
            }
            catch (Exception e)
            {
                throw new TracedException("При  выполнении запроса произошла ошибка.", e);
            }
        }

        /// <summary>
        /// Reads the contract's personal lesson rows for the discipline and subkind. For each row
        /// that has a Hash, the IRowSpecial service restores the row from it using TKeyManager.Key,
        /// and the key fields must match before and after or the method throws. Rows without a Hash
        /// are not checked. The filled table is discarded, so the possible exception is the
        /// method's only effect.
        /// </summary>
        private void CheckPesonalLessonTable(string StudyContractID, int DiscipID, int LessonSubkindID, string filter)
        {
            var dataB = Controller.Services.GetService<IDbManager>();
            var dt = new DataTable();
            var DbCommand = dataB["dbProgressRegister"].ObjectFactory.CreateCommand();
            DbCommand.CommandText = String.Format(rsSql.checkPesonalLessonTable,
                SqlEscape(StudyContractID),
                DiscipID,
                LessonSubkindID,
                filter);
            var DbDataAdapter = dataB["dbProgressRegister"].ObjectFactory.CreateDataAdapter();
            DbDataAdapter.SelectCommand = DbCommand;
            DbDataAdapter.Fill(dt);
            foreach (DataRow row in dt.Rows)
            {
                // These values are captured before Restore, which works on the same row object, so
                // they can be compared with its fields afterwards.
                int LessonID = (int)row["LessonID"];
                string StudyContractID_ = row["StudyContractID"].ToString();
                int ModuleID = (int)row["ModuleID"];
                int LessonSubkindID_ = (int)row["LessonSubkindID"];
                int LessonNumber = (int)row["LessonNumber"];
                if (!row.IsNull("Hash"))
                {
                    Controller.Services.GetService<IRowSpecial>().Restore(row, dt.Columns["Hash"],
                        TKeyManager.Key);
                    // проверяем что не исказили содержимое
                    if (LessonID != (int)row["LessonID"] ||
                        StudyContractID_ != row["StudyContractID"].ToString() ||
                        ModuleID != (int)row["ModuleID"] ||
                        LessonSubkindID_ != (int)row["LessonSubkindID"] ||
                        LessonNumber != (int)row["LessonNumber"])
                    {
                        throw new TracedException("Данные разрушены");
                    }
                }
            }
        }

        /// <summary>
        /// Source for the detail grid: a view of the cached session table for the row's LessonID,
        /// ordered by StartTime. The filter uses LessonID only, so the sessions of every TPID of
        /// that lesson appear together.
        /// </summary>
        public object GetSessions(DataRow row, string StudyContractID)
        {
            DataTable Sessions = GetStudySessionsTable(StudyContractID);
            return new DataView(Sessions, "LessonID=" + row["LessonID"], "StartTime",
                                DataViewRowState.CurrentRows);
        }
    }
}
