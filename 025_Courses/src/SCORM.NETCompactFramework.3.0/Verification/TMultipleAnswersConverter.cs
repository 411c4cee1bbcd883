/*
 * Collects the AnswerID strings of every row whose IsRight value reads "true", ignoring case and
 * spaces, in row order.
 */
using System;
using System.Data;
using Campus.Learning.Evaluation;

namespace Campus.Learning.Scorm.Common
{
    public class TMultipleAnswersConverter : IAnswerConverter
    {
        #region IAnswerConverter Members

        public object Convert(object data)
        {
            var answersTable = (DataRow[])data;

            // With no row marked right, an empty array is returned rather than an error.
            var checkedAnswers = Array.FindAll(answersTable, arow => arow["IsRight"].ToString().Trim().ToLower() == "true");
            return Array.ConvertAll(checkedAnswers, arow => arow["AnswerID"].ToString());
        }

        #endregion
    }
}
