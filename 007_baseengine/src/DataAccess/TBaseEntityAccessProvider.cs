using System;
using Campus.BaseEngine.MetaData.Data;
using System.Data;
using Campus.BaseEngine.MetaData.DataAccess;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.DataAccess
{
    /// <summary>
    /// Базовый поставщик прав доступа к сущности
    /// </summary>
    public abstract class TBaseEntityAccessProvider : IEntityAccessProvider
    {
        /// <summary>
        /// Определяет, может ли пользователь выполнить действие над сущностью
        /// </summary>
        public virtual EExtendedBool DoAllowEntityAction(EEntityAction action)
        {
            // Unknown means no decision. Subclasses override only the actions they rule on and
            // leave the rest to this default.
            return EExtendedBool.Unknown; ;
        }

        /// <summary>
        /// Определяет, может ли пользователь выполнить действие над записью
        /// </summary>
        public virtual EExtendedBool DoAllowDataItemAction(DataRow item, EDataItemAction action)
        {
            return EExtendedBool.Unknown; ;
        }

        /// <summary>
        /// Определяет, может ли пользователь выполнить действие над атрибутом записи
        /// </summary>
        public virtual EExtendedBool DoAllowDataItemAttributeAction(TAttributeRow row, DataRow item, EDataItemAttributeAction action)
        {
            return EExtendedBool.Unknown; ;
        }
        /// <summary>
        /// Определяет, может ли пользователь выполнить кастомное действие над записью
        /// </summary>
        public virtual EExtendedBool DoAllowDataItemCustomAction(TEntityRow row, DataRow item, string name)
        {
            return EExtendedBool.Unknown; ;
        }

        /// <summary>
        /// Определяет, может ли пользователь выполнить команду
        /// </summary>
        public virtual EExtendedBool DoAllowDataItemCommand(TEntityRow entityRow, DataRow item, TCommandButtonRow commandButton, ECommandAction Action)
        {
            return EExtendedBool.Unknown; ;
        }

        /// <summary>
        /// Определяет, может ли пользователь выполнить действия над связью
        /// </summary>
        public virtual EExtendedBool DoAllowForeignKeyAction(TForeignKey foreignKey, DataRow parentRow, DataRow childRow, EDataItemAction action)
        {
            // Like every default here, this returns Unknown rather than allowing or denying.
            return EExtendedBool.Unknown; ;
        }
    }
}
