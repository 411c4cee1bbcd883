using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Campus.BaseEngine.MetaData.Data
{
    /// <summary>
    /// Метаописание: поиск сущностей, баз данных и ключей, ключи и атрибуты сущности.
    /// </summary>
    public partial class NorlavexMetaData
    {
        /// <summary>
        /// Тип ключевого свойства (колонка md_KeyProperty.KeyPropertyTypeID).
        /// </summary>
        public enum EKeyPropertyType
        {
            /// <summary>
            /// Первичный ключ
            /// </summary>
            PrimaryKey = 1,
            /// <summary>
            /// Внешний ключ (ссылка на первичный ключ родительской сущности, поле с подстановкой)
            /// </summary>
            ForeignKey = 2,
            /// <summary>
            /// Ограничение уникальности
            /// </summary>
            UniqueConstraint = 3,
            /// <summary>
            /// Связь, показываемая списком дочерних записей
            /// </summary>
            ListObject = 4
        }

        /// <summary>
        /// Признак того, что идет загрузка метаописания (выставляют загрузчики метаданных).
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Читает настройки свойств контрола (Hashtable: путь к свойству - сериализованное значение).
        /// </summary>
        private static Hashtable ReadSettings(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            using (MemoryStream stream = new MemoryStream(data))
                return (Hashtable)new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>
        /// Сериализует настройки свойств контрола для хранения в метаописании.
        /// </summary>
        private static byte[] WriteSettings(Hashtable settings)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, settings);
                return stream.ToArray();
            }
        }

        public partial class TEntityDataTable
        {
            /// <summary>
            /// Возвращает сущность по имени в приложении или null, если такой нет.
            /// </summary>
            public TEntityRow getByAppName(string AppName)
            {
                return this.FirstOrDefault(entity => entity.RowState != System.Data.DataRowState.Deleted && entity.AppName == AppName);
            }
        }

        public partial class TDatabaseDataTable
        {
            /// <summary>
            /// Возвращает базу данных по имени или null, если такой нет.
            /// </summary>
            public TDatabaseRow GetByName(string DatabaseName)
            {
                return this.FirstOrDefault(database => database.RowState != System.Data.DataRowState.Deleted && database.DatabaseName == DatabaseName);
            }
        }

        public partial class TKeyPropertyDataTable
        {
            /// <summary>
            /// Возвращает ключевое свойство по имени в приложении или null, если такого нет.
            /// </summary>
            public TKeyPropertyRow GetByAppName(string AppName)
            {
                return this.FirstOrDefault(key => key.RowState != System.Data.DataRowState.Deleted && key.AppName == AppName);
            }

            /// <summary>
            /// Возвращает все внешние ключи метаописания.
            /// </summary>
            public TKeyPropertyRow[] GetForeignKeys()
            {
                return this.Where(key => key.RowState != System.Data.DataRowState.Deleted && key.KeyPropertyType == EKeyPropertyType.ForeignKey).ToArray();
            }
        }

        public partial class TEntityRow
        {
            /// <summary>
            /// Представление сущности по умолчанию (IsDefault) или null.
            /// </summary>
            public TEntityView GetDefaultView()
            {
                return GetEntityViews().FirstOrDefault(view => view.IsDefault);
            }

            /// <summary>
            /// Представление сущности с кодом EntityViewCode или null.
            /// </summary>
            public TEntityView GetView(string EntityViewCode)
            {
                return GetEntityViews().FirstOrDefault(view => view.Code == EntityViewCode);
            }

            /// <summary>
            /// Представление сущности с кодом EntityViewCode; если его нет и DoUseDefaultView, то представление по умолчанию.
            /// </summary>
            public TEntityView GetView(string EntityViewCode, bool DoUseDefaultView)
            {
                TEntityView view = GetView(EntityViewCode);
                if (view == null && DoUseDefaultView)
                    view = GetDefaultView();
                return view;
            }

            /// <summary>
            /// Атрибут сущности по имени в приложении или null.
            /// </summary>
            public TAttributeRow GetAttributeByAppName(string AppName)
            {
                return GetAttributeRows().FirstOrDefault(attribute => attribute.AppName == AppName);
            }

            /// <summary>
            /// Первичный ключ сущности или null.
            /// </summary>
            public TKeyPropertyRow GetPrimaryKey()
            {
                return GetKeyPropertyRows().FirstOrDefault(key => key.KeyPropertyType == EKeyPropertyType.PrimaryKey);
            }

            /// <summary>
            /// Первичный ключ сущности или null.
            /// </summary>
            public TKeyPropertyRow PrimaryKey
            {
                get { return GetPrimaryKey(); }
            }

            /// <summary>
            /// Ограничения уникальности сущности.
            /// </summary>
            public TKeyPropertyRow[] GetConstraints()
            {
                return GetKeyPropertyRows().Where(key => key.KeyPropertyType == EKeyPropertyType.UniqueConstraint).ToArray();
            }

            /// <summary>
            /// Внешние ключи сущности (ссылки на родительские сущности).
            /// </summary>
            public TKeyPropertyRow[] GetForeignKeys()
            {
                return GetKeyPropertyRows().Where(key => key.KeyPropertyType == EKeyPropertyType.ForeignKey).ToArray();
            }
        }

        public partial class TKeyPropertyRow
        {
            /// <summary>
            /// Тип ключевого свойства.
            /// </summary>
            public EKeyPropertyType KeyPropertyType
            {
                get { return (EKeyPropertyType)KeyPropertyTypeID; }
                set { KeyPropertyTypeID = (int)value; }
            }

            /// <summary>
            /// Ключ, на который ссылается этот ключ (первичный ключ родительской сущности), или null.
            /// </summary>
            public TKeyPropertyRow ParentRelation
            {
                get { return KeyPropertyParent; }
                set { KeyPropertyParent = value; }
            }
        }

        public partial class TAttributeRow
        {
            /// <summary>
            /// Атрибут только для чтения.
            /// </summary>
            public bool IsReadonly
            {
                get { return !IsReadonlyNull() && Readonly; }
            }

            /// <summary>
            /// Атрибут входит в первичный ключ сущности.
            /// </summary>
            public bool IsInPrimaryKey
            {
                get { return GetKeyAttributeRows().Any(keyAttribute => keyAttribute.KeyProperty.KeyPropertyType == EKeyPropertyType.PrimaryKey); }
            }

            /// <summary>
            /// Атрибут входит во внешний ключ сущности.
            /// </summary>
            public bool IsInForeignKey
            {
                get { return GetForeignKey() != null; }
            }

            /// <summary>
            /// Внешний ключ, в который входит атрибут, или null.
            /// </summary>
            public TKeyPropertyRow GetForeignKey()
            {
                return GetKeyAttributeRows().Select(keyAttribute => keyAttribute.KeyProperty)
                    .FirstOrDefault(key => key.KeyPropertyType == EKeyPropertyType.ForeignKey);
            }
        }

        public partial class TAppControlRow
        {
            /// <summary>
            /// Начальные настройки свойств контрола (путь к свойству - сериализованное значение) или null.
            /// </summary>
            public Hashtable InitialSettingsHash
            {
                get { return IsInitialSettingsNull() ? null : ReadSettings(InitialSettings); }
                set { if (value == null) SetInitialSettingsNull(); else InitialSettings = WriteSettings(value); }
            }
        }
    }
}
