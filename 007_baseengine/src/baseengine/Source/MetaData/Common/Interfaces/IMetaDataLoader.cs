/*
 * Declares loading metadata into, and saving it from, a caller-supplied NorlavexMetaData instance.
 */
using Campus.BaseEngine.MetaData.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Common
{
    public interface IMetaDataLoader
    {
        void LoadMetaData(NorlavexMetaData dsMetaData);

        void SaveMetaData(NorlavexMetaData dsMetaData);

    }
}
