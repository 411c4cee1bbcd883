namespace Campus.Learning.Exchange.Common {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal rsErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Campus.Learning.Exchange.Common.rsErrorMessages", typeof(rsErrorMessages).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В файле конфигурации отсутствует секция '{0}'..
        /// </summary>
        internal static string ConfigSectionMissing {
            get {
                return ResourceManager.GetString("ConfigSectionMissing", resourceCulture);
            }
        }
    }
}
