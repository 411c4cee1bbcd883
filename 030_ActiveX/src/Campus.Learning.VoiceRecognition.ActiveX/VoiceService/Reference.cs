namespace Campus.Learning.VoiceRecognition.Component.VoiceService {
    using System;
    using System.ServiceModel;
    
    
    /// <summary>
    ///     <para>Designer-generated implementation for the <see cref="VoiceService.VoiceSaverClient"/> proxy.</para>
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class VoiceSaverClient : System.ServiceModel.ClientBase<VoiceService.IVoiceSaver>, VoiceService.IVoiceSaver {
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="VoiceSaverClient"/> class.
        /// </summary>
        public VoiceSaverClient() {
        }
        
        /// <summary>
        ///     <para>Initializes a new instance of the <see cref="VoiceSaverClient"/> class.</para>
        /// </summary>
        /// <param name="endpointConfigurationName">
        ///     <para type="xml">The name of the service endpoint in the application configuration file.</para>
        /// </param>
        public VoiceSaverClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        ///     <para>Initializes a new instance of the <see cref="VoiceSaverClient"/> class.</para>
        /// </summary>
        /// <param name="endpointConfigurationName">
        ///     <para type="xml">The name of the service endpoint in the application configuration file.</para>
        /// </param>
        /// <param name="remoteAddress">
        ///     <para type="xml">The remote address of the service endpoint.</para>
        /// </param>
        public VoiceSaverClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        ///     <para>Initializes a new instance of the <see cref="VoiceSaverClient"/> class.</para>
        /// </summary>
        /// <param name="endpointConfigurationName">
        ///     <para type="xml">The name of the service endpoint in the application configuration file.</para>
        /// </param>
        /// <param name="remoteAddress">
        ///     <para type="xml">The remote address of the service endpoint.</para>
        /// </param>
        public VoiceSaverClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        ///     <para>Initializes a new instance of the <see cref="VoiceSaverClient"/> class.</para>
        /// </summary>
        /// <param name="binding">
        ///     <para type="xml">The binding.</para>
        /// </param>
        /// <param name="remoteAddress">
        ///     <para type="xml">The remote address of the service endpoint.</para>
        /// </param>
        public VoiceSaverClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SaveWord(string word, byte[] Sound, System.Guid StudySessionID, string CommpressionCode, int Bitrate) {
            base.Channel.SaveWord(word, Sound, StudySessionID, CommpressionCode, Bitrate);
        }
        
        public void RemoveAnswerFragment(System.Guid studySessionID, System.Guid nodeID, int orderNumber) {
            base.Channel.RemoveAnswerFragment(studySessionID, nodeID, orderNumber);
        }
        
        public void SaveAnswerFragment(System.Guid studySessionID, System.Guid nodeID, byte[] soundData, int orderNumber, string commpressionCode, int bitrate, string recognizedText, string QuestionText) {
            base.Channel.SaveAnswerFragment(studySessionID, nodeID, soundData, orderNumber, commpressionCode, bitrate, recognizedText, QuestionText);
        }
    }
}
