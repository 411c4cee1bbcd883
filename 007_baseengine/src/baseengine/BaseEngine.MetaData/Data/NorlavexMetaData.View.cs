using System.Collections;
using System.Linq;

namespace Campus.BaseEngine.MetaData.Data
{
    /// <summary>
    /// Метаописание: представления сущностей, их атрибуты, группы и связи с дочерними представлениями.
    /// </summary>
    public partial class NorlavexMetaData
    {
        public partial class TEntityView
        {
            /// <summary>
            /// Представление атрибута attribute в этом представлении или null.
            /// </summary>
            public TAttributeView GetAttributeView(TAttributeRow attribute)
            {
                return GetAttributeViews().FirstOrDefault(attributeView => attributeView.AttributeRow == attribute);
            }

            /// <summary>
            /// Атрибут, представляющий запись (IsDefault); если он не отмечен - первый по порядку.
            /// </summary>
            public TAttributeView GetDefaultAttribute()
            {
                return GetAttributeViews().FirstOrDefault(attributeView => attributeView.IsDefault)
                    ?? GetAttributeViewsOrdered().FirstOrDefault();
            }

            /// <summary>
            /// Атрибуты представления в порядке PositionNumber.
            /// </summary>
            public TAttributeView[] GetAttributeViewsOrdered()
            {
                return GetAttributeViews().OrderBy(attributeView => attributeView.PositionNumber).ToArray();
            }

            /// <summary>
            /// Атрибуты, по которым сортируются записи (SortIndex больше 0), в порядке сортировки.
            /// </summary>
            public TAttributeView[] GetAttributeViewForOrder()
            {
                return GetAttributeViews().Where(attributeView => attributeView.SortIndex > 0)
                    .OrderBy(attributeView => attributeView.SortIndex).ToArray();
            }

            /// <summary>
            /// Группы атрибутов представления в порядке PositionNumber.
            /// </summary>
            public TAttributeViewGroup[] GetAttributeGroupViewsOrdered()
            {
                return GetAttributeViewGroups().OrderBy(group => group.PositionNumber).ToArray();
            }

            /// <summary>
            /// Связи с дочерними представлениями в порядке PositionNumber.
            /// </summary>
            public TForeignKey[] GetForeignKeysOrdered()
            {
                return GetForeignKeys().OrderBy(foreignKey => foreignKey.PositionNumber).ToArray();
            }
        }

        public partial class TAttributeView
        {
            /// <summary>
            /// Начальные настройки свойств контрола атрибута (путь к свойству - сериализованное значение) или null.
            /// </summary>
            public Hashtable InitialSettingsHash
            {
                get { return IsInitialSettingsNull() ? null : ReadSettings(InitialSettings); }
                set { if (value == null) SetInitialSettingsNull(); else InitialSettings = WriteSettings(value); }
            }
        }

        public partial class TForeignKey
        {
            /// <summary>
            /// Представление дочерних записей: заданное в связи, иначе представление по умолчанию сущности ключа.
            /// </summary>
            public TEntityView GetChildView()
            {
                return ChildEntityView ?? KeyProperty.Entity.GetDefaultView();
            }
        }
    }
}
