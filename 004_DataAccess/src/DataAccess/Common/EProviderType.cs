namespace Campus.BaseEngine.DataAccess.Common
{
    /// <summary>
    /// Тип провайдера подключений.
    /// </summary>
    public enum EProviderType
    {
        SqlClient,
        /// <summary>
        /// Oracle is a listed value, but TDbManager rejects it as a provider that is not
        /// implemented.
        /// </summary>
        OleDbClient,
        Oracle
    }
}
