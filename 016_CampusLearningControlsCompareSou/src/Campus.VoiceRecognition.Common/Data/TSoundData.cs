namespace Campus.VoiceRecognition.Common.Data
{
    /// <summary>
    /// Отсчеты звука (16 бит, моно) и его параметры.
    /// </summary>
    public class TSoundData
    {
        /// <summary>
        /// Отсчеты.
        /// </summary>
        public short[] sampleData;

        /// <summary>
        /// Параметры звука.
        /// </summary>
        public WaveFormat waveFormat;
    }
}
