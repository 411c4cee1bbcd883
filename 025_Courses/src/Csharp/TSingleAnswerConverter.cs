/*
 * Returns, as a string, the AnswerID of the first row whose IsRight value reads "true", ignoring
 * case and spaces.
 */
using Campus.Learning.Evaluation;
using System;
using System.Data;

namespace Campus.Learning.Scorm.Common
{
    public class TSingleAnswerConverter : IAnswerConverter
    {
        public object Convert(object data)
        {
            var answersTable = (DataRow[])data;

            var checkedAnswer = Array.Find(answersTable, arow => arow["IsRight"].ToString().Trim().ToLower() == "true");
            // With no matching row, conversion stops with an exception.
            if (checkedAnswer == null) throw new ArgumentNullException("Ошибка в учебном продукте, для одного из вопросов не задан правильный ответ.");

            return checkedAnswer["AnswerID"].ToString();
        }
    }
}
