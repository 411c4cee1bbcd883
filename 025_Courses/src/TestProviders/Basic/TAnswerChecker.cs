/*
 * Answer checkers that score a converted learner answer against a question's stored answer,
 * returning 0 to 100. Evaluate pairs each with a converter by product and question type. A checker
 * whose Active is false makes Evaluate skip its questions entirely.
 */
using System;
using System.Collections.Generic;
using Campus.Learning.Evaluation;

using Element = System.String;
using LeftElement = System.String;
using RightElement = System.String;

using System.Diagnostics;

namespace Campus.Learning.Scorm.Common.Evaluation
{
    /// <summary>
    /// проверяльщик простого одиночного ответа
    /// </summary>
    public class TSingleAnswerChecker : IAnswerChecker
    {
        /// <summary>
        /// Ignores case and surrounding whitespace, with null on either side treated as empty; "
        /// Paris" matches "paris" for 100. ToLower uses the current culture.
        /// </summary>
        public int CheckAnswer(IQuestion question, object answer)
        {
            Element rightElement = ((Element)question.Answer ?? String.Empty).Trim().ToLower();
            string trimlow = ((string)answer ?? String.Empty).Trim().ToLower();

            return rightElement == trimlow ? 100 : 0;
        }

        public bool Active
        {
            get { return true; }
        }
    }

    /// <summary>
    /// проверяльщик простого множественного ответа
    /// </summary>
    public class TMultipleAnswersChecker : IAnswerChecker
    {

        /// <summary>
        /// Both arrays must hold the same strings in any order, compared exactly by case. Example:
        /// {"b","a"} against {"a","b"} gives 100.
        /// </summary>
        public int CheckAnswer(IQuestion question, object answer)
        {
            Element[] rightAnswers = (Element[])question.Answer;
            // Array.Sort works in place, so the question's stored answer array and the caller's
            // array come back sorted.
            Array.Sort(rightAnswers);
            Element[] userAnswers = (Element[])answer;
            Array.Sort(userAnswers);
            if (rightAnswers.Length != userAnswers.Length)
                return 0;

            for (int i = 0; i < rightAnswers.Length; i++)
                if (rightAnswers[i] != userAnswers[i])
                    return 0;
            return 100;
        }

        public bool Active
        {
            get { return true; }
        }
    }

    /// <summary>
    /// проверяльщик простого ответа "задан порядок"
    /// </summary>
    public class TStraightAnswersChecker : IAnswerChecker
    {

        /// <summary>
        /// Same as the multiple-answer check but without sorting, so the order must match exactly.
        /// </summary>
        public int CheckAnswer(IQuestion question, object answer)
        {
            Element[] rightAnswers = (Element[])question.Answer;
            Element[] userAnswers = (Element[])answer;
            if (rightAnswers.Length != userAnswers.Length)
                return 0;

            for (int i = 0; i < rightAnswers.Length; i++)
                if (rightAnswers[i] != userAnswers[i])
                    return 0;
            return 100;
        }

        public bool Active
        {
            get { return true; }
        }
    }

    /// <summary>
    /// проверяльщик глоссарного тренинга
    /// </summary>
    public class TGTAnswerChecker : IAnswerChecker
    {

        /// <summary>
        /// Each answer element is a pair of strings; a pair counts as right when both sides match
        /// ignoring case and whitespace. Example: 2 right of 3 gives 66.67, which rounds up to 67.
        /// </summary>
        public int CheckAnswer(IQuestion question, object answer)
        {
            string[][] userAnswer = answer as string[][];
            int right = 0;
            Array.ForEach(userAnswer, aa =>
                { if (aa.Length >= 2 && aa[0].ToLower().Trim() == aa[1].ToLower().Trim()) right++; });

            // диагностика
            Trace.TraceInformation("диагностика для глоссарного тренинга");

            // Exceptions are caught so that diagnostic tracing cannot change the score.
            try
            {
                Array.ForEach(userAnswer, aa =>
                    {
                        if (aa.Length < 2)
                            Trace.TraceError("частью ответа должна быть пара строк; размерность {0}, элемент {1}", aa.Length, aa.Length > 0 ? aa[0] : "");
                        else
                        {
                            string s1 = aa[0].ToLower().Trim();
                            string s2 = aa[1].ToLower().Trim();
                            Trace.TraceInformation("проверка пары [{0},{1}]: {2}", s1, s2, s1 == s2);
                        }
                    });

                Trace.TraceInformation("итог: всего = {0} \nправильных = {1}", userAnswer.Length, right);
            }
            catch
            {
            }
            
            return (int)Math.Ceiling(100.0 * right / userAnswer.Length);
        }


        public bool Active
        {
            get { return true; }
        }
    }

    /// <summary>
    /// проверяльщик сопоставления
    /// </summary>
    public class TLSAnswerChecker : IAnswerChecker
    {
        /// <summary>
        /// Orders pairs by first element, then second; both the sort and the binary search use this
        /// order.
        /// </summary>
        private static int CompareStringPair(String[] a, String[] b)
        {
            int result = a[0].CompareTo(b[0]);
            return result != 0 ? result : a[1].CompareTo(b[1]);
        }

        private class StringPairComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                return CompareStringPair((String[])x, (String[])y);
            }
        }

        /// <summary>
        /// Scores matched pairs as intersection over union. Example: 4 correct pairs, and the user
        /// gives 3 of which 2 are correct, gives 2/(4+3-2) = 40.
        /// </summary>
        public int CheckAnswer(IQuestion question, object answer)
        {
            // Sorting a copy keeps the question's stored order intact.
            string[][] QuestionAnswer = (string[][])(((string[][])question.Answer)).Clone();
            Array.Sort<string[]>(QuestionAnswer, CompareStringPair);
            int correctAnswers = 0;

            List<int> matched = new List<int>();
            // The matched list stops a repeated correct pair from counting twice, though each
            // repeat still adds to the denominator.
            Array.ForEach<string[]>((string[][])answer, a => { int idx = Array.BinarySearch(QuestionAnswer, a, new StringPairComparer()); if (idx >= 0 && !matched.Contains(idx)) { matched.Add(idx); correctAnswers++; } });

            int result = (int)Math.Ceiling(correctAnswers * 100.0 / (QuestionAnswer.Length + ((string[][])answer).Length - correctAnswers));
            return result;
        }

        public bool Active
        {
            get { return true; }
        }
    }

    /// <summary>
    /// проверяльщик для тестодателей с доверием
    /// </summary>
    public class TTrustedChecker : IAnswerChecker
    {
        /// <summary>
        /// Always returns 100, but Active is false, so Evaluate skips these questions before
        /// calling it.
        /// </summary>
        public int CheckAnswer(IQuestion question, object answer)
        {
            return 100;
        }

        public bool Active
        {
            get { return false; }
        }
    }
}
