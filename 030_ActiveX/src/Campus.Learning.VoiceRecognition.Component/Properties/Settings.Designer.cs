namespace Campus.Learning.VoiceRecognition.Component.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://textanalyst.example/TextAnalystService.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string Campus_Learning_VoiceRecognition_Component_Campus_Learning_SemanticNet_TextAnalystService {
            get {
                return ((string)(this["Campus_Learning_VoiceRecognition_Component_Campus_Learning_SemanticNet_TextAnalystService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.google.com/speech-api/v1/recognize?xjerr=1&client=chromium&lang=ru-RU")]
        public string SpeechRecognitionUrl {
            get {
                return ((string)(this["SpeechRecognitionUrl"]));
            }
        }
    }
}
