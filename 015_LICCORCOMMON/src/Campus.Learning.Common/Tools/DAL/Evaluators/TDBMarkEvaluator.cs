/*
 * Computes a study session's mark from evaluation rules held in the progress-register dataset.
 * GetTestConditionMapRows asks the data-loader manager for test-condition map rows that match the
 * lesson subkind and the training-product kind. It keeps only rows whose ModDiscipGroupID belongs
 * to the lesson's module discipline, and it demands exactly one such row. GetMarkKind takes that
 * row's TestConditionID, reads the edu_Evaluation rows for it and picks the mark with the highest
 * MinResult not above the completion percent. GetMinGoodPercent uses the same map row to find the
 * lowest MinResult among marks that are not bad.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.Common.Evaluators
{
    /// <summary>
    /// Вычисляет оценку на основании правил из базы данных
    /// </summary>
    public class TDBMarkEvaluator : IMarkEvaluator
    {
        /// <summary>
        /// Cache for the dataset, filled on the first read of dsProgressRegister and reused by
        /// every later read.
        /// </summary>
        private NorlavexProgressRegister _dsProgressRegister;
        public NorlavexProgressRegister dsProgressRegister
        {
            get
            {
                if (_dsProgressRegister == null)
                {
                    // Taken from the controller only while the cache is null, so a null from the
                    // controller is requested again on the next read.
                    _dsProgressRegister = controller.dsProgressRegister;
                }
                return _dsProgressRegister;
            }
        }
        TController controller;
        public TDBMarkEvaluator(TController controller)
        {
            this.controller = controller;
        }
        public IDataLoadersManager dataLoadersManager
        {
            // Resolved from the controller's service container on every access rather than being
            // cached.
            get { return controller.Services.GetService<IDataLoadersManager>(); }
        }

        #region IMarkEvaluator Members

        public DataRow[] GetTestConditionMapRows(IStudySession StudySession)
        {
            // The IDs are formatted straight into the filter, so the loader returns the map rows
            // that match both the session's lesson subkind and its training-product kind.
            DataRow[] TestConditionMapRows = dataLoadersManager[dsProgressRegister.edu_TestConditionMap].GetItems(
                string.Format("LessonSubkindID = {0} AND TPKindID = {1}", StudySession.PersonalLesson.LessonSubkindID, StudySession.TrainingProduct.TPKindID));
            // Walks the parent rows from the personal lesson to its module, discipline version and
            // discipline, then takes that discipline's group mappings; the cast requires
            // PersonalLesson to be a PersonalLessonRow.
            var existsGroupes = ((NorlavexProgressRegister.PersonalLessonRow)StudySession.PersonalLesson).lst_ModuleRow.lst_ModDiscipVersionRow.lst_ModDiscipRow.Getedu_ModDiscipGroupMapRows();
            var found = new List<DataRow>();
            foreach (DataRow row in TestConditionMapRows)
            {
                foreach (var group in existsGroupes)
                {
                    // Compares the boxed group ID values, and the break ensures a map row is added
                    // once even if several groups match it.
                    if (row["ModDiscipGroupID"].Equals(group["ModDiscipGroupID"]))
                    {
                        found.Add(row);
                        break;
                    }
                }
            }
            
            // Zero matches and more than one match both raise an exception, so a caller that gets
            // a result always gets exactly one row.
            if (found.Count == 0)
            {
                // ЕСЛИ не найдена карта, то выходим с исключением:
                throw new TracedException("Для связки подтипа зянятия и дисциплины не найдена информация о количестве вопросов и длительности тестирования");
            }
            if (found.Count > 1)
            {
                throw new TracedException("Для связки подтипа зянятия и дисциплины найдено более одной записи с информацией о количестве вопросов и длительности тестирования");
            }
            return found.ToArray();
        }
        public IMarkKind GetMarkKind(IStudySession StudySession)
        {
            // A null completion percent is treated as 0, so only rules with MinResult 0 can
            // qualify.
            return GetMarkKind(StudySession, StudySession.IsProcCompleteNull() ? 0 : StudySession.ProcComplete);
        }
        /// <summary>
        /// Возвращает ид оценки по правилам оценивания, хранящимся в БД
        /// </summary>
        /// <param name="StudySession"></param>
        /// <returns></returns>
        public IMarkKind GetMarkKind(IStudySession StudySession, int ProcComplete)
        {
            ParamMissedException.CheckParam(StudySession, "StudySession");
            DataRow[] TestConditionMapRows = GetTestConditionMapRows(StudySession);
            
            if (TestConditionMapRows.Length != 1)
            {
                throw new TracedException("Для связки дисциплины с ИД {0} и подтипа занятия с ИД {1} не найдена информация об оценивании.",
                    ((NorlavexProgressRegister.PersonalLessonRow)StudySession.PersonalLesson).lst_ModuleRow.lst_ModDiscipVersionRow.ModDiscipID, StudySession.PersonalLesson.LessonSubkindID);
            }
            
            // Нашли ИД правила тестирования, ид условия выбираем
            var testConditionID = (int)TestConditionMapRows[0]["TestConditionID"];
            
            // теперь ищем по этому ИД условия оценивание. Если ни одной записи не найдено - выходим с исключением
            TestConditionMapRows = dsProgressRegister.edu_Evaluation.Select(string.Format("TestConditionID = {0}", testConditionID));
            if (TestConditionMapRows.Length == 0)
            {
                throw new TracedException(string.Format("для правила оценивания с TestConditionID = {0} не найдена информация об оценках", testConditionID));
            }
            // The first evaluation row's mark is the fallback when no row's MinResult is at or
            // below ProcComplete.
            int MarkKindID = (int)TestConditionMapRows[0]["MarkKindID"];

            // Starts at -1 so that a threshold of 0 still qualifies; because the check uses >=,
            // the later row wins between equal thresholds.
            int currentMinResult = -1;
            foreach (var testConditionMapRow in TestConditionMapRows)
            {
                // Example: with thresholds 0, 50 and 75 and ProcComplete 60, the mark for 0 is
                // taken first and then replaced by the mark for 50, while 75 is skipped; MinResult
                // is read as a byte, so thresholds lie between 0 and 255.
                if ((byte)testConditionMapRow["MinResult"] <= ProcComplete && (byte)testConditionMapRow["MinResult"] >= currentMinResult)
                {
                    MarkKindID = (int)testConditionMapRow["MarkKindID"];
                    currentMinResult = (byte)testConditionMapRow["MinResult"];
                }
            }

            // The typed table lookup returns null when the chosen MarkKindID is missing from
            // lst_MarkKind.
            return dsProgressRegister.lst_MarkKind.FindByMarkKindID(MarkKindID);            
        }
        /// <summary>
        /// В данном методе ничего не требуется - интерфес введен для совместимости с другими его реализациями
        /// </summary>
        /// <param name="MarkKindLoader"></param>
        /// <param name="InitializeString"></param>
        public void Initialize(ITableLoader MarkKindLoader, string InitializeString)
        {
            // The rules come from the dataset, so neither the loader nor the string is stored.
            return;
        }

        #endregion

        #region IMarkEvaluator Members


        public int GetMinGoodPercent(IStudySession studySession)
        {
            DataRow[] TestConditionMapRows = GetTestConditionMapRows(studySession);

            if (TestConditionMapRows.Length != 1)
            {
                throw new TracedException("Для связки дисциплины с ИД {0} и подтипа занятия с ИД {1} не найдена информация об оценивании.",
                    ((NorlavexProgressRegister.PersonalLessonRow)studySession.PersonalLesson).lst_ModuleRow.lst_ModDiscipVersionRow.ModDiscipID, studySession.PersonalLesson.LessonSubkindID);
            }

            // Selects the evaluation rows for the single map row's condition; the query below
            // reads only the TestConditionID of the first selected row.
            TestConditionMapRows = dsProgressRegister.edu_Evaluation.Select("TestConditionID=" + TestConditionMapRows[0]["TestConditionID"]);

            // The join drops marks flagged IsBad and takes the smallest remaining threshold; for
            // example, thresholds 0 (bad), 50 and 75 give 50, and LINQ Min throws
            // InvalidOperationException when no rows remain.
            return (
                from e in dsProgressRegister.edu_Evaluation
                join m in dsProgressRegister.lst_MarkKind on e.MarkKindID equals m.MarkKindID
                where e.TestConditionID == (int)TestConditionMapRows[0]["TestConditionID"] && !m.IsBad
                select e.MinResult
                ).Min();
        }

        #endregion

    }
}
