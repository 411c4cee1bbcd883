/*
 * Looks up personal lesson rows and enforces the retake rule for a lesson.
 * FindPersonalLessonByParam and GetItem read the in-memory table given to TTableLoader, while
 * CheckPersonalLessonEnabled and GetMarkKindForContractTPLesson run SQL through the named
 * connections of dbManager. LicMode is fixed at construction and decides how a lesson row is
 * matched. The progress register's mark kind list supplies the marks that count as passing in the
 * retake check.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess;


namespace Campus.Learning.Common.TableLoaders
{
    /// <summary>
    /// Holds the first row returned by pr_GetMarkKindForContractTPLesson.
    /// </summary>
    public class MarkKindForContractTPLessonResult
    {
        public int MarkKindID { get; set; }
        public string MarKindName { get; set; }
    }


    public class TPersonalLessonLoader : TTableLoader, IPersonalLessonLoader
    {
        /// <summary>
        /// Supplies lst_MarkKind, whose rows with IsBad=0 make up the accepted marks under the
        /// TillFirtsPositive policy.
        /// </summary>
        private NorlavexProgressRegister ProgerssRegister;
        /// <summary>
        /// When true, FindPersonalLessonByParam ignores TPID and matches on lesson and contract
        /// only.
        /// </summary>
        private bool LicMode;
        public TPersonalLessonLoader(DataTable table, IDataLoadersManager dataLoader, Campus.BaseEngine.DataAccess.IDbManager dbManager, NorlavexProgressRegister ProgerssRegister, bool licMode)
            : base(table, dataLoader, dbManager)
        {
            this.ProgerssRegister = ProgerssRegister;
            LicMode = licMode;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null gives an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        #region IPersonalLessonLoader Members

        public IPersonalLesson FindPersonalLessonByParam(int TPID, int LessonID, int StudyContractID)
        {
            string filter;
            // With TPID=7, LessonID=12 and StudyContractID=40, LicMode gives "LessonID = 12 AND
            // StudyContractID = '40'" and the other branch gives "TPID=7 AND LessonID=12 AND
            // StudyContractID=40".
            if(LicMode)
            {
                 filter = string.Format("LessonID = {0} AND StudyContractID = '{1}'", LessonID, StudyContractID);
            }
            else
            {
                 filter = "TPID=" + TPID + " AND LessonID=" + LessonID + " AND StudyContractID=" + StudyContractID;
            }
          
        

            var existing = GetItems<DataRow>(filter);
            if (existing.Length == 0)
                return null;

            // Only the first match is returned; any further rows are ignored.
            return (IPersonalLesson)existing[0];
        }

        public void CheckPersonalLessonEnabled(IPersonalLesson personalLesson, string StudyContractID, int TPID, ELessonProcessPolitic politic)
        {
            ParamMissedException.CheckParam(personalLesson, "personalLesson");
            ParamMissedException.CheckParam(StudyContractID, "StudyContractID");
            ParamMissedException.CheckParam(TPID, "TPID");
            // Counts sessions for this lesson, contract and TPID whose StudySessionStatusID is not
            // 1. Policies other than the two below add no further condition.
            string query = string.Format("select count(1) from StudySession where LessonID = {0} AND StudyContractID = '{1}' AND TPID = {2} and StudySessionStatusID <> 1", personalLesson.LessonID, EscapeSqlLiteral(StudyContractID), TPID);

            if (politic == ELessonProcessPolitic.OnlyOneTryInSameProgressRegister)
            {
                // Limits the count to sessions of this exact personal lesson.
                query += " AND PersonalLessonID=" + personalLesson.PersonalLessonID;
            }

            if (politic == ELessonProcessPolitic.TillFirtsPositive)
            {
                String MarkList = "";
                // Builds a comma list of the accepted mark ids, e.g. ids 3 and 5 give "3,5" and
                // the clause " AND MarkKindID in (3,5)".
                foreach (DataRow r in ProgerssRegister.lst_MarkKind.Select("IsBad=0"))
                {
                    MarkList += (MarkList == "" ? "" : ",") + r["MarkKindID"].ToString();
                }
                query += " AND MarkKindID in (" + MarkList + ")";
            }

            int c_cnt = (int)dbManager["dbBELRONOResult"].ExecuteScalar(query);
            // A single matching session is enough to block the lesson.
            if (c_cnt > 0)
            {
                throw new ApplicationException("Заняние уже было пройдено, повторное прохождение запрещено.");
            }

        }

        public MarkKindForContractTPLessonResult GetMarkKindForContractTPLesson(int tpLessonId, string studyContractId)
        {
            DataTable dt = dbManager["dbProgressRegister"].ExecuteTable(string.Format("exec dbProgress..pr_GetMarkKindForContractTPLesson {0}, '{1}'", tpLessonId, EscapeSqlLiteral(studyContractId)));

            if (dt.Rows.Count > 0)
            {
                return new MarkKindForContractTPLessonResult()
                {
                    MarkKindID = (int)dt.Rows[0]["MarkKindID"],
                    MarKindName = (string)dt.Rows[0]["MarKindName"]
                };
            }
            // Null means the procedure returned no rows.
            return null;
        }



        public override ItemType GetItem<ItemType>(object[] IDs)
        {
            // Looks up the already loaded row by its primary key values, given in key column
            // order, and only falls back to the base loader when no row is found.
            DataRow row = table.Rows.Find(IDs);
            if (row != null)
                return (ItemType)(object)row;
            return base.GetItem<ItemType>(IDs);
        }

        #endregion
    }
}
