using System;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData;
using Campus.BaseEngine.MetaData.Controls;
using Campus.Catalog.Converter.Common.PipeLine;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Players are registered per LessonSubKindID and TPKindID pair through RegisterPlayer.
    /// LoadLearningProductPlayer and GetSessionResultRenderer take a session, while
    /// GetProductLoader takes the TPKindID directly.
    /// </summary>
    public interface IAbstractFactory
    {
        IController Controller
        {
            get;
        }

        /// <summary>
        /// Загружает проигрыватель
        /// </summary>
        ILearningProductPlayer LoadLearningProductPlayer(
            IStudySession StudySession);

        /// <summary>
        /// Создает конвейер для конвертации пакета
        /// </summary>
        IPipeLine GetProductLoader(int TPKindID);

        /// <summary>
        /// Регистрирует плеер в системе для указанного предмета и учебного продукта
        /// </summary>
        void RegisterPlayer(System.Type playerType, int LessonSubKindID, int TPKindID);

        /// <summary>
        /// Удаляет ссылку на существующий плеер
        /// </summary>
        void ClearPlayer(IStudySession session);

        /// <summary>
        /// Возвращает класс, умеющий представить результат завершения учебного занятия.
        /// </summary>
        ISessionResultRenderer GetSessionResultRenderer(IStudySession TPKindID);
    }
}
