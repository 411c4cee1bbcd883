/*
 * Scores how alike two spectral matrices are, on a 0..1 scale where 1 means every counted grid
 * cell agrees. Compare casts both inputs to double[,], and GetMatrix reduces each one to a
 * normalized 40 × 3 grid of block peaks. CompareMatrix then counts the cells that fall on the same
 * side of their grid's average. The grids from the last comparison stay in sourceMatrix and
 * targetMatrix.
 */
using System;

namespace Campus.Learning.Controls.CompareSounds.Common
{
    /// <summary>
    /// Сравнение звуков по fft  спектру
    /// </summary>
    public class FFTComparer : ISoundComparer
    {
        internal double[,] sourceMatrix;
        internal double[,] targetMatrix;

        /// <summary>
        /// Grid size: 40 time bands by 3 frequency bands.
        /// </summary>
        private int _N = 40;
        private int _M = 3;

        /// <summary>
        /// Сравнение двух КАРТОЧЕК (fft и все такое) звука с эталонной
        /// </summary>
        /// <param name="Source">Источник - что сравниваем</param>
        /// <param name="Target">То с чем сравниваем</param>
        /// <returns></returns>
        public double Compare(object Source, object Target)
        {
            // Inputs that are not double[,] throw InvalidCastException.
            double[,] source = (double[,])Source;
            double[,] target = (double[,])Target;

            return CompareInternal(source, target, _N, _M);
        }

         private double CompareInternal(double[,] source, double[,] target, int N, int M)
        {
            sourceMatrix = GetMatrix(source, N, M);
            targetMatrix = GetMatrix(target, N, M);

            string sourceValue = GetStringValue(N, M, sourceMatrix);
            string targetValue = GetStringValue(N, M, targetMatrix);

            double res = CompareMatrix(sourceMatrix, targetMatrix, N, M);

            // CompareMatrix returns a share of disagreement, so this turns it back into agreement.
            return 1 - res;
        }

        private static string GetStringValue(int N, int M, double[,] sourceMatrix)
        {
            string sourceValue = "";
            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < M; j++)
                    sourceValue += "\t" + sourceMatrix[i, j];
                sourceValue += "\n";
            }
            return sourceValue;
        }

        private double CompareMatrix(double[,] sourceMatrix, double[,] targetMatrix, int N, int M)
        {
            double compareResult = 0;

            int res1 = 0;

            double srcAverage = 0;
            double trgAverage = 0;

            for (int i = 0; i < N; i++)
                for (int j = 0; j < M; j++)
                {
                    srcAverage += sourceMatrix[i, j];
                    trgAverage += targetMatrix[i, j];
                }
            srcAverage /= N * M;
            trgAverage /= N * M;

            int yes = 0;
            int tot = 0;
            int yesno = 0;
            int totno = 0;
            for (int i = 0; i < N; i++)
                for (int j = 0; j < M; j++)
                {
                    compareResult += Math.Abs(sourceMatrix[i, j] * sourceMatrix[i, j] - targetMatrix[i, j] * targetMatrix[i, j]);


                    if ((sourceMatrix[i, j] > srcAverage) != (targetMatrix[i, j] > trgAverage))
                        res1++;


                    // A cell on opposite sides of the averages counts in both yes and totno. A
                    // cell on the same side counts once there and once more in yesno or tot.
                    if (sourceMatrix[i, j] > srcAverage || targetMatrix[i, j] > trgAverage)
                        yes++;
                    if (sourceMatrix[i, j] > srcAverage && targetMatrix[i, j] > trgAverage)
                        yesno++;

                    if (sourceMatrix[i, j] < srcAverage || targetMatrix[i, j] < trgAverage)
                        totno++;
                    if (sourceMatrix[i, j] < srcAverage && targetMatrix[i, j] < trgAverage)
                        tot++;
                }

            // Example: of 120 cells, 40 are above in both, 60 below in both and 20 split. That
            // gives yes = 60 and totno = 80, so this returns 1 - 100/140 ≈ 0.29 and Compare
            // returns ≈ 0.71. A cell exactly at its average counts nowhere.
            return 1 - ((double)(yesno + tot)) / ((double)(yes + totno));
        }

        private double[,] GetMatrix(double[,] source, int N, int M)
        {
            double[,] result = new double[N, M];

            // The lowest tenth of the columns is skipped, and divisions are integer before
            // conversion. For 120 rows × 139 columns: minFreq 13, deltaN 120/41 = 2, deltaM (139 -
            // 13)/4 = 31.5, so cell (0,0) covers rows 0..2 and columns 13..44.
            double minFreq = source.GetLength(1) / 10;
            double deltaN = source.GetLength(0) / (N + 1);
            double deltaM = (source.GetLength(1) - minFreq) / (M + 1);

            double maxValue = 0;

            for (int i = 0; i < N; i++)
                for (int j = 0; j < M; j++)
                {
                    result[i, j] = GetPartValue(source, (int)(i * deltaN), (int)(j * deltaM + minFreq), (int)((i + 1) * deltaN), (int)((j + 1) * deltaM + minFreq));
                    // NaN becomes 0; the grid is then divided by its largest cell so that values
                    // lie in 0..1.
                    if (Double.IsNaN(result[i, j])) result[i, j] = 0;

                    maxValue = Math.Max(result[i, j], maxValue);
                }


            for (int i = 0; i < N; i++)
                for (int j = 0; j < M; j++)
                {
                    result[i, j] /= maxValue;
                }


            return result;
        }

        /// <summary>
        /// Peak of log(100·v + 1) over an inclusive block clipped to the matrix; the logarithm
        /// compresses loud peaks, and an empty block gives 0.
        /// </summary>
        private double GetPartValue(double[,] source, int xmin, int ymin, int xmax, int ymax)
        {
            double result = 0;

            for (int i = xmin; i <= xmax && i < source.GetLength(0); i++)
            {
                for (int j = ymin; j <= ymax && j < source.GetLength(1); j++)
                    result = Math.Max(Math.Log(source[i, j] * 100 + 1), result);
            }

            return result;
        }
    }
}
