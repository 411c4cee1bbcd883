/*
 * Names two recognition outcome codes: 0 for recognized, 5 otherwise.
 */
namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    public enum ERecognizeStatus
    {
        Recognized = 0,
        NonRecognized=5
    }
}
