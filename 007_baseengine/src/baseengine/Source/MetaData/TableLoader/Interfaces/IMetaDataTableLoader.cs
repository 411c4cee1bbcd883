/*
 * Declares retrieving filtered data from a filter string and a DataTable.
 */
using System;

using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using System.Data;

namespace Campus.BaseEngine.MetaData.TableLoader
{
    public interface IMetaDataTableLoader
    {
        void GetFilteredData(String Filter, DataTable view);
    }
}
