using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.Configurators;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Кастомный резольвер для взаимосвязи параметров с атрибутами
    /// </summary>
    public class TFK_md_Attribute__md_KeyAttribute_CustomResolver : TBaseCustomResolver<TKeyAttributeRow>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        public TFK_md_Attribute__md_KeyAttribute_CustomResolver(NorlavexMetaData dsMetaData)
            : base(dsMetaData) { }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="dataRow">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        protected override object InternalGetDataSource(TKeyAttributeRow dataRow, bool DoLoadRowsFromDB)
        {
            // Offers the attributes of the entity that this key attribute's key property belongs
            // to, so the choice stays within one entity.
            return dataRow.KeyProperty.Entity.GetAttributeRows();
        }
    }
}
