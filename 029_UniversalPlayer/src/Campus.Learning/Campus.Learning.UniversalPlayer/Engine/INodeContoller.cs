using System.Web.UI;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Navigation;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Behaviour of one menu node: answer, scoring and attempts. TTreeTestChecker multiplies
    /// GetUserResult and GetMaxResult by the same node weight, so both must use one scale.
    /// </summary>
    public interface INodeController
    {
        void Prepare();

        /// <summary>
        /// Получить метаданные узла
        /// </summary>
        /// <value>The node data.</value>
        object GetNodeData();
        /// <summary>
        /// Задать ответ пользователя
        /// </summary>
        /// <param name="userAnswer">Ответ пользователя (в виде строки)</param>
        void SetUserAnswer(object userAnswer);
        /// <summary>
        /// Результат пользователя
        /// </summary>
        decimal GetUserResult();
        /// <summary>
        /// Максимально возможный результат тренажера
        /// </summary>
        /// <returns></returns>
        decimal GetMaxResult();
        EQuestionMode QuestionMode { get; set; }

        /// <summary>
        ///проверяет правильность ответа узла
        /// </summary>
        /// <returns>набранный результат</returns>
        decimal CheckQuestion(object userAnswer);

        IMenuItem MenuItem { get; }

        /// <summary>
        /// помечает текущий узел как последний. ответ показан на весь вопрос
        /// </summary>
        bool ShowRightAnswer { get; set; }

        void DecAttempt();

        //устанавливает кол-во попыток по отдельному вопросу
        void SetAttempt(int count);

        void Refresh();
    }
}
