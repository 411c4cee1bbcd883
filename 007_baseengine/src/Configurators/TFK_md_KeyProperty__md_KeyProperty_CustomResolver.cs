using Campus.BaseEngine.MetaData.Data;
using System.Data;
using Campus.BaseEngine.MetaData.Configurators;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Кастомный резольвер для связи полей сущностей.
    /// </summary>
    public class TFK_md_KeyProperty__md_KeyProperty_CustomResolver : TBaseCustomResolver<TKeyPropertyRow>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        public TFK_md_KeyProperty__md_KeyProperty_CustomResolver(NorlavexMetaData dsMetaData)
            : base(dsMetaData) { }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="dataRow">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        protected override object InternalGetDataSource( TKeyPropertyRow dataRow, bool DoLoadRowsFromDB)
        {
            // The row serves only to reach its table. Every row gets the same list: the current
            // rows with KeyPropertyTypeID = 1.
            return new DataView(dataRow.Table, "KeyPropertyTypeID = 1", "", DataViewRowState.CurrentRows);
        }
    }
}
