namespace Campus.VoiceRecognition.Common
{
    /// <summary>
    /// Параметры звука, по которым считаются частоты спектра.
    /// </summary>
    public class WaveFormat
    {
        /// <summary>
        /// Частота дискретизации, отсчетов в секунду.
        /// </summary>
        public int SampleRate { get; set; }
    }
}
