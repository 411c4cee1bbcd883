using System;
using Campus.Learning.Common;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.UniversalPlayer;

namespace Campus.Learning.Practic
{
    /// <summary>
    /// Плеер начала практики: члены ILearningProductPlayer и IUniversalPlayer, которые у начала практики
    /// не имеют содержания - нет меню, узлов, попыток и ограничения по времени.
    /// </summary>
    public partial class StartPracticPlayer
    {
        #region Реализация ILearningProductPlayer
        /// <summary>
        /// Завершает занятие: комплект документов на практику сформирован и выдан.
        /// </summary>
        public void Finish()
        {
            StudySession.ProcComplete = 100;
            if (OnLearningFinished != null)
                OnLearningFinished(this, null);
        }

        /// <summary>
        /// Проверка состояния сессии: ограничений по времени и попыткам нет.
        /// </summary>
        public void CheckSession()
        {
        }

        /// <summary>
        /// Дополнительных данных у начала практики нет (документы выдает сервер отчетов).
        /// </summary>
        public object GetAdditionalData(string AdditionalDataID)
        {
            return null;
        }
        #endregion

        #region IUniversalPlayer Member
        /// <summary>
        /// Меню нет: задание практики - одна страница.
        /// </summary>
        public IMenuItem[] GetMenuData()
        {
            return new IMenuItem[0];
        }

        public INodeController GetNodeController(IMenuItem node)
        {
            return null;
        }

        public INodeControl GetNodeControl(IMenuItem node)
        {
            return null;
        }

        /// <summary>
        /// Время не ограничено (-1, как у универсального плеера без времени на выполнение).
        /// </summary>
        public int GetRemainingTime()
        {
            return -1;
        }

        /// <summary>
        /// Подготовка данных: распаковывать в сессию нечего, задание практики строит GenerateTaskImage.
        /// </summary>
        public void PrepareData()
        {
        }

        /// <summary>
        /// Попыток у начала практики нет.
        /// </summary>
        public void SetCurrentAttemptCount(byte attemptCount)
        {
        }

        /// <summary>
        /// Процент, необходимый для положительной оценки (по правилам оценивания занятия).
        /// </summary>
        public int GetNeededPercent()
        {
            return Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(StudySession);
        }

        public void UpdateUI()
        {
            if (onUpdateUI != null)
                onUpdateUI(this, EventArgs.Empty);
        }

        /// <summary>
        /// Вопросов с ответами нет.
        /// </summary>
        public void CurrentMenuSetShowAnswer()
        {
        }

        /// <summary>
        /// Справки и кнопки связи у начала практики нет.
        /// </summary>
        public string GetHelpPath()
        {
            return null;
        }

        public string GetCommunicatePath()
        {
            return null;
        }
        #endregion
    }
}
