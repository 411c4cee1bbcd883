namespace Campus.Learning.Scorm.Common.BasicWebPlayer.InitializeService {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    /// <summary>
    /// Прокси веб-службы инициализации приложения-проигрывателя SCORM (BasicWebPlayer/InitializeService.asmx):
    /// регистрация пакета и создание попытки учащегося в хранилище проигрывателя (БД dbScormPlayer).
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="InitializeServiceSoap", Namespace="http://tempuri.org/")]
    public partial class InitializeService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public InitializeService() {
            this.Url = global::Campus.Learning.Scorm.Common.Properties.Settings.Default.Campus_Learning_Scorm_Common_BasicWebPlayer_InitializeService_InitializeService;
        }
        
        /// <summary>
        /// Создает попытку прохождения пакета, лежащего в каталоге PackagePath (imsmanifest.xml), для учащегося;
        /// пакет регистрируется в хранилище при первом обращении. Возвращает идентификатор попытки.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/InitializeAttempt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long InitializeAttempt(string PackagePath, string LearnerID, string LearnerName) {
            object[] results = this.Invoke("InitializeAttempt", new object[] {
                        PackagePath,
                        LearnerID,
                        LearnerName});
            return ((long)(results[0]));
        }
    }
}
