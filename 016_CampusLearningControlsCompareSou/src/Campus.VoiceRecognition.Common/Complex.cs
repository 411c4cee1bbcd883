namespace Campus.VoiceRecognition.Common
{
    /// <summary>
    /// Комплексное число (отсчет сигнала и результат преобразования Фурье).
    /// </summary>
    public struct Complex
    {
        public Complex(double re, double im)
            : this()
        {
            Re = re;
            Im = im;
        }

        public Complex(double re)
            : this(re, 0)
        {
        }

        /// <summary>
        /// Действительная часть.
        /// </summary>
        public double Re { get; set; }

        /// <summary>
        /// Мнимая часть.
        /// </summary>
        public double Im { get; set; }

        /// <summary>
        /// Модуль.
        /// </summary>
        public double Magnitude
        {
            get { return System.Math.Sqrt(Re * Re + Im * Im); }
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.Re + b.Re, a.Im + b.Im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.Re - b.Re, a.Im - b.Im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        }
    }
}
