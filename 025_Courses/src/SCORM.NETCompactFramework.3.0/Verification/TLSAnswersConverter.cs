/*
 * Turns each answer row into a two-element string array of FirstAnswerID and SecondAnswerID,
 * keeping the row order, and returns the array of pairs.
 */
using Campus.Learning.Evaluation;
using System;
using System.Data;

namespace Campus.Learning.Scorm.Common
{
    public class TLSAnswersConverter : IAnswerConverter
    {
        #region IAnswerConverter Members

        public object Convert(object data)
        {
            string[][] answers = Array.ConvertAll<DataRow, string[]>((DataRow[])data,
                row => new string[] { (String)row["FirstAnswerID"], (String)row["SecondAnswerID"] });
            return answers;
        }

        #endregion
    }
}
