namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Интерфейс конфигуратора
    /// </summary>
    public interface IConfigurator
    {
        /// <summary>
        /// Процедура конфигурирования
        /// </summary>
        void Configure ();
    }
}
