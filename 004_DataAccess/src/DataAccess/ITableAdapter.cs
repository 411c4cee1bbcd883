using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Exceptions;

namespace Campus.BaseEngine.DataAccess
{
    #region ITableAdapter
    /// <summary>
    /// Binds one DataTable to a database through a DataAdapter. TDbTableAdapterBuilder generates
    /// its commands and then sets IsInitialized.
    /// </summary>
    public interface ITableAdapter
    {

        /// <summary>
        /// Если значение true,
        /// отображаем в элементе управления значения
		/// вещественного AcceptChangesDuringFill столбца в
		/// любом столбце DataColumn.AutoIncrementStep, установленном
		/// в делегатной таблице.  Если этот атрибут равен false, попытка
		/// переносит вещественное значение, в то время как делегат таблица
		/// столбец, независимо от столбца DataColumn.AutoIncrementStep,
		/// не выполняет.  
		/// </summary>
        Boolean AcceptChangesDuringFill { get; set; }

        /// <summary>
        /// Если значение true,
        /// отображаем в элементе управления значения
		/// вещественного AcceptChangesDuringUpdate столбца в
		/// любом столбце DataColumn.AutoIncrementStep, установленном
		/// в делегатной таблице.  Если этот атрибут равен false, попытка
		/// переносит вещественное значение, в то время как делегат таблица
		/// столбец, независимо от столбца DataColumn.AutoIncrementStep,
		/// не выполняет.  
		/// </summary>
        Boolean AcceptChangesDuringUpdate { get; set; }

        /// <summary>
        /// Обновить или нет обьект таблицы данных обработан от
        /// ошибок типа ConstraintException.  Возможно значение false
		/// значение параметра по умолчанию, а также обрабатывает значение true
		/// значение параметра, что является обновить во все рядов, даже
		/// когда ошибка отличается ConstraintException.  
		/// </summary>
        Boolean ContinueUpdateOnError { get; set; }

        /// <summary>
        /// База к которой привязан адаптер.
        /// </summary>
        TDbDataBase DataBase { get; set; }

        /// <summary>
        /// Загрузка данных из источника данных.
        /// </summary>
        /// <param name="Filter">Фильтр.</param>
        DataRow[] Fill(String Filter, String Sort);

        /// <summary>
        /// Загрузка данных из источника данных.
        /// </summary>
        DataRow[] Fill(DataColumn[] Fields, Object[] Values);

        /// <summary>
        /// Определяет какое действие случилось, когда выборочная операция, которая
		/// прибыл исходя из источника данных возвращает установки или схемы, которая
		/// не отвечает конфигурации делегатной таблицы, используя определенный
		/// свойства FillLoadOption.
		/// Если FillLoadOption имеет значение PreserveChanges, затем делегат
		/// MissingSchemaAction  принимает, как будто бы определенный делегат
		/// MissingSchemaAction.Add.  Используйте значение OverwriteChanges поэтому
		/// свойство действительно применяется значение MissingSchemaAction.  
		/// </summary>
        LoadOption FillLoadOption { get; set; }

        /// <summary>
        /// Признак инициализации адаптера.
        /// </summary>
        Boolean IsInitialized { get; set; }

        /// <summary>
        /// Таблица только для чтения.
        /// </summary>
        Boolean IsReadOnly { get; set; }

        /// <summary>
        /// Обновлять запись после обновления или записи новой информации
		/// исходный источник или ищете только для чтения добавление нового
		/// информация в таблицу.
		/// Установка этого свойства связывает параметры ADO.NET к свойствам
		/// этой записи.
        /// </summary>
        Boolean IsRefreshAfterChange { get; set; }

        /// <summary>
        /// Определяет какое действие случается, когда DataTable.Fill или DataTable.Update или 
        /// немедленно обновление процесса, выгрузка из XML встречается нестыкуемая таблица 
        /// изображение или контроль доступа отчета.
        /// </summary>
        MissingMappingAction MissingMappingAction { get; set; }

        /// <summary>
        /// Таблица
        /// </summary>
        DataTable Table { get; set; }

        /// <summary>
        /// Обновление данных в таблице.
        /// </summary>
        void Update(DataRow[] rows);
        /// <summary>
        /// For writable tables, BuildAdapter sets the adapter's AcceptChangesDuringUpdate to false,
        /// so rows keep their RowState after the adapter writes.
        /// </summary>
        void Update(DataRow row);
        /// <summary>
        /// Read-only tables get no change commands. When IsRefreshAfterChange is set, insert and
        /// update commands end with a SELECT that writes stored values back through InputOutput
        /// parameters.
        /// </summary>
        void Update();

        DataRow[] Fill(String Filter);
    }
    #endregion
}
