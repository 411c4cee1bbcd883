/*
 * Translates DataSet table and column names into database names and query flags, using the
 * metadata set passed to the constructor. Each override finds the entity whose AppName equals the
 * table name and, for columns, the attribute whose AppName equals the column name. Whenever a
 * lookup misses, the base builder's behaviour is used instead.
 */
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Data;
using System.Data;

namespace Campus.BaseEngine.MetaData.DataAccess
{
    public class TMetaDataTableAdapterBuilder : TDbTableAdapterBuilder
    {
        /// <summary>
        /// Set once by the constructor and exposed only through the read-only property.
        /// </summary>
        private NorlavexMetaData _dsMetaData;
        public NorlavexMetaData dsMetaData
        {
            get { return _dsMetaData; }
        }
        public TMetaDataTableAdapterBuilder(NorlavexMetaData dsMetaData)
        {
            ParamMissedException.CheckParam(dsMetaData,
                "TMetaDataTableAdapterBuilder.ctor", "dsMetaData");
            _dsMetaData = dsMetaData;
        }
        protected override string GetDBColumnName(DataColumn column)
        {
            ParamMissedException.CheckParam(column,
                "GetDBColumnName", "column");
            // A table with no matching entity keeps the base column naming.
            NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(column.Table.TableName);
            if (entity == null)
            {
                return base.GetDBColumnName(column);
            }

            // A column with no matching attribute also falls back to the base naming.
            NorlavexMetaData.TAttributeRow attribute = entity.GetAttributeByAppName(column.ColumnName);
            if (attribute == null)
            {
                return base.GetDBColumnName(column);
            }
            return attribute.DBName;
        }

        protected override string GetDBTableName(DataTable Table)
        {
            ParamMissedException.CheckParam(Table,
                "GetDBTableName", "Table");
            NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(Table.TableName);
            if (entity == null)
            {
                return base.GetDBTableName(Table);
            }

            // For an entity with SchemaName "s" and DBName "t" this gives "[s].[t]". Brackets
            // inside the names are not escaped.
            return "[" + entity.SchemaName + "].[" + entity.DBName + "]";
        }

        protected override bool DoNotUseInQuery(DataColumn column)
        {
            ParamMissedException.CheckParam(column,
                "GetDBColumnName", "column");
            NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(column.Table.TableName);
            if (entity == null)
            {
                return base.DoNotUseInQuery(column);
            }

            NorlavexMetaData.TAttributeRow attribute = entity.GetAttributeByAppName(column.ColumnName);
            if (attribute == null)
            {
                return base.DoNotUseInQuery(column);
            }

            // An unset flag also defers to the base, so only an explicit metadata value overrides
            // it.
            if (attribute.IsDoNotUseInQueryNull())
            {
                return base.DoNotUseInQuery(column);
            }

            return attribute.DoNotUseInQuery;
        }
    }
}
