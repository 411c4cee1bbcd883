namespace Campus.BaseEngine.DataAccess.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан состредством класса StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и заново запустите ResGen
    // с параметром /str или заново постройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", Justification="Класс сгенерирован с помощью класса System.Resources.Tools.StronglyTypedResourceBuilder.")]
    internal class rsErrors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsErrors() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.BaseEngine.DataAccess.Resources.rsErrors", typeof(rsErrors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Key {0} not found..
        /// </summary>
        internal static string msg_WrongIndex {
            get {
                return ResourceManager.GetString("msg_WrongIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо уточнить имя Источника данных, в которой будет выполняться запрос. Убедитесь в корректной инициализации Источника данных..
        /// </summary>
        internal static string msgDbDataBase_CheckDataSource {
            get {
                return ResourceManager.GetString("msgDbDataBase_CheckDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot;. Ошибка метода ExecuteNonQuery..
        /// </summary>
        internal static string msgDbDataBase_ExecuteNonQuery {
            get {
                return ResourceManager.GetString("msgDbDataBase_ExecuteNonQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot;. Ошибка метода ExecuteScalar..
        /// </summary>
        internal static string msgDbDataBase_ExecuteScalar {
            get {
                return ResourceManager.GetString("msgDbDataBase_ExecuteScalar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot;. Ошибка метода ExecuteDataTable..
        /// </summary>
        internal static string msgDbDataBase_ExecuteTable {
            get {
                return ResourceManager.GetString("msgDbDataBase_ExecuteTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построитель DataAdapter уже установлен..
        /// </summary>
        internal static string msgDbDataBase_TableAdapterBuilderAllReadySet {
            get {
                return ResourceManager.GetString("msgDbDataBase_TableAdapterBuilderAllReadySet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot;. Невозможно завершить транзакцию, потому что она еще не была начата..
        /// </summary>
        internal static string msgDbDataBase_TransactionNotStarted {
            get {
                return ResourceManager.GetString("msgDbDataBase_TransactionNotStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot;. Транзакция уже начата. При необходимости создания другой транзакции, вначале верните предыдущую..
        /// </summary>
        internal static string msgDbDataBase_TransactionStarted {
            get {
                return ResourceManager.GetString("msgDbDataBase_TransactionStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot; уже существует. Выбранное действие невозможно..
        /// </summary>
        internal static string msgDbManager_DataBaseAlreadyExists {
            get {
                return ResourceManager.GetString("msgDbManager_DataBaseAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных &quot;{0}&quot; не существует или не создан обработчиком Источников данных.
        ///  Выбранное действие невозможно..
        /// </summary>
        internal static string msgDbManager_DataBaseNotCreated {
            get {
                return ResourceManager.GetString("msgDbManager_DataBaseNotCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Провайдер &quot;{0}&quot; не установлен или еще не определен. Выбранное действие невозможно..
        /// </summary>
        internal static string msgDbManager_ProviderNotImplemented {
            get {
                return ResourceManager.GetString("msgDbManager_ProviderNotImplemented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot;. Кол-во колонок в массивах &quot;Строка&quot; и &quot;Значение&quot; не сходятся..
        /// </summary>
        internal static string msgDbTableAdapter_ArraysCountWrong {
            get {
                return ResourceManager.GetString("msgDbTableAdapter_ArraysCountWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot;. Ошибка выполнения метода Fill..
        /// </summary>
        internal static string msgDbTableAdapter_Fill {
            get {
                return ResourceManager.GetString("msgDbTableAdapter_Fill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица {0}. Отсутствует первинный ключ..
        /// </summary>
        internal static string msgDbTableAdapter_PrimaryKeyRequired {
            get {
                return ResourceManager.GetString("msgDbTableAdapter_PrimaryKeyRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot;. Ошибка обновления модели DataTable..
        /// </summary>
        internal static string msgDbTableAdapter_RowUpdateError {
            get {
                return ResourceManager.GetString("msgDbTableAdapter_RowUpdateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot;. Ошибка выполнения метода Update..
        /// </summary>
        internal static string msgDbTableAdapter_Update {
            get {
                return ResourceManager.GetString("msgDbTableAdapter_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot;. редактирование запрещено..
        /// </summary>
        internal static string msgDbTableAdapter_UpdeteNotAllowed {
            get {
                return ResourceManager.GetString("msgDbTableAdapter_UpdeteNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица &quot;{0}&quot;. Ошибка инициализации таблицы согласно построителю Таблиц..
        /// </summary>
        internal static string msgTableBuilder_BuildError {
            get {
                return ResourceManager.GetString("msgTableBuilder_BuildError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построению Адаптера обновлений запрещено. Требуется установка построителя Адаптеров обновлений..
        /// </summary>
        internal static string msgTableBuilder_DataAdapterIsNull {
            get {
                return ResourceManager.GetString("msgTableBuilder_DataAdapterIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка зачения запрещена. Обработчик уже установлен::Данные уже прикреплены..
        /// </summary>
        internal static string msgTableBuilder_DataBaseAllReadySet {
            get {
                return ResourceManager.GetString("msgTableBuilder_DataBaseAllReadySet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построение Адаптера обновлений запрещено. Не установлена Фабрика для создания объекта..
        /// </summary>
        internal static string msgTableBuilder_ObjectFactoryIsNull {
            get {
                return ResourceManager.GetString("msgTableBuilder_ObjectFactoryIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построение Адаптера обновлений запрещено. Не установлен обрабатываемый Источник данных..
        /// </summary>
        internal static string msgTableBuilder_TableIsNull {
            get {
                return ResourceManager.GetString("msgTableBuilder_TableIsNull", resourceCulture);
            }
        }
    }
}
