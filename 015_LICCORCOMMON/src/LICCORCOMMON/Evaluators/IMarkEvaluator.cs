using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataManage;

namespace Campus.Learning.Common.Evaluators
{
    /// <summary>
    /// Интерфейс для получения оценки за занятие
    /// </summary>
    public interface IMarkEvaluator
    {
        /// <summary>
        /// Возвращает оценку
        /// </summary>
        IMarkKind GetMarkKind( IStudySession StudySession  );
        /// <summary>
        /// Overload that takes ProcComplete from the caller instead of from the session.
        /// </summary>
        IMarkKind GetMarkKind(IStudySession StudySession, int ProcComplete);

        /// <summary>
        /// Sets up the evaluator from a mark kind loader and its own configuration string.
        /// </summary>
        void Initialize( ITableLoader MarkKindLoader , string InitializeString );
        
        /// <summary>
        /// Возвращает минимальный процент для положительной оценки
        /// </summary>
        int GetMinGoodPercent( IStudySession studySession );
    }
}
