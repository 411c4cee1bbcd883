namespace Campus.Learning.VoiceRecognition.Component.Campus.Learning.SemanticNet {
    using System.ComponentModel;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Клиент веб-службы TextAnalyst (ASMX): семантическая близость двух текстов (0..1).
    /// Адрес по умолчанию - из настроек (Properties.Settings), обычно задается вызывающим (Url).
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name = "TextAnalystServiceSoap", Namespace = "http://tempuri.org/")]
    public partial class TextAnalystService : SoapHttpClientProtocol {

        private SendOrPostCallback CompareTextsOperationCompleted;

        public TextAnalystService() {
            this.Url = global::Campus.Learning.VoiceRecognition.Component.Properties.Settings.Default.Campus_Learning_VoiceRecognition_Component_Campus_Learning_SemanticNet_TextAnalystService;
        }

        public event CompareTextsCompletedEventHandler CompareTextsCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/CompareTexts", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public double CompareTexts(string etalon, string target) {
            object[] results = this.Invoke("CompareTexts", new object[] { etalon, target });
            return ((double)(results[0]));
        }

        public void CompareTextsAsync(string etalon, string target) {
            this.CompareTextsAsync(etalon, target, null);
        }

        public void CompareTextsAsync(string etalon, string target, object userState) {
            if ((this.CompareTextsOperationCompleted == null)) {
                this.CompareTextsOperationCompleted = new SendOrPostCallback(this.OnCompareTextsOperationCompleted);
            }
            this.InvokeAsync("CompareTexts", new object[] { etalon, target }, this.CompareTextsOperationCompleted, userState);
        }

        private void OnCompareTextsOperationCompleted(object arg) {
            if ((this.CompareTextsCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.CompareTextsCompleted(this, new CompareTextsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }

    /// <summary>
    /// Результат асинхронного сравнения текстов.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CompareTextsCompletedEventArgs : AsyncCompletedEventArgs {

        private object[] results;

        internal CompareTextsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public double Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((double)(this.results[0]));
            }
        }
    }
}
