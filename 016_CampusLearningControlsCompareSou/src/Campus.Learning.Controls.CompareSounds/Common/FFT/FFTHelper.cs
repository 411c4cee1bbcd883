/*
 * Turns raw sound samples into a time-by-frequency magnitude matrix and renders it as a bitmap.
 * ProcessFFT cuts the samples into windows and transforms each window on the thread pool. It then
 * rescales the complex results with NormalizefftData and derives ReData: magnitudes up to MaxFreq,
 * scaled to 0..5 and trimmed to the loud rows. DrawFFT paints ReData with time along x and low
 * frequencies at the bottom, while FilterFreq and ChangeFreq build new results from the complex
 * data only, leaving ReData unset. ProcessFFT and DrawFFT both read the static MaxFreq, so the
 * bitmap height matches ReData only if MaxFreq is unchanged between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.VoiceRecognition.Common;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Threading;
using Campus.VoiceRecognition.Common.Data;

namespace Campus.Learning.Controls.CompareSounds.Common.FFT
{
    /// <summary>
    /// Вспомогательный класс для обработки спектральных характеристик звука
    /// </summary>
    public class TFFTHelper
    {

        /// <summary>
        /// Upper frequency in Hz kept in ReData and drawn by DrawFFT; both methods derive their bin
        /// count from it.
        /// </summary>
        public static int MaxFreq = 6000;

        /// <summary>
        /// Обработка звука по Фурье, создается матрица, которая представляет спектральные характеристики звука
        /// </summary>
        /// <param name="soundData">Сэмплы звука</param>
        /// <returns>Матрицу данных</returns>
        static public TFFTResult ProcessFFT(TSoundData soundData, int frame, int step)
        {
            if (soundData == null)
                throw new ArgumentNullException("soundData");

            TFFTResult result = new TFFTResult();

            step = 100;

            int overlapping = 1;
            double[] corrFuncData2 = new double[frame * overlapping];
            int fftDataCount = 0;
            // One row per window start. Example: with 1000 samples, frame 256 and step fixed at
            // 100 above, (1000 - 256) / 100 + 1 = 8 rows, matching the loop starts 0, 100, ...,
            // 700.
            result.data = new Complex[(soundData.sampleData.Length - frame * overlapping) / step + 1][];
            int i = 0;
            int completedCount = 0;
            List<WaitHandle> handle = new List<WaitHandle>(10);
            while (i <= soundData.sampleData.Length - frame * overlapping)
            {
                Complex[] fftData2 = new Complex[frame * overlapping];
                for (int j = 0; j < frame * overlapping; j++)
                {
                    // Each sample goes into both the real and the imaginary part of its bin.
                    fftData2[j] = new Complex(soundData.sampleData[i + j], soundData.sampleData[i + j]);
                    corrFuncData2[j] = fftData2[j].Re;
                }
               

                completedCount++;

                AutoResetEvent iter = new AutoResetEvent(false);


                // Each work item writes only its own row of result.data, chosen by the index
                // carried in parallelData, so rows land in time order whatever order the items
                // finish in.
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    result.data[(o as parallelData).index] = Fft.fft((o as parallelData).data);
                    (o as parallelData).handle.Set();
                    completedCount--;
               }, new parallelData { index = fftDataCount, data = fftData2, handle = iter });//->В резалт

                fftDataCount++;

                i += step;
                handle.Add(iter);
                // Once the eleventh handle is added, the loop waits for every pending transform
                // before queuing more, which limits the work items outstanding at once.
                if (handle.Count > 10)
                {
                    WaitHandle.WaitAll(handle.ToArray());
                    handle.Clear();
                }
            }

            // The last partial batch must finish before normalization reads result.data.
            if (handle.Count > 0)
                WaitHandle.WaitAll(handle.ToArray());

            result.FrameSize = frame;
            result.soundData = soundData;
            // Rescales every complex value in place to the -255..255 range before magnitudes are
            // taken.
            NormalizefftData(result);// должны попадать нормированные данные

            int maxFreqIndex = 0;

            // Number of bins below MaxFreq, with integer division in both steps. Example: 44100 Hz
            // and frame 1024 give 44100 / 1024 = 43 Hz per bin, so 6000 / 43 = 139 columns.
            maxFreqIndex = MaxFreq / (result.soundData.waveFormat.SampleRate / result.FrameSize);

            result.ReData = new double[result.data.Length, maxFreqIndex];

            double mmax = 0;
            double mmin = 0;
            for (int i1 = 0; i1 < result.data.Length; i1++)
            {
                for (int j1 = 0; j1 < maxFreqIndex; j1++)
                {
                    // Magnitude is approximated by the larger of |Im| and |Re| and boosted near
                    // the top of the range. 50 / (maxFreqIndex - j1 + 1) is integer division, so
                    // with 139 columns bin 89 gets weight 1, bin 90 weight 2 and bin 138 weight
                    // 26.
                    result.ReData[i1, j1] = Math.Max(Math.Abs(result.data[i1][j1].Im), Math.Abs(result.data[i1][j1].Re)) * ( 1 + 50 / (maxFreqIndex - j1 + 1));
                    if (result.ReData[i1, j1] < 0) result.ReData[i1, j1] = 0;

                    mmax = Math.Max(result.ReData[i1, j1], mmax);
                    mmin = Math.Min(result.ReData[i1, j1], mmin);

                }
            }

            // mmin starts at 0 and every value is non-negative, so this divides each cell by the
            // largest one and multiplies by 5, giving 0..5.
            for (int i1 = 0; i1 < result.ReData.GetLength(0); i1++)
            {
                for (int j1 = 0; j1 < result.ReData.GetLength(1); j1++)
                    result.ReData[i1, j1] = ((result.ReData[i1, j1] - mmin)/(mmax - mmin))*5;
            }

            #region диапазон действия

            // Trims silence. Each row's loudness relative to the loudest row is compared with 0.1,
            // leading and trailing quiet rows are dropped, and up to ten extra rows are kept after
            // the last loud one.
            double[] volline = new double[result.ReData.GetLength(0)];
            mmax = 0;

            for(int i1 = 0; i1 < result.ReData.GetLength(0); i1++)
            {
                volline[i1] = GetVolume(result.ReData, i1);
                mmax = Math.Max(volline[i1], mmax);
            }
            double trhold = 0.1;
            for (int i1 = 0; i1 < result.ReData.GetLength(0); i1++)
            {
                volline[i1] /= mmax;
            }
            // Example: relative volumes 0.02, 0.05, 0.4, 1, 0.6, 0.08, 0.01, 0 give minrange 2 and
            // maxrange 4. The padding below widens that to min(7, 14) = 7, keeping rows 2..7.
            int minrange = 0;
            int maxrange = result.ReData.GetLength(0) - 1;
            while(minrange < result.ReData.GetLength(0) && volline[minrange] < trhold) minrange++;
            while(maxrange > 0 && volline[maxrange] < trhold) maxrange--;

            maxrange = Math.Min(result.ReData.GetLength(0) - 1, maxrange + 10);

            double[,] rangedData = new double[maxrange - minrange + 1, result.ReData.GetLength(1)];
            for (int i1 = minrange; i1 <= maxrange; i1++)
            {
                for (int j1 = 0; j1 < result.ReData.GetLength(1); j1++)
                    rangedData[i1 - minrange, j1] = result.ReData[i1, j1];
            }
            result.ReData = rangedData;

            #endregion

            return result;
        }

        /// <summary>
        /// Loudness of one row: the sum of columns from 50 up to, but not including, half the
        /// column count. With fewer than 102 columns the loop does not run and the result is 0.
        /// </summary>
        private static double GetVolume(double[,] reData, int index)
        {
            double res = 0;
            for (int i = 50; i < reData.GetLength(1) / 2; i++)
                res += reData[index, i];
            
            return res;
            
        }

        private static bool HasValueSound(double[,] reData, int start)
        {
            for (int i = 0; i < reData.GetLength(1); i++)
                if (reData[start, i] > 0.5) return true;

            return false;
        }

        /// <summary>
        /// Нормализация данных звука
        /// </summary>
        /// <param name="fftData">Матрица звука</param>
        /// <returns>Нормализованная матрица звука</returns>
        public static void NormalizefftData(TFFTResult fftData)
        {
            double min, max;

            GetMinMax(fftData, out min, out max);

            for (int i = 0; i < fftData.data.Length; i++)
            {
                for (int j = 0; j < fftData.data[i].Length; j++)
                {
                    // min and max are of absolute values, so |x| is mapped from min..max to 0..255
                    // and the sign restored. Example: min 0, max 10, x = -5 gives -127.5.
                    fftData.data[i][j].Im = Math.Sign(fftData.data[i][j].Im) * (Math.Abs(fftData.data[i][j].Im) - min) / (max - min) * 255;
                    fftData.data[i][j].Re = Math.Sign(fftData.data[i][j].Re) * (Math.Abs(fftData.data[i][j].Re) - min) / (max - min) * 255;
                }
            }
        }

        /// <summary>
        /// Нахождение минимума и максимума
        /// </summary>
        /// <param name="fftData">Данные для нормализации</param>
        /// <param name="min">минимум</param>
        /// <param name="max">максимум</param>
        public static void GetMinMax(TFFTResult fftData, out double min, out double max)
        {
            if (fftData == null)
                throw new ArgumentNullException("fftData");

            // Seeded from the first cell, so data needs a non-empty first row; cells with an
            // infinite part are skipped below.
            min = max = Math.Abs(fftData.data[0][0].Im);

            for (int i = 0; i < fftData.data.Length; i++)
            {
                for (int j = 0; j < fftData.data[i].Length; j++)
                {
                    if (double.IsInfinity(fftData.data[i][j].Im) ||
                        double.IsInfinity(fftData.data[i][j].Re))
                    {
                        continue;
                    }
                    min = Math.Min(min, Math.Abs(fftData.data[i][j].Im));
                    min = Math.Min(min, Math.Abs(fftData.data[i][j].Re));
                    max = Math.Max(max, Math.Abs(fftData.data[i][j].Im));
                    max = Math.Max(max, Math.Abs(fftData.data[i][j].Re));
                }
            }
        }

        /// <summary>
        /// Прорисовка FFT карты
        /// </summary>
        /// <param name="fftData">Данные для прорисовки</param>
        /// <returns>Спектральный портрет</returns>
        public static WriteableBitmap DrawFFT(TFFTResult fftData)
        {
            // Same formula as in ProcessFFT, so the height equals ReData's column count while
            // MaxFreq is unchanged.
            int maxFreqIndex = MaxFreq / (fftData.soundData.waveFormat.SampleRate / fftData.FrameSize);
            WriteableBitmap buf = new WriteableBitmap(fftData.ReData.GetLength(0), maxFreqIndex, 96, 96, PixelFormats.Pbgra32, null);
            return DrawFFT(fftData, buf);
        }

        public static WriteableBitmap DrawFFT(TFFTResult fftData, WriteableBitmap buf)
        {
            try
            {
                for (int i = 0; i < fftData.ReData.GetLength(0); i++)
                {
                    // Column i is window i; the row is flipped so bin 0 lands on the bottom pixel.
                    for (int j = 0; j < fftData.ReData.GetLength(1); j++)
                        buf.SetPixel(i, buf.PixelHeight - j - 1, GetColour(fftData.ReData[i, j]));
                }

                return buf;
            }
            catch (Exception exc)
            {
                // Any drawing error is rethrown wrapped, with the original as inner exception.
                throw new Exception("Ошибка при прорисовке FFT.", exc);
            }
        }

       static Color GetColour(double data)
        {
            double mult = 0.5;
            // Values above 1 (a fifth of the 0..5 ReData range) are drawn opaque white. Others
            // become yellow with red and green set to 255 × |data|, e.g. 0.5 gives 127.
            if (Math.Abs(255 * data) > 255) return Color.FromArgb(255, 255, 255, 255);
            else return Color.FromArgb(255, (byte)Math.Min(255, Math.Abs(255 * data)), (byte)Math.Min(255, Math.Abs(255 * data)), 0);
        }

        /// <summary>
        /// Фильтр на спектр
        /// </summary>
        /// <param name="fftData"></param>
        /// <param name="MinFreq"></param>
        /// <param name="MaxFreq"></param>
        /// <returns></returns>
        public static TFFTResult FilterFreq(TFFTResult fftData, int MinFreq, int MaxFreq)
        {
            if (fftData == null)
                throw new ArgumentNullException("fftData");

            // MaxFreq here is the parameter, which hides the static field. Example: 100 Hz with
            // frame 1024 at 16000 Hz gives bin 100 × 1024 / 16000 = 6.
            int MinFreqIndex = GetIndexFromFreq(fftData, MinFreq);
            int MaxFreqIndex = GetIndexFromFreq(fftData, MaxFreq);

            Complex[][] result = new Complex[fftData.data.Length][];

            for (int i = 0; i < fftData.data.Length; i++)
            {
                result[i] = new Complex[fftData.data[i].Length];
                for (int j = 0; j < fftData.data[i].Length; j++)
                {
                    // Bins from MinFreqIndex to MaxFreqIndex inclusive are kept; all others become
                    // zero.
                    if ((j < MinFreqIndex) || (j > MaxFreqIndex))
                    {
                        result[i][j] = new Complex(0);
                    }
                    else
                        result[i][j] = fftData.data[i][j];
                }
            }

            // The new result shares soundData with the input and has no ReData.
            return new TFFTResult { data = result, FrameSize = fftData.FrameSize, soundData = fftData.soundData };
        }

        /// <summary>
        /// Номер отсчёта из частоты
        /// </summary>
        /// <param name="fftData"></param>
        /// <param name="Freq"></param>
        /// <returns></returns>
        private static int GetIndexFromFreq(TFFTResult fftData, int Freq)
        {
            if (fftData == null)
                throw new ArgumentNullException("fftData");

            return Freq * fftData.FrameSize / fftData.soundData.waveFormat.SampleRate;
        }

        /// <summary>
        /// Изменение соотношения частоты диктора к эталонной компоненте
        /// </summary>
        /// <param name="fftData">экстонационная карта диктора</param>
        /// <param name="coef">коэфициент повторения экстонации диктора к эталонной экстонации (например: 2.0)</param>
        /// <returns>Экстанационная карта</returns>
        public static TFFTResult ChangeFreq(TFFTResult fftData, double coef)
        {
            if (fftData == null)
                throw new ArgumentNullException("fftData");

            Complex[][] result = new Complex[fftData.data.Length][];

            for (int i = 0; i < fftData.data.Length; i++)
            {
                result[i] = new Complex[fftData.data[i].Length];
                for (int j = 0; j < fftData.data[i].Length; j++)
                {
                    // Output bin j takes input bin floor(j × coef), and bins whose source lies
                    // past the end become zero. With coef 2.0, input bin 6 moves to bin 3 and the
                    // upper half of the output is zero, so frequencies are halved.
                    if (j * coef >= result[i].Length)
                    {
                        result[i][j] = new Complex(0);
                    }
                    else
                        result[i][j] = fftData.data[i][(int)(j * coef)];
                }
            }

            return new TFFTResult { data = result, FrameSize = fftData.FrameSize, soundData = fftData.soundData };
        }

        private static float[] ComplexToFloatSamples(Complex[] complexData)
        {
            float[] result = new float[complexData.Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (float)complexData[i].Im;
            }

            return result;
        }

        public static int GetSamplesFromLength(double soundLength, WaveFormat format)
        {
            // soundLength is in seconds, with the fraction truncated: 1.5 at 16000 Hz gives 24000
            // samples.
            return (int)(soundLength * format.SampleRate);
        }


        /// <summary>
        /// Hands a work item its row index, its window and the event it signals when done, so the
        /// lambda reads no loop variables.
        /// </summary>
        public class parallelData
        {
            public int index; 
            public Complex[] data;
            public AutoResetEvent handle;
        }
    }
}
