namespace Campus.VoiceRecognition.Common.Data
{
    /// <summary>
    /// Результат спектрального анализа звука по кадрам (TFFTHelper.ProcessFFT).
    /// </summary>
    public class TFFTResult
    {
        /// <summary>
        /// Спектры кадров: [кадр][частотный отсчет].
        /// </summary>
        public Complex[][] data;

        /// <summary>
        /// Нормированная спектральная карта: [кадр, частотный отсчет] до TFFTHelper.MaxFreq; ее сравнивает FFTComparer.
        /// </summary>
        public double[,] ReData;

        /// <summary>
        /// Размер кадра, отсчетов.
        /// </summary>
        public int FrameSize;

        /// <summary>
        /// Исходный звук.
        /// </summary>
        public TSoundData soundData;
    }
}
