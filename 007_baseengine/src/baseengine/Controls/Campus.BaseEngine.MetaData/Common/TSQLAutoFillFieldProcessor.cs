using System;
using System.Collections.Generic;

using System.Data;
using System.Text.RegularExpressions;

using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Common
{
    /// <summary>
    /// Процессор обработки выражений типа "DataBase"
    /// </summary>
    public class TSQLAutoFillFieldProcessor : IAutoFillFieldProcessor
    {
        public IDbManager dbManager;
        
        /// <summary>
        /// Метод выделения имен атрибутов, от которых зависимо аттрибут <paramref name="attributeView"/>.
        /// </summary>
        /// <param name="attributeView">Описание атрибута с выражением обработки.</param>
        /// <returns>Список имен атрибутов.</returns>
        public List<string> GetParentFields(NorlavexMetaData.TAttributeView attributeView)
        {
            //detect parents
            List<string> parentFields = new List<string>();
            // Parents are the names that follow "@". For example, "select Name from T where
            // Id=@ParentId" yields ParentId. A name used twice is listed twice.
            foreach (Match macth in Regex.Matches(attributeView.AutoFillQuery, @"@(\w[\w\d_]*)"))
                parentFields.Add(macth.Groups[1].Value);
            return parentFields;
        }

        /// <summary>
        /// Метод устанавки значений согласно выражению <paramref name="attributeView"/>.
        /// </summary>
        /// <param name="row">Строка.</param>
        /// <param name="values">Значения для полей.</param>
        /// <param name="attributeView">Описание атрибута с выражением обработки.</param>
        /// <returns>Результат выполнения выражения.</returns>
        public object Process(DataRow row, Dictionary<string, object> values, NorlavexMetaData.TAttributeView attributeView)
        {
            ParamMissedException.CheckParam(row, "row");
            ParamMissedException.CheckParam(attributeView, "attributeView");
                
            try
            {
                // Every attribute of the entity becomes an "@AppName" parameter, not only those
                // used in the query. So values and the row's table must both contain every
                // AppName, or the lookup throws.
                TParamInfo[] prms = new TParamInfo[attributeView.AttributeRow.Entity.GetAttributeRows().Length];
                int i = 0;
                foreach (NorlavexMetaData.TAttributeRow attributeRow in attributeView.AttributeRow.Entity.GetAttributeRows())
                {
                    prms[i] = new TParamInfo("@" + attributeRow.AppName, values[attributeRow.AppName], row.Table.Columns[attributeRow.AppName].DataType, 0);
                    i++;
                }

                // The query runs on the database registered under the entity's database name, and
                // its scalar result becomes the field value.
                return dbManager[attributeView.AttributeRow.Entity.Database.DatabaseName].ExecuteScalar(attributeView.AutoFillQuery, prms);
            }
            catch (Exception e)
            {
                throw new TracedException("При обработке данных для поля '{0}' произошла ошибка.", attributeView.ShortName, e);
            }

        }
    }
}
