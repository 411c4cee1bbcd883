namespace Campus.Learning.Web.Controls.SelectProduct {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан средством ResGen версии 4.0.0.0
    // с помощью класса StronglyTypedResourceBuilder.
    //
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str, или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class rsSql {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal rsSql() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Web.Controls.SelectProduct.rsSql", typeof(rsSql).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу со строгим типом с помощью этого класса поиска ресурса.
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
        ///   Ищет локализованную строку, имитирующую IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT...
        /// </summary>
        internal static string checkPesonalLessonTable {
            get {
                return ResourceManager.GetString("checkPesonalLessonTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую SELECT        Status    FROM         [up_GetStudentSessio...
        /// </summary>
        internal static string FindUnFinishedSession {
            get {
                return ResourceManager.GetString("FindUnFinishedSession", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку fnGetTrainingProductForContract.
        /// </summary>
        internal static string fnGetTrainingProductForContract {
            get {
                return ResourceManager.GetString("fnGetTrainingProductForContract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую -- Новый вариант после переделки контракта
        ///SELECT	*
        ///	FROM	fnGetTr...
        /// </summary>
        internal static string fnGetTrainingProductForContractEx {
            get {
                return ResourceManager.GetString("fnGetTrainingProductForContractEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую -- Новый вариант после переделки контракта + учитывает дату закрытия лицензии
        ///SELECT	*
        ///	FROM	fnGetTr...
        /// </summary>
        internal static string fnGetTrainingProductForContractEx_lic {
            get {
                return ResourceManager.GetString("fnGetTrainingProductForContractEx_lic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку fnGetTrainingProductForContractOld.
        /// </summary>
        internal static string fnGetTrainingProductForContractOld {
            get {
                return ResourceManager.GetString("fnGetTrainingProductForContractOld", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую SELECT        [TrainingProduct_Lesson].TrainingProduc...
        /// </summary>
        internal static string GetCompletedProducts {
            get {
                return ResourceManager.GetString("GetCompletedProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую SELECT        Status    FROM         [up_GetStudentSessio...
        /// </summary>
        internal static string GetSessionStatus {
            get {
                return ResourceManager.GetString("GetSessionStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую exec up_GetStudentDiscip 
        ///@StudentID, @CurriculumID.
        /// </summary>
        internal static string up_GetStudentDiscip {
            get {
                return ResourceManager.GetString("up_GetStudentDiscip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, имитирующую exec up_GetStudentDiscipLessonKind
        ///@StudentID, @Course.
        /// </summary>
        internal static string up_GetStudentDiscipLessonKind {
            get {
                return ResourceManager.GetString("up_GetStudentDiscipLessonKind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку up_GetStudentDiscipLessonKindOld.
        /// </summary>
        internal static string up_GetStudentDiscipLessonKindOld {
            get {
                return ResourceManager.GetString("up_GetStudentDiscipLessonKindOld", resourceCulture);
            }
        }
    }
}
