/*
 * Converters that turn a raw learnerResponse string into the shape an answer checker expects.
 */
using System;

namespace Campus.Learning.Scorm.Common.Evaluation
{
    /// <summary>
    /// копирующий конвертер
    /// </summary>
    public class TCopyAnswerConverter : Campus.Learning.Evaluation.IAnswerConverter
    {
        public object Convert(object data)
        {
            // Non-string input becomes null.
            return data as string;
        }
    }

    /// <summary>
    /// пустой конвертер
    /// </summary>
    public class TEmptyAnswerConverter : Campus.Learning.Evaluation.IAnswerConverter
    {
        public object Convert(object data)
        {
            // Ignores the response entirely.
            return String.Empty;
        }
    }

    /// <summary>
    /// конвертирователь множественного ответа делящий по запятой
    /// </summary>
    public class TMultipleAnswersConverter : Campus.Learning.Evaluation.IAnswerConverter
    {
        public object Convert(object data)
        {
            // Splits on commas without trimming, so "a, b" gives "a" and " b". Null input makes
            // Split throw.
            return (data as String).Split(',');
        }
    }
}
