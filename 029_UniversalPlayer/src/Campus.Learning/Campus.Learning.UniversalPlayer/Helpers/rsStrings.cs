namespace Campus.Learning.UniversalPlayer.Helpers
{
    /// <summary>
    /// Строки плеера под именем Helpers.rsStrings, которым их называют элементы управления плееров:
    /// те же ресурсы Campus.Learning.UniversalPlayer.rsStrings.
    /// </summary>
    internal class rsStrings : Campus.Learning.UniversalPlayer.rsStrings
    {
    }
}
