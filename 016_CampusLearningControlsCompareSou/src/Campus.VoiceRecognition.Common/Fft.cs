using System;

namespace Campus.VoiceRecognition.Common
{
    /// <summary>
    /// Дискретное преобразование Фурье кадра звука.
    /// </summary>
    public static class Fft
    {
        /// <summary>
        /// Спектр кадра: быстрое преобразование (Кули-Тьюки) для длины - степени двойки, иначе прямое ДПФ.
        /// Исходный массив не меняется.
        /// </summary>
        /// <param name="x">Отсчеты кадра.</param>
        /// <returns>Коэффициенты Фурье той же длины.</returns>
        public static Complex[] fft(Complex[] x)
        {
            if (x == null)
                throw new ArgumentNullException("x");

            int n = x.Length;
            if (n <= 1)
                return (Complex[])x.Clone();

            if ((n & (n - 1)) != 0)
                return dft(x);

            // перестановка с обращением битов
            Complex[] result = new Complex[n];
            int bits = 0;
            while ((1 << bits) < n) bits++;
            for (int i = 0; i < n; i++)
            {
                int j = 0;
                for (int b = 0; b < bits; b++)
                    if ((i & (1 << b)) != 0) j |= 1 << (bits - 1 - b);
                result[j] = x[i];
            }

            // бабочки
            for (int size = 2; size <= n; size *= 2)
            {
                double angle = -2 * Math.PI / size;
                Complex step = new Complex(Math.Cos(angle), Math.Sin(angle));
                for (int start = 0; start < n; start += size)
                {
                    Complex w = new Complex(1, 0);
                    for (int k = 0; k < size / 2; k++)
                    {
                        Complex even = result[start + k];
                        Complex odd = w * result[start + k + size / 2];
                        result[start + k] = even + odd;
                        result[start + k + size / 2] = even - odd;
                        w = w * step;
                    }
                }
            }
            return result;
        }

        private static Complex[] dft(Complex[] x)
        {
            int n = x.Length;
            Complex[] result = new Complex[n];
            for (int k = 0; k < n; k++)
            {
                Complex sum = new Complex(0, 0);
                for (int t = 0; t < n; t++)
                {
                    double angle = -2 * Math.PI * k * t / n;
                    sum = sum + x[t] * new Complex(Math.Cos(angle), Math.Sin(angle));
                }
                result[k] = sum;
            }
            return result;
        }
    }
}
