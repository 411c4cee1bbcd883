namespace Campus.Catalog.Converter.Common {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class rsErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Catalog.Converter.Common.rsErrorMessages", typeof(rsErrorMessages).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Нельзя записывать данные в уже закрытый DataSet.
        /// </summary>
        public static string DataSetNotExists {
            get {
                return ResourceManager.GetString("DataSetNotExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при конфигурировании параметров доступа к БД: {0}.
        /// </summary>
        public static string DbConfigureError {
            get {
                return ResourceManager.GetString("DbConfigureError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Менеджер доступа к БД не реализован.
        /// </summary>
        public static string DbManagerNotFound {
            get {
                return ResourceManager.GetString("DbManagerNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Каталог {0} не найден.
        /// </summary>
        public static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Элемент {0} не найден.
        /// </summary>
        public static string ElementNotFound {
            get {
                return ResourceManager.GetString("ElementNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Фабрика не найдена.
        /// </summary>
        public static string FactoryNotFound {
            get {
                return ResourceManager.GetString("FactoryNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не возможно прочитать файл.
        /// </summary>
        public static string FileReadError {
            get {
                return ResourceManager.GetString("FileReadError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при получении номера последнего документа для ученика {0}.
        /// </summary>
        public static string GetLastDocNumberError {
            get {
                return ResourceManager.GetString("GetLastDocNumberError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось сконфигурировать проигрыватель {0}.
        /// </summary>
        public static string LearningProductPlayerFactoryConfiguratorError {
            get {
                return ResourceManager.GetString("LearningProductPlayerFactoryConfiguratorError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка возможности проведения занятий по контракту {0} и тематике с кодом {1} завершилась неудачей.
        /// </summary>
        public static string LessonEnabledCheckError {
            get {
                return ResourceManager.GetString("LessonEnabledCheckError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка предварительной конфигурации проверки возможности проведения занятий по контракту {0}: {1}.
        /// </summary>
        public static string LessonEnabledConfigError {
            get {
                return ResourceManager.GetString("LessonEnabledConfigError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось инициализировать загрузку оценок от {0}.
        /// </summary>
        public static string MarkEvaluatorInitializeError {
            get {
                return ResourceManager.GetString("MarkEvaluatorInitializeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Вид занятия не найден.
        /// </summary>
        public static string MarkEvaluatorLessonSubKindnotFound {
            get {
                return ResourceManager.GetString("MarkEvaluatorLessonSubKindnotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Оценка не найдена по внешнему ключу {1} в продукте {0}.
        /// </summary>
        public static string MarkEvaluatorMarkNotFound {
            get {
                return ResourceManager.GetString("MarkEvaluatorMarkNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Вид оценки не найден.
        /// </summary>
        public static string MarkKindNotFound {
            get {
                return ResourceManager.GetString("MarkKindNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при сохранении модифицированной оценки.
        /// </summary>
        public static string ModMarkSaveError {
            get {
                return ResourceManager.GetString("ModMarkSaveError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Проигрыватель с именем {0} не зарегистрирован.
        /// </summary>
        public static string PlayerNotExists {
            get {
                return ResourceManager.GetString("PlayerNotExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Разбор товара {0} не удался ,причина {1}.
        /// </summary>
        public static string ProductLoaderError {
            get {
                return ResourceManager.GetString("ProductLoaderError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузчик продуктов не найден.
        /// </summary>
        public static string ProductLoaderNotFound {
            get {
                return ResourceManager.GetString("ProductLoaderNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось зарегистрировать проигрыватель {0}.
        /// </summary>
        public static string RegisterPlayerError {
            get {
                return ResourceManager.GetString("RegisterPlayerError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при добавлении записи о загрузке продукта {0}.
        /// </summary>
        public static string SectionNotFound {
            get {
                return ResourceManager.GetString("SectionNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервис не реализован.
        /// </summary>
        public static string ServiceNotImplemented {
            get {
                return ResourceManager.GetString("ServiceNotImplemented", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден объект настроек по ключу {0}.
        /// </summary>
        public static string SettingsNotFound {
            get {
                return ResourceManager.GetString("SettingsNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Учебный контракт {0} не найден.
        /// </summary>
        public static string StudyContractNotFound {
            get {
                return ResourceManager.GetString("StudyContractNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Учебный продукт {0} не найден.
        /// </summary>
        public static string TrainingProductNotFound {
            get {
                return ResourceManager.GetString("TrainingProductNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при загрузке типа {0} из сборки {1},причина: {2}.
        /// </summary>
        public static string TypeLoadError {
            get {
                return ResourceManager.GetString("TypeLoadError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный тип.
        /// </summary>
        public static string WrongType {
            get {
                return ResourceManager.GetString("WrongType", resourceCulture);
            }
        }
    }
}
