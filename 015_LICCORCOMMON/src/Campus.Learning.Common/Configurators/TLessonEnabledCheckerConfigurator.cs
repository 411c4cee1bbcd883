using System;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Common.LessonEnabledChecker
{
    /// <summary>
    /// Конфигуратор проверки доступности занятия и связки дисциплины с заданием
    /// </summary>
    public class TLessonEnabledCheckerConfigurator : IConfigurator
    {
        TController Controller;
        /// <summary>
        /// Создает конфигуратор сервиса проверки доступности
        /// </summary>
        /// <param name="Controller">Контроллер ядра приложения</param>
        public TLessonEnabledCheckerConfigurator(TController Controller)
        {
            // A null controller is rejected here, so Configure can use it without a check.
            ParamMissedException.CheckParam(Controller, "Controller");
            this.Controller = Controller;
        }
        #region IConfigurator Members
        /// <summary>
        /// Осуществляет конфигурирование.
        /// </summary>
        public void Configure()
        {
            try
            {
                // Any failure while resolving the checker service is rethrown as a lesson-enabled
                // configuration error, with the original exception kept as the inner one.
                ILessonEnabledChecker checker = Controller.Services.GetService<ILessonEnabledChecker>();
            }
            catch (Exception E)
            {
                throw new TracedException(rsErrorMessages.LessonEnabledConfigError, E);
            }
        }

        #endregion
    }
}
