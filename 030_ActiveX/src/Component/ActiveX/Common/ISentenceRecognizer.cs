/*
 * Contract for recognizing WAV bytes into a TRecognizeResult, using a stored audio format.
 */
using NAudio.Wave;

namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    public interface ISentenceRecognizer
    {
        WaveFormat audioFormat { get; set; }
        TRecognizeResult Recognize(byte[] wavData);
    }
}
