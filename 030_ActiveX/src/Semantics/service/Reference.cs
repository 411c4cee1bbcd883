namespace Campus.Learning.VoiceRecognition.Component.Campus.Learning.SemanticNet {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void CompareTextsCompletedEventHandler(object sender, CompareTextsCompletedEventArgs e);
}
