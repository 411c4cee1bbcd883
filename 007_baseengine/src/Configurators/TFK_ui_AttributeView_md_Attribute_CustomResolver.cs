using Campus.BaseEngine.MetaData.Data;
using System.Data;
using Campus.BaseEngine.MetaData.Configurators;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Кастомный резольвер для отображения списка атрибутов выбранной сущности
    /// </summary>
    public class TFK_ui_AttributeView_md_Attribute_CustomResolver : TBaseCustomResolver<TAttributeView>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        internal TFK_ui_AttributeView_md_Attribute_CustomResolver(NorlavexMetaData dsMetaData) : base(dsMetaData) { }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="dataRow">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        protected override object InternalGetDataSource(TAttributeView dataRow, bool DoLoadRowsFromDB)
        {
            // Offers the attributes of the entity behind this attribute view's entity view. Both
            // parent rows must exist.
            return dataRow.EntityView.Entity.GetAttributeRows();
        }
    }
}
