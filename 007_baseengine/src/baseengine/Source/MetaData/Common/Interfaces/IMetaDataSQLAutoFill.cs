/*
 * Declares a factory that creates an IRowAutoFillHandler for a given data row and entity view.
 */
using Campus.BaseEngine.MetaData.TableLoader;
using System.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Common
{
    public interface IMetaDataSQLAutoFill
    {
        IRowAutoFillHandler CreateRowChangeHandler(DataRow row, TEntityView entityView);

    }
}
