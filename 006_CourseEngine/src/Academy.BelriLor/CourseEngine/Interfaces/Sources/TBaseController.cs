/*
 * Holds the shared state of a controller: a service collection created in the constructor, a
 * name-to-DataSet dictionary created on first use, and a settable base path. Initialize is virtual
 * and empty, so subclasses put their own setup there.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Класс контроллера
    /// </summary>
    public class TBaseController : IController
    {
        #region IController Members

        /// <summary>
        /// Коллекция сервисов
        /// </summary>
        private IServiceCollection _Services;
        public IServiceCollection Services
        {
            get
            {
                if (_Services == null)
                {
                    _Services = new TServiceCollection();
                }
                return _Services;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TBaseController ()
        {
            // The collection is created here, before any caller reads Services, so the null check
            // in the getter only acts as a fallback.
            _Services = new TServiceCollection ();
        }

        /// <summary>
        /// Датасэты, к которым цепляются классы
        /// </summary>
        private Dictionary<String, DataSet> _DataSets;
        public Dictionary<String, DataSet> DataSets
        {
            get
            {
                if (_DataSets == null)
                {
                    // Created on first access. Every caller gets the same dictionary, and its keys
                    // are compared case-sensitively.
                    _DataSets =  new Dictionary<String, DataSet>();
                }
                return _DataSets;
            }
        }

        /// <summary>
        /// Iniytialyze service
        /// </summary>
        public virtual void Initialize ()
        {
        }

        /// <summary>
        /// Полный путь к файлу конфигурации
        /// </summary>
        public String ApplicationBasePath
        {
            // There is no default value, so this stays null until a caller sets it.
            get;
            set;
        }
        
        #endregion
    }
}
