using Campus.BaseEngine.MetaData.Data;
using System.Data;
using Campus.BaseEngine.MetaData.Configurators;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Кастомный резольвер для отображения списка связей выбранной сущности
    /// </summary>
    public class TFK_UI_FOREI_FK1_FOREI_MD_KEYPR_CustomResolver : TBaseCustomResolver<TForeignKey>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        internal TFK_UI_FOREI_FK1_FOREI_MD_KEYPR_CustomResolver(NorlavexMetaData dsMetaData) : base(dsMetaData) { }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="dataRow">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        protected override object InternalGetDataSource(TForeignKey dataRow, bool DoLoadRowsFromDB)
        {
            // With a child entity view set, only the foreign keys of that view's entity are
            // offered. Otherwise every foreign key in the KeyProperty table is offered.
            if (dataRow.ChildEntityView != null) return dataRow.ChildEntityView.Entity.GetForeignKeys();
            else return dsMetaData.KeyProperty.GetForeignKeys();
        }
    }
}
