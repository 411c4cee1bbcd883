namespace Campus.Catalog.Converter.Scorm {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Catalog.Converter.Scorm.rsErrors", typeof(rsErrors).Assembly);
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
        ///   Ищет локализованную строку, похожую на Неверный номер ответа &#x27;{0}&#x27;..
        /// </summary>
        internal static string AnswerIndexIsWrong {
            get {
                return ResourceManager.GetString("AnswerIndexIsWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден ответ с номером &#x27;{0}&#x27;..
        /// </summary>
        internal static string AnswerIndexNotFound {
            get {
                return ResourceManager.GetString("AnswerIndexNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для узла &#x27;{0}&#x27; должен быть задан атрибут &#x27;{1}&#x27;..
        /// </summary>
        internal static string AttributeHaveToBeDefined {
            get {
                return ResourceManager.GetString("AttributeHaveToBeDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В файле &#x27;{0}&#x27; не найден узел курса..
        /// </summary>
        internal static string CourceNodeNotFound {
            get {
                return ResourceManager.GetString("CourceNodeNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось определить номер вопроса в тексте &#x27;{0}&#x27;..
        /// </summary>
        internal static string DetermineQuestionIndexError {
            get {
                return ResourceManager.GetString("DetermineQuestionIndexError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось определить тип вопроса &#x27;{0}&#x27;..
        /// </summary>
        internal static string DetermineQuestionTypeError {
            get {
                return ResourceManager.GetString("DetermineQuestionTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Каталог &#x27;{0}&#x27; не найден..
        /// </summary>
        internal static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Элемент &#x27;{0}&#x27; должен быть заголовком..
        /// </summary>
        internal static string ElementHasToBeHeader {
            get {
                return ResourceManager.GetString("ElementHasToBeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Элемент с индексом {0} не найден..
        /// </summary>
        internal static string ElementNotFound {
            get {
                return ResourceManager.GetString("ElementNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл &#x27;{0}&#x27; не найден..
        /// </summary>
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось определить уровень заголовка &#x27;{0}&#x27;..
        /// </summary>
        internal static string HeaderLevelError {
            get {
                return ResourceManager.GetString("HeaderLevelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при конвертации логической схемы..
        /// </summary>
        internal static string LogicSchemaConvertError {
            get {
                return ResourceManager.GetString("LogicSchemaConvertError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в вопросе &#x27;{0}&#x27;: не удалось разобрать варианты ответа..
        /// </summary>
        internal static string ManyFromManyError {
            get {
                return ResourceManager.GetString("ManyFromManyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдена таблица связей логической схемы..
        /// </summary>
        internal static string MatrixTableNotFound {
            get {
                return ResourceManager.GetString("MatrixTableNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица связей логической схемы задана неверно: {0}..
        /// </summary>
        internal static string MatrixTableWrong {
            get {
                return ResourceManager.GetString("MatrixTableWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В каталоге нет файлов для конвертации..
        /// </summary>
        internal static string NoFiles {
            get {
                return ResourceManager.GetString("NoFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Узел &#x27;{0}&#x27; имеет неверный формат, лишний элемент: &#x27;{1}&#x27;..
        /// </summary>
        internal static string NodeFormatError {
            get {
                return ResourceManager.GetString("NodeFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в вопросе анкеты &#x27;{0}&#x27;..
        /// </summary>
        internal static string NodePollError {
            get {
                return ResourceManager.GetString("NodePollError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Цель с именем &#x27;{0}&#x27; не существует..
        /// </summary>
        internal static string ObjectiveNameDoesNotExists {
            get {
                return ResourceManager.GetString("ObjectiveNameDoesNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Цель с именем &#x27;{0}&#x27; уже существует..
        /// </summary>
        internal static string ObjectiveNameExists {
            get {
                return ResourceManager.GetString("ObjectiveNameExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при конвертации документа старого формата..
        /// </summary>
        internal static string OldFormatConvertError {
            get {
                return ResourceManager.GetString("OldFormatConvertError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при разборе узла &#x27;{0}&#x27;..
        /// </summary>
        internal static string ParseNodeError {
            get {
                return ResourceManager.GetString("ParseNodeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при конвертации учебного продукта..
        /// </summary>
        internal static string ProductConvertError {
            get {
                return ResourceManager.GetString("ProductConvertError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вопрос &#x27;{0}&#x27; уже добавлен в тему &#x27;{1}&#x27;..
        /// </summary>
        internal static string QuestionAllReadyAddedToTheme {
            get {
                return ResourceManager.GetString("QuestionAllReadyAddedToTheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось разобрать номер вопроса &#x27;{0}&#x27;..
        /// </summary>
        internal static string QuestionNumberParseError {
            get {
                return ResourceManager.GetString("QuestionNumberParseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при конвертации учебного продукта &#x27;{0}&#x27; в формат SCORM..
        /// </summary>
        internal static string ScormConvertError {
            get {
                return ResourceManager.GetString("ScormConvertError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в задании {0}..
        /// </summary>
        internal static string TaskError {
            get {
                return ResourceManager.GetString("TaskError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название темы не может быть пустым..
        /// </summary>
        internal static string ThemeNameCannotBeEmpty {
            get {
                return ResourceManager.GetString("ThemeNameCannotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В каталоге &#x27;{0}&#x27; больше одного документа для конвертации..
        /// </summary>
        internal static string ToManyFiles {
            get {
                return ResourceManager.GetString("ToManyFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для вопроса анкеты типа 7 в строке ответа должно быть две ячейки: количество строк и текст ответа..
        /// </summary>
        internal static string WrongAnswerCellCount7 {
            get {
                return ResourceManager.GetString("WrongAnswerCellCount7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для вопроса анкеты типа 9 в строке ответа должно быть три ячейки: номер следующего вопроса, количество строк и текст ответа..
        /// </summary>
        internal static string WrongAnswerCellCount9 {
            get {
                return ResourceManager.GetString("WrongAnswerCellCount9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество строк ответа должно быть целым числом..
        /// </summary>
        internal static string WrongAnswerCellLinesType {
            get {
                return ResourceManager.GetString("WrongAnswerCellLinesType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество строк ответа должно быть больше нуля..
        /// </summary>
        internal static string WrongAnswerCellLinesValue {
            get {
                return ResourceManager.GetString("WrongAnswerCellLinesValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный индекс элемента коллекции: {0}..
        /// </summary>
        internal static string WrongCollectionIndex {
            get {
                return ResourceManager.GetString("WrongCollectionIndex", resourceCulture);
            }
        }
    }
}
