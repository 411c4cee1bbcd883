/*
 * Plain data holders for test answers and the user's choices: single answers with attempt counts,
 * checkbox items, match-list pairs and order answers. They carry no logic except TOrderUserAnswer,
 * whose string constructor splits the text on '_' and converts each part to an integer, so "3_1_2"
 * becomes [3, 1, 2].
 */
using System;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.UniversalPlayer.Data
{
    public class TAnswer
    {
        public string AnswerText;
        public int OrderNumber;
        public Guid AnswerID;
        public Boolean IsUserAnswer;
        public Boolean IsRight;
        public int AttemptsRemaining;
    }

    public class TManyManyUserAnswer
    {
        public TManyManyUserAnswerItem[] Items;
    }

    public class TManyManyUserAnswerItem
    {
        public Guid AnswerID;
        public Boolean IsChecked;
    }

    public class TMatchListAnswerPair
    {
        public Guid AnswerID1;
        public Guid AnswerID2;
        public int OrderNumber;
        public string AnswerText1;
        public string AnswerText2;
    }

    public class TMatchListUserAnswer
    {
        public Guid[] Answer1;
        public Guid[] Answer2;
    }

    public class TOpenQuestion : TBaseQuestion
    {
        public string RightAnswer { get; set; }
        public string UserAnswer { get; set; }
    }

    public class TOrderQuestion : TBaseQuestion
    {
        public TOrderAnswer[] Answers;
    }

    public class TOrderAnswer
    {
        public Guid AnswerID;
        public string AnswerText;
        public int UserOrderNumber;
        public int OrderNumber;
    }

    public class TOrderUserAnswer
    {
        public Int32[] Answer;

        public TOrderUserAnswer()
        { }

        /// <summary>
        /// An empty or non-numeric part makes Convert.ToInt32 throw FormatException, and a null
        /// string throws on Split.
        /// </summary>
        public TOrderUserAnswer(string UserAnswer)
        {
            Answer =
                (from n in UserAnswer.Split('_')
                 select Convert.ToInt32(n))
                .ToArray();
        }
    }
}
