namespace Campus.BaseEngine.Interfaces
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class rsErrorMessages
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal rsErrorMessages()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.BaseEngine.Interfaces.rsErrorMessages", typeof(rsErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string DataSetNotExists
        {
            get
            {
                return ResourceManager.GetString("DataSetNotExists", resourceCulture);
            }
        }

        internal static string DbConfigureError
        {
            get
            {
                return ResourceManager.GetString("DbConfigureError", resourceCulture);
            }
        }

        internal static string DbManagerNotFound
        {
            get
            {
                return ResourceManager.GetString("DbManagerNotFound", resourceCulture);
            }
        }

        internal static string DirectoryNotFound
        {
            get
            {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }

        internal static string ElementNotFound
        {
            get
            {
                return ResourceManager.GetString("ElementNotFound", resourceCulture);
            }
        }

        internal static string FactoryNotFound
        {
            get
            {
                return ResourceManager.GetString("FactoryNotFound", resourceCulture);
            }
        }

        internal static string FileReadError
        {
            get
            {
                return ResourceManager.GetString("FileReadError", resourceCulture);
            }
        }

        internal static string LearningProductPlayerFactoryConfiguratorError
        {
            get
            {
                return ResourceManager.GetString("LearningProductPlayerFactoryConfiguratorError", resourceCulture);
            }
        }

        internal static string MarkEvaluatorInitializeError
        {
            get
            {
                return ResourceManager.GetString("MarkEvaluatorInitializeError", resourceCulture);
            }
        }

        internal static string MarkEvaluatorMarkNotFound
        {
            get
            {
                return ResourceManager.GetString("MarkEvaluatorMarkNotFound", resourceCulture);
            }
        }

        internal static string MarkKindNotFound
        {
            get
            {
                return ResourceManager.GetString("MarkKindNotFound", resourceCulture);
            }
        }

        internal static string PlayerNotExists
        {
            get
            {
                return ResourceManager.GetString("PlayerNotExists", resourceCulture);
            }
        }

        internal static string ProductLoaderError
        {
            get
            {
                return ResourceManager.GetString("ProductLoaderError", resourceCulture);
            }
        }

        internal static string ProductLoaderNotFound
        {
            get
            {
                return ResourceManager.GetString("ProductLoaderNotFound", resourceCulture);
            }
        }

        internal static string RegisterPlayerError
        {
            get
            {
                return ResourceManager.GetString("RegisterPlayerError", resourceCulture);
            }
        }

        internal static string SectionNotFound
        {
            get
            {
                return ResourceManager.GetString("SectionNotFound", resourceCulture);
            }
        }

        internal static string ServiceNotImplemented
        {
            get
            {
                return ResourceManager.GetString("ServiceNotImplemented", resourceCulture);
            }
        }

        internal static string SettingsNotFound
        {
            get
            {
                return ResourceManager.GetString("SettingsNotFound", resourceCulture);
            }
        }

        internal static string StudyContractNotFound
        {
            get
            {
                return ResourceManager.GetString("StudyContractNotFound", resourceCulture);
            }
        }

        internal static string TrainingProductNotFound
        {
            get
            {
                return ResourceManager.GetString("TrainingProductNotFound", resourceCulture);
            }
        }

        internal static string TypeLoadError
        {
            get
            {
                return ResourceManager.GetString("TypeLoadError", resourceCulture);
            }
        }

        internal static string WrongType
        {
            get
            {
                return ResourceManager.GetString("WrongType", resourceCulture);
            }
        }
    }
}
