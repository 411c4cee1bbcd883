namespace Campus.Learning.WorkBook {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и др.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.WorkBook.rsStrings", typeof(rsStrings).Assembly);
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
        ///   Поиск локализованной строки, похожей на Рабочий учебник.
        /// </summary>
        internal static string Caption {
            get {
                return ResourceManager.GetString("Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Закончить.
        /// </summary>
        internal static string ccWorkBook_CreateControls_Закончить {
            get {
                return ResourceManager.GetString("ccWorkBook_CreateControls_Закончить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Раскомпресиируйте объект в {0}.
        ///  Sample: {0} - путь к папке с учебником, дополнительным файлом..
        /// </summary>
        internal static string DecompressObj {
            get {
                return ResourceManager.GetString("DecompressObj", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Дополнительные материалы:.
        /// </summary>
        internal static string Documents {
            get {
                return ResourceManager.GetString("Documents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Скачать.
        /// </summary>
        internal static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Рабочий учебник выдан.
        /// </summary>
        internal static string Рабочий_учебник_выдан {
            get {
                return ResourceManager.GetString("Рабочий_учебник_выдан", resourceCulture);
            }
        }
    }
}
