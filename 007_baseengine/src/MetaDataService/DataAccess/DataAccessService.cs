/*
 * Answers whether an action on a metadata entity, a data row, a row attribute, a command button or
 * a foreign key is allowed, always as an EExtendedBool. Every query first looks for a provider
 * registered for the entity row through RegisterEntityAccessProvider and, if one is found, hands
 * the whole decision to it. Otherwise it returns a default given to the constructor. Row and
 * attribute queries first try a rule string stored in the row itself. A provider affects only the
 * queries made after it is registered for that entity.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Data;
using System.Data;

namespace Campus.BaseEngine.MetaData.DataAccess
{
    public class TDataAccessService : IDataAccessService
    {
        /// <summary>
        /// The five defaults below are the fallbacks used when no provider is registered and no
        /// matching rule is found in the row.
        /// </summary>
        private EExtendedBool DefaultEntityAccess;
        private EExtendedBool DefaultDataItemActionAccess;
        private EExtendedBool DefaultDataItemAttributeAccess;
        private EExtendedBool DefaultDataItemCustomAction;
        private EExtendedBool DefaultForeignKeyAction;
        /// <summary>
        /// Keyed by the entity row object, so it holds at most one provider per entity.
        /// </summary>
        private Dictionary<NorlavexMetaData.TEntityRow, IEntityAccessProvider> entityAccessProviderHash = new Dictionary<NorlavexMetaData.TEntityRow, IEntityAccessProvider>();

        /// <summary>
        /// Leaves every fallback as Unknown.
        /// </summary>
        public TDataAccessService()
        {
            DefaultEntityAccess = EExtendedBool.Unknown;
            DefaultDataItemActionAccess = EExtendedBool.Unknown;
            DefaultDataItemAttributeAccess = EExtendedBool.Unknown;
            DefaultDataItemCustomAction = EExtendedBool.Unknown;
            DefaultForeignKeyAction = EExtendedBool.Unknown;
        }

        public TDataAccessService(EExtendedBool defaultEntityAccess,
            EExtendedBool defaultDataItemActionAccess,
            EExtendedBool defaultDataItemAttributeAccess,
            EExtendedBool defaultDataItemCustomAction,
            EExtendedBool defaultForeignKeyAction)
        {
            DefaultEntityAccess = defaultEntityAccess;
            DefaultDataItemActionAccess = defaultDataItemActionAccess;
            DefaultDataItemAttributeAccess = defaultDataItemAttributeAccess;
            DefaultDataItemCustomAction = defaultDataItemCustomAction;
            DefaultForeignKeyAction = defaultForeignKeyAction;
        }

        #region IDataAccessService Members
        public EExtendedBool DoAllowEntityAction(NorlavexMetaData.TEntityRow entityRow, EEntityAction entityAction)
        {
            // The provider lookup runs twice here, once for the null test and once for the call.
            if (GetEntityAccessProvider(entityRow) != null)
            {
                return GetEntityAccessProvider(entityRow).DoAllowEntityAction(entityAction);
            }

            return DefaultEntityAccess;
        }

        /// <summary>
        /// A null result means no provider is registered, and each caller then uses its fallback.
        /// </summary>
        private IEntityAccessProvider GetEntityAccessProvider(NorlavexMetaData.TEntityRow entityRow)
        {
            if (entityAccessProviderHash.ContainsKey(entityRow))
            {
                return entityAccessProviderHash[entityRow];
            }
            else
            {
                return null;
            }
        }

        public EExtendedBool DoAllowDataItemAction(NorlavexMetaData.TEntityRow entityRow, DataRow DataItem, EDataItemAction entityAction)
        {
            if (GetEntityAccessProvider(entityRow) != null)
            {
                return GetEntityAccessProvider(entityRow).DoAllowDataItemAction(DataItem, entityAction);
            }
            else
            {
                // The rule has the form "Name:Value;Name:Value". For the action named A,
                // "A:Unknown;B" returns Unknown, and the "B" entry has no colon and is skipped.
                // The first match wins and the comparison is case-sensitive. Enum.Parse throws if
                // Value is not an EExtendedBool member.
                if (DataItem.Table.Columns.Contains("RowAccessField") && !DataItem.IsNull("RowAccessField"))
                {
                    string rowAccessField = (string)DataItem["RowAccessField"];
                    string[] accessPartArray = rowAccessField.Split(';');
                    foreach (string accessPart in accessPartArray)
                    {
                        string[] accessPartEntry = accessPart.Split(':');
                        if (accessPartEntry.Length >= 2)
                        {
                            if (accessPartEntry[0] == entityAction.ToString())
                            {
                                return (EExtendedBool)Enum.Parse(typeof(EExtendedBool), accessPartEntry[1]);
                            }
                        }
                    }
                }
                // Reached when the column is missing or null, or when no entry names this action.
                return DefaultDataItemActionAccess;
            }
        }

        public EExtendedBool DoAllowDataItemAttributeAction(NorlavexMetaData.TEntityRow entityRow,
            NorlavexMetaData.TAttributeRow attributeRow,
            DataRow DataItem,
            EDataItemAttributeAction entityAction)
        {

            if (GetEntityAccessProvider(entityRow) != null)
            {
                return GetEntityAccessProvider(entityRow).DoAllowDataItemAttributeAction(attributeRow, DataItem, entityAction);
            }
            else
            {
                // Each attribute has its own rule column, named from its AppName, for example
                // "Price_FieldAccess".
                string fieldName = attributeRow.AppName + "_FieldAccess";
                if (DataItem.Table.Columns.Contains(fieldName))
                {

                    // A detached row is handled even when its own field is null, because the value
                    // is then read from an attached copy.
                    if (!DataItem.IsNull(fieldName) || DataItem.RowState == DataRowState.Detached)
                    {
                        string attributeFieldRule = "";
                        if (!DataItem.IsNull(fieldName))
                        {
                            attributeFieldRule = (string)DataItem[fieldName];
                        }
                        // A detached row is not in the table. A copy of its values is added to the
                        // table, the field is read from the copy, and the copy is then deleted and
                        // accepted. This requires Table.DataSet to be non-null.
                        if (DataItem.RowState == DataRowState.Detached)
                        {
                            bool isEnforce = DataItem.Table.DataSet.EnforceConstraints;
                            try
                            {
                                // BeginLoadData suspends notifications, index maintenance and
                                // constraints while the temporary copy is added.
                                DataItem.Table.BeginLoadData();
                                DataRow row = DataItem.Table.Rows.Add(DataItem.ItemArray);
                                attributeFieldRule = row.IsNull(fieldName) ? "" : (string)row[fieldName];
                                row.Delete();
                                row.AcceptChanges();
                            }
                            finally
                            {
                                DataItem.Table.EndLoadData();
                                // Runs even if adding the copy throws, and restores the
                                // EnforceConstraints value saved above.
                                DataItem.Table.DataSet.EnforceConstraints = isEnforce;
                            }
                        }
                        // Parsed like RowAccessField above. An empty rule gives a single empty
                        // entry, which is skipped, so the result is the fallback.
                        string[] accessPartArray = attributeFieldRule.Split(';');
                        foreach (string accessPart in accessPartArray)
                        {
                            string[] accessPartEntry = accessPart.Split(':');
                            if (accessPartEntry.Length >= 2)
                            {
                                if (accessPartEntry[0] == entityAction.ToString())
                                {
                                    return (EExtendedBool)Enum.Parse(typeof(EExtendedBool), accessPartEntry[1]);
                                }
                            }
                        }

                    }
                }
                return DefaultDataItemAttributeAccess;
            }


        }

        public EExtendedBool DoAllowDataItemCustomAction(NorlavexMetaData.TEntityRow entityRow, DataRow DataItem, string CustomActionName)
        {
            if (GetEntityAccessProvider(entityRow) != null)
            {
                // Unlike the entity and row-action calls, this call also passes the entity row to
                // the provider.
                return GetEntityAccessProvider(entityRow).DoAllowDataItemCustomAction(entityRow, DataItem, CustomActionName);
            }
            return DefaultDataItemCustomAction;
        }

        public EExtendedBool DoAllowDataItemCommand(NorlavexMetaData.TEntityRow entityRow, DataRow DataItem, NorlavexMetaData.TCommandButtonRow commandButton, ECommandAction Action)
        {
            if (GetEntityAccessProvider(entityRow) != null)
            {
                return GetEntityAccessProvider(entityRow).DoAllowDataItemCommand(entityRow, DataItem, commandButton, Action);
            }
            // Commands have no default of their own and fall back to the custom-action default.
            return DefaultDataItemCustomAction;
        }

        public void RegisterEntityAccessProvider(NorlavexMetaData.TEntityRow entity, IEntityAccessProvider entityAccessProvider)
        {
            ParamMissedException.CheckParam(entity, "entity");
            ParamMissedException.CheckParam(entityAccessProvider, "entityAccessProvider");
            // Registering again for the same entity replaces the earlier provider.
            if (entityAccessProviderHash.ContainsKey(entity))
            {
                entityAccessProviderHash[entity] = entityAccessProvider;
            }
            else
            {
                entityAccessProviderHash.Add(entity, entityAccessProvider);
            }
        }

        public EExtendedBool DoAllowForeignKeyAction(NorlavexMetaData.TForeignKey foreignKey, DataRow parentRow, DataRow childRow, EDataItemAction action)
        {
            ParamMissedException.CheckParam(foreignKey, "foreignKey");
            ParamMissedException.CheckParam(parentRow, "parentRow");
            // The provider is looked up by the foreign key's EntityView.Entity, so the provider
            // registered for that entity also decides foreign-key actions. childRow is not checked
            // and is passed on as it is.
            if (GetEntityAccessProvider(foreignKey.EntityView.Entity) != null)
            {
                return GetEntityAccessProvider(foreignKey.EntityView.Entity).DoAllowForeignKeyAction(foreignKey, parentRow, childRow, action);
            }
            return DefaultForeignKeyAction;
        }
        #endregion
    }
}
