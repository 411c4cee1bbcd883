/*
 * Declares permission checks for entities, data rows, row attributes, named custom actions,
 * command buttons and foreign-key links between a parent row and a child row. Every check answers
 * with an EExtendedBool rather than a plain bool. IEntityAccessProvider declares a matching set of
 * checks, and RegisterEntityAccessProvider attaches one provider to an entity row.
 */
using System;
using System.Data;

using Campus.BaseEngine.MetaData.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.DataAccess
{
    public interface IDataAccessService
    {
        /// <summary>
        /// EExtendedBool is a flags enum in which Unknown (3) equals True (1) | False (2), so a
        /// check can answer yes, no or undetermined.
        /// </summary>
        EExtendedBool DoAllowEntityAction(TEntityRow entityRow, EEntityAction entityAction);

        EExtendedBool DoAllowDataItemAction(TEntityRow entityRow, DataRow DataItem, EDataItemAction entityAction);

        EExtendedBool DoAllowDataItemAttributeAction(TEntityRow entityRow, TAttributeRow attributeRow, DataRow DataItem, EDataItemAttributeAction entityAction);

        EExtendedBool DoAllowDataItemCustomAction(TEntityRow entityRow, DataRow DataItem, String CustomActionName);

        EExtendedBool DoAllowDataItemCommand(TEntityRow entityRow, DataRow DataItem, TCommandButtonRow commandButton, ECommandAction param);

        void RegisterEntityAccessProvider(TEntityRow entity, IEntityAccessProvider entityAccessProvider);

        EExtendedBool DoAllowForeignKeyAction(TForeignKey foreignKey, DataRow parentRow, DataRow childRow, EDataItemAction action);
    }


    /// <summary>
    /// Unlike IDataAccessService, most of these checks take no entity row, because a provider is
    /// registered for one entity.
    /// </summary>
    public interface IEntityAccessProvider
    {

        EExtendedBool DoAllowEntityAction(EEntityAction action);

        EExtendedBool DoAllowDataItemAction(DataRow item, EDataItemAction action);

        EExtendedBool DoAllowDataItemAttributeAction(TAttributeRow row, DataRow item, EDataItemAttributeAction action);

        EExtendedBool DoAllowDataItemCustomAction(TEntityRow row, DataRow item, String name);

        EExtendedBool DoAllowDataItemCommand(TEntityRow entityRow, DataRow item, TCommandButtonRow commandButton, ECommandAction Action);

        EExtendedBool DoAllowForeignKeyAction(TForeignKey foreignKey, DataRow parentRow, DataRow childRow, EDataItemAction action);
    }
}
