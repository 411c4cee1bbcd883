namespace Campus.BaseEngine.MetaData {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класса с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class rsErrors {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal rsErrors() {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.BaseEngine.MetaData.rsErrors", typeof(rsErrors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить создание колонки &apos;{0}&apos;, таблица &apos;{1}&apos;. ------ {2}.
        /// </summary>
        internal static string BuildColumnError {
            get {
                return ResourceManager.GetString("BuildColumnError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить создание ограничения между таблицами &apos;{0}&apos;, &apos;{1}&apos;. ------ {2}.
        /// </summary>
        internal static string BuildConstraintError {
            get {
                return ResourceManager.GetString("BuildConstraintError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить создание DataSet так как количество таблиц в DataSet не совпадает с количеством элементов в метаданных. ------ {0}.
        /// </summary>
        internal static string BuildDataSetError {
            get {
                return ResourceManager.GetString("BuildDataSetError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать PrimaryKey в таблице &apos;{0}&apos;. ------ {1}.
        /// </summary>
        internal static string BuildPrimaryKeysError {
            get {
                return ResourceManager.GetString("BuildPrimaryKeysError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить создание связи &apos;{0}&apos; со стороны родительской таблицы &apos;{1}&apos; в набор DataSet. ------ {2}.
        /// </summary>
        internal static string BuildRelationError {
            get {
                return ResourceManager.GetString("BuildRelationError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить создание таблицы &apos;{0}&apos; в наборе DataSet. ------ {1}.
        /// </summary>
        internal static string BuildTableError {
            get {
                return ResourceManager.GetString("BuildTableError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на База данных &apos;{0}&apos; не привязана к источнику данных &apos;{1}&apos;.
        /// </summary>
        internal static string DataBaseNotFound {
            get {
                return ResourceManager.GetString("DataBaseNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при проверке целостности данных набора DataSet. ------ {0}.
        /// </summary>
        internal static string DataSetValidateError {
            get {
                return ResourceManager.GetString("DataSetValidateError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на В таблице &apos;{0}&apos; не указан source для связи &apos;{1}&apos;.
        /// </summary>
        internal static string DataSourceRelationError {
            get {
                return ResourceManager.GetString("DataSourceRelationError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сущность с именем &apos;{0}&apos; не найдена.
        /// </summary>
        internal static string EntityNotFound {
            get {
                return ResourceManager.GetString("EntityNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Для сущности &apos;{0}&apos; не найдено представление данных &apos;{1}&apos;.
        /// </summary>
        internal static string EntityViewNotFound {
            get {
                return ResourceManager.GetString("EntityViewNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Для сущности &apos;{0}&apos; не найдено ни представление данных &apos;{1}&apos;, ни представление данных по умолчанию.
        /// </summary>
        internal static string EntityViewOrDefaultNotFound {
            get {
                return ResourceManager.GetString("EntityViewOrDefaultNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить создание колонки &apos;{0}&apos; таблицы &apos;{1}&apos; со свойством Expression.
        /// </summary>
        internal static string ExpressionColumnError {
            get {
                return ResourceManager.GetString("ExpressionColumnError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл &quot;{0}&quot; не найден.
        /// </summary>
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Для контрола типа &apos;{0}&apos; не зарегистрирован построитель групп контролов.
        /// </summary>
        internal static string GroupControlsBuilderNotFound {
            get {
                return ResourceManager.GetString("GroupControlsBuilderNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на При загрузке базы данных возникла ошибка. Обратитесь к администратору.
        /// </summary>
        internal static string MetaDataLoadDataBaseFileError {
            get {
                return ResourceManager.GetString("MetaDataLoadDataBaseFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на При загрузке данных из файла произошла ошибка. ------ {0}.
        /// </summary>
        internal static string MetaDataLoadFromFileError {
            get {
                return ResourceManager.GetString("MetaDataLoadFromFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешние ключи не привязаны к первичным ключам родительской таблицы.
        /// </summary>
        internal static string msgParentKeyIsNotPrimaryKey {
            get {
                return ResourceManager.GetString("msgParentKeyIsNotPrimaryKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Родительский ключ не существует.
        /// </summary>
        internal static string msgParentKeyNotExists {
            get {
                return ResourceManager.GetString("msgParentKeyNotExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot; не имеет первичного ключа.
        /// </summary>
        internal static string PrimaryKeyNotFound {
            get {
                return ResourceManager.GetString("PrimaryKeyNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Report {
            get {
                object obj = ResourceManager.GetObject("Report", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &apos;{0}&apos; не найдена в DataSet.
        /// </summary>
        internal static string TableNotFound {
            get {
                return ResourceManager.GetString("TableNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &apos;{0}&apos; не обнаружена в наборе данных.
        /// </summary>
        internal static string TableNotFoundInDataSet {
            get {
                return ResourceManager.GetString("TableNotFoundInDataSet", resourceCulture);
            }
        }
    }
}
