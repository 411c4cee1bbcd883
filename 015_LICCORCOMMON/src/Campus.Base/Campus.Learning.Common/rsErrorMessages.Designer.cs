namespace Campus.Learning.Common {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан с помощью класса StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Common.rsErrorMessages", typeof(rsErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Набор данных '{0}' не найден..
        /// </summary>
        internal static string DataSetNotExists {
            get {
                return ResourceManager.GetString("DataSetNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При конфигурации конфигуратора ДСО произошла ошибка..
        /// </summary>
        internal static string DbConfigureError {
            get {
                return ResourceManager.GetString("DbConfigureError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось найти менеджер данных с именем {0}..
        /// </summary>
        internal static string DbManagerNotFound {
            get {
                return ResourceManager.GetString("DbManagerNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Директория '{0}' не найдена..
        /// </summary>
        internal static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в документе '{0}': Элемент '{1}' не найден..
        /// </summary>
        internal static string ElementNotFound {
            get {
                return ResourceManager.GetString("ElementNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось найти фабрику с именем {0}..
        /// </summary>
        internal static string FactoryNotFound {
            get {
                return ResourceManager.GetString("FactoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл '{0}' не был открыт из-за ошибки: {1}..
        /// </summary>
        internal static string FileReadError {
            get {
                return ResourceManager.GetString("FileReadError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время получения свободного номера документа произошла ошибка..
        /// </summary>
        internal static string GetLastDocNumberError {
            get {
                return ResourceManager.GetString("GetLastDocNumberError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для загрузки плагина PlayerFactory необходим плагин ProductLoader.
        /// </summary>
        internal static string LearningProductPlayerFactoryConfiguratorError {
            get {
                return ResourceManager.GetString("LearningProductPlayerFactoryConfiguratorError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время выполнения проверки возможности прохождения занятия возникла ошибка.
        /// </summary>
        internal static string LessonEnabledCheckError {
            get {
                return ResourceManager.GetString("LessonEnabledCheckError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время выполнения конфигурации службы проверки возможности прохождения занятия возникла ошибка.
        /// </summary>
        internal static string LessonEnabledConfigError {
            get {
                return ResourceManager.GetString("LessonEnabledConfigError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку MarkEvaluatorInitializeError.
        /// </summary>
        internal static string MarkEvaluatorInitializeError {
            get {
                return ResourceManager.GetString("MarkEvaluatorInitializeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден перекодировщик для вычисления сессии прохождения урока [{0}].
        /// </summary>
        internal static string MarkEvaluatorLessonSubKindnotFound {
            get {
                return ResourceManager.GetString("MarkEvaluatorLessonSubKindnotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в документе '{0}': Неизвестный тип - '{1}'..
        /// </summary>
        internal static string MarkEvaluatorMarkNotFound {
            get {
                return ResourceManager.GetString("MarkEvaluatorMarkNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден вид оценки {0}..
        /// </summary>
        internal static string MarkKindNotFound {
            get {
                return ResourceManager.GetString("MarkKindNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При сохранении информации об иностранной учебной программе произошла ошибка..
        /// </summary>
        internal static string ModMarkSaveError {
            get {
                return ResourceManager.GetString("ModMarkSaveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеер '{0}' не существует в системе..
        /// </summary>
        internal static string PlayerNotExists {
            get {
                return ResourceManager.GetString("PlayerNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в процессе разбора файла с описанием &apos;{0}&apos;: {1}.
        /// </summary>
        internal static string ProductLoaderError {
            get {
                return ResourceManager.GetString("ProductLoaderError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось найти загрузчик с именем {0}..
        /// </summary>
        internal static string ProductLoaderNotFound {
            get {
                return ResourceManager.GetString("ProductLoaderNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеер тестирования с ключом &apos;{0}&apos; уже зарегистрирован в системе..
        /// </summary>
        internal static string RegisterPlayerError {
            get {
                return ResourceManager.GetString("RegisterPlayerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в документе '{0}': Не найдена секция '{1}'..
        /// </summary>
        internal static string SectionNotFound {
            get {
                return ResourceManager.GetString("SectionNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В текущей версии системы данный функционал не был реализован..
        /// </summary>
        internal static string ServiceNotImplemented {
            get {
                return ResourceManager.GetString("ServiceNotImplemented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При сохранении параметров для учебного занятия произошла ошибка..
        /// </summary>
        internal static string SettingsNotFound {
            get {
                return ResourceManager.GetString("SettingsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Договор на обучение не найден..
        /// </summary>
        internal static string StudyContractNotFound {
            get {
                return ResourceManager.GetString("StudyContractNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учебный продукт '{0}' не найден..
        /// </summary>
        internal static string TrainingProductNotFound {
            get {
                return ResourceManager.GetString("TrainingProductNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при загрузке типа '{0}': {1}.
        /// </summary>
        internal static string TypeLoadError {
            get {
                return ResourceManager.GetString("TypeLoadError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный тип &apos;{0}&apos; не реализует интерфейс &apos;{1}&apos;.
        /// </summary>
        internal static string WrongType {
            get {
                return ResourceManager.GetString("WrongType", resourceCulture);
            }
        }
    }
}
