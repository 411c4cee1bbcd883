using System;
using System.Data.SqlClient;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Resources;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.Utils;
using System.Collections.Generic;

namespace Campus.BaseEngine.DataAccess
{
    /// <summary>
    /// Collects the parts of one statement and renders them with GenerateQuery.
    /// TDbTableAdapterBuilder fills Fields with Values, and ConditionFields with ConditionValues,
    /// as pairs matched by index.
    /// </summary>
    public interface IQueryBuilder
    {
        /// <summary>
        /// Условие запроса.
        /// </summary>
        TDbQueryCondition Condition { get; }

        /// <summary>
        /// Имя обслуживаемой таблицы.
        /// </summary>
        String DBEntityName { get; set; }
        
        /// <summary>
        /// Сформировать текст запроса.
        /// </summary>
        string GenerateQuery(); 

        /// <summary>
        /// Поля GROUP BY.
        /// </summary>
        List<String> GroupByFields { get; }

        /// <summary>
        /// Поля ORDER BY.
        /// </summary>
        List<String> OrderByFields { get; } 
        
        /// <summary>
        /// Тип запроса
        /// </summary>
        EQueryType QueryType { get; set; } 

        /// <summary>
        /// Поля запроса.
        /// </summary>
        List<String> Fields { get; }

        /// <summary>
        /// Значения полей запросов.
        /// </summary>
        List<String> Values { get; }

        /// <summary>
        /// Поля условия запроса.
        /// </summary>
        List<String> ConditionFields { get; }

        /// <summary>
        /// Значения полей условия запроса.
        /// </summary>
        List<String> ConditionValues { get; }
    }
}
