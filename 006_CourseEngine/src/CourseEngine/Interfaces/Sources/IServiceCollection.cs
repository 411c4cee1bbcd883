using System;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Интерфейс коллекции сервисов
    /// </summary>
    public interface IServiceCollection
    {
        /// <summary>
        /// Получить сервис по типу
        /// </summary>
        /// <typeparam name="ServiceType">Тип запрашиваемого сервиса</typeparam>
        /// <returns></returns>
        ServiceType GetService<ServiceType> ();
        /// <summary>
        /// Регистрация сервиса в коллекции
        /// </summary>
        /// <param name="ServiceInterface">Интерфейс сервиса</param>
        /// <param name="ServiceObject">Объект сервиса</param>
        /// <returns>Объект сервиса</returns>
        object RegisterService ( Type ServiceInterface, object ServiceObject );

        /// <summary>
        /// Раствор методов сервиса из коллекции
        /// </summary>
        /// <param name="ServiceInterface">Интерфейс сервиса</param>
        void UnRegisterService ( Type ServiceInterface );

        /// <summary>
        /// Наличие сервиса в коллекции
        /// </summary>
        /// <param name="type">Имя интерфейса сервиса</param>
        /// <returns></returns>
        bool ContainsService ( Type type );

        /// <summary>
        /// Получить сервис по типу
        /// </summary>
        /// <param name="type">Тип запрашиваемого сервиса</param>
        /// <returns></returns>
        object GetService ( Type type );
    }
}
