/*
 * Declares how data sources are found for entity rows, entity views and foreign-key relations,
 * alongside a DataSets list and an AddDataSet method. Custom resolvers can be registered for a key
 * property.
 */
using System;
using System.Collections.Generic;

using System.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Common
{
    public interface IDataSourceResolver
    {
        List<DataSet> DataSets { get;}

        Object GetDataSource(TEntityRow entity);

        Object GetDataSourceForRelation(TForeignKey key, DataRow row, Boolean DoLoadFromDB);       
        
        Object GetDataSource(TEntityRow tEntityRow, Boolean DoLoadRowsFromDB, TKeyPropertyRow keyPropertyRow, DataRow row);

        Object GetDataSource(TEntityView entityView, Boolean DoLoadRowsFromDB, TKeyPropertyRow keyPropertyRow, DataRow row);

        Object GetDataSource(TEntityRow EntityRow, TEntityView entityView, Boolean DoLoadRowsFromDB, TKeyPropertyRow keyPropertyRow, DataRow row);

        void RegisterCustomResolver(TKeyPropertyRow key, ICustomResolver customResolver);

        void AddDataSet(DataSet dataSet);

        /// <summary>
        /// Sources come back typed as Object, so this is the way to read one as a DataTable.
        /// </summary>
        DataTable GetDataTable(Object source);

    }
}
