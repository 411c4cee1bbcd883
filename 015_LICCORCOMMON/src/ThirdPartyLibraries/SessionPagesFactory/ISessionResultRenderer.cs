using System.Web;
using System.Collections.Generic;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Turns a finished session into display text for its mark and its result.
    /// </summary>
    public interface ISessionResultRenderer
    {
        string GetMarkText( IStudySession session );
        string GetResultDescription(IStudySession session);

        /// <summary>
        /// Список подвидов занятий для отсубш тега нужно, чтобы у тестирования отображались зачеты и пропуски, а экзамены нет
        /// </summary>
        List<int> GetEtalonDelictLessonSubKinds();
    }
}
