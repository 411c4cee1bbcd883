namespace Campus.Learning.VoiceRecognition.Component.VoiceService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="VoiceService.IVoiceSaver")]
    public interface IVoiceSaver {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVoiceSaver/SaveWord", ReplyAction="http://tempuri.org/IVoiceSaver/SaveWordResponse")]
        void SaveWord(string word, byte[] Sound, System.Guid StudySessionID, string CommpressionCode, int Bitrate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVoiceSaver/RemoveAnswerFragment", ReplyAction="http://tempuri.org/IVoiceSaver/RemoveAnswerFragmentResponse")]
        void RemoveAnswerFragment(System.Guid studySessionID, System.Guid nodeID, int orderNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVoiceSaver/SaveAnswerFragment", ReplyAction="http://tempuri.org/IVoiceSaver/SaveAnswerFragmentResponse")]
        void SaveAnswerFragment(System.Guid studySessionID, System.Guid nodeID, byte[] soundData, int orderNumber, string commpressionCode, int bitrate, string recognizedText, string QuestionText);
    }
}
