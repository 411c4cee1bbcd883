using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Data;
using System.Data;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Базовый кастомный резольвер
    /// </summary>
    /// <typeparam name="RowType">Тип строки, для которой требуется реализация кастомного резольвера</typeparam>
    public abstract class TBaseCustomResolver<RowType> : ICustomResolver where RowType: DataRow
    {
        /// <summary>
        /// DataSet метаданных
        /// </summary>
        protected NorlavexMetaData dsMetaData;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        public TBaseCustomResolver(NorlavexMetaData dsMetaData)
        {
            // A null DataSet is rejected here, so subclasses use dsMetaData without checks.
            ParamMissedException.CheckParam(dsMetaData, "dsMetaData");

            this.dsMetaData = dsMetaData;
        }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="row">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        public object GetDataSource(DataRow row, bool DoLoadRowsFromDB)
        {
            ParamMissedException.CheckParam(row, "row");
            // Rows of any other typed row class are rejected with a TracedException that names the
            // expected type, rather than failing later on a cast.
            if (!(row is RowType))
                throw new TracedException("Ожидалась строка типа '{0}'", typeof(RowType).ToString());

            // Subclasses always receive a non-null row of type RowType.
            return InternalGetDataSource((RowType)row, DoLoadRowsFromDB);
        }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="dataRow">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        protected abstract object InternalGetDataSource(RowType dataRow, bool DoLoadRowsFromDB);
    }
}
