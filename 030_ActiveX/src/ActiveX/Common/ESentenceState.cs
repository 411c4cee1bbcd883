/*
 * Names the states a recorded sentence can hold, including recognition and save failures.
 */
namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    public enum ESentenceState
    {
        Empty,
        Filled,
        Recognizing,
        Recognized,
        NonRecognized,
        RecognizeError,
        SaveError
    }
}
