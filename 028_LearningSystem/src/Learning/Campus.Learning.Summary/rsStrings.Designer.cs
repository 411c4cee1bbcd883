namespace Campus.Learning.Summary {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class rsStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Summary.rsStrings", typeof(rsStrings).Assembly);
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
        ///   Ищет локализованную строку, похожую на Contro.
        /// </summary>
        public static string Control {
            get {
                return ResourceManager.GetString("Control", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скачать.
        /// </summary>
        public static string DownLoadText {
            get {
                return ResourceManager.GetString("DownLoadText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо указать значение.
        /// </summary>
        public static string EmptyProperty {
            get {
                return ResourceManager.GetString("EmptyProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл сохранен в личные документы. Он доступен по ссылке: .
        /// </summary>
        public static string FileSaved {
            get {
                return ResourceManager.GetString("FileSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершить.
        /// </summary>
        public static string FinishText {
            get {
                return ResourceManager.GetString("FinishText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонтитул.
        /// </summary>
        public static string footer {
            get {
                return ResourceManager.GetString("footer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось обнаружить персональную информацию авторов.
        /// </summary>
        public static string GetAutorsInfo {
            get {
                return ResourceManager.GetString("GetAutorsInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось обнаружить критерии оценивания в шаблоне.
        /// </summary>
        public static string GetCriteria {
            get {
                return ResourceManager.GetString("GetCriteria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось обнаружить информацию по необходимым работам.
        /// </summary>
        public static string GetSummaryProducts {
            get {
                return ResourceManager.GetString("GetSummaryProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось обнаружить информацию по рабочей тетради.
        /// </summary>
        public static string GetWorkBookProducts {
            get {
                return ResourceManager.GetString("GetWorkBookProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонтитул.
        /// </summary>
        public static string header {
            get {
                return ResourceManager.GetString("header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонтитул по умолчанию для секций данного типа.
        /// </summary>
        public static string itemsFootertemplate {
            get {
                return ResourceManager.GetString("itemsFootertemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхний колонтитул по умолчанию для секций данного типа.
        /// </summary>
        public static string itemsHeadertemplate {
            get {
                return ResourceManager.GetString("itemsHeadertemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пункт.
        /// </summary>
        public static string itemtemplate {
            get {
                return ResourceManager.GetString("itemtemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поле &quot;Ссылки в тексте&quot; должно содержать гиперссылку.
        /// </summary>
        public static string LinkInTextValidateMessage {
            get {
                return ResourceManager.GetString("LinkInTextValidateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поле &quot;{0}&quot; должно содержать минимум {1} символов.
        /// </summary>
        public static string MinTextLengthValidateMessage {
            get {
                return ResourceManager.GetString("MinTextLengthValidateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поле &quot;{0}&quot; должно содержать минимум {1} симв.
        /// </summary>
        public static string MinTextLengthValidateMessageRecence {
            get {
                return ResourceManager.GetString("MinTextLengthValidateMessageRecence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Элемент.
        /// </summary>
        public static string ProductItem {
            get {
                return ResourceManager.GetString("ProductItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на КОНСПЕКТ учебника.
        /// </summary>
        public static string ProductItemButton {
            get {
                return ResourceManager.GetString("ProductItemButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сырой элемент.
        /// </summary>
        public static string ProductRawItem {
            get {
                return ResourceManager.GetString("ProductRawItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Элемент автоматическго сбора.
        /// </summary>
        public static string ProductResourceItem {
            get {
                return ResourceManager.GetString("ProductResourceItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Форма оценивания элемента продукта.
        /// </summary>
        public static string ReviewTPDialog {
            get {
                return ResourceManager.GetString("ReviewTPDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Строка с критерием diaolog.
        /// </summary>
        public static string ReviewTPDialogCriteriaRow {
            get {
                return ResourceManager.GetString("ReviewTPDialogCriteriaRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Форма отображения оценки за элемент продукта.
        /// </summary>
        public static string ReviewTPDisplay {
            get {
                return ResourceManager.GetString("ReviewTPDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Строка с критерием display.
        /// </summary>
        public static string ReviewTPDisplayCriteriaRow {
            get {
                return ResourceManager.GetString("ReviewTPDisplayCriteriaRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string SaveText {
            get {
                return ResourceManager.GetString("SaveText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить отчет.
        /// </summary>
        public static string SaveTooltip {
            get {
                return ResourceManager.GetString("SaveTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контроль.
        /// </summary>
        public static string SelfControl {
            get {
                return ResourceManager.GetString("SelfControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Критерий.
        /// </summary>
        public static string SelfCriteriaMark {
            get {
                return ResourceManager.GetString("SelfCriteriaMark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Строка с критерием.
        /// </summary>
        public static string SelfCriteriaRow {
            get {
                return ResourceManager.GetString("SelfCriteriaRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оценки.
        /// </summary>
        public static string SelfMarks {
            get {
                return ResourceManager.GetString("SelfMarks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет по перерыву.
        /// </summary>
        public static string SelfReviewTab {
            get {
                return ResourceManager.GetString("SelfReviewTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Стартовая страница.
        /// </summary>
        public static string SelfStartup {
            get {
                return ResourceManager.GetString("SelfStartup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Стиль.
        /// </summary>
        public static string SelfStyle {
            get {
                return ResourceManager.GetString("SelfStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [{0}].
        /// </summary>
        public static string TPLink {
            get {
                return ResourceManager.GetString("TPLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонтитул ссылки.
        /// </summary>
        public static string TPLinkFooter {
            get {
                return ResourceManager.GetString("TPLinkFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхний колонтитул ссылки.
        /// </summary>
        public static string TPLinkHeader {
            get {
                return ResourceManager.GetString("TPLinkHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите порядок работы по загрузке и обработке реферата.
        /// </summary>
        public static string UploadHeader {
            get {
                return ResourceManager.GetString("UploadHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите порядок работы по загрузке и обработке реферата/рецензии.
        /// </summary>
        public static string UploadHeader_ReferatRecense {
            get {
                return ResourceManager.GetString("UploadHeader_ReferatRecense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для загрузки реферата:
        ///1. Выберите в вашей папке нужный шаблон реферата.
        ///2. Закачайте отчет в формате Word на сервер.
        ///3. После получение ссылки на закачанный файл - оформите реферат автоматически или отправьте уже оформленный реферат в мастерскую. 
        ///
        ///Для отправки реферата используйте соответствующую ссылку или форму либо, если планируется автоматическоое оформление, нажмите кнопку &quot;{1}&quot;..
        /// </summary>
        public static string UploadText {
            get {
                return ResourceManager.GetString("UploadText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для загрузки реферата/рецензии:
        ///1. Выберите в вашей папке нужный шаблон реферата.
        ///2. Закачайте отчет в формате Word на сервер.
        ///3. После получение ссылки на закачанный файл - оформите реферат/рецензию автоматически или отправьте уже оформленный реферат/рецензию в мастерскую. 
        ///
        ///Для отправки реферата/рецензии используйте соответствующую ссылку или форму либо, если планируется автоматическоое оформление, нажмите кнопку &quot;{1}&quot;..
        /// </summary>
        public static string UploadText_ReferatRecense {
            get {
                return ResourceManager.GetString("UploadText_ReferatRecense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный байтовый массив типа Byte[].
        /// </summary>
        public static byte[] Шаблон_реферата_рецензии {
            get {
                object obj = ResourceManager.GetObject("Шаблон_реферата_рецензии", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный байтовый массив типа Byte[].
        /// </summary>
        public static byte[] Шаблон_реферата_рецензии1 {
            get {
                object obj = ResourceManager.GetObject("Шаблон_реферата_рецензии1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный байтовый массив типа Byte[].
        /// </summary>
        public static byte[] Шаблон_штудирования {
            get {
                object obj = ResourceManager.GetObject("Шаблон_штудирования", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
