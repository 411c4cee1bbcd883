/*
 * Exposes localized strings for the product-selection control through static properties. Each
 * property looks up its own key in one shared ResourceManager. The manager is created on first use
 * from the resource named Campus.Learning.Web.Controls.rsStrings in this assembly. Every lookup
 * passes the Culture value, so setting Culture once changes the language of all later reads; while
 * it stays null, ResourceManager uses the current thread's UI culture.
 */
namespace Campus.Learning.Web.Controls {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsStrings {
        
        /// <summary>
        /// Cached manager; it stays null until the ResourceManager property first runs and is
        /// reused afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call below; null means the calling thread's
        /// CurrentUICulture decides.
        /// </summary>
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
                // Creation happens without a lock, so concurrent first calls may each build a
                // manager. The later assignment replaces the earlier one, and both read the same
                // resource.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name, namespace plus
                    // class name. If it does not match, lookups throw
                    // MissingManifestResourceException instead of returning text.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Web.Controls.rsStrings", typeof(rsStrings).Assembly);
                    resourceMan = temp;
                }
                // Later calls skip creation and return the same instance.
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
                // Returns whatever was last assigned, shared across all threads because the field
                // is static.
                return resourceCulture;
            }
            set {
                // Setting this before reading any string switches every later lookup, from any
                // thread, to that culture; the thread's own culture is not changed.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Like every getter here, it passes its own property name as the key. The .resx entry must
        /// carry exactly that name, or GetString returns null.
        /// </summary>
        internal static string ccSelectProductExt_Continue {
            get {
                // GetString falls back from the chosen culture through its parents to the neutral
                // resources, and returns null if no level has the key.
                return ResourceManager.GetString("ccSelectProductExt_Continue", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fetched on every read; ResourceManager caches the loaded resource sets, so repeated
        /// reads do not reload the file.
        /// </summary>
        internal static string ccSelectProductExt_Disabled {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        /// Used in ccSelectProduct as the tooltip of the completed-lesson image in the product
        /// grid's status column.
        /// </summary>
        internal static string ccSelectProductExt_Executed {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Executed", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_HomeWork {
            get {
                return ResourceManager.GetString("ccSelectProductExt_HomeWork", resourceCulture);
            }
        }
        
        /// <summary>
        /// Used in ccSelectProduct inside the client-side onclick script of the product grid's
        /// select link, followed by "...". It replaces the cell text while the selection posts
        /// back.
        /// </summary>
        internal static string ccSelectProductExt_Loadings {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Loadings", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_MandatoryLesson {
            get {
                return ResourceManager.GetString("ccSelectProductExt_MandatoryLesson", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_MustBeRePassed {
            get {
                return ResourceManager.GetString("ccSelectProductExt_MustBeRePassed", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_NonExecuted {
            get {
                return ResourceManager.GetString("ccSelectProductExt_NonExecuted", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_NonMandatoryLesson {
            get {
                return ResourceManager.GetString("ccSelectProductExt_NonMandatoryLesson", resourceCulture);
            }
        }
        
        /// <summary>
        /// Initial text of the hidden no-data literal in ccSelectProduct. ResetData there replaces
        /// it with a fixed message when the product list is empty.
        /// </summary>
        internal static string ccSelectProductExt_NoRecords {
            get {
                return ResourceManager.GetString("ccSelectProductExt_NoRecords", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_PaymentNeeded {
            get {
                return ResourceManager.GetString("ccSelectProductExt_PaymentNeeded", resourceCulture);
            }
        }
        
        /// <summary>
        /// The RedrawControl_ keys share one prefix with the other control strings. Each still
        /// needs its own .resx entry with the same name.
        /// </summary>
        internal static string ccSelectProductExt_RedrawControl_Discip {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_Discip", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_RedrawControl_LessonNumber {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_LessonNumber", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_RedrawControl_LessonState {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_LessonState", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_RedrawControl_LessonSubKind {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_LessonSubKind", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_RedrawControl_LessonType {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_LessonType", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_RedrawControl_Module {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_Module", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_RedrawControl_TPKind {
            get {
                return ResourceManager.GetString("ccSelectProductExt_RedrawControl_TPKind", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select-button text for all three grids in ccSelectProduct; the product grid wraps it in
        /// a clickable div.
        /// </summary>
        internal static string ccSelectProductExt_Select {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Select", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_Skipped {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Skipped", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_Start {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Start", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_Started {
            get {
                return ResourceManager.GetString("ccSelectProductExt_Started", resourceCulture);
            }
        }
        
        internal static string ccSelectProductExt_WorkWithInformationDB {
            get {
                return ResourceManager.GetString("ccSelectProductExt_WorkWithInformationDB", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and the ones below carry no ccSelectProductExt_ prefix. The lookup rule is the
        /// same: key text equals property name.
        /// </summary>
        internal static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        internal static string LessonResults {
            get {
                return ResourceManager.GetString("LessonResults", resourceCulture);
            }
        }
        
        internal static string MarkKind {
            get {
                return ResourceManager.GetString("MarkKind", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned text depends on Culture at the moment of the read, not when the class was first
        /// used.
        /// </summary>
        internal static string OnlyOneTryMessage {
            get {
                return ResourceManager.GetString("OnlyOneTryMessage", resourceCulture);
            }
        }
        
        internal static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
    }
}
