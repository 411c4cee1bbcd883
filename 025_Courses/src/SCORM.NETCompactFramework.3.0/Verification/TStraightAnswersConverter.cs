/*
 * Returns the AnswerID of every row as a string array in the given order, without filtering on
 * IsRight.
 */
using System;
using System.Data;
using Campus.Learning.Evaluation;

namespace Campus.Learning.Scorm.Common
{
    public class TStraightAnswersConverter : IAnswerConverter
    {
        #region IAnswerConverter Members

        public object Convert(object data)
        {
            var answersTable = (DataRow[])data;

            return Array.ConvertAll(answersTable, arow => arow["AnswerID"].ToString());
        }

        #endregion
    }
}
