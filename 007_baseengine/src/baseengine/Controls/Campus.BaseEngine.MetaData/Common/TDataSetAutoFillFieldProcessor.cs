/*
 * Evaluates a DataSet-style expression against the values a row would have after a pending change,
 * and finds which sibling attributes an expression refers to. GetParentFields scans the expression
 * text for the names of the entity's attributes. Process builds a detached copy of the row with
 * the new values and evaluates the expression on it with System.Data's own expression engine.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Text.RegularExpressions;

using Campus.BaseEngine.MetaData.Data;

using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Common
{
    /// <summary>
    /// Процессор обработки выражений типа "DataSet"
    /// </summary>
    public class TDataSetAutoFillFieldProcessor : IAutoFillFieldProcessor
    {
        /// <summary>
        /// Метод выделения имен атрибутов, от которых зависимо аттрибут <paramref name="attributeView"/>.
        /// </summary>
        /// <param name="attributeView">Описание атрибута с выражением обработки.</param>
        /// <returns>Список имен атрибутов.</returns>
        public List<string> GetParentFields(NorlavexMetaData.TAttributeView attributeView)
        {
            //detect parents
            List<string> ParentFields = new List<string>();
            // An attribute counts as a parent when its AppName appears as a whole word. For
            // example, with attributes Price, Qty and PriceTotal and the expression "Price * Qty",
            // only Price and Qty match, because "PriceTotal" is not bounded by non-word
            // characters.
            foreach (NorlavexMetaData.TAttributeRow attributeRow in attributeView.AttributeRow.Entity.GetAttributeRows())
                if (Regex.IsMatch(attributeView.AutoFillQuery, @"([^\w\d_]|^)" + attributeRow.AppName + @"([^\w\d_]|$)"))
                    ParentFields.Add(attributeRow.AppName);
            return ParentFields;
        }

        /// <summary>
        /// Метод устанавки значений согласно выражению <paramref name="attributeView"/>.
        /// </summary>
        /// <param name="row">Строка из DataSet.</param>
        /// <param name="values">Значения для полей.</param>
        /// <param name="attributeView">Описание атрибута с выражением обработки.</param>
        /// <returns>Результат выполнения выражения.</returns>
        public object Process(DataRow row, Dictionary<string, object> values, NorlavexMetaData.TAttributeView attributeView)
        {
            ParamMissedException.CheckParam(row, "row");
            ParamMissedException.CheckParam(attributeView, "attributeView");

            try
            {
                string Filter = "";
                foreach (DataColumn PKColumn in row.Table.PrimaryKey)
                {
                    string sValue = "";
                    if (row[PKColumn] == DBNull.Value)
                        sValue = "null";
                    else
                    {
                        sValue = values[PKColumn.ColumnName].ToString();
                        if (!(row[PKColumn] is Int32))
                            sValue = "'" + sValue.Replace("'", "''") + "'";
                    }
                    Filter += (Filter == "" ? "" : " AND ") + PKColumn.ColumnName + "=" + sValue;
                }

                // Clone copies the schema only, so the evaluation never touches the caller's table
                // or its rows.
                DataTable oTable = row.Table.Clone();
                foreach (DataColumn oColumn in oTable.Columns)
                {
                    // Computed columns would ignore assigned values and read-only columns would
                    // reject them, so both are cleared to let every column hold the supplied
                    // value.
                    oColumn.Expression = "";
                    oColumn.ReadOnly = false;
                }
                DataRow oRow = oTable.NewRow();
                // A supplied value wins and a supplied null becomes DBNull. Columns missing from
                // values, or every column when values is null, keep the original row's current
                // value. oRow stays detached from oTable.
                foreach (DataColumn oColumn in row.Table.Columns)
                    oRow[oColumn.Ordinal] = values != null && values.ContainsKey(oColumn.ColumnName) ? (values[oColumn.ColumnName] ?? DBNull.Value) : row[oColumn];

                // DataExpression is the internal System.Data type that parses
                // DataColumn.Expression syntax. It is reached through reflection, constructed with
                // the cloned table and the expression text, then asked to Evaluate the detached
                // row in its Default version.
                Type oExpressionType = typeof(DataRow).Assembly.GetType("System.Data.DataExpression");
                object expression = Activator.CreateInstance(oExpressionType, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { oTable, attributeView.AutoFillQuery }, null);
                return oExpressionType.InvokeMember("Evaluate", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, expression, new object[] { oRow, DataRowVersion.Default });
            }
            catch (Exception e)
            {
                // Any failure, including a parse error in the expression, surfaces as a
                // TracedException naming the attribute's ShortName.
                throw new TracedException("При обработке данных для поля '{0}' произошла ошибка.", attributeView.ShortName);
            }

        }
    }
}
