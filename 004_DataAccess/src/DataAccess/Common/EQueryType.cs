namespace Campus.BaseEngine.DataAccess.Common
{
    /// <summary>
    /// Тип запроса.
    /// </summary>
    public enum EQueryType
    {
        /// <summary>
        /// Passed to IObjectsFactory.CreateQueryBuilder to choose the kind of statement a builder
        /// generates.
        /// </summary>
        Select,
        Update,
        Insert,
        Delete
    }
}
