using System;
using Campus.Learning.Controls.CompareSounds.Common;
using Campus.Learning.Controls.CompareSounds.Common.FFT;
using Campus.VoiceRecognition.Common.Data;
using NAudio.Wave;

namespace Campus.Examples.CompareSounds
{
    /// <summary>
    /// Пример сравнения звуков (016): CompareSounds.exe &lt;эталон.wav&gt; &lt;звук.wav&gt; печатает близость спектральных карт
    /// двух записей (FFTComparer.Compare, 1 - одинаковые).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("CompareSounds.exe <эталон.wav> <звук.wav>");
                return 1;
            }
            try
            {
                Console.WriteLine("Compare: " + new FFTComparer().Compare(Card(args[0]), Card(args[1])).ToString("0.000"));
                return 0;
            }
            catch (Exception exp)
            {
                Console.WriteLine("Ошибка: " + exp.Message);
                return 1;
            }
        }

        /// <summary>
        /// Спектральная карта записи, как ее строит визуализатор спектра плеера: отсчеты 16-битного PCM (первый канал)
        /// с частотой дискретизации файла, кадр 256 отсчетов.
        /// </summary>
        private static double[,] Card(string path)
        {
            using (var reader = new WaveFileReader(path))
            {
                if (reader.WaveFormat.Encoding != WaveFormatEncoding.Pcm || reader.WaveFormat.BitsPerSample != 16)
                    throw new FormatException(path + ": не PCM 16 бит");
                byte[] bytes = new byte[reader.Length];
                reader.Read(bytes, 0, bytes.Length);
                short[] samples = new short[bytes.Length / reader.WaveFormat.BlockAlign];
                for (int i = 0; i < samples.Length; i++)
                    samples[i] = BitConverter.ToInt16(bytes, i * reader.WaveFormat.BlockAlign);
                var sound = new TSoundData { sampleData = samples, waveFormat = new Campus.VoiceRecognition.Common.WaveFormat { SampleRate = reader.WaveFormat.SampleRate } };
                return TFFTHelper.ProcessFFT(sound, 256, 100).ReData;
            }
        }
    }
}
