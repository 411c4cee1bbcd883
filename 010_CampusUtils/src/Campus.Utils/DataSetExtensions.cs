using System.Data;

namespace Campus.BaseEngine.Utils
{
    /// <summary>
    /// Расширения DataSet
    /// </summary>
    public static class DataSetExtensions
    {
        /// <summary>
        /// Набор данных как типизированный DataSet T
        /// </summary>
        public static T As<T>(this DataSet ds) where T : DataSet
        {
            return (T)ds;
        }
    }
}
