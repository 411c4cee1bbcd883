/*
 * Declares a row-based data source lookup that IDataSourceResolver.RegisterCustomResolver attaches
 * to a key property.
 */
using System;
using System.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.DataAccess;

namespace Campus.BaseEngine.MetaData.Common
{
    public interface  ICustomResolver
    {
        Object GetDataSource(DataRow row, Boolean DoLoadRowsFromDB);

    }
}
