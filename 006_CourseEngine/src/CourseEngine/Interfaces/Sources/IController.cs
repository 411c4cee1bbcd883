using System;
using System.Collections.Generic;
using System.Data;


namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Внутренний интерфейс контроллера
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Датасэты, к которым цепляются классы
        /// </summary>
        Dictionary<String, DataSet> DataSets { get; }

        /// <summary>
        /// Коллекция сервисов
        /// </summary>
        IServiceCollection Services { get; }

        /// <summary>
        /// Полный путь к файлу конфигурации
        /// </summary>
        String ApplicationBasePath { get; set; }
    }
}
