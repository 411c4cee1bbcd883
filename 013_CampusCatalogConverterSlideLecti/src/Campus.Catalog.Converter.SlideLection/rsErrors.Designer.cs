namespace Campus.Catalog.Converter.SlideLection {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан системой StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Catalog.Converter.SlideLection.rsErrors", typeof(rsErrors).Assembly);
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
        ///   Выполняет поиск локализованной строки, похожей на Ошибка объединения движения и звука слайда {0}..
        /// </summary>
        internal static string CombineFilesError {
            get {
                return ResourceManager.GetString("CombineFilesError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Файл {0} конвертированного курса не найден в директории {1}..
        /// </summary>
        internal static string ConvertedxmlFileNotFound {
            get {
                return ResourceManager.GetString("ConvertedxmlFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Переназначение числа вопроса {0} в {1}.
        /// </summary>
        internal static string ConvertSubStringToNumberError {
            get {
                return ResourceManager.GetString("ConvertSubStringToNumberError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Ошибка конвертации теста к новому формату..
        /// </summary>
        internal static string ConvertToNewTemplateError {
            get {
                return ResourceManager.GetString("ConvertToNewTemplateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Директория {0} не найдена.
        /// </summary>
        internal static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Файл {0} не найден.
        /// </summary>
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Не могу прочитать файл {0}..
        /// </summary>
        internal static string FileParsingError {
            get {
                return ResourceManager.GetString("FileParsingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Ошибка компресирования {0}..
        /// </summary>
        internal static string ImageCompressionError {
            get {
                return ResourceManager.GetString("ImageCompressionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Ошибка конвертации Промежуточного тестирования ({0}) в Начальный Мониторинг..
        /// </summary>
        internal static string OriginalToStartingConvertError {
            get {
                return ResourceManager.GetString("OriginalToStartingConvertError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Индекс {0} вне диапазона {1} - {2} для объекта {3}.
        /// </summary>
        internal static string QuestionIndexOutOfRange {
            get {
                return ResourceManager.GetString("QuestionIndexOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Директория {0} для копии слайга не найдена.
        /// </summary>
        internal static string SlideDirectoryNotFound {
            get {
                return ResourceManager.GetString("SlideDirectoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Ошибка создания превью для слайда ({0}, {1}).
        /// </summary>
        internal static string SlideSourcePreviewError {
            get {
                return ResourceManager.GetString("SlideSourcePreviewError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Ошибка преобразоввания Начального Мониторинга к Вводному Модулю..
        /// </summary>
        internal static string StartingToMiddleConvertError {
            get {
                return ResourceManager.GetString("StartingToMiddleConvertError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Неверное представление данных в файле {0} – позиция {1}..
        /// </summary>
        internal static string WrongFileFormat {
            get {
                return ResourceManager.GetString("WrongFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Неверное значение Qnumber {0} в теге {1}.
        /// </summary>
        internal static string WrongQNumberValue {
            get {
                return ResourceManager.GetString("WrongQNumberValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Неверное представление тайминга {0} в теге {1}.
        /// </summary>
        internal static string WrongTimeFormat {
            get {
                return ResourceManager.GetString("WrongTimeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Неверное представление данных в файле {0}.
        /// </summary>
        internal static string WrongUSSFFileFormat {
            get {
                return ResourceManager.GetString("WrongUSSFFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Неверное представление данных в файле {0}.
        /// </summary>
        internal static string WrongUSSTFileFormat {
            get {
                return ResourceManager.GetString("WrongUSSTFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Выполняет поиск локализованной строки, похожей на Значение {0} - нет в документе..
        /// </summary>
        internal static string XmlOnlySaverError {
            get {
                return ResourceManager.GetString("XmlOnlySaverError", resourceCulture);
            }
        }
    }
}
