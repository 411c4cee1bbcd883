namespace Campus.Learning.SpokenReport {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан обезличенным классом StronglyTypedResourceBuilder.
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления элемента измените свой файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.SpokenReport.Strings", typeof(Strings).Assembly);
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
        ///   Ищет локализованную строку, похожую на Критерии.
        /// </summary>
        internal static string ColumnNamesCriteriaName {
            get {
                return ResourceManager.GetString("ColumnNamesCriteriaName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возможные оценки.
        /// </summary>
        internal static string ColumnNamesMarkArgument {
            get {
                return ResourceManager.GetString("ColumnNamesMarkArgument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оценка.
        /// </summary>
        internal static string ColumnNamesScore {
            get {
                return ResourceManager.GetString("ColumnNamesScore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вес.
        /// </summary>
        internal static string ColumnNamesWeight {
            get {
                return ResourceManager.GetString("ColumnNamesWeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нарушения.
        /// </summary>
        internal static string DelictsNotFound {
            get {
                return ResourceManager.GetString("DelictsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введены неверные данные (некоторые поля не заполнены).
        /// </summary>
        internal static string InvalidData {
            get {
                return ResourceManager.GetString("InvalidData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Список возможных нарушений&quot;.
        /// </summary>
        internal static string StringsDelictCaption {
            get {
                return ResourceManager.GetString("StringsDelictCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дисциплина.
        /// </summary>
        internal static string StringsDiscipCaption {
            get {
                return ResourceManager.GetString("StringsDiscipCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оцениваемая дисциплина.
        /// </summary>
        internal static string StringsDiscipDescription {
            get {
                return ResourceManager.GetString("StringsDiscipDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оценка.
        /// </summary>
        internal static string StringsMarkCaption {
            get {
                return ResourceManager.GetString("StringsMarkCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указаны оценки для следующих критериев: .
        /// </summary>
        internal static string StringsMissingData {
            get {
                return ResourceManager.GetString("StringsMissingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарии.
        /// </summary>
        internal static string StringsRemarkCaption {
            get {
                return ResourceManager.GetString("StringsRemarkCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на . Если Вы щелкните кнопкой мыши по выбранной ячейке, она становится доступна для изменения..
        /// </summary>
        internal static string StringsRemarkOne {
            get {
                return ResourceManager.GetString("StringsRemarkOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При указании признаков нарушения в поле &quot;Цвет заливки&quot; должно быть указано значение &quot;Не заполнено&quot;, в поле &quot;Нарушения&quot; должно быть указано нарушение..
        /// </summary>
        internal static string StringsRemarkTwo {
            get {
                return ResourceManager.GetString("StringsRemarkTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправить.
        /// </summary>
        internal static string StringsSubmitCaption {
            get {
                return ResourceManager.GetString("StringsSubmitCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тема.
        /// </summary>
        internal static string StringsThemeCaption {
            get {
                return ResourceManager.GetString("StringsThemeCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оценивание комбатом.
        /// </summary>
        internal static string StringsTitle {
            get {
                return ResourceManager.GetString("StringsTitle", resourceCulture);
            }
        }
    }
}
