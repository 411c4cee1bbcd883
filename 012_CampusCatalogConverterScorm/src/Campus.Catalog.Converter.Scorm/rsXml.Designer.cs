namespace Campus.Catalog.Converter.Scorm {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsXml {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsXml() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Catalog.Converter.Scorm.rsXml", typeof(rsXml).Assembly);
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
        ///   Ищет локализованную строку, похожую на &lt;w:p&gt;&lt;w:r&gt;&lt;w:t&gt;Автоматически конвертированный продукт. Дата конвертации: {0}. Исходный файл: {1}.&lt;/w:t&gt;&lt;/w:r&gt;&lt;/w:p&gt;.
        /// </summary>
        internal static string ProductDescription {
            get {
                return ResourceManager.GetString("ProductDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;w:style w:type=&quot;paragraph&quot; w:styleId=&quot;1&quot;&gt;&lt;w:name w:val=&quot;heading 1&quot;/&gt;&lt;w:basedOn w:val=&quot;a&quot;/&gt;&lt;w:next w:val=&quot;a&quot;/&gt;&lt;w:pPr&gt;&lt;w:pStyle w:val=&quot;1&quot;/&gt;&lt;w:keepNext/&gt;&lt;w:spacing w:before=&quot;240&quot; w:after=&quot;60&quot;/&gt;&lt;w:outlineLvl w:val=&quot;0&quot;/&gt;&lt;/w:pPr&gt;&lt;w:rPr&gt;&lt;w:b/&gt;&lt;w:sz w:val=&quot;32&quot;/&gt;&lt;/w:rPr&gt;&lt;/w:style&gt;.
        /// </summary>
        internal static string Heading1 {
            get {
                return ResourceManager.GetString("Heading1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;w:style w:type=&quot;paragraph&quot; w:styleId=&quot;2&quot;&gt;&lt;w:name w:val=&quot;heading 2&quot;/&gt;&lt;w:basedOn w:val=&quot;a&quot;/&gt;&lt;w:next w:val=&quot;a&quot;/&gt;&lt;w:pPr&gt;&lt;w:pStyle w:val=&quot;2&quot;/&gt;&lt;w:keepNext/&gt;&lt;w:spacing w:before=&quot;240&quot; w:after=&quot;60&quot;/&gt;&lt;w:outlineLvl w:val=&quot;1&quot;/&gt;&lt;/w:pPr&gt;&lt;w:rPr&gt;&lt;w:b/&gt;&lt;w:i/&gt;&lt;w:sz w:val=&quot;28&quot;/&gt;&lt;/w:rPr&gt;&lt;/w:style&gt;.
        /// </summary>
        internal static string Heading2 {
            get {
                return ResourceManager.GetString("Heading2", resourceCulture);
            }
        }
    }
}
