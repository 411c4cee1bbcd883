/*
 * Turns per-database metadata into ADO.NET DataSets: for each database row it reuses a
 * caller-supplied DataSet with the same name or creates one, then fills it in a fixed order. The
 * order is tables and columns, primary keys, unique constraints, parent relations with their
 * lookup columns, and finally expression columns, each step relying on what the previous ones
 * created. Constraint checking is switched off during the build and restored afterwards, so
 * constraint violations surface only at the end and are reported with the row errors collected
 * from every table. Each table whose entity asks for a generated data table also gets a
 * metadata-driven table loader in the shared loaders manager.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.TableLoader;
using Campus.BaseEngine.DataAccess;

namespace Campus.BaseEngine.MetaData.Common
{
    public class TMetaDataDataSetBuilder : IDataSetBuilder
    {
        #region Class-specific variables and properties

        /// <summary>
        /// Metadata source; its Database rows drive BuildDataSets and each row's entities drive
        /// every Build step.
        /// </summary>
        NorlavexMetaData dsMetaData;    // Данные для построения набора данных
        /// <summary>
        /// Receives a TMetaDataTableLoader per generated table; it is also handed to each loader.
        /// </summary>
        IDataLoadersManager dataLoadersManager; // Загрузчики таблиц
        /// <summary>
        /// Not used by the build itself; it is passed to every table loader created here.
        /// </summary>
        IDbManager dbManager; // Менеджер БД
        /// <summary>
        /// Passed to every table loader created here.
        /// </summary>
        IServiceProvider serviceProvider; // Для получения зависимостей

        #endregion

        #region Initialization and Destruction

        /// <summary>
        /// dsMetaData, dbManager and serviceProvider are checked for null; dataLoadersManager is
        /// stored as given.
        /// </summary>
        public TMetaDataDataSetBuilder(NorlavexMetaData dsMetaData, IDataLoadersManager dataLoadersManager, IDbManager dbManager
            , IServiceProvider serviceProvider)
        {
            ParamMissedException.CheckParam(dsMetaData, "dsMetaData");
            ParamMissedException.CheckParam(serviceProvider, "serviceProvider");
            ParamMissedException.CheckParam(dbManager, "dbManager");

            this.dsMetaData = dsMetaData;
            this.dataLoadersManager = dataLoadersManager;
            this.dbManager = dbManager;
            this.serviceProvider = serviceProvider;
        }

        #endregion

        #region IDataSetBuilder Members

        /// <summary>
        /// Returns one DataSet per database row, in metadata order; names found in dataSets are
        /// reused and their existing tables and columns are extended, while other databases get a
        /// new DataSet. Newly created sets are not added to the dictionary.
        /// </summary>
        public System.Data.DataSet[] BuildDataSets(Dictionary<string, System.Data.DataSet> dataSets)
        {
            // The capacity matches the database count because exactly one set is added per
            // database unless an exception aborts the loop.
            List<System.Data.DataSet> result = new List<System.Data.DataSet>(dsMetaData.Database.Rows.Count);
            System.Data.DataSet ds;

            foreach (NorlavexMetaData.TDatabaseRow database in dsMetaData.Database)
            {
                try
                {
                    ds = null;
                    if (dataSets.ContainsKey(database.DatabaseName))
                    {
                        ds = dataSets[database.DatabaseName];
                    }
                    else
                    {
                        ds = new System.Data.DataSet(database.DatabaseName);
                    }
                    // Any failure while building one database stops the whole call; sets built for
                    // earlier databases are not returned.
                    BuildDataSet(ds, database);

                    result.Add(ds);
                }
                catch (Exception e)
                {
                    // Wraps the failure with the database name so the caller can tell which
                    // database failed.
                    throw new TracedException(rsErrors.BuildDataSetError, database.DatabaseName, e);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Builds one DataSet in place. The Build steps must keep their order: relations need the
        /// parents' primary keys, and expression columns may refer to relations through Parent(...)
        /// syntax.
        /// </summary>
        private void BuildDataSet(System.Data.DataSet dataSet, NorlavexMetaData.TDatabaseRow database)
        {
            ParamMissedException.CheckParam(dataSet, "dataSet");
            ParamMissedException.CheckParam(database, "database");

            // Remember the caller's EnforceConstraints setting so it can be restored whatever
            // happens below.
            bool bSaveEC = dataSet.EnforceConstraints;

            try
            {
                try
                {
                    // With constraints off, adding keys and relations to tables that already hold
                    // rows does not fail midway; the rows are checked once when the setting is
                    // restored.
                    dataSet.EnforceConstraints = false;
                    dataSet.BeginInit();
                    BuildTables(dataSet, database);
                    BuildPrimaryKeys(dataSet, database);
                    BuildConstraints(dataSet, database);
                    BuildRelations(dataSet, database);
                    BuildExpressionColumns(dataSet, database);

                    System.Data.DataTable table;

                    // Runs after all tables exist, so every entity with DoGenerateDataTable has a
                    // table here.
                    foreach (NorlavexMetaData.TEntityRow entity in database.GetEntityRows())
                    {
                        // Добавляем загрузчик только для тех таблиц, для которых необходимо
                        // автоматически создавать таблицу данных
                        if (entity.DoGenerateDataTable)
                        {
                            table = dataSet.Tables[entity.AppName];
                            // The check stops a reused DataSet from getting a second loader for
                            // the same table on a repeated build.
                            if (!dataLoadersManager.Contains(table))
                            {
                                dataLoadersManager.RegisterLoader(table, new TMetaDataTableLoader(table, dataLoadersManager, dbManager, entity, serviceProvider));
                            }
                        }
                    }
                }
                catch (System.Data.ConstraintException ex)
                {
                    // A constraint violation raised during the build is reported with the
                    // DataSet's error text.
                    throw new Exception(TExceptionTextBuilder.GetDataSetErrors(dataSet), ex);
                }
                finally
                {
                    dataSet.EndInit();
                    // Restoring EnforceConstraints to true makes ADO.NET validate all existing
                    // rows, which can throw a ConstraintException here, outside the inner catch.
                    dataSet.EnforceConstraints = bSaveEC;
                }
            }
            catch (System.Data.ConstraintException ex)
            {
                StringBuilder errors = new StringBuilder();
                foreach (System.Data.DataTable errorTable in dataSet.Tables)
                    foreach (System.Data.DataRow errorRow in errorTable.GetErrors())
                        errors.AppendLine(errorRow.RowError);

                throw new TracedException(rsErrors.DataSetValidateError, errors.ToString(), ex);
            }
        }

        /// <summary>
        /// Sets Expression on columns whose attribute has one. Tables missing from the set are
        /// skipped, and a column named by an attribute must already exist from BuildTableColumns.
        /// </summary>
        private void BuildExpressionColumns(System.Data.DataSet dataSet, Data.NorlavexMetaData.TDatabaseRow database)
        {
            ParamMissedException.CheckParam(dataSet, "dataSet");
            ParamMissedException.CheckParam(database, "database");

            System.Data.DataTable table;
            foreach (NorlavexMetaData.TEntityRow entity in database.GetEntityRows())
            {
                table = dataSet.Tables[entity.AppName];
                if (table == null)
                    continue;
                foreach (NorlavexMetaData.TAttributeRow attribute in entity.GetAttributeRows())
                    try
                    {
                        if (string.IsNullOrEmpty(attribute.Expression))
                            continue;
                        // Setting the expression makes ADO.NET parse it, so a bad expression or an
                        // unknown relation name fails here and is reported with the attribute's
                        // name and expression.
                        table.Columns[attribute.AppName].Expression = attribute.Expression;

                    }
                    catch (Exception ex)
                    {
                        throw new TracedException(rsErrors.ExpressionColumnError, attribute.ShortName, attribute.Expression, ex);
                    }
            }
        }

        /// <summary>
        /// Creates a parent relation for each foreign key of a generated table and, where the
        /// parent entity has a default view, adds a computed column that shows the parent's display
        /// value.
        /// </summary>
        private void BuildRelations(System.Data.DataSet dataSet, NorlavexMetaData.TDatabaseRow database)
        {
            ParamMissedException.CheckParam(dataSet, "dataSet");
            ParamMissedException.CheckParam(database, "database");

            // Lookup columns waiting for their expressions. The expressions are applied in the
            // finally block only after the relations they refer to exist.
            Dictionary<System.Data.DataColumn, string> columns = new Dictionary<System.Data.DataColumn, string>();
            try
            {
                System.Data.DataTable dataTable;
                System.Data.DataRelation relation;
                System.Data.DataColumn[] childColumns;
                int i;
                string columnName;
                System.Data.DataColumn column;

                foreach (NorlavexMetaData.TEntityRow entity in database.GetEntityRows())
                {
                    if (entity.DoGenerateDataTable)
                    {
                        dataTable = dataSet.Tables[entity.AppName];

                        if (dataTable == null)
                            throw new TracedException(rsErrors.TableNotFoundInDataSet, entity.AppName);

                        foreach (NorlavexMetaData.TKeyPropertyRow keyProperty in entity.GetKeyPropertyRows())
                        {
                            try
                            {
                                if (keyProperty.KeyPropertyType == NorlavexMetaData.EKeyPropertyType.ForeignKey)
                                {
                                    // A foreign key must point to a parent key that exists and is
                                    // the parent's primary key; otherwise the build stops.
                                    if (keyProperty.KeyPropertyParent == null)
                                        throw new TracedException(String.Format(rsErrors.msgParentKeyNotExists, entity.AppName, keyProperty.AppName));
                                    if (keyProperty.KeyPropertyParent.KeyPropertyType != NorlavexMetaData.EKeyPropertyType.PrimaryKey)
                                        throw new TracedException(String.Format(rsErrors.msgParentKeyIsNotPrimaryKey, entity.AppName, keyProperty.AppName, keyProperty.KeyPropertyParent.AppName));
                                    // Reuses a relation already on the table, matched by name or
                                    // by columns, so a repeated build does not add duplicates.
                                    relation = GetRelation(dataTable, keyProperty);

                                    if (relation == null)
                                    {
                                        // If the parent entity has no table in this DataSet, no
                                        // relation can be made and the foreign key is skipped,
                                        // lookup column included.
                                        if (dataTable.DataSet.Tables[keyProperty.KeyPropertyParent.Entity.AppName] == null)
                                            continue;

                                        // Child columns follow the order of the key attribute
                                        // rows, which must line up with the order of the parent
                                        // table's PrimaryKey columns.
                                        childColumns = new System.Data.DataColumn[keyProperty.GetKeyAttributeRows().Length];
                                        i = 0;

                                        foreach (NorlavexMetaData.TKeyAttributeRow keyAttribute in keyProperty.GetKeyAttributeRows())
                                            childColumns[i++] = dataTable.Columns[keyAttribute.Attribute.AppName];

                                        // The last argument true also creates the foreign-key
                                        // constraint, which the next lines set to cascade.
                                        relation = new System.Data.DataRelation(keyProperty.AppName
                                            , dataTable.DataSet.Tables[keyProperty.KeyPropertyParent.Entity.AppName].PrimaryKey
                                            , childColumns
                                            , true);

                                        dataTable.ParentRelations.Add(relation);
                                        // Cascade lets a change or delete of a parent key follow
                                        // through to the child rows.
                                        relation.ChildKeyConstraint.UpdateRule = System.Data.Rule.Cascade;
                                        relation.ChildKeyConstraint.DeleteRule = System.Data.Rule.Cascade;

                                    }
                                    else
                                        if (relation.ChildKeyConstraint != null)
                                        {
                                            relation.ChildKeyConstraint.UpdateRule = System.Data.Rule.Cascade;
                                            relation.ChildKeyConstraint.DeleteRule = System.Data.Rule.Cascade;
                                        }

                                    // The lookup column is named after the key property and is
                                    // added only once, even on repeated builds.
                                    if (keyProperty.ParentRelation.Entity.GetDefaultView() != null && !dataTable.Columns.Contains(keyProperty.AppName))
                                    {
                                        columnName = "";
                                        // If the parent's default display attribute is itself a
                                        // foreign key, the lookup uses that key's name, which is
                                        // the parent table's own lookup column, so the value
                                        // chains through one more relation.
                                        if (keyProperty.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.IsInForeignKey)
                                            columnName = keyProperty.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.GetForeignKey().AppName;
                                        else
                                            columnName = keyProperty.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.AppName;

                                        column = new System.Data.DataColumn() { Caption = keyProperty.ParentRelation.Entity.GetDefaultView().ShortName, ColumnName = keyProperty.AppName };
                                        dataTable.Columns.Add(column);
                                        // For example relation FK_Order with display column Name
                                        // gives the expression Parent(FK_Order).Name.
                                        columns.Add(column, "Parent(" + relation.RelationName + ")." + columnName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new TracedException(String.Format(rsErrors.BuildRelationError, keyProperty.AppName, entity.AppName, ex.Message), ex);
                            }
                        }
                    }
                }
            }
            finally
            {
                // This runs in finally, so lookup columns already added still get their
                // expressions if a later key property failed.
                foreach (KeyValuePair<System.Data.DataColumn, string> pair in columns)
                {
                    pair.Key.Expression = pair.Value;
                }
            }
        }

        /// <summary>
        /// Finds a parent relation of the table for the key property. The relation named after the
        /// key is the starting result, but the first relation whose child and parent columns are
        /// all among the key's attributes replaces it; with no such relation the named one, or
        /// null, is returned.
        /// </summary>
        public static System.Data.DataRelation GetRelation(System.Data.DataTable table, NorlavexMetaData.TKeyPropertyRow keyPropertyRow)
        {
            // Сначала определяем по имени связи
            System.Data.DataRelation result = table.ParentRelations[keyPropertyRow.AppName];

            bool bDiscard;
            bool bKeyAttribute;

            // Each relation is tested in two passes: every child column must be one of the key's
            // attributes, then every parent column one of the parent key's attributes.
            foreach (System.Data.DataRelation r in table.ParentRelations)
            {
                bDiscard = false;
                foreach (System.Data.DataColumn c in r.ChildColumns)
                {
                    bKeyAttribute = false;
                    foreach (NorlavexMetaData.TKeyAttributeRow ka in keyPropertyRow.GetKeyAttributeRows())
                        if (ka.Attribute.AppName == c.ColumnName)
                        {
                            bKeyAttribute = true;
                            break;
                        }

                    if (!bKeyAttribute)
                    {
                        bDiscard = true;
                        break;
                    }
                }

                // The parent columns are checked only when the child columns all matched.
                if (!bDiscard)
                {
                    foreach (System.Data.DataColumn c in r.ParentColumns)
                    {
                        bKeyAttribute = false;
                        foreach (NorlavexMetaData.TKeyAttributeRow ka in keyPropertyRow.ParentRelation.GetKeyAttributeRows())
                            if (ka.Attribute.AppName == c.ColumnName)
                            {
                                bKeyAttribute = true;
                                break;
                            }

                        if (!bKeyAttribute)
                        {
                            bDiscard = true;
                            break;
                        }
                    }
                }

                if (!bDiscard)
                {
                    result = r;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds or reuses a unique constraint for each UniqueConstraint key property of each
        /// generated table; other key types are skipped here.
        /// </summary>
        private void BuildConstraints(System.Data.DataSet dataSet, NorlavexMetaData.TDatabaseRow database)
        {
            ParamMissedException.CheckParam(dataSet, "dataSet");
            ParamMissedException.CheckParam(database, "database");

            System.Data.DataTable table;

            foreach (NorlavexMetaData.TEntityRow entity in database.GetEntityRows())
            {
                if (entity.DoGenerateDataTable)
                {
                    table = dataSet.Tables[entity.AppName];

                    if (table == null)
                        throw new TracedException(rsErrors.TableNotFoundInDataSet, entity.AppName);

                    foreach (NorlavexMetaData.TKeyPropertyRow keyProperty in entity.GetKeyPropertyRows())
                        try
                        {
                            if (keyProperty.KeyPropertyType != NorlavexMetaData.EKeyPropertyType.UniqueConstraint)
                                continue;

                            GetConstraint(entity, keyProperty, table, false);
                        }
                        catch (Exception ex)
                        {
                            throw new TracedException(String.Format(rsErrors.BuildConstraintError, keyProperty.AppName, entity.AppName, ex.Message), ex);
                        }
                }
            }
        }

        /// <summary>
        /// Ensures each generated table has a primary-key constraint; an entity without a primary
        /// key in its metadata stops the build.
        /// </summary>
        private void BuildPrimaryKeys(System.Data.DataSet dataSet, NorlavexMetaData.TDatabaseRow database)
        {
            ParamMissedException.CheckParam(dataSet, "dataSet");
            ParamMissedException.CheckParam(database, "database");

            System.Data.DataTable table;
            NorlavexMetaData.TKeyPropertyRow primaryKey;

            foreach (NorlavexMetaData.TEntityRow entity in database.GetEntityRows())
                try
                {
                    if (!entity.DoGenerateDataTable)
                        continue;

                    table = dataSet.Tables[entity.AppName];

                    if (table == null)
                        throw new TracedException(rsErrors.TableNotFoundInDataSet, entity.AppName);

                    primaryKey = entity.GetPrimaryKey();

                    if (primaryKey == null)
                        throw new TracedException(rsErrors.PrimaryKeyNotFound, entity.AppName);

                    // Passing true makes a newly created constraint the table's PrimaryKey, which
                    // BuildRelations later uses as the parent side.
                    GetConstraint(entity, primaryKey, table, true);
                }
                catch (Exception ex)
                {
                    throw new TracedException(rsErrors.BuildPrimaryKeysError, entity.ShortName, ex.Message, ex);
                }
        }

        /// <summary>
        /// Returns the constraint for the key, in this order: one named after the key, then the
        /// first unique constraint made only of key columns, renamed to the key's name, then a new
        /// one.
        /// </summary>
        private System.Data.Constraint GetConstraint(NorlavexMetaData.TEntityRow entity, NorlavexMetaData.TKeyPropertyRow key, System.Data.DataTable SourceTable, bool IsPrimaryKey)
        {
            System.Data.Constraint _result = SourceTable.Constraints[key.AppName];

            if (_result == null)
                foreach (System.Data.Constraint _constraint in SourceTable.Constraints)
                    if (_constraint is System.Data.UniqueConstraint)
                    {
                        System.Data.UniqueConstraint __constraint = (System.Data.UniqueConstraint)_constraint;
                        bool __result = false;
                        // __result turns true as soon as one constraint column is not a key
                        // attribute, which rules that constraint out.
                        foreach (System.Data.DataColumn __column in __constraint.Columns)
                        {
                            bool bIsKeyAttribute = false;
                            foreach (NorlavexMetaData.TKeyAttributeRow ka in key.GetKeyAttributeRows())
                            {
                                if (ka.Attribute.AppName == __column.ColumnName)
                                {
                                    bIsKeyAttribute = true;
                                    break;
                                }
                            }

                            if (!bIsKeyAttribute)
                            {
                                __result = true;
                                break;
                            }
                        }
                        if (!__result)
                        {
                            _result = _constraint;
                            // Renaming the matched constraint lets a later lookup by name find it
                            // directly.
                            _constraint.ConstraintName = key.AppName;
                            break;
                        }
                    }

            if (_result == null)
            {
                System.Data.DataColumn[] columns = new System.Data.DataColumn[key.GetKeyAttributeRows().Length];
                int i = 0;

                foreach (NorlavexMetaData.TKeyAttributeRow keyAttribute in key.GetKeyAttributeRows())
                    columns[i++] = SourceTable.Columns[keyAttribute.Attribute.AppName];

                // A new constraint covers the key attribute columns in key order. With
                // IsPrimaryKey true it becomes the table's primary key once added.
                _result = new System.Data.UniqueConstraint(columns, IsPrimaryKey);
                SourceTable.Constraints.Add(_result);
            }

            return _result;
        }

        /// <summary>
        /// Makes sure each generated entity has a table named after its AppName, creating missing
        /// ones, and then builds its columns; an existing table is kept and completed.
        /// </summary>
        private void BuildTables(System.Data.DataSet dataSet, NorlavexMetaData.TDatabaseRow database)
        {
            ParamMissedException.CheckParam(dataSet, "dataSet");
            ParamMissedException.CheckParam(database, "database");

            System.Data.DataTable dataTable;

            foreach (NorlavexMetaData.TEntityRow entity in database.GetEntityRows())
            {
                try
                {
                    if (!entity.DoGenerateDataTable)
                        continue;

                    dataTable = dataSet.Tables[entity.AppName];

                    if (dataTable == null)
                    {
                        dataTable = new System.Data.DataTable(entity.AppName);
                        dataTable.TableName = entity.AppName;
                        dataSet.Tables.Add(dataTable);
                    }

                    BuildTableColumns(dataTable, entity);
                }
                catch (Exception ex)
                {
                    throw new TracedException(rsErrors.BuildTableError, entity.ShortName, ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Creates missing columns and updates caption, length, default value and read-only flag on
        /// every attribute's column, whether new or existing.
        /// </summary>
        private void BuildTableColumns(System.Data.DataTable table, NorlavexMetaData.TEntityRow entity)
        {
            ParamMissedException.CheckParam(table, "table");
            ParamMissedException.CheckParam(entity, "entity");

            System.Data.DataColumn column;
            foreach (NorlavexMetaData.TAttributeRow attribute in entity.GetAttributeRows())
                try
                {
                    // An existing column keeps its data type and autoincrement settings; only the
                    // properties set further down are changed.
                    column = table.Columns[attribute.AppName];

                    if (column == null)
                    {
                        column = new System.Data.DataColumn(attribute.AppName);
                        if (attribute.AppColumnType != null)
                            column.DataType = Type.GetType(attribute.AppColumnType.AppColumnType);

                        column.AutoIncrement = attribute.IsAutoincrement;

                        if (attribute.IsAutoincrement)
                        {
                            // With no step or seed given, both default to -1, so new rows get -1,
                            // -2, -3 and so on.
                            column.AutoIncrementStep = attribute.IsIncrementStepNull() ? -1 : attribute.IncrementStep;
                            column.AutoIncrementSeed = attribute.IsIncrementSeedNull() ? -1 : attribute.IncrementSeed;
                        }
                    }

                    column.Caption = attribute.ShortName;

                    if (column.DataType == typeof(string))
                    {
                        // String columns are limited to 250 characters unless the metadata gives a
                        // positive length, for example 40 gives 40 and 0 keeps 250.
                        column.MaxLength = 250;
                        if (!attribute.IsDataLengthNull() && attribute.DataLength > 0)
                        {
                            column.MaxLength = attribute.DataLength;
                        }
                    }

                    // The default value is assigned as a string and ADO.NET converts it to the
                    // column's type, so a value that cannot be converted throws and is reported
                    // below.
                    if (!attribute.IsDefaultValueNull() && attribute.DefaultValue != "")
                    {
                        column.DefaultValue = attribute.DefaultValue;
                    }

                    // ReadOnly is set only on columns without an expression, because ADO.NET does
                    // not allow ReadOnly to be changed on an expression column.
                    if (!attribute.IsReadonlyNull() && column.Expression == "")
                    {
                        column.ReadOnly = attribute.Readonly;
                    }

                    // Only a new column has no table yet. Existing columns are already in this
                    // table and adding them again would fail.
                    if (column.Table == null)
                    {
                        table.Columns.Add(column);
                    }
                    column.Caption = attribute.ShortName;
                }
                catch (Exception ex)
                {
                    throw new TracedException(String.Format(rsErrors.BuildColumnError, attribute.ShortName, table.TableName, ex.Message), ex);
                }
        }

        #endregion
    }
}
