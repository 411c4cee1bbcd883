using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataManage;

namespace Campus.Learning.Common.TableLoaders
{
    /// <summary>
    /// Extends ITableLoader with lookups and checks for personal lessons.
    /// </summary>
    public interface IPersonalLessonLoader : ITableLoader
    {
        /// <summary>
        /// StudyContractID is an int here, while IPersonalLesson keeps it as a string, so convert
        /// it before calling.
        /// </summary>
        IPersonalLesson FindPersonalLessonByParam(  int TPID, int LessonID , int StudyContractID  );
        /// <summary>
        /// Может данный предмет и данный учебный договор
        /// Проверяет, что накладывает учебный договор , продание предмета, контроллер доступа к занятиям
        /// В случае не возможности вызывает ошибку
        /// </summary>
        /// <param name="personalLesson">Проверяемое занятие</param>
        /// <param name="StudyContractID">Идентификатор учебного договора</param>
        /// <param name="TPID">Идентификатор предмета</param>
        /// <param name="politic">Политика прохождения занятия</param>
        void CheckPersonalLessonEnabled( IPersonalLesson personalLesson , string StudyContractID , int TPID , ELessonProcessPolitic politic );
        /// <summary>
        /// Finds the mark kind for one TP lesson under one contract.
        /// </summary>
        MarkKindForContractTPLessonResult GetMarkKindForContractTPLesson(int tpLessonId, string studyContractId);
    }
}
