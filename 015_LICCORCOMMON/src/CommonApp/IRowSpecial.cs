using System.Data;

namespace Campus.Learning.Special
{
    /// <summary>
    /// Защита строк результатов обучения: поля строки хранятся зашифрованными в ее колонке Hash.
    /// </summary>
    public interface IRowSpecial
    {
        /// <summary>
        /// Зашифровать поля строки в колонку hashColumn.
        /// </summary>
        void Save(DataRow row, DataColumn hashColumn, string key);

        /// <summary>
        /// Восстановить поля строки из колонки hashColumn.
        /// </summary>
        void Restore(DataRow row, DataColumn hashColumn, string key);
    }
}
