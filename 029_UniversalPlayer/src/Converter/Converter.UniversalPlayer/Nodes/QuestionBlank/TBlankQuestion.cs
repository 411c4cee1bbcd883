/*
 * Data model for a fill-in-the-blank question, adding sample text, block text, answers and an
 * attempt count to the base question.
 */
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Nodes.QuestionBlank
{
    public class TBlankQuestion:TBaseQuestion
    {
        public string SampleText { get; set; }
        public string BlockText { get; set; }
        public TAnswer[] Answers { get; set; }
        public int AttemptCount { get; set; }
    }
}
