using System.Collections.Generic;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common.LessonEnabledChecker
{
    /// <summary>
    /// Класс, определяющий доступно ли занятие для входа исходя из зависимостей других предметов.
    /// </summary>
    public interface ILessonDependencyChecker
    {
        /// <summary>
        /// Определяет разрешен ли вход на занятие. Определение принимается исходя из зависимостей других предметов.
        /// </summary>
        /// <param name="studyContractID">Идентификатор учебного договора.</param>
        /// <param name="lessonID">Идентификатор проверяемого занятия.</param>
        /// <param name="sessions">Список всех занятий ученика.</param>
        /// <returns>Возвращает признак, разрешен ли вход в занятие.</returns>
        bool IsEnabled(string studyContractID, int lessonID, NorlavexBELRONOResult.StudySessionDataTable sessions);

        /// <summary>
        /// Определяет разрешены ли соответствующие занятия по переданному контракту с идентификаторами занятий.
        /// </summary>
        /// <param name="studyContractID">Идентификатор учебного договора.</param>
        /// <param name="lessonIdentifiers">Список идентификаторов занятий.</param>
        /// <returns>Возвращает список с результатом проверки: ключ - идентификатор занятия, значение - признак, разрешен ли вход в занятие.</returns>
        Dictionary<int, bool> IsEnabled(string studyContractID, IEnumerable<int> lessonIdentifiers);
    }
}
