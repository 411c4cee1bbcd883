using System;

namespace Campus.BaseEngine.DataAccess
{
    /// <summary>
    /// One condition made of two arguments and a condition string, rendered by
    /// GenerateConditionText.
    /// </summary>
    public interface IQueryCondition
    {
        /// <summary>
        /// Первый аргумент условия.
        /// </summary>
        Object Arg1 { get; set; }

        /// <summary>
        /// Второй аргумент условия.
        /// </summary>
        Object Arg2 { get; set; }

        /// <summary>
        /// Условие.
        /// </summary>
        String Condition { get; set; }

        /// <summary>
        /// Сформировать текст условия.
        /// </summary>
        string GenerateConditionText();
    }
}
