using System;
using System.Data.SqlClient;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Resources;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.Utils;
using System.Data.OleDb;

namespace Campus.BaseEngine.DataAccess
{
    /// <summary>
    /// Registry of named databases. Each name is registered once and can be looked up by name or by
    /// position.
    /// </summary>
    public interface IDbManager
    {
        /// <summary>
        /// In TDbManager, this overload picks the default builder for the provider. The next one
        /// takes a caller-supplied builder, which must not be null.
        /// </summary>
        IDataBase AddDataBase(String DataBaseName, EProviderType ProviderType, String ConnectionString);
        IDataBase AddDataBase(String DataBaseName, EProviderType ProviderType, String ConnectionString, ITableAdapterBuilder TableAdapterBuilder);

        /// <summary>
        /// Проверяет наличие источника данных по строке подключения.
        /// </summary>
        /// <param name="ConnectionString">Строка подключения.</param>
        /// <param name="ProviderType">Тип провайдера подключений.</param>
        void CheckConnection(String ConnectionString, EProviderType ProviderType);

        /// <summary>
        /// Количество БД.
        /// </summary>
        Int32 DataBaseCount { get; }

        /// <summary>
        /// Доступ к БД по имени.
        /// </summary>
        IDataBase this[String DataBaseName] { get; }

        /// <summary>
        /// Доступ к БД по индексу.
        /// </summary>
        IDataBase this[Int32 Index] { get; }

        /// <summary>
        /// Содердерживает ли менеджер БД указанную БД.
        /// </summary>
        /// <param name="DataBaseName">Имя БД.</param>
        /// <returns>True если БД с указанным именем обслуживается менеджером.</returns>
        bool Contains(string DataBaseName);

        /// <summary>
        /// Удаляет БД из менеджера.        
        /// </summary>
        /// <param name="DataBaseName">Имя удаляемой БД.</param>
        void RemoveDataBase(string DataBaseName);
    }
}
