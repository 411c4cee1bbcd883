/*
 * Works out the next protocol document number by asking the progress register database for the
 * highest existing number plus one.
 */
using System;
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common.Evaluators;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Common.TableLoaders
{
    public class TProtocolLoader: TTableLoader, IProtocolLoader
    {
        public TProtocolLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager): base(table, dataLoader, dbManager) { }

        #region IProtocolLoader Members

        public int GetLastDocNumber()
        {
            try
            {
                // Docnumber is cast to int before max, so numbers are compared as numbers. With 41
                // as the highest, this returns 42; an empty Protocol table gives 1.
                return (int)dbManager["dbProgressRegister"].ExecuteScalar("select isNull(max(cast(Docnumber as int)), 0) + 1 from Protocol");
            }
            catch (Exception ex)
            {
                // Any database or cast failure is rethrown as a TracedException carrying the
                // localized message, with the original kept as the inner exception.
                throw new TracedException(rsErrorMessages.GetLastDocNumberError, ex);
            }
        }

        #endregion
    }
}
