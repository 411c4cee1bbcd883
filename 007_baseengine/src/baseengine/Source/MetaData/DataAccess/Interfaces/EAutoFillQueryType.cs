/*
 * Lists the two autofill query kinds: SQL or DataSet.
 */
namespace Campus.BaseEngine.MetaData.Common
{
    public enum EAutoFillQueryType
    {
        SQL,
        DataSet
    }
}
