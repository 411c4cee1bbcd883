using Campus.BaseEngine.MetaData.Data;
using System.Data;
using Campus.BaseEngine.MetaData.Configurators;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Кастомный резольвер для настройки описания детали связи элемента меню, исключая текущий элемент
    /// </summary>
    public class TFK3_CommandButton_CustomResolver : TBaseCustomResolver<TCommandButtonRow>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        public TFK3_CommandButton_CustomResolver(NorlavexMetaData dsMetaData)
            : base(dsMetaData) { }

        /// <summary>
        /// Метод, который возвращает DataSource для контрола или детали
        /// </summary>
        /// <param name="dataRow">Строка данных, для которой требуется определить DataSource</param>
        /// <param name="DoLoadRowsFromDB">Признак того, что необходимо загружать данные из БД</param>
        /// <returns>Возвращает DataSource для контрола или детали</returns>
        protected override object InternalGetDataSource(TCommandButtonRow dataRow, bool DoLoadRowsFromDB)
        {
            string filter = "";
            // The row's own ID is excluded so a button cannot point at itself. Candidates share
            // its EntityViewID or, like it, have none, e.g. EntityViewID='7' AND CommandButtonID
            // <>'12'.
            if (dataRow.IsEntityViewIDNull()) filter = "EntityViewID is null"+" " + " AND CommandButtonID <>'" + dataRow.CommandButtonID + "'";
            else filter = "EntityViewID='" + dataRow.EntityViewID + "' AND CommandButtonID <>'" + dataRow.CommandButtonID + "'";
            // The view is built over the row's own table with current rows only, so later edits to
            // that table show up in the list.
            return new DataView(dataRow.Table, filter, "", DataViewRowState.CurrentRows);
        }
    }
}
