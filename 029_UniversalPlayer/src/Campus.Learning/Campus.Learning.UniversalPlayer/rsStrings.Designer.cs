namespace Campus.Learning.UniversalPlayer {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class rsStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.UniversalPlayer.rsStrings", typeof(rsStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string EmptyProperty {
            get {
                return ResourceManager.GetString("EmptyProperty", resourceCulture);
            }
        }
        
        internal static string getContractPracticeStatus {
            get {
                return ResourceManager.GetString("getContractPracticeStatus", resourceCulture);
            }
        }
        
        internal static string getCreativeWork {
            get {
                return ResourceManager.GetString("getCreativeWork", resourceCulture);
            }
        }
        
        internal static string GetCriteria {
            get {
                return ResourceManager.GetString("GetCriteria", resourceCulture);
            }
        }
        
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        internal static string LSCheckResult {
            get {
                return ResourceManager.GetString("LSCheckResult", resourceCulture);
            }
        }
        
        internal static string LSNoAttempt {
            get {
                return ResourceManager.GetString("LSNoAttempt", resourceCulture);
            }
        }
        
        internal static string PracticeReportUploadDisabledMessage {
            get {
                return ResourceManager.GetString("PracticeReportUploadDisabledMessage", resourceCulture);
            }
        }

        internal static string TKKAnswersHEader
        {
            get
            {
                return ResourceManager.GetString("TKKAnswersHEader", resourceCulture);
            }
        }

        internal static string TKKHeader
        {
            get
            {
                return ResourceManager.GetString("TKKHeader", resourceCulture);
            }
        }

        internal static string Далее {
            get {
                return ResourceManager.GetString("Далее", resourceCulture);
            }
        }
        
        internal static string Задание {
            get {
                return ResourceManager.GetString("Задание", resourceCulture);
            }
        }
        
        internal static string Закончить {
            get {
                return ResourceManager.GetString("Закончить", resourceCulture);
            }
        }
        
        internal static string Контрольное_тестирование {
            get {
                return ResourceManager.GetString("Контрольное_тестирование", resourceCulture);
            }
        }
        
        internal static string Контрольный_режим {
            get {
                return ResourceManager.GetString("Контрольный_режим", resourceCulture);
            }
        }
        
        internal static string Неправильно {
            get {
                return ResourceManager.GetString("Неправильно", resourceCulture);
            }
        }
        
        internal static string Осталовь_попыток {
            get {
                return ResourceManager.GetString("Осталовь_попыток", resourceCulture);
            }
        }

        
        internal static string Попытки_кончились {
            get {
                return ResourceManager.GetString("Попытки_кончились", resourceCulture);
            }
        }
        
        internal static string Правильно {
            get {
                return ResourceManager.GetString("Правильно", resourceCulture);
            }
        }
        
        internal static string Пример {
            get {
                return ResourceManager.GetString("Пример", resourceCulture);
            }
        }
        
        internal static string проверить {
            get {
                return ResourceManager.GetString("проверить", resourceCulture);
            }
        }
        
        internal static string Результат_проверки {
            get {
                return ResourceManager.GetString("Результат_проверки", resourceCulture);
            }
        }
        
        internal static string Сommunicate {
            get {
                return ResourceManager.GetString("Сommunicate", resourceCulture);
            }
        }
        
        internal static string Сохранить {
            get {
                return ResourceManager.GetString("Сохранить", resourceCulture);
            }
        }
        
        internal static string Тренинговый_режим {
            get {
                return ResourceManager.GetString("Тренинговый_режим", resourceCulture);
            }
        }
        
        internal static string Треннинг {
            get {
                return ResourceManager.GetString("Треннинг", resourceCulture);
            }
        }
    }
}
