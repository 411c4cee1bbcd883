/*
 * Ignores its input and always returns an empty string as the converted answer.
 */
using Campus.Learning.Evaluation;
using System;

namespace Campus.Learning.Scorm.Common
{
    public class TEmptyAnswerConverter : IAnswerConverter
    {
        #region IAnswerConverter Members

        public object Convert(object data)
        {
            return "";
        }
        #endregion
    }
}
