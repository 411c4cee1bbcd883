using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Базовый класс коллекции сервисов
    /// </summary>
    public class TServiceCollection : IServiceCollection
    {
        #region IServiceCollection Members

        /// <summary>
        /// Список сервисов
        /// </summary>
        private Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Получить сервис по типу
        /// </summary>
        /// <typeparam name="ServiceType">Тип сервиса</typeparam>
        /// <returns></returns>
        public ServiceType GetService<ServiceType> ()
        {
            // Missing services throw here, while the non-generic GetService returns null for the
            // same case. A registered object that does not match ServiceType fails the cast with
            // InvalidCastException.
            if ( services.ContainsKey ( typeof(ServiceType) ) )
                return ( ServiceType )services[ typeof( ServiceType ) ];
            throw new TracedException ( rsErrorMessages.ServiceNotImplemented, typeof ( ServiceType ).Name );
        }

        /// <summary>
        /// Регистрация сервиса в коллекции
        /// </summary>
        /// <param name="ServiceInterface">Интерфейс сервиса</param>
        /// <param name="ServiceObject">Объект сервиса</param>
        /// <returns>object</returns>
        public object RegisterService ( Type ServiceInterface, object ServiceObject )
        {
            ParamMissedException.CheckParam ( ServiceObject, "ServiceObject" );
            ParamMissedException.CheckParam ( ServiceInterface, "ServiceInterface" );

            // Dictionary.Add throws on a second registration of the same interface. Call
            // UnRegisterService first to replace a service.
            services.Add ( ServiceInterface, ServiceObject );

            // Returns the same object so callers can register and keep the instance in one
            // expression.
            return ServiceObject;
        }

        /// <summary>
        /// Раствор методов сервиса из коллекции
        /// </summary>
        /// <param name="ServiceInterface">Интерфейс сервиса</param>
        public void UnRegisterService ( Type ServiceInterface )
        {
            // Removing an interface that was never registered does nothing.
            services.Remove ( ServiceInterface );
        }

        /// <summary>
        /// Наличие сервиса в коллекции
        /// </summary>
        /// <param name="type">Имя интерфейса сервиса</param>
        /// <returns></returns>
        public bool ContainsService ( Type type )
        {
            return services.ContainsKey ( type );
        }

        /// <summary>
        /// Получить сервис по типу
        /// </summary>
        /// <param name="ServiceType">Тип сервиса</param>
        /// <returns></returns>
        public object GetService ( Type ServiceType )
        {
            // Returns null rather than throwing, unlike GetService<ServiceType>.
            if ( services.ContainsKey ( ServiceType ) )
                return services[ ServiceType ];
            return null;
        }
        #endregion
    }
}
