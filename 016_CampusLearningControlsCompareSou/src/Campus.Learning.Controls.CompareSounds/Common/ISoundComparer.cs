namespace Campus.Learning.Controls.CompareSounds.Common
{
    /// <summary>
    /// Вспомогательные методы для сравнения
    /// </summary>
    public interface ISoundComparer
    {
        /// <summary>
        /// Inputs are untyped; each comparer casts to its own form, and FFTComparer expects
        /// double[,].
        /// </summary>
        double Compare(object Source, object Target);
    }
}
