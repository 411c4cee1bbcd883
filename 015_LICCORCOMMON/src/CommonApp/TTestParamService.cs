/*
 * Looks up testing conditions for a personal lesson and a training product: the number of
 * questions and the time allowed. Both public getters go through GetTestConditionMapRows. That
 * method loads the condition map rows for the lesson subkind and product kind, then keeps only the
 * rows tied to one of the groups of the lesson's discipline. Exactly one row must remain, or it
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common
{
    public class TTestParamService : ITestParamService
    {
        private TController controller;
        public TTestParamService(TController controller, IDataLoadersManager dataLoadersManager)
        {
            this.controller = controller;
            this.dataLoadersManager = dataLoadersManager;
        }

        private NorlavexProgressRegister _dsProgressRegister;
        /// <summary>
        /// Taken from the controller on first read and cached, so a dataset the controller exposes
        /// later is not seen here.
        /// </summary>
        public NorlavexProgressRegister dsProgressRegister
        {
            get
            {
                if (_dsProgressRegister == null)
                    _dsProgressRegister = controller.dsProgressRegister;
                return _dsProgressRegister;
            }
        }

        public IDataLoadersManager dataLoadersManager { get; set; }

        /// <summary>
        /// Получить количество вопросов для тестирования
        /// </summary>
        /// <param name="lesson"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public int GetQuestionsCount(IPersonalLesson lesson, Catalog.Converter.Common.Data.ITrainingProduct product)
        {
            ParamMissedException.CheckParam(lesson, "lesson");
            var testConditionMapRows = GetTestConditionMapRows(lesson, product);
            if (testConditionMapRows == null) return -1;
            return ((NorlavexProgressRegister.edu_TestConditionMapRow)(testConditionMapRows[0]))
                .edu_TestConditionRow.QuestionCount;
        }

        private DataRow[] GetTestConditionMapRows(IPersonalLesson lesson, Catalog.Converter.Common.Data.ITrainingProduct product)
        {
            // The filter is built from both ids, e.g. subkind 3 and kind 7 give "LessonSubkindID =
            // 3 AND TPKindID = 7".
            var mapRows = dataLoadersManager[dsProgressRegister.edu_TestConditionMap].GetItems(
                string.Format("LessonSubkindID = {0} AND TPKindID = {1}",
                            lesson.LessonSubkindID, product.TPKindID));

            // lesson must be a PersonalLessonRow, or this cast throws.
            var discipGroupRows =
                ((NorlavexProgressRegister.PersonalLessonRow)lesson).lst_ModuleRow.lst_ModDiscipVersionRow
                .lst_ModDiscipRow.Getedu_ModDiscipGroupMapRows();

            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow mapRow in mapRows)
            {
                foreach (var discipGroupRow in discipGroupRows)
                {
                    // Equals compares the boxed column values, so both columns must hold the same
                    // type. break stops a map row from being added once for each matching group.
                    if (mapRow["ModDiscipGroupID"].Equals(discipGroupRow["ModDiscipGroupID"]))
                    {
                        rows.Add(mapRow);
                        break;
                    }
                }
            }
            // Zero matching rows and several matching rows both throw, so callers can rely on
            // index 0 being the single match.
            if (rows.Count == 0)
                throw new TracedException(
                    "Для связки подтипа зянятия и дисциплины не найдена информация о количестве вопросов и длительности тестирования");
            if (rows.Count > 1)
                throw new TracedException(
                    "Для связки подтипа зянятия и дисциплины найдено более одной записи с информацией о количестве вопросов и длительности тестирования");
            return rows.ToArray();
        }

        /// <summary>
        /// Получить длительность тестирования
        /// </summary>
        /// <param name="lesson"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public int GetTestingTime(IPersonalLesson lesson, Catalog.Converter.Common.Data.ITrainingProduct product)
        {
            ParamMissedException.CheckParam(lesson, "lesson");
            var testConditionMapRows = GetTestConditionMapRows(lesson, product);
            // Reads TestTime from the condition row linked to the single matched map row.
            return ((NorlavexProgressRegister.edu_TestConditionMapRow)(testConditionMapRows[0]))
                .edu_TestConditionRow.TestTime;
        }
    }
}
