/*
 * Contract that looks up a data object by its string id.
 */
namespace Campus.Learning.UniversalPlayer.Nodes
{
    public interface IAdditionalDataController
    {
        object GetAdditionalData(string additionalDataId);
    }
}
