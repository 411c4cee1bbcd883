using System;
using System.Web.UI;
using Campus.Learning.Common;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Utils;
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Value held by INodeController.QuestionMode.
    /// </summary>
    public enum EQuestionMode { Simple, WithCheck }
    /// <summary>
    /// Player for a tree-shaped menu of nodes. Each node gets its own controller and control, and
    /// TTreeTestChecker scores the menu through GetMenuData, dsStorage and GetNodeController.
    /// </summary>
    public interface IUniversalPlayer : ILearningProductPlayer
    {
        /// <summary>
        /// Возвращает меню
        /// </summary>
        IMenuItem[] GetMenuData();

        /// <summary>
        /// Возвращает навигатор по вопросам
        /// </summary>
        Navigation.IQuestionNavigator Navigator { get; }

        /// <summary>
        /// Возвращает контроллер для заданного узла меню.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        INodeController GetNodeController(IMenuItem node);
        /// <summary>
        /// Возвращает форму занного узла
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        INodeControl GetNodeControl(IMenuItem node);
        /// <summary>
        /// Событие - обновление UI.
        /// </summary>
        event EventHandler onUpdateUI;

        /// <summary>
        /// Возвращает оставшееся время для выполнения тренажера
        /// </summary>
        /// <returns></returns>
        int GetRemainingTime();

        /// <summary>
        /// Выполняет подготовительные действия для начала тренажера
        /// </summary>
        void PrepareData();

        /// <summary>
        /// Устанавливает количество попыток
        /// </summary>
        /// <param name="attemptCount"></param>
        void SetCurrentAttemptCount(byte attemptCount);

        /// <summary>
        /// Carries a TTestCheckResult, the type TTreeTestChecker produces.
        /// </summary>
        event EventHandler<EventArgs<TTestCheckResult>> onResultReady;

        int GetNeededPercent();

        /// <summary>
        /// TTreeTestChecker reads each node's Weight from here by NodeID string, so every scored
        /// menu node needs a Node row.
        /// </summary>
        NorlavexScormData dsStorage { get; }

        event EventHandler<EventArgs<string>> OnShowMessage;
        void UpdateUI();

        /// <summary>
        /// Помечает текущий и дочерние  узлы узлы как отвеченные,
        /// оценка узлов без вопросов ставится = 0 
        /// </summary>
        void CurrentMenuSetShowAnswer();

        string GetHelpPath();
        string GetCommunicatePath();
    }
}
