namespace Campus.Learning.Common {
    using System;


    /// <summary>
    ///   Тексты SQL (БД dbBELRONOResult): состояния сессий обучения. Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsSQL {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsSQL() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Common.rsSQL", typeof(rsSQL).Assembly);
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
        ///   Ищет локализованную строку, похожую на select State from StudySessionState (nolock) where StudySessionID = '{0}' and Position = {1}.
        /// </summary>
        internal static string GetStudySessionState {
            get {
                return ResourceManager.GetString("GetStudySessionState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на select s.State from StudySessionState s (nolock) where s.Position = {1} and s.StudySessionID in (select ChildStudySessionID from DoublePlayerMap (nolock) where ParentStudySessionID = '{0}' union select ParentStudySessionID from DoublePlayerMap (nolock) where ChildStudySessionID = '{0}').
        /// </summary>
        internal static string GetStudySessionStateOther {
            get {
                return ResourceManager.GetString("GetStudySessionStateOther", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на if exists (select 1 from StudySessionState where StudySessionID = @StudySessionID and Position = @Position) update StudySessionState set State = @State where StudySessionID = @StudySessionID and Position = @Position else insert into StudySessionState (StudySessionStateID, StudySessionID, Position, State) values (@StudySessionStateID, @StudySessionID, @Position, @State).
        /// </summary>
        internal static string SetStudySessionState {
            get {
                return ResourceManager.GetString("SetStudySessionState", resourceCulture);
            }
        }
    }
}
