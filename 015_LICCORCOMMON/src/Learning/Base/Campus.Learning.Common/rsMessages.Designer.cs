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
    internal class rsMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Common.rsMessages", typeof(rsMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на дисциплина.
        /// </summary>
        internal static string Discip {
            get {
                return ResourceManager.GetString("Discip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на занятие..
        /// </summary>
        internal static string LessonNotFound {
            get {
                return ResourceManager.GetString("LessonNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на занятие.
        /// </summary>
        internal static string LessonNumber {
            get {
                return ResourceManager.GetString("LessonNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на субтипа занятия.
        /// </summary>
        internal static string LessonSubKind {
            get {
                return ResourceManager.GetString("LessonSubKind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на типа занятия.
        /// </summary>
        internal static string LessonType {
            get {
                return ResourceManager.GetString("LessonType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на модуль.
        /// </summary>
        internal static string Modul {
            get {
                return ResourceManager.GetString("Modul", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Ищет локализованную строку, похожую на регистрация плеера {0} ....
        /// </summary>
        internal static string RegisteringPlayer {
            get {
                return ResourceManager.GetString("RegisteringPlayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на вида УП.
        /// </summary>
        internal static string TPKind {
            get {
                return ResourceManager.GetString("TPKind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с таким студентом возможно работать только по ИБЗ.
        /// </summary>
        internal static string WorkWithIBZ {
            get {
                return ResourceManager.GetString("WorkWithIBZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с таким студентом возможно работать только по КТЗ.
        /// </summary>
        internal static string WorkWithKTZ {
            get {
                return ResourceManager.GetString("WorkWithKTZ", resourceCulture);
            }
        }
    }
}
