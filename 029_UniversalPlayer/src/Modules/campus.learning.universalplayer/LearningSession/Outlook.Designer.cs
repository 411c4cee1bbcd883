namespace Campus.Learning.UniversalPlayer {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class rsHtmlTempaltes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsHtmlTempaltes() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.UniversalPlayer.rsHtmlTempaltes", typeof(rsHtmlTempaltes).Assembly);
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
        
        internal static string SelfControl {
            get {
                return ResourceManager.GetString("SelfControl", resourceCulture);
            }
        }
        
        internal static string SelfCriteriaMark {
            get {
                return ResourceManager.GetString("SelfCriteriaMark", resourceCulture);
            }
        }
        
        internal static string SelfCriteriaRow {
            get {
                return ResourceManager.GetString("SelfCriteriaRow", resourceCulture);
            }
        }
        
        internal static string SelfMarks {
            get {
                return ResourceManager.GetString("SelfMarks", resourceCulture);
            }
        }
        
        internal static string SelfReviewTab {
            get {
                return ResourceManager.GetString("SelfReviewTab", resourceCulture);
            }
        }
        
        internal static string SelfStartup {
            get {
                return ResourceManager.GetString("SelfStartup", resourceCulture);
            }
        }
        
        internal static string SelfStyle {
            get {
                return ResourceManager.GetString("SelfStyle", resourceCulture);
            }
        }
        
        internal static string slidePlayer {
            get {
                return ResourceManager.GetString("slidePlayer", resourceCulture);
            }
        }
        
        internal static string TestResultTemplate {
            get {
                return ResourceManager.GetString("TestResultTemplate", resourceCulture);
            }
        }
    }
}
